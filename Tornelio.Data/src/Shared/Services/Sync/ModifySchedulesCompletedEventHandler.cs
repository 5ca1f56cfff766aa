/*
 * Completion handler taking sender and args for modifying schedules.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void ModifySchedulesCompletedEventHandler(object sender, ModifySchedulesCompletedEventArgs args);
}
