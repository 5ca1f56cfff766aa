/*
 * Links a tag to a recipe or a menu by id. Tag, Recipe and Menu each run a single-row query on the
 * shared database every time they are read, while holding a lock on that database. Each returns
 * null when no row matches.
 */
using System.Linq;
using SQLite;

namespace Tornelio.Data
{
  public class ItemTag
  {
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public int TagId { get; set; }

    public Tag Tag
    {
      get
      {
        lock (RecipeDataContext.Instance)
          return Connection.Table<Tag>().Where(t => t.Id == this.TagId).SingleOrDefault();
      }
    }

    [Indexed]
    public int RecipeId { get; set; }

    public Recipe Recipe
    {
      get
      {
        lock (RecipeDataContext.Instance)
          return Connection.Table<Recipe>().Where(r => r.Id == this.RecipeId).SingleOrDefault();
      }
    }

    [Indexed]
    public int MenuId { get; set; }

    public Menu Menu
    {
      get
      {
        lock (RecipeDataContext.Instance)
          return Connection.Table<Menu>().Where(r => r.Id == this.MenuId).SingleOrDefault();
      }
    }

    public RecipeDataContext Connection => RecipeDataContext.Instance;
  }
}
