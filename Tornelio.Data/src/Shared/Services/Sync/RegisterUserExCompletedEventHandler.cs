/*
 * Completion handler taking sender and args for the RegisterUserEx call.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void RegisterUserExCompletedEventHandler(object sender, RegisterUserExCompletedEventArgs args);
}
