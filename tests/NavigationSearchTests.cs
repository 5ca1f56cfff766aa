using System;
using System.Net;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// J02, J03, J54-J56, J75, J79: the drawer, back and up, search, sharing and analytics, driven through the device shell.
	/// </summary>
	public class NavigationSearchTests
	{
		static string NewRecipe(string title, string ingredients = "")
		{
			return Device.NewRecipe(title, "tap title_indicator 1\ntype txtIngredients " + ingredients + "\n");
		}

		const string Recipes = "0: RelativeLayout\n            TextView recipeListItemText \"Egg fried rice\"\n          1: RelativeLayout\n            TextView recipeListItemText \"Pancakes\"";

		[Fact]
		public void J02DrawerEntriesSwitchScreensAndTitles()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run("idle\nmenu home\ntap main_menu_menus\nidle\nscreen\nmenu home\ntap main_menu_planner\nidle\nscreen\n"
					+ "menu home\ntap main_menu_shopping\nidle\nscreen\nmenu home\ntap main_menu_recipes\nidle\nscreen\nmenu home\ntap main_menu_settings\nidle\nscreen");

				Assert.Contains("== HomeActivity: Menus ==\nmenu: item_home_search \"Search\" item_home_sort \"Sort\"\nDrawerLayout main_drawer\n  RelativeLayout main_content_container\n    LinearLayout main_content\n      LinearLayout\n        EditText txtAdd", screen);
				Assert.Contains("== HomeActivity: Planner ==", screen);
				Assert.Contains("CalendarView planner_calendarview", screen);
				Assert.Contains("== HomeActivity: Shopping ==", screen);
				Assert.Contains("EditText shopping_new_item", screen);
				Assert.Contains("== HomeActivity: Recipes ==\nmenu: item_home_search \"Search\" item_home_sort \"Sort\" item_home_menu_add \"New Recipe\"", screen);
				Assert.Contains("== SettingsActivity: Settings ==\nLinearLayout\n  TextView settings_version", screen);
			}
		}

		[Fact]
		public void J03BackAndUpFromARecipeOrAMenuReturnToTheirLists()
		{
			using (var device = Device.LoggedIn())
			{
				string list = "ListView recipelist_listview\n          0: RelativeLayout\n            TextView recipeListItemText \"Pancakes\"";
				string menus = "ListView listMenus\n          0: TextView \"Weeknight\"";
				string screen = device.Run(NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nscreen\nback\nidle\nscreen\ntap recipelist_listview 0\nidle\nmenu home\nidle\nscreen\n"
					+ "menu home\ntap main_menu_menus\nidle\ntype txtAdd Weeknight\nenter txtAdd\nidle\ntap listMenus 0\nidle\nscreen\nback\nidle\nscreen\n"
					+ "tap listMenus 0\nidle\nmenu home\nidle\nscreen");

				string[] screens = screen.Split(new[] { "> screen" }, StringSplitOptions.None);
				Assert.Contains("TextView rd_title \"Pancakes\"", screens[1]);
				Assert.Contains("== HomeActivity: Recipes ==\nmenu: item_home_search \"Search\" item_home_sort \"Sort\" item_home_menu_add \"New Recipe\"", screens[2]);
				Assert.Contains(list, screens[2]);
				Assert.Contains(list, screens[3]);
				Assert.Contains("TextView title \"Weeknight\"", screens[4]);
				Assert.Contains("== HomeActivity: Menus ==\nmenu: item_home_search \"Search\" item_home_sort \"Sort\"", screens[5]);
				Assert.Contains(menus, screens[5]);
				Assert.Contains(menus, screens[6]);
			}
		}

		[Fact]
		public void J54SearchListsTitleAndIngredientMatchesAndOpensTheOneTapped()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(NewRecipe("Egg fried rice") + NewRecipe("Pancakes", "2 cups flour\\n1 egg") + NewRecipe("Soup", "1 carrot")
					+ "search egg\nidle\nscreen\ntap search_are_results_list 1\nidle\nscreen\nsearch zzz\nidle\nscreen");

				Assert.Contains("== SearchActivity: Recipes ==\nmenu: search \"Search\"\nLinearLayout\n  ListView search_are_results_list\n    0: TextView \"Egg fried rice\"\n    1: TextView \"Pancakes\"\n>", screen);
				Assert.Contains("TextView rd_title \"Pancakes\"", screen);
				Assert.Contains("TextView search_are_results_noresults \"No results found for \"zzz\"\"", screen);
			}
		}

		[Fact]
		public void J55SuggestionsWhileTypingOpenTheRecipeChosen()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(NewRecipe("Pancakes") + NewRecipe("Pan bread") + NewRecipe("Soup")
					+ "tap android:search_button\ntype android:search_src_text PAN\nscreen\ntap android:list 1\nidle\nscreen");

				Assert.Contains("== popup ==\nListView android:list\n  0: TextView \"Pancakes\"\n  1: TextView \"Pan bread\"\n>", screen);
				Assert.Contains("TextView rd_title \"Pan bread\"", screen);
			}
		}

		[Fact]
		public void J56SearchFromSettingsReachesTheResults()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(NewRecipe("Egg fried rice") + NewRecipe("Pancakes", "1 egg")
					+ "menu home\ntap main_menu_settings\nidle\nsearch egg\nidle\nscreen");

				Assert.Contains("== SearchActivity: Recipes ==\nmenu: search \"Search\"\nLinearLayout\n  ListView search_are_results_list\n    0: TextView \"Egg fried rice\"\n    1: TextView \"Pancakes\"", screen);
			}
		}

		[Fact]
		public void J75ShareOffersTheServersLinkWhosePageShowsTheRecipe()
		{
			using (var server = new DeviceServer())
			using (var device = new Device { Server = server })
			{
				string screen = device.Run("idle\ntap LoginActivity_RegisterButton\nidle\ntype txt_register_firstname Ann\ntype txt_register_lastname Cook\n"
					+ "type txt_register_email ann@example.com\ntype txt_register_password secret1\ntype txt_register_confirm secret1\ntap btn_register_signup\nidle Sync complete\n"
					+ NewRecipe("Pancakes", "2 cups flour\\n1 egg") + "menu home\ntap main_menu_settings\nidle\ntap settings_sync\nidle Sync complete\nback\nidle\n"
					+ "tap recipelist_listview 0\nidle\nmenu item_home_share\nidle [intent] android.intent.action.CHOOSER");

				string link = screen.Substring(screen.IndexOf("Check out my recipe for Pancakes on Tornelio!\n") + 47).Split(' ')[0];
				Assert.Contains("[intent] android.intent.action.CHOOSER android.intent.extra.INTENT={android.intent.action.SEND android.intent.extra.TEXT=Check out my recipe for Pancakes on Tornelio!\nhttps://www.recipesync.example/share/", screen);
				Assert.Contains("android.intent.extra.SUBJECT=Tornelio Recipe for Pancakes} android.intent.extra.TITLE=Share Using", screen);
				// the page at that link, asked of the server as the proxy is asked
				string page = new WebClient { Proxy = null }.DownloadString(server.Proxy + new Uri(link).AbsolutePath);
				Assert.Contains("<h1>Pancakes</h1>", page);
				Assert.Contains("<li>1 egg</li>", page);
			}
		}

		[Fact]
		public void J79TrackedEventsReachAppCenter()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nmenu home\nmenu home\ntap main_menu_menus\nidle\ntype txtAdd Weeknight\nenter txtAdd\nidle");

				Assert.Contains("[AppCenter] Start Analytics, Crashes", screen);
				Assert.Contains("[AppCenter] Event recipelist_addrecipe", screen);
				Assert.Contains("[AppCenter] Event recipe_opendetail", screen);
				Assert.Contains("[AppCenter] Event menu_addmenu", screen);
			}
		}
	}
}
