/*
 * Completion handler taking sender and args for retrieving shopping list aisles.
 */
namespace Tornelio.Shared.Services.Shopping
{
    public delegate void RetrieveShoppingListAislesCompletedEventHandler(object sender, RetrieveShoppingListAislesCompletedEventArgs args);
}
