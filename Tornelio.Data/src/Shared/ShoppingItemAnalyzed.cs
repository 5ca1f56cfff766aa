/*
 * Callback reporting an analyzed shopping item and whether an ingredient matched.
 */
using Tornelio.Data;

namespace Tornelio.Shared
{
    public delegate void ShoppingItemAnalyzed(ShoppingListItem item, bool matchedIngredient);
}
