using System;
using System.IO;
using SQLite;
using Tornelio.Data;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// The shopping list jobs (J34-J43) on a phone whose last sync brought the shopping parser package
	/// (Baking: flour; Dairy: milk; Produce: banana) and two aisles (Aisle 1 holds Baking, Aisle 2 holds Produce).
	/// </summary>
	public class ShoppingJobTests
	{
		/// <summary>
		/// A recipe made with these ingredients and put on the list, then the shopping tab opened until it shows the row placed
		/// (the ingredient analyzer looks at new ingredients about once a second).
		/// </summary>
		static string OnTheList(string title, string ingredients, string placed)
		{
			return Device.NewRecipe(title, "type txtIngredients " + ingredients + "\n") +
				"tap recipelist_listview 0\nidle\nmenu item_home_add_to_shopping\nidle\nbutton OK\n" +
				"menu home\nmenu home\ntap main_menu_shopping\nidle shoppingItemText \"" + placed + "\"\n";
		}

		/// <summary>
		/// A recipe Cake (2 cups flour, 1 cup milk, 1 egg) on the list, the milk placed (the analyzer takes flour first).
		/// </summary>
		static readonly string CakeOnTheList = OnTheList("Cake", "2 cups flour\\n1 cup milk\\n1 egg", "1 cup milk");

		/// <summary>
		/// A logged-in phone with what a sync leaves: shoppingparser.db and the aisles (keyed by their server ids) in its data folder.
		/// </summary>
		static Device SyncedPhone()
		{
			var device = Device.LoggedIn();
			string data = Path.Combine(device.Home, ".config");
			Directory.CreateDirectory(data);
			using (var parser = new SQLiteConnection(Path.Combine(data, "shoppingparser.db"), false))
			{
				parser.CreateTable<ShoppingListGroup>();
				parser.CreateTable<ParserIngredient>();
				parser.CreateTable<ParserIngredientVariation>();
				parser.CreateTable<ParserMeasurement>();
				parser.CreateTable<ParserYield>();
				parser.Insert(new ShoppingListGroup { Id = 1, Title = "Baking", LastModified = DateTime.UtcNow });
				parser.Insert(new ShoppingListGroup { Id = 2, Title = "Dairy", LastModified = DateTime.UtcNow });
				parser.Insert(new ShoppingListGroup { Id = 3, Title = "Produce", LastModified = DateTime.UtcNow });
				parser.Insert(new ParserIngredient { Id = 10, ShoppingListGroupId = 1 });
				parser.Insert(new ParserIngredient { Id = 20, ShoppingListGroupId = 2 });
				parser.Insert(new ParserIngredient { Id = 30, ShoppingListGroupId = 3 });
				parser.Insert(new ParserIngredientVariation { Id = 100, ParserIngredientId = 10, SearchText = @"\bflour\b", WordCount = 1 });
				parser.Insert(new ParserIngredientVariation { Id = 200, ParserIngredientId = 20, SearchText = @"\bmilk\b", WordCount = 1 });
				parser.Insert(new ParserIngredientVariation { Id = 300, ParserIngredientId = 30, SearchText = @"\bbananas?\b", WordCount = 1 });
				parser.Insert(new ParserMeasurement { Id = 5, SearchText = @"\bcups?\b", Weight = 1, SizeOrder = 1 });
			}
			using (var db = new SQLiteConnection(new SQLiteConnectionString(Path.Combine(data, "recipes_2.db"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false, dateTimeStringFormat: "yyyy-MM-dd HH:mm:ss")))
			{
				db.CreateTable<ShoppingListAisle>();
				db.CreateTable<ShoppingListAisleItem>();
				db.Insert(new ShoppingListAisle { RemoteId = 501, DisplayOrder = 0, Title = "Aisle 1", LastModified = DateTime.UtcNow });
				db.Insert(new ShoppingListAisle { RemoteId = 502, DisplayOrder = 1, Title = "Aisle 2", LastModified = DateTime.UtcNow });
				db.Insert(new ShoppingListAisleItem { AisleId = 501, GroupId = 1 });
				db.Insert(new ShoppingListAisleItem { AisleId = 502, GroupId = 3 });
			}
			return device;
		}

		/// <summary>
		/// Asserts that the parts appear in the text in this order.
		/// </summary>
		static void InOrder(string text, params string[] parts)
		{
			int at = 0;
			foreach (string part in parts)
			{
				int found = text.IndexOf(part, at, StringComparison.Ordinal);
				Assert.True(found >= 0, "\"" + part + "\" not found in order in:\n" + text.Substring(at));
				at = found + part.Length;
			}
		}

		/// <summary>
		/// J34: by aisle, flour sits under the aisle its group belongs to, milk under its group, and the egg stays unsorted.
		/// </summary>
		[Fact]
		public void J34_ListIsMergedByAisle()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "screen");

				InOrder(screen, "== HomeActivity: Shopping ==", "shopping_unsorted_list", "\"1 egg\"", "\"UNSORTED ITEMS\"",
					"shoppingHeaderTitle \"Aisle 1\"", "shoppingItemText \"2 cups flour\"", "shoppingHeaderTitle \"Dairy\"", "shoppingItemText \"1 cup milk\"");
			}
		}

		/// <summary>
		/// J35: the sort item's popup switches to the recipe view and back.
		/// </summary>
		[Fact]
		public void J35_SortModeSwitches()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "menu item_home_sort\nscreen\nmenu action_sort_by_recipe\nscreen\n" +
					"menu item_home_sort\nmenu action_sort_merged\nscreen");

				InOrder(screen, "== popup menu ==", "action_sort_merged \"By Aisle\" (checked)",
					"\"NON-RECIPE ITEMS\"", "shoppingHeaderTitle \"Cake\"", "\"2 cups flour\"", "\"1 cup milk\"", "\"1 egg\"",
					"\"UNSORTED ITEMS\"", "shoppingHeaderTitle \"Aisle 1\"");
			}
		}

		/// <summary>
		/// J36: a typed item shows as analysing, then joins the recipe's flour; bananas go to the aisle of their group and
		/// join a recipe's bananas, neither with a unit; what matches nothing stays unsorted.
		/// </summary>
		[Fact]
		public void J36_FreeTextItemIsPlaced()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "type shopping_new_item 1 cup flour\nenter shopping_new_item\nscreen\nidle shoppingItemText \"3 cups flour\"\n" +
					"menu home\ntap main_menu_recipes\nidle\n" + OnTheList("Banana bread", "4 bananas", "4 bananas") +
					"type shopping_new_item 3 bananas\nenter shopping_new_item\nidle item analyzed!\n" +
					"type shopping_new_item 1 jar pickles\nenter shopping_new_item\nidle item analyzed!\nscreen");

				InOrder(screen, "shopping_item_text \"1 cup flour\"", "ImageView shopping_item_quantity", "\"UNSORTED ITEMS\"",
					"shopping_item_text \"1 jar pickles\"", "\"UNSORTED ITEMS\"",
					"\"Aisle 1\"", "\"3 cups flour\"", "\"Aisle 2\"", "\"7 bananas\"", "\"Dairy\"");
			}
		}

		/// <summary>
		/// J37: checking flour collapses its aisle; opened again it shows checked, and a second tap unchecks it.
		/// </summary>
		[Fact]
		public void J37_CheckAndUncheck()
		{
			using (var device = SyncedPhone())
			{
				string[] screens = device.Run(CakeOnTheList + "tap shopping_list 1\nscreen\ntap shopping_list 0\nscreen\ntap shopping_list 1\nscreen")
					.Split(new[] { "> screen" }, StringSplitOptions.None);

				Assert.DoesNotContain("2 cups flour", screens[1]);
				InOrder(screens[1], "shoppingHeaderTitle \"Aisle 1\"", "shoppingHeaderTitle \"Dairy\"", "\"1 cup milk\"");
				InOrder(screens[2], "shoppingItemCheck (selected)\n", "\"2 cups flour\"");
				InOrder(screens[3], "shoppingItemCheck\n", "\"2 cups flour\"");
			}
		}

		/// <summary>
		/// J38: the edited quantity shows in the list.
		/// </summary>
		[Fact]
		public void J38_EditQuantity()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "tap shoppingItemEdit\nmenu action_edit_shopping_item\nscreen\ntype 1 5\nbutton Save\nidle\nscreen");

				InOrder(screen, "== dialog: Edit Quantity ==", "EditText 1 \"2\"", "\"cups flour\"", "\"Cake\"",
					"shoppingHeaderTitle \"Aisle 1\"", "shoppingItemText \"5 cups flour\"");
			}
		}

		/// <summary>
		/// J39: flour moved to Aisle 2 leaves Aisle 1 empty and gone, and stays there on the next start.
		/// </summary>
		[Fact]
		public void J39_MoveToAnotherAisle()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "tap shoppingItemEdit\nmenu action_send_shopping_item\nscreen\ntap root 1\nbutton Move\nidle");
				screen += device.Run("idle\nmenu home\ntap main_menu_shopping\nidle\nscreen");

				InOrder(screen, "== dialog: Move to Aisle ==", "\"Aisle 1\"", "\"Aisle 2\"", "\"Dairy\"",
					"== HomeActivity: Shopping ==", "shoppingHeaderTitle \"Aisle 2\"", "\"2 cups flour\"", "\"Dairy\"");
				Assert.DoesNotContain("shoppingHeaderTitle \"Aisle 1\"", screen);
			}
		}

		/// <summary>
		/// J40: a deleted row leaves the list with its aisle.
		/// </summary>
		[Fact]
		public void J40_DeleteItem()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "tap shoppingItemEdit\nmenu action_delete_shopping_item\nidle\nscreen");

				Assert.DoesNotContain("2 cups flour", screen.Substring(screen.LastIndexOf("> screen")));
				InOrder(screen.Substring(screen.LastIndexOf("> screen")), "\"1 egg\"", "shoppingHeaderTitle \"Dairy\"", "\"1 cup milk\"");
			}
		}

		/// <summary>
		/// J41: the unsorted egg is given Aisle 2; a typed unsorted item is deleted.
		/// </summary>
		[Fact]
		public void J41_UnsortedItemGetsAnAisleOrGoes()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "tap shopping_unsorted_list 0\nmenu action_move_unsorted_item\nscreen\nmenu Aisle 2\nidle\n" +
					"type shopping_new_item 1 jar pickles\nenter shopping_new_item\nidle item analyzed!\n" +
					"tap shopping_unsorted_list 0\nmenu action_delete_unsorted_item\nidle\nscreen");

				InOrder(screen, "== popup menu ==", "\"Aisle 1\"", "\"Aisle 2\"", "\"Dairy\"");
				string last = screen.Substring(screen.LastIndexOf("> screen"));
				Assert.DoesNotContain("pickles", last);
				InOrder(last, "shopping_unsorted_list_empty", "\"Aisle 1\"", "\"2 cups flour\"", "\"Aisle 2\"", "\"1 egg\"", "\"Dairy\"");
			}
		}

		/// <summary>
		/// J42: clearing is asked first, then the list is empty.
		/// </summary>
		[Fact]
		public void J42_ClearList()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "menu item_home_clear_shopping\nscreen\nbutton Yes\nidle\nscreen");

				InOrder(screen, "== dialog: Clear Shopping List ==", "Are you sure you want to clear the shopping list?", "[No] [Yes]",
					"== HomeActivity: Shopping ==", "shopping_no_items \"Your shopping list is empty.\"");
				Assert.DoesNotContain("flour", screen.Substring(screen.LastIndexOf("> screen")));
			}
		}

		/// <summary>
		/// J43: a recipe put on the list from the recipes tab is merged in when the shopping tab opens again.
		/// </summary>
		[Fact]
		public void J43_ListRebuiltAfterRecipeAdded()
		{
			using (var device = SyncedPhone())
			{
				string screen = device.Run(CakeOnTheList + "menu home\ntap main_menu_recipes\nidle\n" +
					OnTheList("Bread", "1 cup flour\\n2 tsp salt", "3 cups flour") + "screen");

				InOrder(screen.Substring(screen.LastIndexOf("> screen")), "\"1 egg\"", "\"2 tsp salt\"", "\"UNSORTED ITEMS\"",
					"\"Aisle 1\"", "\"3 cups flour\"", "\"Dairy\"", "\"1 cup milk\"");
			}
		}
	}
}
