using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace Tornelio.Data
{
	public class Recipe
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[Indexed]
		public int RemoteId { get; set; }
		public string Title { get; set; }
		[Indexed, MaxLength(1024), Collation("NOCASE")]
		public string NormalizedTitle { get; set; }
		public bool FirstCharNonAlphabetical { get; set; }
		public string Description { get; set; }
		public string ActiveTime { get; set; }
		public string TotalTime { get; set; }
		public string Yield { get; set; }
		public string Note { get; set; }
		[Indexed]
		public string Source { get; set; }
		public bool IsManualSource { get; set; }
		public string OriginalUrl { get; set; }
		public string ImageUrl { get; set; }
		public bool ImageModifiedLocally { get; set; }
		[Indexed]
		public bool Favorite { get; set; }
		public DateTime Created { get; set; }
		public DateTime LastModified { get; set; }

		public bool ModifiedLocally { get; set; }
		public bool DeletedLocally { get; set; }

		public RecipeDataContext Connection => RecipeDataContext.Instance;

		public List<IngredientGroup> IngredientGroups
		{
			get
			{
				lock (RecipeDataContext.Instance)
				{
					return Connection.Table<IngredientGroup>().Where(g => g.RecipeId == Id).OrderBy(g => g.DisplayOrder).ToList();
				}
			}
		}

		public List<DirectionGroup> DirectionGroups
		{
			get
			{
				lock (RecipeDataContext.Instance)
				{
					return Connection.Table<DirectionGroup>().Where(g => g.RecipeId == Id).OrderBy(g => g.DisplayOrder).ToList();
				}
			}
		}

		public List<ItemTag> Tags
		{
			get
			{
				lock (RecipeDataContext.Instance)
				{
					return Connection.Table<ItemTag>().Where(t => t.RecipeId == Id).ToList();
				}
			}
		}

		public List<CookingSchedule> Schedules
		{
			get
			{
				lock (RecipeDataContext.Instance)
				{
					return Connection.Table<CookingSchedule>().Where(cs => cs.RecipeId == Id).ToList();
				}
			}
		}

		public List<MenuRecipe> Menus => Connection.GetMenuRecipesForRecipe(this);

		public List<ShoppingListItem> ShoppingListItems
		{
			get
			{
				lock (RecipeDataContext.Instance)
				{
					return Connection.Table<ShoppingListItem>().Where(i => i.RecipeClientId == Id).ToList();
				}
			}
		}

		/// <summary>
		/// True when there is a yield or a time to show.
		/// </summary>
		public bool HasMetadata => !string.IsNullOrEmpty(Yield) || !string.IsNullOrEmpty(ActiveTime) || !string.IsNullOrEmpty(TotalTime);

		/// <summary>
		/// The image's address for a size preset of the server, such as "phonesm" or "phonelg".
		/// </summary>
		public string GetAlternateImagePreset(string preset)
		{
			if (string.IsNullOrEmpty(ImageUrl))
				return ImageUrl;

			return string.Format("{0}{1}preset={2}", ImageUrl, ImageUrl.Contains("?") ? "&" : "?", preset);
		}
	}

	/// <summary>
	/// A distinct recipe source, read by the source filter.
	/// </summary>
	public class RecipeSource
	{
		public string Name { get; set; }
	}
}
