/*
 * Completion handler taking sender and args for retrieving menus.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void RetrieveMenusCompletedEventHandler(object sender, RetrieveMenusCompletedEventArgs args);
}
