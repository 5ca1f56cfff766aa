/*
 * Pairs an item of any type with the kind of change made to it. Both values are set in the
 * constructor and stay writable.
 */
namespace Tornelio.Data
{
  public class DatabaseModification<T>
  {
    public DatabaseModification(DatabaseModificationType type, T item)
    {
      Type = type;
      Item = item;
    }

    public DatabaseModificationType Type { get; set; }
    public T Item { get; set; }
  }
}
