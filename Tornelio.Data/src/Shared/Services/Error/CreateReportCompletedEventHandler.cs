/*
 * Completion handler taking sender and args for creating an error report.
 */
namespace Tornelio.Shared.Services.Error
{
    public delegate void CreateReportCompletedEventHandler(object sender, CreateReportCompletedEventArgs args);
}
