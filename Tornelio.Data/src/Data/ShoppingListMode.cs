/*
 * Shopping list grouping stored as a short: 0 by recipe, 1 by aisle.
 */
namespace Tornelio.Data
{
    public enum ShoppingListMode : short
    {
        ByRecipe = 0,
        ByAisle = 1
    }
}
