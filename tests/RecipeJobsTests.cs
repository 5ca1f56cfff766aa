using System;
using System.IO;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// J04-J16: the recipe jobs, each run on a device of its own as a person runs it through the device shell.
	/// </summary>
	public class RecipeJobsTests
	{
		/// <summary>
		/// A new recipe typed into the editor's three tabs and saved; the app is back on the list.
		/// </summary>
		static string NewRecipe(string title, string more = "")
		{
			return Device.NewRecipe(title, more
				+ "tap title_indicator 1\ntype txtIngredients [Batter]\\n2 cups flour\\n1 egg\\n[Topping]\\n1/2 cup syrup\n"
				+ "tap title_indicator 2\ntype txtDirections [Mix]\\nStir.\\n[Cook]\\nFry.\n");
		}

		/// <summary>A PNG file of that size: its header is what the device reads.</summary>
		internal static string Png(string folder, int width, int height)
		{
			string path = Path.Combine(folder, "photo.png");
			var png = new byte[33];
			new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
			png[18] = (byte)(width >> 8); png[19] = (byte)width;
			png[22] = (byte)(height >> 8); png[23] = (byte)height;
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(path, png);
			return path;
		}

		[Fact]
		public void J04_TheListShowsEachRecipeWithTheThumbnailOfThoseThatHaveAnImage()
		{
			using (var device = Device.LoggedIn())
			{
				string photo = Png(device.Home, 800, 600);
				string commands = NewRecipe("Pancakes", "tap btnImage\npick " + photo + "\n");
				for (int i = 1; i <= 11; i++)
					commands += "menu item_home_menu_add\ntype txtRecipeTitle Soup " + i.ToString("00") + "\ntap save_button\nidle\n";
				string screen = device.Run(commands + "screen");

				Assert.Contains("0: RelativeLayout\n            ImageView recipeListItemImage image 800x600\n            TextView recipeListItemText \"Pancakes\"", screen.Replace("\r", ""));
				Assert.Contains("11: RelativeLayout\n            TextView recipeListItemText \"Soup 11\"", screen.Replace("\r", ""));
			}
		}

		[Fact]
		public void J05_TheSortFilterDialogSortsAndFiltersByFavouritesTagsAndSources()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(
					NewRecipe("Banana bread", "type txtRecipeSource Grandma\ntap btnCategorize\ntype editTextEditTag baking\nenter editTextEditTag\nbutton Done\n")
					+ NewRecipe("Apple pie", "type txtRecipeSource Magazine\ntap chkRecipeFavorite\ntap btnCategorize\ntype editTextEditTag dessert\nenter editTextEditTag\nbutton Done\n")
					+ NewRecipe("Carrot soup")
					+ "menu item_home_sort\nbutton Title (Z to A)\nbutton Done\nscreen\n"
					+ "menu item_home_sort\nbutton Dessert\nbutton Done\nscreen\n"
					+ "menu item_home_sort\nbutton All categories\nbutton Grandma\nbutton Done\nscreen\n"
					+ "menu item_home_sort\nbutton All sources\nbutton Favorites only\nscreen").Replace("\r", "");
				string[] screens = screen.Split(new[] { "> screen" }, StringSplitOptions.None);

				Assert.Matches("(?s)Carrot soup.*Banana bread.*Apple pie", screens[1]);
				Assert.Contains("Apple pie", screens[2]);
				Assert.DoesNotContain("Banana bread", screens[2]);
				Assert.Contains("Banana bread", screens[3]);
				Assert.DoesNotContain("Apple pie", screens[3]);
				Assert.Matches("RadioButton \\d+ \"Title \\(Z to A\\)\" \\(checked\\)", screens[4]);
				Assert.Matches("RadioButton \\d+ \"Title \\(A to Z\\)\"\n", screens[4]);
				Assert.Contains("CheckBox SortFilterDialogFavoritesCheckBox \"Favorites only\" (checked)", screens[4]);
			}
		}

		[Fact]
		public void J07_ARecipeShowsItsInfoTagsGroupsAndNote()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(NewRecipe("Pancakes", "type txtRecipeDescription Fluffy\ntype txtRecipeYield 4 servings\ntype txtActiveTime 10 min\ntype txtTotalTime 25 min\ntype txtRecipeSource Grandma\ntype txtRecipeNote Serve hot\n")
					+ "tap recipelist_listview 0\nidle\nscreen").Replace("\r", "");

				Assert.Contains("TextView rd_title \"Pancakes\"", screen);
				Assert.Contains("TextView rd_sourcetext \"GRANDMA\"", screen);
				Assert.Contains("TextView rd_description \"Fluffy\"", screen);
				Assert.Contains("TextView rd_yield \"4 servings\"", screen);
				Assert.Contains("TextView rd_activetime \"10 min\"", screen);
				Assert.Contains("TextView rd_totaltime \"25 min\"", screen);
				Assert.Contains("TextView \"Topping\"\n              TableRow\n                TextView \"1/2\"\n                TextView \"cup syrup\"", screen);
				Assert.Contains("TextView \"Cook\"\n              TableRow\n                TextView \"1.\"\n                TextView \"Fry.\"", screen);
				Assert.Contains("TextView rd_note \"Serve hot\"", screen);
			}
		}

		[Fact]
		public void J08_TheScalerScalesQuantitiesAndYield()
		{
			using (var device = Device.LoggedIn())
			{
				Directory.CreateDirectory(Path.Combine(device.Home, ".config"));
				using (var parser = new SQLite.SQLiteConnection(Path.Combine(device.Home, ".config", "shoppingparser.db"), false))
				{
					parser.CreateTable<Tornelio.Data.ParserYield>();
					parser.Insert(new Tornelio.Data.ParserYield { Expression = @"(\d+)\s*(?:-|to)\s*(\d+)", ScaleGroups = "1,2" });
				}
				string screen = device.Run(NewRecipe("Pancakes", "type txtRecipeYield 4 servings\n")
					+ "tap recipelist_listview 0\nidle\nmenu item_home_scale\ntap buttonQuad\nseek scalerSeekBar 67\nscreen\nback\nscreen\n"
					+ "menu item_home_edit\nidle\ntype txtRecipeYield 4 to 6 servings\ntap save_button\nidle\nscreen").Replace("\r", "");

				Assert.Contains("SeekBar scalerSeekBar 67/100", screen);
				Assert.Contains("TextView rd_yield \"(4 servings) x 2\"", screen);
				Assert.Contains("TextView rd_yield \"8 to 12 servings\"", screen);
				Assert.Contains("TextView \"4\"\n                TextView \"cups flour\"", screen);
				Assert.Contains("TextView \"1\"\n                TextView \"cup syrup\"", screen);
			}
		}

		[Fact]
		public void J09_ADeleteAskedFirstLeavesTheListWithoutTheRecipe()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nmenu item_home_delete\nscreen\nbutton Yes\nidle\nscreen").Replace("\r", "");

				Assert.Contains("== dialog: Are You Sure? ==\nThis will permanently delete this recipe.", screen);
				Assert.Contains("TextView recipelist_noitems \"No recipes yet.\"", screen);
			}
		}

		[Fact]
		public void J10_J16_ARecipeAddedToAMenuThatGetsTags()
		{
			using (var device = Device.LoggedIn())
			{
				device.Run(NewRecipe("Pancakes") + "menu home\ntap main_menu_menus\ntype txtAdd Weekend\nenter txtAdd\nidle");
				string screen = device.Run("idle\ntap recipelist_listview 0\nidle\nmenu item_home_menu\ntap menus 0\nidle\n"
					+ "menu home\nmenu home\ntap main_menu_menus\nidle\ntap listMenus 0\nidle\nscreen\n"
					+ "menu item_home_edit_menu\ntap menuTags\ntype editTextEditTag party\nenter editTextEditTag\ntype editTextEditTag brunch\nenter editTextEditTag\ntap tagList 0\nbutton Done\nscreen").Replace("\r", "");

				Assert.Contains("TextView title \"Weekend\"", screen);
				Assert.Contains("ListView recipes\n          0: TextView \"Pancakes\"", screen);
				Assert.Contains("Button menuTags \"party\"", screen);
			}
		}

		[Fact]
		public void J11_ARecipeAddedToThePlannerShowsOnItsDay()
		{
			using (var device = Device.LoggedIn())
			{
				device.Run(NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nmenu item_home_add\nbutton Dinner\nbutton Add\nidle");
				string screen = device.Run("idle\nmenu home\ntap main_menu_planner\nidle\nscreen").Replace("\r", "");

				Assert.Contains("ListView planner_day_items\n          0: TextView \"Pancakes\"", screen);
			}
		}

		[Fact]
		public void J12_ARecipeAddedToTheShoppingListTwice()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nmenu item_home_add_to_shopping\nidle\nscreen\nbutton OK\nmenu item_home_add_to_shopping\nidle\nscreen");

				Assert.Contains("Recipe added to shopping list.", screen);
				Assert.Contains("This recipe is already in the shopping list.", screen);
			}
		}

		[Fact]
		public void J13_J14_ANewRecipeEditedKeepsItsGroupsAndShowsTheNewText()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nmenu item_home_edit\nidle\ntap title_indicator 1\ntap title_indicator 2\nscreen\n"
					+ "type txtRecipeTitle Crepes\ntype txtRecipeYield 4 servings\ntype txtRecipeNote Freezes well\ntype txtIngredients [Batter]\\n3 cups flour\ntap save_button\nidle\nscreen").Replace("\r", "");

				Assert.Contains("EditText txtIngredients \"[Batter]\\n2 cups flour\\n1 egg\\n\\n[Topping]\\n1/2 cup syrup\\n\"", screen);
				Assert.Contains("EditText txtDirections \"[Mix]\\nStir.\\n\\n[Cook]\\nFry.\\n\"", screen);
				Assert.Contains("TextView rd_title \"Crepes\"", screen);
				Assert.Contains("LinearLayout rd_metadatacontainer\n            LinearLayout rd_yieldcontainer\n              TextView rd_yield \"4 servings\"", screen);
				Assert.Contains("LinearLayout rd_notecontainer\n            TextView rd_note \"Freezes well\"", screen);
				Assert.Contains("TextView \"Batter\"\n              TableRow\n                TextView \"3\"\n                TextView \"cups flour\"\n          LinearLayout rd_directionscontainer", screen);
			}
		}

		[Fact]
		public void J15_J16_APhotoPickedAndTagsChosenShowOnTheRecipe()
		{
			using (var device = Device.LoggedIn())
			{
				string photo = Png(device.Home, 1600, 1200);
				string screen = device.Run(NewRecipe("Pancakes", "tap btnImage\npick " + photo + "\ntap btnCategorize\ntype editTextEditTag breakfast\nenter editTextEditTag\ntap tagList 0\n"
					+ "type editTextEditTag sweet\nenter editTextEditTag\ntype editTextEditTag quick\nbutton Done\nscreen\n")
					+ "tap recipelist_listview 0\nidle\nscreen").Replace("\r", "");

				Assert.Contains("ImageButton btnImage image 200x150", screen);
				Assert.Contains("Button btnCategorize \"sweet, quick\"", screen);
				Assert.Contains("ImageView rd_thumbnail image", screen);
				Assert.Contains("TextView rd_tags \"sweet • quick\"", screen);
			}
		}
	}
}
