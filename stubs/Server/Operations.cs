// Replaces the app's SOAP services at www.recipesync.example/services: syncmanager5.asmx (accounts,
// and the recipes, links, menus and planner entries that devices sync), emailmanager.asmx (share
// links), errorreporter.asmx and privateserverlookup5.asmx. Each method bears the name and the
// parameters of the app's proxy method that it answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Tornelio.Api.Shopping;
using Tornelio.Shared;
using Tornelio.Shared.Services.Email;
using Tornelio.Shared.Services.PrivateServer;
using Tornelio.Shared.Services.Sync;

namespace Tornelio.Server
{
	public static class Operations
	{
		#region Accounts

		public static RegisterUserResult RegisterUserEx(string firstName, string lastName, string email, string password, string source)
		{
			var result = new RegisterUserResult { Status = RegisterUserStatus.Success };
			if (email == null || !Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
				result.Status = RegisterUserStatus.InvalidEmailAddress;
			else if (password == null || password.Length < 5)
				result.Status = RegisterUserStatus.InvalidPassword;
			else if (Store.ByEmail(email) != null)
				result.Status = RegisterUserStatus.EmailInUse;
			else
				Store.Add(email, password, firstName, lastName, source);
			return result;
		}

		public static LoginTokenResult GenerateLoginToken(string email, string password)
		{
			var account = Store.ByEmail(email);
			if (account == null)
				return new LoginTokenResult { Status = LoginTokenStatus.UnknownEmail };
			if (account.Password != password)
				return new LoginTokenResult { Status = LoginTokenStatus.IncorrectPassword };
			return new LoginTokenResult { Status = LoginTokenStatus.Success, Token = account.Token, Email = account.Email };
		}

		/// <summary>Sign-in services are not rebuilt here, so no account is paired with one.</summary>
		public static LoginTokenResult GenerateLoginTokenFB(string accessToken, DateTime tokenExpiration)
		{
			return new LoginTokenResult { Status = LoginTokenStatus.UnknownEmail };
		}

		#endregion

		#region Downloads

		public static HasUpdatesResult HasUpdates(string userToken, string recipeSyncToken, string menuSyncToken, string scheduleSyncToken)
		{
			var a = Store.ByToken(userToken);
			var result = new HasUpdatesResult
			{
				RecipeCount = a.Recipes.Count(r => r.Seq > a.Since(recipeSyncToken)),
				MenuCount = a.Menus.Count(r => r.Seq > a.Since(menuSyncToken)),
				ScheduleCount = a.Schedules.Count(r => r.Seq > a.Since(scheduleSyncToken)),
			};
			result.HasUpdates = result.RecipeCount + result.MenuCount + result.ScheduleCount > 0;
			return result;
		}

		public static GenericItemsResultOfRecipeSync RetrieveRecipes(string userToken, string syncToken, int count)
		{
			var a = Store.ByToken(userToken);
			string next;
			return new GenericItemsResultOfRecipeSync { Items = a.Page(a.Recipes, syncToken, count, out next), SynchronizationToken = next };
		}

		public static GenericItemsResultOfRelatedRecipeSync RetrieveRelatedRecipes(string userToken, string syncToken, int count)
		{
			var a = Store.ByToken(userToken);
			string next;
			return new GenericItemsResultOfRelatedRecipeSync { Items = a.Page(a.Related, syncToken, count, out next), SynchronizationToken = next };
		}

		public static GenericItemsResultOfMenuSync RetrieveMenus(string userToken, string syncToken, int count)
		{
			var a = Store.ByToken(userToken);
			string next;
			return new GenericItemsResultOfMenuSync { Items = a.Page(a.Menus, syncToken, count, out next), SynchronizationToken = next };
		}

		public static GenericItemsResultOfCookingScheduleSync RetrieveSchedule(string userToken, string syncToken, int count)
		{
			var a = Store.ByToken(userToken);
			string next;
			return new GenericItemsResultOfCookingScheduleSync { Items = a.Page(a.Schedules, syncToken, count, out next), SynchronizationToken = next };
		}

		#endregion

		#region Uploads

		/// <summary>
		/// Creates, replaces (children included: those sent are all there are) or deletes each
		/// recipe, and answers with the recipe sent and the server's ids of it and its children.
		/// </summary>
		public static BulkModifyRecipeResult ModifyRecipes(string userToken, RecipeSync[] items)
		{
			var a = Store.ByToken(userToken);
			var results = new List<ModifyRecipeResult>();
			foreach (var recipe in items ?? new RecipeSync[0])
			{
				var row = Live(a.Recipes, recipe.ServerId, r => r.Delete);
				if (recipe.Delete)
				{
					if (row != null)
						DeleteRecipe(a, row);
					results.Add(new ModifyRecipeResult { Success = true, Recipe = new RecipeSync { ClientId = recipe.ClientId, ServerId = recipe.ServerId, Delete = true } });
					continue;
				}

				var old = row == null ? new RecipeSync() : row.Item;
				var ids = new HashSet<int?>(ChildIds(old));
				Func<int?, int?> keep = id => id > 0 && ids.Contains(id) ? id : Store.NewId();
				recipe.Ingredients = recipe.Ingredients ?? new IngredientSyncGroup[0];
				recipe.Directions = recipe.Directions ?? new DirectionSyncGroup[0];
				foreach (var g in recipe.Ingredients)
				{
					g.ServerId = keep(g.ServerId);
					g.Ingredients = g.Ingredients ?? new IngredientSync[0];
					foreach (var i in g.Ingredients)
						i.ServerId = keep(i.ServerId);
				}
				foreach (var g in recipe.Directions)
				{
					g.ServerId = keep(g.ServerId);
					g.Directions = g.Directions ?? new DirectionSync[0];
					foreach (var d in g.Directions)
						d.ServerId = keep(d.ServerId);
				}
				var gone = ids.Except(ChildIds(recipe)).ToList();
				Unlink(a, i => gone.Contains(i.IngredientServerId), i => i.IngredientServerId = null);

				recipe.Tags = Tags(a, recipe.Tags);
				recipe.IsNew = false;
				recipe.ServerId = row == null ? Store.NewId() : old.ServerId;
				recipe.ServerCreated = row == null ? DateTime.UtcNow : old.ServerCreated;
				recipe.ServerLastModified = DateTime.UtcNow;
				recipe.ImageUrl = old.ImageUrl;
				recipe.NormalizedTitle = Utility.NormalizeForDevice(recipe.Title ?? "");
				Put(a, a.Recipes, row, recipe);
				results.Add(new ModifyRecipeResult { Success = true, Recipe = recipe });
			}
			Store.Save(a);
			return new BulkModifyRecipeResult { Results = results.ToArray() };
		}

		/// <summary>Keeps the JPEG of a synced recipe and answers with the address it is served at.</summary>
		public static string UploadImageForRecipe(string userToken, int recipeId, byte[] data)
		{
			var a = Store.ByToken(userToken);
			var row = Live(a.Recipes, recipeId, r => r.Delete);
			if (row == null)
				throw new ArgumentException("Unknown recipe " + recipeId);
			string name;
			using (var sha = SHA1.Create())
				name = recipeId + "-" + BitConverter.ToString(sha.ComputeHash(data), 0, 4).Replace("-", "").ToLowerInvariant() + ".jpg";
			Directory.CreateDirectory(Path.Combine(a.Folder, "images"));
			File.WriteAllBytes(Path.Combine(a.Folder, "images", name), data);
			row.Item.ImageUrl = Program.Base + "/img/" + a.Id + "/" + name;
			a.Touch(row);
			Store.Save(a);
			return row.Item.ImageUrl;
		}

		/// <summary>A link to a recipe that is gone, or not yet here, is answered as deleted.</summary>
		public static BulkModifyItemResult ModifyRelatedRecipes(string userToken, RelatedRecipeSync[] items)
		{
			var a = Store.ByToken(userToken);
			var results = new List<ModifyItemResult>();
			foreach (var link in items ?? new RelatedRecipeSync[0])
			{
				var row = Live(a.Related, link.ServerId, r => r.Delete);
				var recipe = Live(a.Recipes, link.RecipeServerId, r => r.Delete);
				var linked = Live(a.Recipes, link.LinkedRecipeServerId, r => r.Delete);
				var result = new ModifyItemResult { Success = true, ClientId = link.ClientId ?? 0, ServerId = link.ServerId ?? 0 };
				if (link.Delete || recipe == null || linked == null)
				{
					if (row != null)
					{
						row.Item.Delete = true;
						a.Touch(row);
					}
					result.Delete = true;
				}
				else
				{
					link.ServerId = row == null ? Store.NewId() : row.Item.ServerId;
					result.ServerId = link.ServerId.Value;
					Put(a, a.Related, row, link);
				}
				// devices look for changed links only when recipes changed
				foreach (var r in new[] { recipe, linked }.Where(r => r != null))
					a.Touch(r);
				results.Add(result);
			}
			Store.Save(a);
			return new BulkModifyItemResult { Results = results.ToArray() };
		}

		/// <summary>A menu naming a recipe the device has not yet uploaded is refused until it has.</summary>
		public static BulkModifyMenuResult ModifyMenus(string userToken, MenuSync[] items)
		{
			var a = Store.ByToken(userToken);
			var results = new List<ModifyMenuResult>();
			foreach (var menu in items ?? new MenuSync[0])
			{
				var row = Live(a.Menus, menu.ServerId, m => m.Delete);
				var result = new ModifyMenuResult { Success = true, ClientId = menu.ClientId ?? 0, ServerId = menu.ServerId ?? 0, Tags = new TagSync[0] };
				var recipes = menu.Recipes ?? new int[0];
				var multipliers = menu.Multipliers ?? new string[0];
				if (menu.Delete)
				{
					if (row != null)
						DeleteMenu(a, row);
					result.Delete = true;
				}
				else if (recipes.Any(id => id <= 0))
				{
					result.Success = false;
				}
				else
				{
					var live = Enumerable.Range(0, recipes.Length).Where(i => Live(a.Recipes, recipes[i], r => r.Delete) != null).ToList();
					menu.Recipes = live.Select(i => recipes[i]).ToArray();
					menu.Multipliers = live.Select(i => i < multipliers.Length ? multipliers[i] : null).ToArray();
					menu.Tags = result.Tags = Tags(a, menu.Tags);
					menu.ServerId = row == null ? Store.NewId() : row.Item.ServerId;
					menu.ServerCreated = row == null ? DateTime.UtcNow : row.Item.ServerCreated;
					menu.ServerLastModified = DateTime.UtcNow;
					menu.NormalizedTitle = Utility.NormalizeForDevice(menu.Title ?? "");
					result.ServerId = menu.ServerId.Value;
					Put(a, a.Menus, row, menu);
				}
				results.Add(result);
			}
			Store.Save(a);
			return new BulkModifyMenuResult { Results = results.ToArray() };
		}

		/// <summary>The date is kept as sent, so that the entry stays on its day.</summary>
		public static BulkModifyItemResult ModifySchedules(string userToken, CookingScheduleSync[] items)
		{
			var a = Store.ByToken(userToken);
			var results = new List<ModifyItemResult>();
			foreach (var entry in items ?? new CookingScheduleSync[0])
			{
				var row = Live(a.Schedules, entry.ServerId, s => s.Delete);
				var result = new ModifyItemResult { Success = true, ClientId = entry.ClientId ?? 0, ServerId = entry.ServerId ?? 0 };
				if (entry.Delete)
				{
					if (row != null)
						DeleteSchedule(a, row);
					result.Delete = true;
				}
				else if (entry.RecipeId <= 0 || entry.MenuId <= 0)
				{
					result.Success = false;
				}
				else
				{
					entry.ServerId = row == null ? Store.NewId() : row.Item.ServerId;
					entry.ServerCreated = row == null ? DateTime.UtcNow : row.Item.ServerCreated;
					entry.ServerLastModified = DateTime.UtcNow;
					entry.Multiplier = entry.Multiplier ?? (row == null ? null : row.Item.Multiplier);
					result.ServerId = entry.ServerId.Value;
					Put(a, a.Schedules, row, entry);
				}
				results.Add(result);
			}
			Store.Save(a);
			return new BulkModifyItemResult { Results = results.ToArray() };
		}

		#endregion

		#region Other services

		public static string GenerateShareUrl(GenerateShareUrlRequest request)
		{
			var a = Store.ByToken(request.UserToken);
			if (Live(a.Recipes, request.RecipeId, r => r.Delete) == null)
				throw new ArgumentException("Unknown recipe " + request.RecipeId);
			return Program.Base + "/share/" + a.Id + "/" + request.RecipeId;
		}

		public static bool CreateReport(string userToken, string message, string console)
		{
			var a = Store.ByToken(userToken);
			Directory.CreateDirectory(Path.Combine(a.Folder, "reports"));
			File.WriteAllText(Path.Combine(a.Folder, "reports", DateTime.UtcNow.Ticks + ".txt"), message + "\n\n" + console);
			return true;
		}

		/// <summary>Read from privateservers.txt in the data folder: one server a line, "ID ADDRESS http|https".</summary>
		public static ServerAddressResult GetServerAddress(string privateServerId, string appType)
		{
			string path = Path.Combine(Store.Folder, "privateservers.txt");
			var line = (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
				.Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				.FirstOrDefault(f => f.Length >= 2 && f[0] == privateServerId);
			if (line == null)
				return new ServerAddressResult { Success = false };
			return new ServerAddressResult { Success = true, Url = line[1], Secure = line.Length < 3 || line[2] != "http" };
		}

		#endregion

		#region Rows

		/// <summary>The row of the id, unless it is unknown or deleted.</summary>
		internal static Row<T> Live<T>(List<Row<T>> rows, int? id, Func<T, bool> deleted)
		{
			return id > 0 ? rows.FirstOrDefault(r => !deleted(r.Item) && Id(r.Item) == id) : null;
		}

		static int? Id(object item)
		{
			return (int?)item.GetType().GetProperty("ServerId").GetValue(item);
		}

		static void Put<T>(Account a, List<Row<T>> rows, Row<T> row, T item)
		{
			if (row == null)
				rows.Add(row = new Row<T>());
			row.Item = item;
			a.Touch(row);
		}

		static IEnumerable<int?> ChildIds(RecipeSync recipe)
		{
			var ingredients = recipe.Ingredients ?? new IngredientSyncGroup[0];
			var directions = recipe.Directions ?? new DirectionSyncGroup[0];
			return ingredients.Select(g => g.ServerId).Concat(ingredients.SelectMany(g => g.Ingredients ?? new IngredientSync[0]).Select(i => i.ServerId))
				.Concat(directions.Select(g => g.ServerId)).Concat(directions.SelectMany(g => g.Directions ?? new DirectionSync[0]).Select(d => d.ServerId));
		}

		/// <summary>The account's tags for those sent: by id, else by text, else new; the device's ids are echoed.</summary>
		static TagSync[] Tags(Account a, TagSync[] tags)
		{
			return (tags ?? new TagSync[0]).Select(t =>
			{
				var tag = a.Tags.FirstOrDefault(s => s.ServerId == t.ServerId)
					?? a.Tags.FirstOrDefault(s => string.Equals(s.Text.Trim(), (t.Text ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
				if (tag == null)
					a.Tags.Add(tag = new TagSync { ServerId = Store.NewId(), Text = t.Text });
				else if (tag.ServerId == t.ServerId)
					tag.Text = t.Text;
				return new TagSync { ClientId = t.ClientId, ServerId = tag.ServerId, Text = tag.Text };
			}).ToArray();
		}

		/// <summary>Clears a reference on the shopping items that hold it, which devices then fetch again.</summary>
		internal static void Unlink(Account a, Func<ShoppingListItemSync, bool> holds, Action<ShoppingListItemSync> clear)
		{
			foreach (var row in a.Items.Where(r => !r.Item.Delete && holds(r.Item)))
			{
				clear(row.Item);
				a.Touch(row);
			}
		}

		/// <summary>Devices delete what hangs on a recipe without telling: its planner entries, links, menu places and shopping references.</summary>
		static void DeleteRecipe(Account a, Row<RecipeSync> row)
		{
			int id = row.Item.ServerId.Value;
			var ingredients = ChildIds(row.Item).ToList();
			row.Item.Delete = true;
			a.Touch(row);
			foreach (var s in a.Schedules.Where(s => !s.Item.Delete && s.Item.RecipeId == id).ToList())
				DeleteSchedule(a, s);
			foreach (var l in a.Related.Where(l => !l.Item.Delete && (l.Item.RecipeServerId == id || l.Item.LinkedRecipeServerId == id)))
			{
				l.Item.Delete = true;
				a.Touch(l);
			}
			foreach (var m in a.Menus.Where(m => !m.Item.Delete && m.Item.Recipes.Contains(id)))
			{
				var keep = Enumerable.Range(0, m.Item.Recipes.Length).Where(i => m.Item.Recipes[i] != id).ToList();
				m.Item.Multipliers = keep.Select(i => m.Item.Multipliers[i]).ToArray();
				m.Item.Recipes = keep.Select(i => m.Item.Recipes[i]).ToArray();
				a.Touch(m);
			}
			Unlink(a, i => i.RecipeServerId == id, i => i.RecipeServerId = null);
			Unlink(a, i => ingredients.Contains(i.IngredientServerId), i => i.IngredientServerId = null);
		}

		static void DeleteMenu(Account a, Row<MenuSync> row)
		{
			row.Item.Delete = true;
			a.Touch(row);
			foreach (var s in a.Schedules.Where(s => !s.Item.Delete && s.Item.MenuId == row.Item.ServerId).ToList())
				DeleteSchedule(a, s);
		}

		static void DeleteSchedule(Account a, Row<CookingScheduleSync> row)
		{
			row.Item.Delete = true;
			a.Touch(row);
			Unlink(a, i => i.ScheduleServerId == row.Item.ServerId, i => i.ScheduleServerId = null);
		}

		#endregion
	}
}
