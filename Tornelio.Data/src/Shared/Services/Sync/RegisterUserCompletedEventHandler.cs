/*
 * Completion handler taking sender and args for registering a user.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void RegisterUserCompletedEventHandler(object sender, RegisterUserCompletedEventArgs args);
}
