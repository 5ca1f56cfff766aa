/*
 * Completion handler taking sender and args for modifying menus.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void ModifyMenusCompletedEventHandler(object sender, ModifyMenusCompletedEventArgs args);
}
