/*
 * Stores a titled group of steps for a recipe. Its Directions list is loaded from the shared
 * database on first read and cached after that.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace Tornelio.Data
{
  public class DirectionGroup
  {
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public int RecipeId { get; set; }

    [Indexed]
    public int DisplayOrder { get; set; }

    public int RemoteId { get; set; }

    [MaxLength(1024)]
    public string Title { get; set; }

    // We need a live database connection...
    public RecipeDataContext Connection => RecipeDataContext.Instance;

    private List<Direction> _Directions;
    /// <summary>
    /// Ignore keeps the list out of the table's columns.
    /// </summary>
    [Ignore]
    public List<Direction> Directions
    {
      get
      {
        // The query runs only while the cache is null. Assigning a list, even an empty one, stops
        // database loads until null is assigned again.
        if (_Directions == null)
        {
          lock (RecipeDataContext.Instance)
          {
            // Selects directions whose GroupId equals this group's Id, in ascending DisplayOrder.
            var sql = Connection.Table<Direction>()
              .Where(i => i.GroupId == this.Id)
              .OrderBy(i => i.DisplayOrder);

            _Directions = sql.ToList();
          }
        }

        return _Directions;
      }
      set { _Directions = value; }
    }
  }
}
