using System;
using System.Collections.Generic;
using System.Linq;
using Tornelio.Api;
using SQLite;

namespace Tornelio.Data
{
	public class Menu
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[Indexed]
		public int RemoteId { get; set; }
		public string Title { get; set; }
		[Indexed, MaxLength(1024), Collation("NOCASE")]
		public string NormalizedTitle { get; set; }
		[Indexed]
		public bool Favorite { get; set; }
		public string Note { get; set; }
		public DateTime Created { get; set; }
		public DateTime LastModified { get; set; }

		public bool ModifiedLocally { get; set; }
		public bool DeletedLocally { get; set; }
		public bool FirstCharNonAlphabetical { get; set; }

		public RecipeDataContext Connection => RecipeDataContext.Instance;

		public List<MenuRecipe> MenuRecipes => Connection.GetMenuRecipesForMenu(this);

		public List<Recipe> Recipes => Connection.GetRecipesForMenu(this);

		public List<ItemTag> Tags
		{
			get
			{
				lock (RecipeDataContext.Instance)
				{
					return Connection.Table<ItemTag> ().Where(t => t.MenuId == Id).ToList ();
				}
			}
		}

		public string TagString {
			get {
				var sb = new System.Text.StringBuilder ();
				var i = 0;
				foreach (var t in Tags) {
					if (i > 0)
						sb.Append (" • ");
					sb.Append (t.Tag.Text.ToLower ());
					i++;
				}
				return sb.ToString ();
			}
		}

		public List<CookingSchedule> Schedules {
			get {
				lock (RecipeDataContext.Instance) {
					return Connection.Table<CookingSchedule> ().Where (cs => cs.MenuId == Id).Select(c => c).ToList ();
				}
			}
		}
	}

	public class MenuRecipe
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[Indexed]
		public int MenuId { get; set; }
		[Indexed]
		public int RecipeId { get; set; }
		public int DisplayOrder { get; set; }
		public string Multiplier { get; set; }

		public RecipeDataContext Connection => RecipeDataContext.Instance;

		public Recipe Recipe {
			get {
				lock (RecipeDataContext.Instance) {
					return Connection.Table<Recipe> ().Where (r => r.Id == RecipeId).SingleOrDefault ();
				}
			}
		}

		public Menu Menu {
			get {
				lock (RecipeDataContext.Instance) {
					return Connection.Table<Menu> ().Where (m => m.Id == MenuId).SingleOrDefault ();
				}
			}
		}
	}
}
