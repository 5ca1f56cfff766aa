/*
 * Completion handler taking sender and args for retrieving the shopping list.
 */
namespace Tornelio.Shared.Services.Shopping
{
    public delegate void RetrieveShoppingListCompletedEventHandler(object sender, RetrieveShoppingListCompletedEventArgs args);
}
