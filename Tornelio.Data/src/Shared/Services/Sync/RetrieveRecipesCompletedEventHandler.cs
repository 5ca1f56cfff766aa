/*
 * Completion handler taking sender and args for retrieving recipes.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void RetrieveRecipesCompletedEventHandler(object sender, RetrieveRecipesCompletedEventArgs args);
}
