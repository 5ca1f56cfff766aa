/*
 * Represents one scheduled meal on a date that points at a recipe, a menu, or neither and then
 * uses free text. Menu and Recipe run a fresh query on the shared database, under a lock on it,
 * each time they are read. The display title falls back from recipe to menu to text.
 */
using System;
using System.Linq;
using Tornelio.Shared;
using SQLite;

namespace Tornelio.Data
{
  public class CookingSchedule
  {
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public int RemoteId { get; set; }

    public int RecipeId { get; set; }

    public int MenuId { get; set; }

    public string Text { get; set; }

    [Indexed]
    public DateTime Date { get; set; }

    public MealType Meal { get; set; }

    public int DisplayOrder { get; set; }

    public string Multiplier { get; set; }

    public DateTime Created { get; set; }

    public DateTime LastModified { get; set; }

    public bool ModifiedLocally { get; set; }

    [Indexed]
    public bool Deleted { get; set; }

    public Menu Menu
    {
      get
      {
        // An id of -1 means no menu, so no query runs and null is returned.
        if (MenuId == -1)
          return null;

        lock (RecipeDataContext.Instance)
          return RecipeDataContext.Instance.Table<Menu>().Where(m => m.Id == MenuId).SingleOrDefault();
      }
    }

    public Recipe Recipe
    {
      get
      {
        if (RecipeId == -1)
          return null;

        lock (RecipeDataContext.Instance)
          return RecipeDataContext.Instance.Table<Recipe>().Where(r => r.Id == RecipeId).SingleOrDefault();
      }
    }

    /// <summary>
    /// A positive id is assumed to have a matching row. With RecipeId 0 and MenuId 5, the menu
    /// title is shown.
    /// </summary>
    public string DisplayTitle => RecipeId > 0 ? this.Recipe.Title :
      MenuId > 0 ? this.Menu.Title : Text;

    public override string ToString() => DisplayTitle;
  }
}
