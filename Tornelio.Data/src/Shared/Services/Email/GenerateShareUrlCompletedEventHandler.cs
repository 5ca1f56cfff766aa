/*
 * Completion handler taking sender and args for share URL generation.
 */
namespace Tornelio.Shared.Services.Email
{
    public delegate void GenerateShareUrlCompletedEventHandler(object sender, GenerateShareUrlCompletedEventArgs args);
}
