/*
 * Completion handler taking sender and args for retrieving related recipes.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void RetrieveRelatedRecipesCompletedEventHandler(object sender, RetrieveRelatedRecipesCompletedEventArgs args);
}
