/*
 * Callback reporting an analyzed ingredient and whether it was matched.
 */
using Tornelio.Data;

namespace Tornelio.Shared
{
    public delegate void IngredientAnalyzed(Ingredient ing, bool matched);
}
