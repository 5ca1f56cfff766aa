/*
 * Stores a titled group of ingredients for a recipe. Its Ingredients list is loaded from the
 * shared database on first read and cached after that.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace Tornelio.Data
{
  public class IngredientGroup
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

    private List<Ingredient> _Ingredients;
    /// <summary>
    /// Ignore keeps the list out of the table's columns.
    /// </summary>
    [Ignore]
    public List<Ingredient> Ingredients
    {
      get
      {
        // The query runs only while the cache is null. Assigning a list, even an empty one, stops
        // database loads until null is assigned again.
        if (_Ingredients == null)
        {
          lock (RecipeDataContext.Instance)
          {
            // Selects ingredients whose GroupId equals this group's Id, in ascending DisplayOrder.
            var sql = Connection.Table<Ingredient>()
              .Where(i => i.GroupId == this.Id)
              .OrderBy(i => i.DisplayOrder);

            _Ingredients = sql.ToList();
          }
        }

        return _Ingredients;
      }
      set { _Ingredients = value; }
    }
  }
}
