/*
 * Completion handler taking sender and args for importing a recipe from a URL.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void ImportRecipeFromUrlCompletedEventHandler(object sender, ImportRecipeFromUrlCompletedEventArgs args);
}
