/*
 * Completion handler taking sender and args for the shopping has-updates check.
 */
namespace Tornelio.Shared.Services.Shopping
{
    public delegate void HasUpdatesCompletedEventHandler(object sender, HasUpdatesCompletedEventArgs args);
}
