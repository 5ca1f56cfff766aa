/*
 * Completion handler taking sender and args for retrieving the schedule.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void RetrieveScheduleCompletedEventHandler(object sender, RetrieveScheduleCompletedEventArgs args);
}
