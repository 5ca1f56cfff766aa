/*
 * Kinds of item a search result can be: recipe, menu or tag.
 */
namespace Tornelio.Data
{
    public enum SearchItemType
    {
        Recipe,
        Menu,
        Tag
    }
}
