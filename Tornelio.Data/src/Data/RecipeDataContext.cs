using System;
using System.Collections.Generic;
using System.Text;
using Tornelio.Shared;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Tornelio.Data
{
	public partial class RecipeDataContext : SQLite.SQLiteConnection
	{
		private static RecipeDataContext _Instance = null;
		internal static string DbUrl { get; private set; }
		public static RecipeDataContext Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new RecipeDataContext(Path.Combine(DbUrl, "recipes_" + DatabaseVersion + ".db"));
				}
				return _Instance;
			}
		}

		public static event DatabaseModificationEventHandler<Recipe> RecipesModified;
		public static event DatabaseModificationEventHandler<Menu> MenusModified;
		public static event DatabaseModificationEventHandler<CookingSchedule> CookingSchedulesModified;
		public static event DatabaseModificationEventHandler<ShoppingListItem> ShoppingListItemsModified;
		public static event DatabaseModificationEventHandler<Tag> TagsModified;

		public bool IsInModificationBatch { get; private set; }
		private List<DatabaseModification<Recipe>> QueuedRecipeModifications { get; set; }
		private List<DatabaseModification<Menu>> QueuedMenuModifications { get; set; }
		private List<DatabaseModification<CookingSchedule>> QueuedCookingScheduleModifications { get; set; }
		private List<DatabaseModification<ShoppingListItem>> QueuedShoppingListItemModifications { get; set; }
		private List<DatabaseModification<Tag>> QueuedTagModifications { get; set; }

		/// <summary>
		/// True if the shared db file has been successfully attached in this session
		/// </summary>
		private bool _ParserAttached = false;

		private RecipeDataContext(string url) : base(new SQLite.SQLiteConnectionString(url, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex, false, dateTimeStringFormat: "yyyy-MM-dd HH:mm:ss"))
		{
			InitializeDatabase();

			this.Inserted += delegate (object obj, Type type)
			{
				if (IsInModificationBatch)
					QueueModifiedEvents(DatabaseModificationType.Insert, obj, type);
				else
					FireModifiedEvents(DatabaseModificationType.Insert, obj, type);

			};

			this.Updated += delegate (object obj, Type type)
			{
				if (IsInModificationBatch)
					QueueModifiedEvents(DatabaseModificationType.Update, obj, type);
				else
					FireModifiedEvents(DatabaseModificationType.Update, obj, type);
			};

			this.Deleted += delegate (object obj, Type type)
			{
				if (IsInModificationBatch)
					QueueModifiedEvents(DatabaseModificationType.Delete, obj, type);
				else
					FireModifiedEvents(DatabaseModificationType.Delete, obj, type);
			};
		}
		

		/// <summary>
		/// Needed when migrating from w8.1. We need to move the db file from
		/// the documents folder to the file system folders.
		/// </summary>
		/// <param name="baseUrl">The path to the directory for the db file and any shared folders</param>
		public static void MigrateToSharedFileSystem(string baseUrl)
		{
			DbUrl = baseUrl;

			var oldDocumentsDBPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/recipes_" + DatabaseVersion + ".db";
			var newDBPath = Path.Combine(baseUrl, "recipes_" + DatabaseVersion + ".db");
			if(File.Exists(oldDocumentsDBPath))
			{
				File.Move(oldDocumentsDBPath, newDBPath);
			}

			// and the temp db file
			var oldDocumentsDBFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/shoppingparser.db";
			var newDBFilePath = Path.Combine(baseUrl, "shoppingparser.db");
			if(File.Exists(oldDocumentsDBFilePath))
			{
				File.Move(oldDocumentsDBFilePath, newDBFilePath);
			}
		}

		public static void SetBaseUrl(string baseUrl)
		{
			DbUrl = baseUrl;
		}

		private void FireModifiedEvents(DatabaseModificationType type, object obj, Type objType)
		{
			if (obj is Recipe)
			{
				var rec = obj as Recipe;
				var mod = new List<DatabaseModification<Recipe>>();
				mod.Add(new DatabaseModification<Recipe>(type, rec));
				if (RecipesModified != null)
				{
					Task.Factory.StartNew(() => { RecipesModified?.Invoke(mod); });
				}
			}
			else if (obj is Menu)
			{
				var menu = obj as Menu;
				var mod = new List<DatabaseModification<Menu>>();
				mod.Add(new DatabaseModification<Menu>(type, menu));
				if (MenusModified != null)
				{
					ThreadPool.QueueUserWorkItem(callback => { MenusModified?.Invoke(mod); });
				}
			}
			else if (obj is CookingSchedule)
			{
				var cookingSchedule = obj as CookingSchedule;
				var mod = new List<DatabaseModification<CookingSchedule>>();
				mod.Add(new DatabaseModification<CookingSchedule>(type, cookingSchedule));
				if (CookingSchedulesModified != null)
				{
					ThreadPool.QueueUserWorkItem(callback => { CookingSchedulesModified?.Invoke(mod); });
				}
			}
			else if (obj is ShoppingListItem)
			{
				var shoppingListItem = obj as ShoppingListItem;
				var mod = new List<DatabaseModification<ShoppingListItem>>();
				mod.Add(new DatabaseModification<ShoppingListItem>(type, shoppingListItem));
				if (ShoppingListItemsModified != null)
				{
					ThreadPool.QueueUserWorkItem(callback => { ShoppingListItemsModified?.Invoke(mod); });
				}
			}
			else if (obj is Tag)
			{
				var tag = obj as Tag;
				var mod = new List<DatabaseModification<Tag>>();
				mod.Add(new DatabaseModification<Tag>(type, tag));
				if (TagsModified != null)
				{
					ThreadPool.QueueUserWorkItem(callback => { TagsModified?.Invoke(mod); });
				}
			}
		}

		private void QueueModifiedEvents(DatabaseModificationType type, object obj, Type objType)
		{
			try
			{
				if (IsInModificationBatch)
				{
					if (obj is Recipe)
						QueuedRecipeModifications.Add(new DatabaseModification<Recipe>(type, obj as Recipe));
					else if (obj is Menu)
						QueuedMenuModifications.Add(new DatabaseModification<Menu>(type, obj as Menu));
					else if (obj is CookingSchedule)
						QueuedCookingScheduleModifications.Add(new DatabaseModification<CookingSchedule>(type, obj as CookingSchedule));
					else if (obj is ShoppingListItem)
						QueuedShoppingListItemModifications.Add(new DatabaseModification<ShoppingListItem>(type, obj as ShoppingListItem));
					else if (obj is Tag)
						QueuedTagModifications.Add(new DatabaseModification<Tag>(type, obj as Tag));
				}
			}
			catch { }
		}


		public void BeginModificationBatch()
		{
			if (!IsInModificationBatch)
			{
				IsInModificationBatch = true;
				QueuedRecipeModifications = new List<DatabaseModification<Recipe>>();
				QueuedMenuModifications = new List<DatabaseModification<Menu>>();
				QueuedCookingScheduleModifications = new List<DatabaseModification<CookingSchedule>>();
				QueuedShoppingListItemModifications = new List<DatabaseModification<ShoppingListItem>>();
				QueuedTagModifications = new List<DatabaseModification<Tag>>();
			}
		}

		public void CommitModificationBatch()
		{
			if (IsInModificationBatch)
			{
				IsInModificationBatch = false;
				if (QueuedRecipeModifications.Count > 0 && RecipesModified != null)
					ThreadPool.QueueUserWorkItem(mods => { RecipesModified?.Invoke((List<DatabaseModification<Recipe>>)mods); }, QueuedRecipeModifications);
				if (QueuedMenuModifications.Count > 0 && MenusModified != null)
					ThreadPool.QueueUserWorkItem(mods => { MenusModified?.Invoke((List<DatabaseModification<Menu>>)mods); }, QueuedMenuModifications);
				if (QueuedCookingScheduleModifications.Count > 0 && CookingSchedulesModified != null)
					ThreadPool.QueueUserWorkItem(mods => { CookingSchedulesModified?.Invoke((List<DatabaseModification<CookingSchedule>>)mods); }, QueuedCookingScheduleModifications);
				if (QueuedShoppingListItemModifications.Count > 0 && ShoppingListItemsModified != null)
					ThreadPool.QueueUserWorkItem(mods => { ShoppingListItemsModified?.Invoke((List<DatabaseModification<ShoppingListItem>>)mods); }, QueuedShoppingListItemModifications);
				if (QueuedTagModifications.Count > 0 && TagsModified != null)
					ThreadPool.QueueUserWorkItem(mods => { TagsModified?.Invoke((List<DatabaseModification<Tag>>)mods); }, QueuedTagModifications);
			}
		}

		private static string DatabaseVersion = "2";

		public static void DeleteDbFile()
		{
			string path = Path.Combine(DbUrl, "recipes_" + DatabaseVersion + ".db");

			Instance.Close();
			_Instance = null;

			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Expected to be called on the UI thread only. Finish job of UpdateShoppingDbFile() in sync
		/// thread. Handles the file system logic for updating the ingredient db from the temp db.
		/// </summary>
		public static void UpdateShoppingDbFile()
		{
			lock (Instance)
			{
				var tempPath = Path.Combine(DbUrl, "shoppingtemp.db");
				var dbPath = Path.Combine(DbUrl, "shoppingparser.db");

				if (File.Exists(tempPath))
				{
					// detach the parser database
					if (Instance._ParserAttached)
					{
						Instance.Execute("DETACH DATABASE 'parser'");
						Instance._ParserAttached = false;
					}

					// remove the old file
					if (File.Exists(dbPath))
					{
						File.Delete(dbPath);
					}

					// move the new one
					File.Move(tempPath, dbPath);

					// reattach the parser database
					Instance.Execute(string.Format("ATTACH DATABASE '{0}' AS 'parser'", dbPath));
					Instance._ParserAttached = true;
				}
			}
		}

		private void AttachShoppingDbFile()
		{
			var dbPath = Path.Combine(DbUrl, "shoppingparser.db");
			if (File.Exists(dbPath))
			{
				Execute(string.Format("ATTACH DATABASE '{0}' AS 'parser'", dbPath));
				_ParserAttached = true;
			}
		}

		public static bool DatabaseRequiresUpdate()
		{
			var legacyDBFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/recipes_1.db";

			if (File.Exists(legacyDBFilePath))
			{
				File.Delete(legacyDBFilePath);
				return true;
			}

			var dbFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/recipes_1_5.db";

			if (File.Exists(dbFilePath))
			{
				File.Delete(dbFilePath);
				return true;
			}

			return false;
		}

		private void InitializeDatabase()
		{
			this.CreateTable<Recipe>();
			this.CreateTable<RelatedRecipe>();
			this.CreateTable<IngredientGroup>();
			this.CreateTable<Ingredient>();
			this.CreateTable<DirectionGroup>();
			this.CreateTable<Direction>();
			this.CreateTable<Menu>();
			this.CreateTable<MenuRecipe>();
			this.CreateTable<CookingSchedule>();
			this.CreateTable<Tag>();
			this.CreateTable<ItemTag>();
			this.CreateTable<ShoppingListAisle>();
			this.CreateTable<ShoppingListAisleItem>();
			this.CreateTable<ShoppingList>();
			this.CreateTable<ShoppingListItem>();

			// and attach the shared ingredient db file
			AttachShoppingDbFile();
		}

		#region Recipe

		public int GetRecipeCount()
		{
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				c.CommandText = string.Format("SELECT COUNT(Id) FROM Recipe WHERE DeletedLocally = 0");
				return c.ExecuteScalar<int>();
			}
		}

		public int GetRecipeCount(bool favoritesOnly)
		{
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				c.CommandText = string.Format("SELECT COUNT(Id) FROM Recipe WHERE DeletedLocally = 0{0}",
					favoritesOnly ? " AND Favorite = 1" : "");
				return c.ExecuteScalar<int>();
			}
		}

		public int GetRecipeCount(bool favoritesOnly, Tag[] tagFilter, string[] sourceFilter)
		{
			lock (Instance)
			{
				string favFilter = favoritesOnly ? " AND Favorite = 1" : string.Empty;
				string tagTable = string.Empty;
				string tagFilterText = string.Empty;
				if (tagFilter != null && tagFilter.Length > 0)
				{
					tagTable = " JOIN ItemTag it ON r.Id = it.RecipeId JOIN Tag t ON it.TagId = t.Id";
					tagFilterText += " AND t.Id IN (";
					for (int i = 0; i < tagFilter.Length; i++)
					{
						if (i > 0)
							tagFilterText += ",";
						tagFilterText += tagFilter[i].Id;
					}
					tagFilterText += ")";
				}
				string sourceFilterText = string.Empty;
				if (sourceFilter != null && sourceFilter.Length > 0)
				{
					sourceFilterText = " AND Source IN (";
					for (int i = 0; i < sourceFilter.Length; i++)
					{
						if (i > 0)
							sourceFilterText += ",";
						sourceFilterText += "?";
					}
					sourceFilterText += ")";
				}

				var c = new SQLite.SQLiteCommand(this);
				c.CommandText = string.Format(
					"SELECT COUNT(DISTINCT r.Id) FROM Recipe r{0} WHERE DeletedLocally = 0{1}{2}{3}",
					tagTable, favFilter, tagFilterText, sourceFilterText);
				if (sourceFilter != null)
				{
					for (int i = 0; i < sourceFilter.Length; i++)
					{
						c.Bind(sourceFilter[i]);
					}
				}
				return c.ExecuteScalar<int>();
			}
		}

		public List<Recipe> GetAllRecipes()
		{
			lock (Instance)
			{
				return this.Table<Recipe>().OrderBy(r => r.Title).ToList();
			}
		}

		public List<Recipe> GetRecipesPaged(int skip, int take)
		{
			lock (Instance)
			{
				return
					this.Table<Recipe>().OrderBy(r => r.Title).Skip(skip).Take(take).ToList();
			}
		}

		public Recipe GetRecipeById(int id)
		{
			lock (Instance)
			{
				return
					this.Table<Recipe>().Where(r => r.Id == id).SingleOrDefault();
			}
		}

		public Recipe GetRecipeByRemoteId(int remoteId)
		{
			lock (Instance)
			{
				return
					this.Table<Recipe>().Where(r => r.RemoteId == remoteId).SingleOrDefault();
			}
		}

		public List<Recipe> GetRecipesByRemoteIds(int[] remoteIds)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < remoteIds.Length; i++)
			{
				if (i > 0)
					sb.Append(",");
				sb.Append(remoteIds[i]);
			}
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM Recipe WHERE RemoteId IN ({0})", sb.ToString());
				return Query<Recipe>(query).ToList();
			}
		}

		public List<RelatedRecipe> GetRelatedRecipesByRemoteIds(int[] remoteIds)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < remoteIds.Length; i++)
			{
				if (i > 0)
					sb.Append(",");
				sb.Append(remoteIds[i]);
			}
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM RelatedRecipe WHERE RemoteId IN ({0})", sb.ToString());
				return Query<RelatedRecipe>(query).ToList();
			}
		}

		public RelatedRecipe GetRelatedRecipeById(int id)
		{
			lock (Instance)
			{
				return this.Table<RelatedRecipe>().SingleOrDefault(r => r.Id == id);
			}
		}

		public RelatedRecipe GetRelatedRecipeByRemoteId(int id)
		{
			lock (Instance)
			{
				return this.Table<RelatedRecipe>().SingleOrDefault(r => r.RemoteId == id);
			}
		}

		public List<Recipe> GetMostRecentRecipes(int count)
		{
			lock (Instance)
			{
				return
					this.Table<Recipe>().Where(r => r.DeletedLocally == false).OrderByDescending(r => r.Created).Take(count).ToList();
			}
		}

		public void DeleteRecipe(Recipe recipe)
		{
			lock (Instance)
			{
				BeginModificationBatch();
				// clean up shopping list items
				foreach (var item in recipe.ShoppingListItems)
				{
					item.RecipeClientId = -1;
					var ing = item.Ingredient;
					if (ing != null)
					{
						item.ManualParserIngredientVariationId = ing.ParserIngredientVariationId;
						item.ManualParserMeasurementId = ing.ParserMeasurementId;
					}
					item.IngredientClientId = -1;
					item.ModifiedLocally = true;
					Update(item);
				}
				CommitModificationBatch();

				BeginModificationBatch();
				BeginTransaction();
				// clean up ingredients
				foreach (var ig in recipe.IngredientGroups)
				{
					foreach (var ing in ig.Ingredients)
						Delete(ing);
					Delete(ig);
				}
				Commit();

				// clean up directions
				BeginTransaction();
				foreach (var dg in recipe.DirectionGroups)
				{
					foreach (var d in dg.Directions)
						Delete(d);
					Delete(dg);
				}
				Commit();

				// clean up item tags, schedules, menus
				BeginTransaction();
				foreach (var t in recipe.Tags)
					Delete(t);
				foreach (var s in recipe.Schedules)
					Delete(s);
				foreach (var m in recipe.Menus)
					Delete(m);
				Commit();

				if (recipe.RemoteId <= 0)
				{
					Delete(recipe);
				}
				else
				{
					recipe.DeletedLocally = true;
					recipe.ModifiedLocally = true;
					Update(recipe);
				}

				CleanupTags();
				CommitModificationBatch();
			}
		}

		public void DeleteMenu(Menu menu)
		{
			lock (Instance)
			{
				BeginModificationBatch();
				// clean up MenuRecipe entries
				BeginTransaction();
				foreach (var mr in menu.MenuRecipes)
					Delete(mr);

				// cook schedules and tags
				foreach (var s in menu.Schedules)
					Delete(s);
				foreach (var t in menu.Tags)
					Delete(t);

				Commit();

				if (menu.RemoteId <= 0)
				{
					Delete(menu);
				}
				else
				{
					menu.DeletedLocally = true;
					menu.ModifiedLocally = true;
					Update(menu);
				}

				CleanupTags();
				CommitModificationBatch();
			}
		}

		#endregion Recipe

		#region Menu

		public Menu GetMenuById(int id)
		{
			lock (Instance)
			{
				return
					this.Table<Menu>().Where(m => m.Id == id).SingleOrDefault();
			}
		}

		public Menu GetMenuByRemoteId(int remoteId)
		{
			lock (Instance)
			{
				return
					this.Table<Menu>().Where(m => m.RemoteId == remoteId).SingleOrDefault();
			}
		}

		public MenuRecipe GetMenuRecipeByRecipeId(int menuId, int recipeId)
		{
			lock (Instance)
			{
				return
					this.Table<MenuRecipe>().Where(m => m.MenuId == menuId && m.RecipeId == recipeId).SingleOrDefault();
			}
		}

		#endregion Menu

		#region CookingSchedule

		public int GetCookingScheduleCount()
		{
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				c.CommandText = string.Format("SELECT COUNT(Id) FROM CookingSchedule WHERE Deleted = 0");
				return c.ExecuteScalar<int>();
			}
		}

		public CookingSchedule GetCookingScheduleById(int id)
		{
			lock (Instance)
			{
				return
					this.Table<CookingSchedule>().Where(s => s.Id == id).SingleOrDefault();
			}
		}

		public CookingSchedule GetCookingScheduleByRemoteId(int remoteId)
		{
			lock (Instance)
			{
				return
					this.Table<CookingSchedule>().Where(s => s.RemoteId == remoteId).SingleOrDefault();
			}
		}

		public List<CookingSchedule> GetCookingSchedulesForRange(DateTime start, DateTime end)
		{
			lock (Instance)
			{
				return
					this.Table<CookingSchedule>().Where(c => c.Date >= start.Date && c.Date <= end.Date && c.Deleted == false).ToList();
			}
		}

		public bool HasCookingSchedulesForDay(DateTime date)
		{
			lock (Instance)
			{
				return
					this.Table<CookingSchedule>().Where(c => c.Date == date.Date && c.Deleted == false).Count() > 0;
			}
		}

		
		#endregion CookingSchedule

		#region Tag

		public Tag GetTagByRemoteId(int remoteId)
		{
			lock (Instance)
			{
				return
					this.Table<Tag>().Where(t => t.RemoteId == remoteId).SingleOrDefault();
			}
		}

		public List<Tag> GetTagsByRemoteId(List<int> remoteIds)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < remoteIds.Count; i++)
			{
				if (i > 0)
					sb.Append(",");
				sb.Append(remoteIds[i]);
			}
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM Tag WHERE RemoteId IN ({0})", sb.ToString());
				return Query<Tag>(query).ToList();
			}
		}

		/// <summary>
		/// Sync existing tags for a recipe with the new tags list.
		/// </summary>
		/// <param name="r">the recipe to update</param>
		/// <param name="tags">the new tags</param>
		public void UpdateRecipeTags(Recipe r, List<Tag> tags)
		{
			lock (Instance)
			{
				// Get the current item tags
				var currentItemTags = GetItemTagsForRecipe(r.Id, tags);

				// add the new item tages
				foreach (var t in tags)
				{
					var it = currentItemTags.SingleOrDefault(T => T.TagId == t.Id);
					if (it == null)
					{
						it = new ItemTag();
						it.RecipeId = r.Id;
						it.TagId = t.Id;
						Insert(it);
					}
				}
				foreach (var it in r.Tags)
				{
					if (tags.SingleOrDefault(t => t.Id == it.TagId) == null)
					{
						Delete(it);
					}
				}
			}
		}

		/// <summary>
		/// Sync existing tags for a menu with the new tags list.
		/// </summary>
		/// <param name="m">the menu to update</param>
		/// <param name="tags">the new tags</param>
		public void UpdateMenuTags(Menu m, List<Tag> tags)
		{
			lock (Instance)
			{
				// Get the current item tags
				var currentItemTags = GetItemTagsForMenu(m.Id, tags);

				// add the new item tages
				foreach (var t in tags)
				{
					var it = currentItemTags.SingleOrDefault(T => T.TagId == t.Id);
					if (it == null)
					{
						it = new ItemTag();
						it.MenuId = m.Id;
						it.TagId = t.Id;
						Insert(it);
					}
				}
				foreach (var it in m.Tags)
				{
					if (tags.SingleOrDefault(t => t.Id == it.TagId) == null)
					{
						Delete(it);
					}
				}
			}
		}

		public ItemTag GetItemTagByRecipeId(int tagId, int recipeId)
		{
			lock (Instance)
			{
				return
					this.Table<ItemTag>().Where(i => i.TagId == tagId && i.RecipeId == recipeId).SingleOrDefault();
			}
		}

		public ItemTag GetItemTagByMenuId(int tagId, int menuId)
		{
			lock (Instance)
			{
				return
					this.Table<ItemTag>().Where(i => i.TagId == tagId && i.MenuId == menuId).SingleOrDefault();
			}
		}

		public List<ItemTag> GetItemTagsForRecipe(int recipeId, List<Tag> tags)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < tags.Count; i++)
			{
				if (i > 0)
					sb.Append(",");
				sb.Append(tags[i].Id);
			}
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM ItemTag WHERE RecipeId = {0} AND TagId IN ({1})", recipeId, sb.ToString());
				return Query<ItemTag>(query).ToList();
			}
		}

		public List<ItemTag> GetItemTagsForMenu(int menuId, List<Tag> tags)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < tags.Count; i++)
			{
				if (i > 0)
					sb.Append(",");
				sb.Append(tags[i].Id);
			}
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM ItemTag WHERE MenuId = {0} AND TagId IN ({1})", menuId, sb.ToString());
				return Query<ItemTag>(query).ToList();
			}
		}
		
		#endregion Tag

		#region Search

		/// <summary>
		/// For testing only. Wipes the database of all data
		/// </summary>
		public void WipeDatabase()
		{
			lock (Instance)
			{
				var comm = new SQLite.SQLiteCommand(this);
				comm.CommandText = "DELETE FROM Recipe";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM IngredientGroup";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM Ingredient";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM DirectionGroup";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM Direction";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM Menu";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM MenuRecipe";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM CookingSchedule";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM ItemTag";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM Tag";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM ShoppingListAisle";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM ShoppingListAisleItem";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM ShoppingListItem";
				comm.ExecuteNonQuery();
				comm.CommandText = "DELETE FROM ShoppingList";
				comm.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Gets the number of recipes whose title matches the search string.
		/// </summary>
		/// <returns>The count of recipes for the search string.</returns>
		public int GetRecipeCountForSearch(string text)
		{
			lock (Instance)
			{
				SQLite.SQLiteCommand comm = new SQLite.SQLiteCommand(this);
				comm.CommandText = "SELECT COUNT(Id) FROM Recipe WHERE NormalizedTitle LIKE ? AND DeletedLocally = 0";
				comm.Bind("%" + text + "%");
				return comm.ExecuteScalar<int>();
			}
		}

		/// <summary>
		/// Search recipes by title.
		/// </summary>
		/// <returns>The recipes.</returns>
		/// <param name="text">Text.</param>
		/// <param name="limit">Limit.</param>
		public List<SearchResultItem> SearchRecipes(string text, int limit)
		{
			lock (Instance)
			{
				var retVal = new List<SearchResultItem>();
				var results = Query<Recipe>(string.Format("select * from Recipe where DeletedLocally = 0 AND NormalizedTitle LIKE ? LIMIT {0}", limit), "%" + text + "%");
				foreach (var r in results)
				{
					var sri = new SearchResultItem();
					sri.ItemType = SearchItemType.Recipe;
					sri.ItemId = r.Id;
					sri.Text = r.Title;
					sri.ImageUrl = r.ImageUrl;
					retVal.Add(sri);
				}

				if (retVal.Count < limit)
				{
					// Include matching ingredients
					foreach (var isi in SearchRecipeIngredients(0, limit - retVal.Count, text))
					{
						if (retVal.Count(r => r.ItemId == isi.RecipeId) == 0)
						{
							var sri = new SearchResultItem();
							sri.ItemType = SearchItemType.Recipe;
							sri.ItemId = isi.RecipeId;
							sri.Text = isi.RecipeTitle;
							sri.ImageUrl = isi.RecipeImageUrl;
							retVal.Add(sri);
						}
					}
				}

				return retVal;
			}
		}

		/// <summary>
		/// Search recipes, ignoring odd characters.
		/// </summary>
		/// <returns>The recipes normalized.</returns>
		/// <param name="text">Text.</param>
		/// <param name="limit">Limit.</param>
		public List<SearchResultItem> SearchRecipesNormalized(string text, int limit)
		{
			lock (Instance)
			{
				var retVal = new List<SearchResultItem>();
				try
				{
					string normalized = Tornelio.Shared.Utility.NormalizeForDevice(text);
					var results = 
						this.Table<Recipe>().Where(r => r.DeletedLocally == false && r.NormalizedTitle.ToLower().Contains(normalized)).Take(50);
					foreach (var r in results)
					{
						var sri = new SearchResultItem();
						sri.ItemType = SearchItemType.Recipe;
						sri.ItemId = r.Id;
						sri.Text = r.Title;
						sri.ImageUrl = r.ImageUrl;
						retVal.Add(sri);
					}
				}
				catch
				{
					Tornelio.Shared.Utility.Log("trapped error in searching");
				}

				return retVal;
			}
		}

		/// <summary>
		/// Search recipes, ignoring odd characters.
		/// </summary>
		/// <returns>The recipes normalized.</returns>
		/// <param name="index">Index.</param>
		/// <param name="count">Count.</param>
		/// <param name="text">Text.</param>
		public List<RecipeSearchItem> SearchRecipesNormalized(int index, int count, string text)
		{
			lock (Instance)
			{
				return
					Query<RecipeSearchItem>(string.Format("SELECT Id, Title, Source, ImageUrl FROM Recipe WHERE DeletedLocally = 0 AND NormalizedTitle LIKE ? LIMIT {0} OFFSET {1}", count, index), "%" + text + "%");
			}
		}

		/// <summary>
		/// Search recipes, ignoring odd characters.
		/// </summary>
		/// <returns>The recipes normalized.</returns>
		/// <param name="index">Index.</param>
		/// <param name="count">Count.</param>
		/// <param name="text">Text.</param>
		public List<Recipe> SearchRecipesNormalizedEx(int index, int count, string text)
		{
			lock (Instance)
			{
				return
					Query<Recipe>(string.Format("SELECT * FROM Recipe WHERE DeletedLocally = 0 AND NormalizedTitle LIKE ? LIMIT {0} OFFSET {1}", count, index), "%" + text + "%");
			}
		}

		/// <summary>
		/// Search recipes ingredients.
		/// </summary>
		/// <returns>The recipe ingredients.</returns>
		/// <param name="index">Index.</param>
		/// <param name="count">Count.</param>
		/// <param name="text">Text.</param>
		public List<IngredientSearchItem> SearchRecipeIngredients(int index, int count, string text)
		{
			lock (Instance)
			{
				return
					Query<IngredientSearchItem>(string.Format ("SELECT r.Id AS RecipeId, r.Source AS RecipeSource, r.Title AS RecipeTitle, r.ImageUrl AS RecipeImageUrl, i.Quantity AS IngredientQuantity, i.Text AS IngredientText, COUNT( r.Id ) AS HitCount FROM Ingredient i JOIN IngredientGroup ig ON ig.Id = i.GroupId JOIN Recipe r ON r.Id = ig.RecipeId WHERE i.Text LIKE ? AND r.DeletedLocally = 0 GROUP BY r.Id ORDER BY r.Title LIMIT {0} OFFSET {1}", count, index), "%" + text + "%");
			}
		}

		public int SearchRecipeIngredientsCount(string text)
		{
			lock (Instance)
			{
				SQLite.SQLiteCommand comm = new SQLite.SQLiteCommand(this);
				comm.CommandText = "SELECT COUNT(*) FROM ( SELECT r.Id FROM Ingredient i JOIN IngredientGroup ig ON ig.Id = i.GroupId JOIN Recipe r ON r.Id = ig.RecipeId WHERE i.Text LIKE ? AND r.DeletedLocally = 0 GROUP BY r.Id )";
				comm.Bind("%" + text + "%");
				return comm.ExecuteScalar<int>();
			}
		}

		/// <summary>
		/// Search menus by title.
		/// </summary>
		/// <returns>The menus.</returns>
		/// <param name="text">Text.</param>
		/// <param name="limit">Limit.</param>
		public List<SearchResultItem> SearchMenus(string text, int limit)
		{
			lock (Instance)
			{
				var retVal = new List<SearchResultItem>();
				var results = Query<Menu>(string.Format("select * from Menu where DeletedLocally = 0 AND NormalizedTitle LIKE '%{0}%' LIMIT {1}", Clean(text), limit));
				foreach (var m in results)
				{
					var sri = new SearchResultItem();
					sri.ItemType = SearchItemType.Menu;
					sri.ItemId = m.Id;
					sri.Text = m.Title;
					retVal.Add(sri);
				}
				return retVal;
			}
		}

		/// <summary>
		/// Search tags.
		/// </summary>
		/// <returns>The tags.</returns>
		/// <param name="text">Text.</param>
		/// <param name="limit">Limit.</param>
		public List<SearchResultItem> SearchTags(string text, int limit)
		{
			lock (Instance)
			{
				var retVal = new List<SearchResultItem>();
				var results = Query<Tag>(string.Format("select * from Tag where Text LIKE '%{0}%' LIMIT {1}", Clean(text), limit));
				foreach (var t in results)
				{
					var sri = new SearchResultItem();
					sri.ItemType = SearchItemType.Tag;
					sri.ItemId = t.Id;
					sri.Text = t.Text;
					retVal.Add(sri);
				}
				return retVal;
			}
		}

		/// <summary>
		/// Determines if there are any results for the string given.
		/// </summary>
		/// <returns><c>true</c> if results are found, otherwise <c>false</c>.</returns>
		/// <param name="text">Text.</param>
		public bool HasSearchResults(string text)
		{
			lock (Instance)
			{
				int r = new SQLite.SQLiteCommand(this) { CommandText = string.Format("SELECT COUNT(*) FROM Recipe WHERE DeletedLocally = 0 AND NormalizedTitle LIKE '%{0}%' LIMIT 10", Clean(text)) }.ExecuteScalar<int>();
				int m = new SQLite.SQLiteCommand(this) { CommandText = string.Format("SELECT COUNT(*) FROM Menu WHERE DeletedLocally = 0 AND NormalizedTitle LIKE '%{0}%' LIMIT 10", Clean(text)) }.ExecuteScalar<int>();
				return r > 0 || m > 0;
			}
		}
		#endregion Search

		#region Planner

		/// <summary>
		/// Get the schedule for a given day.
		/// </summary>
		/// <returns>The schedule for day.</returns>
		/// <param name="day">Day.</param>
		public List<CookingSchedule> GetScheduleForDay(DateTime day)
		{
			lock (Instance)
			{
				return
					this.Table<CookingSchedule>()
						.Where(s => s.Date == day.Date && s.Deleted == false)
						.OrderBy(s => s.DisplayOrder).ToList();
			}
		}

		/// <summary>
		/// Get the schedule for a given day, grouped by the meal.
		/// </summary>
		/// <returns>The schedule grouped by day.</returns>
		/// <param name="day">Day.</param>
		public Dictionary<MealType, List<CookingSchedule>> GetGroupedScheduleForDay(DateTime day)
		{
			lock (Instance)
			{
				
				var schedule = GetScheduleForDay(day);
				var retVal = new Dictionary<MealType, List<CookingSchedule>>();

				var breakfast = schedule.Where(cs => cs.Meal == MealType.Breakfast).OrderBy(cs => cs.DisplayOrder).ToList();
				retVal.Add(MealType.Breakfast, breakfast);

				var lunch = schedule.Where(cs => cs.Meal == MealType.Lunch).OrderBy(cs => cs.DisplayOrder).ToList();
				retVal.Add(MealType.Lunch, lunch);

				var dinner = schedule.Where(cs => cs.Meal == MealType.Dinner).OrderBy(cs => cs.DisplayOrder).ToList();
				retVal.Add(MealType.Dinner, dinner);

				return retVal;
			}
		}

		public Dictionary<DateTime, Dictionary<MealType, List<CookingSchedule>>> GetGroupedScheduleForDays(DateTime start, int days)
		{
			var retVal = new Dictionary<DateTime, Dictionary<MealType, List<CookingSchedule>>>();
			for (int i = 0; i < days; i++)
			{
				var day = start.AddDays(i).Date;
				retVal.Add(day, GetGroupedScheduleForDay(day));
			}

			return retVal;
		}

		/// <summary>
		/// Returns a list of found planner suggestions (inputs) based on the given text.
		/// </summary>
		/// <returns>The planner suggestions.</returns>
		/// <param name="text">Text.</param>
		public List<PlannerSuggestionItem> GetPlannerSuggestions(string text)
		{
			var items = new List<PlannerSuggestionItem>();
			lock (Instance)
			{
				var recipeResults = Query<PlannerSuggestionItem>("SELECT Id AS RecipeId, Title AS Text FROM Recipe WHERE NormalizedTitle LIKE ? LIMIT 20", "%" + text + "%");
				items.AddRange(recipeResults);
				var planResults = Query<PlannerSuggestionItem>("SELECT DISTINCT( Text ) FROM CookingSchedule WHERE Text LIKE ? LIMIT 20", "%" + text + "%");
				items.AddRange(planResults);
			}
			return items.OrderBy(i => i.Text).ToList();
		}

		/// <summary>
		/// Get the number of schedules for each day, grouped by meal type, for the given dates.
		/// </summary>
		/// <param name="dates">array of dates to get schedules for. Time will be dropped.</param>
		/// <returns>a list of CookingScheduleSummary objects. Only dates with schedules will have entries.</returns>
		public List<CookingScheduleSummary> GetScheduleSummaryForDays(DateTime[] dates)
		{
			if (dates != null && dates.Length > 0)
			{
				var dateText = new StringBuilder();
				for (int i = 0; i < dates.Length; i++)
				{
					if (i > 0)
						dateText.Append(",");
					dateText.AppendFormat("'{0}'", dates[i].Date.ToString("yyyy-MM-dd HH:mm:ss"));
				}

				lock (Instance)
				{

					var commText = string.Format("SELECT cs.Date, m.Meal, m.Count FROM CookingSchedule cs INNER JOIN ( SELECT Date, Meal, COUNT(Meal) AS [Count] FROM CookingSchedule WHERE Deleted = 0 AND Date IN ({0}) GROUP BY Meal, Date ) m ON cs.Date = m.Date GROUP BY cs.Date, m.Meal, m.Count", dateText.ToString());
					var result = Query<CookingScheduleSummary>(commText);

					return result;
				}
			}
			else
			{
				return null;
			}
		}

		#endregion Planner

		#region UI List

		/// <summary>
		/// Get the item count for the given search.
		/// </summary>
		/// <returns>The item count for the search</returns>
		/// <param name="letter">Letter.</param>
		public int GetItemCountForLetter(string letter, bool favoritesOnly, Tag[] tagFilter, string[] sourceFilter)
		{
			lock (Instance)
			{
				var comm = new SQLite.SQLiteCommand(this);
				string favFilter = favoritesOnly ? " AND Favorite = 1" : string.Empty;
				string tagTable = string.Empty;
				string tagFilterText = string.Empty;
				if (tagFilter != null && tagFilter.Length > 0)
				{
					tagTable = " JOIN ItemTag it ON r.Id = it.RecipeId JOIN Tag t ON it.TagId = t.Id";
					tagFilterText += " AND t.Id IN (";
					for (int i = 0; i < tagFilter.Length; i++)
					{
						if (i > 0)
							tagFilterText += ",";
						tagFilterText += tagFilter[i].Id;
					}
					tagFilterText += ")";
				}
				string sourceFilterText = string.Empty;
				if (sourceFilter != null && sourceFilter.Length > 0)
				{
					sourceFilterText = " AND Source IN (";
					for (int i = 0; i < sourceFilter.Length; i++)
					{
						if (i > 0)
							sourceFilterText += ",";
						sourceFilterText += "?";
					}
					sourceFilterText += ")";
				}

				if (letter == "#")
					comm.CommandText = string.Format("SELECT COUNT(DISTINCT r.Id) FROM Recipe r{0} WHERE DeletedLocally = 0 AND FirstCharNonAlphabetical = 1{1}{2}{3}", tagTable, favFilter, tagFilterText, sourceFilterText);
				else
				{
					comm.CommandText = string.Format("SELECT COUNT(DISTINCT r.Id) FROM Recipe r{0} WHERE DeletedLocally = 0 AND NormalizedTitle LIKE ?{1}{2}{3}", tagTable, favFilter, tagFilterText, sourceFilterText);
					comm.Bind(letter + "%");
				}
				if (sourceFilter != null)
				{
					for (int i = 0; i < sourceFilter.Length; i++)
					{
						comm.Bind(sourceFilter[i]);
					}
				}
				return comm.ExecuteScalar<int>();
			}
		}

		/// <summary>
		/// Get recipes that start with a given letter.
		/// </summary>
		/// <returns>The recipes for letter.</returns>
		/// <param name="letter">Letter.</param>
		/// <param name="sort">Sort.</param>
		/// <param name="ascending">If set to <c>true</c> ascending.</param>
		public List<Recipe> GetRecipesForLetter(string letter, RecipeListSort sort, bool ascending, bool favoritesOnly, Tag[] tagFilter, string[] sourceFilter)
		{
			lock (Instance)
			{
				var s = sort == RecipeListSort.Alphabetical ? "NormalizedTitle" : "LastModified";
				string query = string.Empty;
				string favFilter = favoritesOnly ? " AND Favorite = 1" : string.Empty;
				string tagTable = string.Empty;
				string tagFilterText = string.Empty;
				if (tagFilter != null && tagFilter.Length > 0)
				{
					tagTable = " JOIN ItemTag it ON r.Id = it.RecipeId JOIN Tag t ON it.TagId = t.Id";
					tagFilterText += " AND t.Id IN (";
					for (int i = 0; i < tagFilter.Length; i++)
					{
						if (i > 0)
							tagFilterText += ",";
						tagFilterText += tagFilter[i].Id;
					}
					tagFilterText += ")";
				}
				string sourceFilterText = string.Empty;
				if (sourceFilter != null && sourceFilter.Length > 0)
				{
					sourceFilterText = " AND Source IN (";
					for (int i = 0; i < sourceFilter.Length; i++)
					{
						if (i > 0)
							sourceFilterText += ",";
						sourceFilterText += "?";
					}
					sourceFilterText += ")";
				}

				var args = new List<object>();
				if (letter == "#")
				{
					query = string.Format("SELECT DISTINCT r.* FROM Recipe r{0} WHERE r.DeletedLocally = 0 AND FirstCharNonAlphabetical = 1{1}{2}{3} ORDER BY {4}{5}", tagTable, favFilter, tagFilterText, sourceFilterText, s, ascending ? "" : " desc");
				}
				else
				{
					query = string.Format("SELECT DISTINCT r.* FROM Recipe r{0} WHERE r.DeletedLocally = 0 AND NormalizedTitle LIKE ?{1}{2}{3} ORDER BY {4}{5}", tagTable, favFilter, tagFilterText, sourceFilterText, s, ascending ? "" : " desc");
					args.Add(letter + "%");
				}
				if (sourceFilter != null)
					args.AddRange(sourceFilter);
				return Query<Recipe>(query, args.ToArray()).ToList();
			}
		}


		/// <summary>
		/// Get a list of recipes order by date, index may be passed as first index to load.
		/// </summary>
		/// <returns>The recipe list by date.</returns>
		/// <param name="index">Index.</param>
		public Recipe[] GetRecipeListByDate(int index, bool ascending, bool favoritesOnly, Tag[] tagFilter, string[] sourceFilter)
		{
			lock (Instance)
			{
				var query = string.Empty;
				String favFilter = favoritesOnly ? " AND Favorite = 1" : string.Empty;
				string tagTable = string.Empty;
				string tagFilterText = string.Empty;
				if (tagFilter != null && tagFilter.Length > 0)
				{
					tagTable = " JOIN ItemTag it ON r.Id = it.RecipeId JOIN Tag t ON it.TagId = t.Id";
					tagFilterText += " AND t.Id IN (";
					for (int i = 0; i < tagFilter.Length; i++)
					{
						if (i > 0)
							tagFilterText += ",";
						tagFilterText += tagFilter[i].Id;
					}
					tagFilterText += ")";
				}
				string sourceFilterText = string.Empty;
				if (sourceFilter != null && sourceFilter.Length > 0)
				{
					sourceFilterText = " AND Source IN (";
					for (int i = 0; i < sourceFilter.Length; i++)
					{
						if (i > 0)
							sourceFilterText += ",";
						sourceFilterText += "?";
					}
					sourceFilterText += ")";
				}
				query = string.Format("SELECT DISTINCT r.* FROM Recipe r{0} WHERE r.DeletedLocally = 0{1}{2}{3} ORDER BY LastModified{4} LIMIT {5} OFFSET {6}", tagTable, favFilter, tagFilterText, sourceFilterText, ascending ? "" : " desc", 10, index);
				
				if (sourceFilter != null)
					return Query<Recipe>(query, sourceFilter).ToArray();
				else
					return Query<Recipe>(query).ToArray();
			}
		}

		/// <summary>
		/// Get a list of recipes order by title, index may be passed as first index to load.
		/// </summary>
		/// <returns>The recipe list by title.</returns>
		/// <param name="index">Index.</param>
		public Recipe[] GetRecipeListByTitle(int index, bool ascending, bool favoritesOnly, Tag[] tagFilter, string[] sourceFilter)
		{
			lock (Instance)
			{
				var query = string.Empty;
				var favFilter = favoritesOnly ? " AND Favorite = 1" : string.Empty;
				string tagTable = string.Empty;
				string tagFilterText = string.Empty;
				if (tagFilter != null && tagFilter.Length > 0)
				{
					tagTable = " JOIN ItemTag it ON r.Id = it.RecipeId JOIN Tag t ON it.TagId = t.Id";
					tagFilterText += " AND t.Id IN (";
					for (int i = 0; i < tagFilter.Length; i++)
					{
						if (i > 0)
							tagFilterText += ",";
						tagFilterText += tagFilter[i].Id;
					}
					tagFilterText += ")";
				}
				string sourceFilterText = string.Empty;
				if (sourceFilter != null && sourceFilter.Length > 0)
				{
					sourceFilterText = " AND Source IN (";
					for (int i = 0; i < sourceFilter.Length; i++)
					{
						if (i > 0)
							sourceFilterText += ",";
						sourceFilterText += "?";
					}
					sourceFilterText += ")";
				}
				query = string.Format("SELECT DISTINCT r.* FROM Recipe r{0} WHERE r.DeletedLocally = 0{1}{2}{3} ORDER BY NormalizedTitle{4} LIMIT {5} OFFSET {6}", tagTable, favFilter, tagFilterText, sourceFilterText, ascending ? "" : " desc", 10, index);
				
				if (sourceFilter != null)
					return Query<Recipe>(query, sourceFilter).ToArray();
				else
					return Query<Recipe>(query).ToArray();
			}
		}

		/// <summary>
		/// Gets the recipe sources.
		/// </summary>
		/// <returns>The recipe sources.</returns>
		public List<RecipeSource> GetRecipeSources()
		{
			lock (Instance)
			{
				return
					Query<RecipeSource>("SELECT DISTINCT(Source) AS Name FROM Recipe WHERE Source IS NOT NULL AND Source != '' AND DeletedLocally = 0 ORDER BY Source");
			}
		}

		/// <summary>
		/// Gets the count of menus.
		/// </summary>
		/// <returns>The menu count.</returns>
		public int GetMenuCount()
		{
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				c.CommandText = string.Format("SELECT COUNT(Id) FROM Menu WHERE DeletedLocally = 0");
				return c.ExecuteScalar<int>();
			}
		}

		/// <summary>
		/// Gets the count of menus, but filtered by a starting letter.
		/// </summary>
		/// <returns>The menu count for letter.</returns>
		/// <param name="letter">Letter.</param>
		public int GetMenuCountForLetter(string letter)
		{
			lock (Instance)
			{
				var comm = new SQLite.SQLiteCommand(this);
				if (letter == "#")
					comm.CommandText = "select COUNT(Id) FROM Menu WHERE FirstCharNonAlphabetical = 1 AND DeletedLocally = 0";
				else
				{
					comm.CommandText = "SELECT COUNT(Id) FROM Menu WHERE NormalizedTitle LIKE ? AND DeletedLocally = 0";
					comm.Bind(letter + "%");
				}
				return comm.ExecuteScalar<int>();
			}
		}

		/// <summary>
		/// Gets menus for a given letter.
		/// </summary>
		/// <returns>The menus for letter.</returns>
		/// <param name="letter">Letter.</param>
		/// <param name="sort">Sort.</param>
		/// <param name="ascending">If set to <c>true</c> ascending.</param>
		public List<Menu> GetMenusForLetter(string letter, MenuListSort sort, bool ascending)
		{
			lock (Instance)
			{
				var s = sort == MenuListSort.Alphabetical ? "NormalizedTitle" : "LastModified";
				var query = string.Format("SELECT * FROM Menu WHERE NormalizedTitle LIKE ? AND DeletedLocally = 0 ORDER BY {0}{1}", s, ascending ? "" : " desc");
				object[] args = { letter + "%" };
				if (letter == "#")
				{
					query = string.Format("SELECT * FROM Menu WHERE FirstCharNonAlphabetical = 1 AND DeletedLocally = 0 ORDER BY {0}{1}", s, ascending ? "" : " desc");
					args = new object[0];
				}
				return Query<Menu>(query, args).ToList();
			}
		}


		/// <summary>
		/// Gets a list of menus by date.
		/// </summary>
		/// <returns>The menu list by date.</returns>
		/// <param name="index">Index.</param>
		public Menu[] GetMenuListByDate(int index, bool ascending)
		{
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM Menu WHERE DeletedLocally = 0 ORDER BY LastModified{0} LIMIT {1} OFFSET {2}", ascending ? "" : " desc", 10, index);	
				return Query<Menu>(query).ToArray();
			}
		}

		/// <summary>
		/// Gets a list of menus by title.
		/// </summary>
		/// <returns>The menu list by title.</returns>
		/// <param name="index">Index.</param>
		public Menu[] GetMenuListByTitle(int index, bool ascending)
		{
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM Menu WHERE DeletedLocally = 0 ORDER BY NormalizedTitle{0} LIMIT {1} OFFSET {2}", ascending ? "" : " desc", 10, index);
				return Query<Menu>(query).ToArray();
			}
		}

		public List<Menu> GetAllMenus()
		{
			lock (Instance)
				return
					this.Table<Menu>().Where(m => m.DeletedLocally == false).OrderByDescending(m => m.LastModified).ToList();
		}

		#endregion UI List

		public bool AddRecipeToMenu(Recipe r, Menu m, string multiplier)
		{
			lock (Instance)
			{
				// check to see if the recipe is already part of the menu
				var menuRecipe = Table<MenuRecipe>().SingleOrDefault(mr => mr.RecipeId == r.Id && mr.MenuId == m.Id);
				if (menuRecipe == null)
				{
					menuRecipe = new MenuRecipe();
					menuRecipe.RecipeId = r.Id;
					menuRecipe.MenuId = m.Id;
					menuRecipe.DisplayOrder = GetRecipeCountForMenu(m);
					menuRecipe.Multiplier = multiplier;
					Insert(menuRecipe);
					m.ModifiedLocally = true;
					m.LastModified = DateTime.Now.ToUniversalTime();
					Update(m);
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Gets the count of recipes for a given menu.
		/// This is a LIVE recipe count, that is it
		/// will not include deleted recipes!
		/// </summary>
		/// <returns>The recipe count for menu.</returns>
		/// <param name="m">M.</param>
		private int GetRecipeCountForMenu(Menu m)
		{
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				c.CommandText = string.Format("SELECT COUNT(mr.Id) FROM MenuRecipe mr, Recipe r WHERE mr.MenuId = {0} AND mr.RecipeId = r.Id AND r.DeletedLocally = 0", m.Id);
				return c.ExecuteScalar<int>();
			}
		}

		public List<MenuRecipe> GetMenuRecipesForMenu(Menu m)
		{
			lock (Instance)
			{
				var query = string.Format("SELECT mr.* FROM MenuRecipe mr, Recipe r WHERE mr.MenuId = {0} AND mr.RecipeId = r.Id AND r.DeletedLocally = 0", m.Id);
				return Query<MenuRecipe>(query).ToList();
			}
		}

		public List<MenuRecipe> GetMenuRecipesForRecipe(Recipe r)
		{
			lock (Instance)
			{
				var query = string.Format("SELECT mr.* FROM MenuRecipe mr, Recipe r WHERE mr.RecipeId = {0} AND mr.RecipeId = r.Id AND r.DeletedLocally = 0", r.Id);
				return Query<MenuRecipe>(query).ToList();
			}
		}

		public List<Recipe> GetRecipesForMenu(Menu m)
		{
			lock (Instance)
			{
				var query = string.Format("SELECT r.* FROM MenuRecipe mr, Recipe r WHERE mr.MenuId = {0} AND mr.RecipeId = r.Id AND r.DeletedLocally = 0 ORDER BY DisplayOrder", m.Id);
				return Query<Recipe>(query).ToList();
			}
		}

		public int GetTagCount()
		{
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				c.CommandText = string.Format("SELECT COUNT(Id) FROM Tag");
				return c.ExecuteScalar<int>();
			}
		}

		public List<Tag> GetAllTags()
		{
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM Tag ORDER BY LOWER(TRIM( Text ))");
				return Query<Tag>(query).ToList();
			}
		}


		#region Sync

		public List<Recipe> GetRecipesForSync()
		{
			lock (Instance)
			{
				return
					this.Table<Recipe>().Where(r => r.ModifiedLocally == true || r.DeletedLocally == true).ToList();
			}
		}

		public int RecipeCountForSync()
		{
			lock (Instance)
			{
				return this.Table<Recipe>().Count(r => r.ModifiedLocally || r.DeletedLocally || r.RemoteId <= 0);
			}
		}

		public List<RelatedRecipe> GetRelatedRecipesForSync()
		{
			lock (Instance)
			{
				return 
					this.Table<RelatedRecipe>().Where(r => r.ModifiedLocally == true || r.DeletedLocally == true).ToList();
			}
		}

		/// <summary>
		/// Given a list of RelatedRecipes, return a list of Recipes that need to be synched
		/// in order for all the related records to sync with the server.
		/// </summary>
		/// <param name="related">A list of related recipes.</param>
		/// <returns>A list of Recipes that should be synched along with the passed in RelatedRecipes.</returns>
		public List<Recipe> GetRecipesForRelatedSync(List<RelatedRecipe> related)
		{
			List<int> recipeIds = new List<int>();
			foreach (var r in related)
			{
				if (!recipeIds.Contains(r.RecipeId))
					recipeIds.Add(r.RecipeId);
				if (!recipeIds.Contains(r.LinkedRecipeId))
					recipeIds.Add(r.LinkedRecipeId);
			}
			StringBuilder rids = new StringBuilder();
			for (int i = 0; i < recipeIds.Count; i++)
			{
				if (i > 0)
					rids.Append(",");
				rids.Append(recipeIds[i]);
			}
			lock (Instance)
			{
				var query = string.Format("SELECT * FROM Recipe WHERE Id IN ({0})", rids.ToString());
				return Query<Recipe>(query).ToList();
			}
		}

		public List<Menu> GetMenusForSync()
		{
			lock (Instance)
			{
				return
					this.Table<Menu>().Where(m => m.ModifiedLocally == true || m.DeletedLocally == true).ToList();
			}
		}

		public List<CookingSchedule> GetCookingSchedulesForSync()
		{
			lock (Instance)
			{
				return
					this.Table<CookingSchedule>().Where(cs => cs.ModifiedLocally == true).ToList();
			}
		}

		public List<ShoppingList> GetShoppingListsForSync()
		{
			lock (Instance)
			{
				return
					Table<ShoppingList>().ToList();
			}
		}

		public List<ShoppingListItem> GetShoppingListItemsForSync(List<ShoppingList> lists)
		{
			lock (Instance)
			{
				var comm = string.Format("SELECT * FROM ShoppingListItem WHERE ( DeletedLocally != 0 OR ModifiedLocally != 0 ) AND ShoppingListClientId IN ({0})", String.Join(",", lists.Select(i => i.Id)));
				return Query<ShoppingListItem>(comm);
			}
		}

		#endregion Sync

		#region CookingSchedule

		/// <summary>
		/// Creates a CookingSchedule for a recipe. If a recipe already has a entry
		/// for the given day and meal, no new entry will be made and 
		/// the function returns false.
		/// </summary>
		/// <returns><c>true</c>, if cooking schedule was created, <c>false</c> otherwise.</returns>
		/// <param name="recipe">Recipe.</param>
		/// <param name="meal">Meal.</param>
		/// <param name="multiplier">Multiplier.</param>
		/// <param name="date">Date.</param>
		public bool CreateCookingSchedule(Recipe recipe, MealType meal, string multiplier, DateTime date)
		{
			lock (Instance)
			{
				var test = Table<CookingSchedule>().Where(c => c.Date == date.Date && c.Meal == meal && c.RecipeId == recipe.Id && c.Deleted == false).SingleOrDefault();
				if (test == null)
				{
					var planner = new CookingSchedule();
					planner.ModifiedLocally = true;
					planner.RemoteId = -1;
					planner.Multiplier = multiplier;
					planner.Created = DateTime.Now;
					planner.Date = date.Date;
					planner.LastModified = DateTime.Now;
					planner.Meal = meal;
					planner.RecipeId = recipe.Id;
					planner.MenuId = -1;

					Instance.Insert(planner);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Creates a CookingSchedule for a menu. If a menu already has a entry
		/// for the given day and meal, no new entry will be made and
		/// the function returns false.
		/// </summary>
		/// <returns><c>true</c>, if cooking schedule was created, <c>false</c> otherwise.</returns>
		/// <param name="menu">Menu.</param>
		/// <param name="meal">Meal.</param>
		/// <param name="date">Date.</param>
		public bool CreateCookingSchedule(Menu menu, MealType meal, DateTime date)
		{
			lock (Instance)
			{
				var test = Table<CookingSchedule>().Where(c => c.Date == date.Date && c.Meal == meal && c.MenuId == menu.Id && c.Deleted == false).SingleOrDefault();
				if (test == null)
				{
					var planner = new CookingSchedule();
					planner.ModifiedLocally = true;
					planner.RemoteId = -1;
					planner.Created = DateTime.Now;
					planner.Date = date.Date;
					planner.LastModified = DateTime.Now;
					planner.Meal = meal;
					planner.RecipeId = -1;
					planner.MenuId = menu.Id;

					Instance.Insert(planner);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Creates a CookingSchedule for free text.
		/// </summary>
		/// <returns><c>true</c>, if cooking schedule was created, <c>false</c> otherwise.</returns>
		/// <param name="text">Text.</param>
		/// <param name="meal">Meal.</param>
		/// <param name="date">Date.</param>
		public bool CreateCookingSchedule(string text, MealType meal, DateTime date)
		{
			CookingSchedule cs = null;
			return CreateCookingSchedule(text, meal, date, out cs);
		}

		/// <summary>
		/// Creates a CookingSchedule for free text.
		/// </summary>
		/// <returns><c>true</c>, if cooking schedule was created, <c>false</c> otherwise.</returns>
		/// <param name="text">Text.</param>
		/// <param name="meal">Meal.</param>
		/// <param name="date">Date.</param>
		/// <param name="cs">the newly created CookingSchedule</param>
		public bool CreateCookingSchedule(string text, MealType meal, DateTime date, out CookingSchedule cs)
		{
			lock (Instance)
			{
				cs = new CookingSchedule();
				cs.ModifiedLocally = true;
				cs.RemoteId = -1;
				cs.Created = DateTime.Now;
				cs.Date = date.Date;
				cs.LastModified = DateTime.Now;
				cs.Meal = meal;
				cs.RecipeId = -1;
				cs.MenuId = -1;
				cs.Text = text;

				Instance.Insert(cs);
				return true;
			}
		}

		public void DeleteCookingSchedule(CookingSchedule cs)
		{
			cs.ModifiedLocally = true;
			cs.Deleted = true;
			lock (Instance)
			{
				if (cs.RemoteId == -1)
				{
					Delete(cs);
				}
				else
				{
					Update(cs);
				}
			}
		}

		#endregion CookingSchedule

		#region Cleanup

		/// <summary>
		/// Cleanups ingredient groups for a recipe. Removes all ingredient groups
		/// that are not present in the given list, and the corresponding ingredients
		/// for the group.
		/// </summary>
		/// <param name="r">the recipe</param>
		/// <param name="existingGroups">list of ingredient group remote ids that are present in the recipe</param>
		public void CleanupIngredientGroups(Recipe r, List<int> existingGroups)
		{
			lock (Instance)
			{
				if (existingGroups.Count > 0)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < existingGroups.Count; i++)
					{
						if (i > 0)
							sb.Append(",");
						sb.Append(existingGroups[i]);
					}
					var query = string.Format("SELECT i.* FROM IngredientGroup i WHERE i.RecipeId = {0} AND i.RemoteId NOT IN ({1})", r.Id, sb.ToString());
					var deleted = Query<IngredientGroup>(query).ToList();

					// now delete the ingredients and groups
					foreach (var g in deleted)
					{
						foreach (var i in g.Ingredients)
							Delete(i);
						Delete(g);
					}
				}
				else
				{
					// Delete everything
					foreach (var g in r.IngredientGroups)
					{
						foreach (var i in g.Ingredients)
							Delete(i);
						Delete(g);
					}
				}
			}
		}

		/// <summary>
		/// Returns a list of existing ingredients in the given groups.
		/// </summary>
		/// <returns>The existing ingredients.</returns>
		/// <param name="groups">Groups.</param>
		public List<Ingredient> GetExistingIngredients(List<IngredientGroup> groups)
		{
			var retVal = new List<Ingredient>();
			if (groups.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < groups.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(groups[i].Id);
				}
				lock (Instance)
				{
					var query = string.Format("SELECT i.* FROM Ingredient i WHERE i.GroupId IN ({0})", sb.ToString());
					retVal.AddRange(Query<Ingredient>(query));
				}
			}
			return retVal;
		}

		/// <summary>
		/// Cleanups ingredients in a given group.
		/// Removes all ingredients that are not present in the
		/// list of existing ingredients.
		/// </summary>
		/// <param name="ig">the ingredient group</param>
		/// <param name="existingIngredients">list of ingredient remote ids to keep</param>
		public void CleanupIngredients(IngredientGroup ig, List<int> existingIngredients)
		{
			lock (Instance)
			{
				if (existingIngredients.Count > 0)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < existingIngredients.Count; i++)
					{
						if (i > 0)
							sb.Append(",");
						sb.Append(existingIngredients[i]);
					}
					var query = string.Format("SELECT i.* FROM Ingredient i WHERE i.GroupId = {0} AND i.RemoteId NOT IN ({1})", ig.Id, sb.ToString());
					var deleted = Query<Ingredient>(query).ToList();
					// now delete the ingredients
					foreach (var i in deleted)
						Delete(i);
				}
				else
				{
					// Delete everything
					foreach (var i in ig.Ingredients)
						Delete(i);
				}
			}
		}

		/// <summary>
		/// Returns a list of existing directions in the given groups.
		/// </summary>
		/// <returns>The existing directions.</returns>
		/// <param name="groups">Groups.</param>
		public List<Direction> GetExistingDirections(List<DirectionGroup> groups)
		{
			var retVal = new List<Direction>();
			if (groups.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < groups.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(groups[i].Id);
				}

				lock (Instance)
				{
					var query = string.Format("SELECT d.* FROM Direction d WHERE d.GroupId IN ({0})", sb.ToString());
					retVal.AddRange(Query<Direction>(query));
				}
			}
			return retVal;
		}

		public void DeleteIngredientGroup(IngredientGroup grp)
		{
			lock (Instance)
			{
				var query = string.Format("DELETE FROM Ingredient WHERE GroupId = {0}", grp.Id);
				Execute(query);
				Delete(grp);
			}
		}

		public void DeleteDirectionGroup(DirectionGroup grp)
		{
			lock (Instance)
			{
				var query = string.Format("DELETE FROM Direction WHERE GroupId = {0}", grp.Id);
				Execute(query);
				Delete(grp);
			}
		}

		/// <summary>
		/// Cleanups direction groups for a recipe. Removes all direction groups
		/// that are not present in the given list, and the corresponding directions
		/// for the group.
		/// </summary>
		/// <param name="r">the recipe</param>
		/// <param name="existingGroups">list of direction group remote ids that are present in the recipe</param>
		public void CleanupDirectionGroups(Recipe r, List<int> existingGroups)
		{
			lock (Instance)
			{
				if (existingGroups.Count > 0)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < existingGroups.Count; i++)
					{
						if (i > 0)
							sb.Append(",");
						sb.Append(existingGroups[i]);
					}
					var query = string.Format("SELECT d.* FROM DirectionGroup d WHERE d.RecipeId = {0} AND d.RemoteId NOT IN ({1})", r.Id, sb.ToString());
					var deleted = Query<DirectionGroup>(query).ToList();

					// now delete the directions and groups
					foreach (var g in deleted)
					{
						foreach (var d in g.Directions)
							Delete(d);
						Delete(g);
					}
				}
				else
				{
					// Delete everything
					foreach (var g in r.DirectionGroups)
					{
						foreach (var d in g.Directions)
							Delete(d);
						Delete(g);
					}
				}
			}
		}

		/// <summary>
		/// Cleanups directions in a given group.
		/// Removes all directions that are not present in the
		/// list of existing directions.
		/// </summary>
		/// <param name="dg">the direction group</param>
		/// <param name="existingDirections">list of direction remote ids to keep</param>
		public void CleanupDirections(DirectionGroup dg, List<int> existingDirections)
		{
			lock (Instance)
			{
				if (existingDirections.Count > 0)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < existingDirections.Count; i++)
					{
						if (i > 0)
							sb.Append(",");
						sb.Append(existingDirections[i]);
					}
					var query = string.Format("SELECT d.* FROM Direction d WHERE d.GroupId = {0} AND d.RemoteId NOT IN ({1})", dg.Id, sb.ToString());
					var deleted = Query<Direction>(query).ToList();
					// now delete the directions
					foreach (var d in deleted)
						Delete(d);
				}
				else
				{
					// Delete everything
					foreach (var d in dg.Directions)
						Delete(d);
				}
			}
		}

		/// <summary>
		/// Remove tags from the database that are not related
		/// to any item (recipe, menu, etc), and cleanup duplicates.
		/// </summary>
		public bool CleanupTags()
		{
			bool didCleanup = false;

			lock (Instance)
			{
				// first, look for any remote id duplicates
				var tagsWithDups = Query<Tag>("SELECT Id, RemoteId, Text FROM ( SELECT t.*, COUNT(t.RemoteId) AS cnt FROM Tag t WHERE t.RemoteId != 0 GROUP BY RemoteId ) WHERE cnt > 1").Select(t => t.RemoteId).ToList();
				if (tagsWithDups.Count > 0)
				{
					// We found dups, so update all item tags references to use
					// the first tag in the list
					didCleanup = true;
					foreach (var tid in tagsWithDups)
					{
						var tags = Table<Tag>().Where(t => t.RemoteId == tid).ToList();

						// if there are more than 1 tag with the same id
						if (tags.Count > 1)
						{
							// update the item tags to point to the first tag
							for (int i = 1; i < tags.Count; i++)
							{
								var t = tags[i];
								BeginModificationBatch();
								BeginTransaction();
								foreach (var it in Table<ItemTag>().Where(it => it.TagId == t.Id).ToList())
								{
									// see if the item has a conflicting item tag
									if (it.RecipeId > 0)
									{
										if (Table<ItemTag>().Count(eit => eit.TagId == tags[0].Id && eit.RecipeId == it.RecipeId) == 0)
										{
											it.TagId = tags[0].Id;
											Update(it);
										}
										else
											Delete(it);
									}
									else if (it.MenuId > 0)
									{
										if (Table<ItemTag>().Count(eit => eit.TagId == tags[0].Id && eit.MenuId == it.MenuId) == 0)
										{
											it.TagId = tags[0].Id;
											Update(it);
										}
										else
											Delete(it);
									}
								}
								Delete(t);
								Commit();
								CommitModificationBatch();
							}
						}
					}
				}

				// Next, remove orphaned tags
				var query = string.Format("SELECT t.* FROM Tag t LEFT OUTER JOIN ItemTag it ON t.Id = it.TagId WHERE it.TagId IS NULL");
				var deleted = Query<Tag>(query);
				if (deleted.Count > 0)
				{
					didCleanup = true;

					// now delete the item tags
					foreach (var t in deleted)
						Delete(t);
				}
			}
			return didCleanup;
		}

		#endregion Cleanup

		#region Utility

		private string Clean(string text)
		{
			if (!String.IsNullOrEmpty(text))
				return text.Replace("'", "''");
			return String.Empty;
		}

		#endregion Utility
	}
}
