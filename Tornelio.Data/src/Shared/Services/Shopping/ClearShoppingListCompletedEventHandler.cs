/*
 * Clear-list completion uses AsyncCompletedEventArgs: error and cancel state, no result.
 */
using System.ComponentModel;

namespace Tornelio.Shared.Services.Shopping
{
    public delegate void ClearShoppingListCompletedEventHandler(object sender, AsyncCompletedEventArgs args);
}
