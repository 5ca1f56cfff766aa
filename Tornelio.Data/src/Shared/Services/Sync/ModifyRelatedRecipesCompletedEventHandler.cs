/*
 * Completion handler taking sender and args for modifying related recipes.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void ModifyRelatedRecipesCompletedEventHandler(object sender, ModifyRelatedRecipesCompletedEventArgs args);
}
