/*
 * Completion handler taking sender and args for modifying recipes.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void ModifyRecipesCompletedEventHandler(object sender, ModifyRecipesCompletedEventArgs args);
}
