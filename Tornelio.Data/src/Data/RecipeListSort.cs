/*
 * Recipe list ordering stored as a short: 0 alphabetical, 1 last modified.
 */
namespace Tornelio.Data
{
    public enum RecipeListSort : short
    {
        Alphabetical = 0,
        LastModified = 1
    }
}
