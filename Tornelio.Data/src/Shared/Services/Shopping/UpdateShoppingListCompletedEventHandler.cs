/*
 * Completion handler taking sender and args for updating the shopping list.
 */
namespace Tornelio.Shared.Services.Shopping
{
    public delegate void UpdateShoppingListCompletedEventHandler(object sender, UpdateShoppingListCompletedEventArgs args);
}
