/*
 * Stores one cooking step as a row, tied to its group by GroupId and sorted within it by
 * DisplayOrder. Connection returns the shared database instance.
 */
using SQLite;

namespace Tornelio.Data
{
  public class Direction
  {
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public int GroupId { get; set; }

    [Indexed]
    public int DisplayOrder { get; set; }

    public int RemoteId { get; set; }

    public string Text { get; set; }

    // We need a live database connection...
    public RecipeDataContext Connection => RecipeDataContext.Instance;
  }
}
