/*
 * Two list orderings for adapters: alphabetical, or by last modification.
 */
namespace Tornelio.Data.Adapters
{
    public enum ListMode
    {
        Alphabetical,
        LastModified
    }
}
