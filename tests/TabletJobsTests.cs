using System;
using System.Linq;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// J04, J06, J19, J21, J28, J29, J33 on a tablet: the device started with a large screen, driven through the device shell.
	/// </summary>
	public class TabletJobsTests
	{
		const string ToMenus = "idle\nmenu home\ntap main_menu_menus\nidle\n";
		const string ToPlanner = "idle\nmenu home\ntap main_menu_planner\nidle\n";

		/// <summary>The week's header as the planner writes it, from the day it starts.</summary>
		static string WeekRange(DateTime start)
		{
			return string.Format("{0:ddd} {0:MM}/{0:dd} - {1:ddd} {1:MM}/{1:dd}", start, start.AddDays(6)).ToUpper();
		}

		[Fact]
		public void J04_TheHeaderShowsSortDirectionAndFilterSummaryAndAddsARecipe()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run("idle\ntap recipelist_add\nidle\ntype txtRecipeTitle Pancakes\ntap save_button\nidle\n"
					+ Device.NewRecipe("Apple pie", "tap chkRecipeFavorite\n") + "screen\n"
					+ "menu item_home_sort\nbutton Title (Z to A)\nbutton Favorites only\nbutton Done\nidle\nscreen\n"
					+ "tap clear_filter_layout\nidle\nscreen", true).Replace("\r", "");
				string[] screens = screen.Split(new[] { "> screen" }, StringSplitOptions.None);

				Assert.Contains("TextView recipelist_header_sortdirection \"Sorted by TITLE\"\n          ImageView recipelist_header_sortarrow image arrow_up", screens[1]);
				Assert.Contains("ListView recipelist_listview\n          0: RelativeLayout\n            TextView recipeListItemText \"Apple pie\"\n          1: RelativeLayout\n            TextView recipeListItemText \"Pancakes\"", screens[1]);
				Assert.Contains("ImageView recipelist_header_sortarrow image arrow_down", screens[2]);
				Assert.Contains("TextView filterTextView \"1 of 2 Recipes / Filtered by Favorites\"", screens[2]);
				Assert.DoesNotContain("Pancakes", screens[2]);
				Assert.Contains("TextView filterTextView \"2 Recipes\"", screens[3]);
				Assert.Contains("0: RelativeLayout\n            TextView recipeListItemText \"Pancakes\"\n          1: RelativeLayout\n            TextView recipeListItemText \"Apple pie\"", screens[3]);
			}
		}

		[Fact]
		public void J06_GridViewAndBackToTheList()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(Device.NewRecipe("Pancakes") + "menu item_home_grid_view\nidle\nscreen\ntap recipelist_gridview 0\nidle\nscreen\n"
					+ "menu home\nidle\nmenu item_home_grid_view\nidle\nscreen\n"
					// toggled again, each view opens a tapped recipe once
					+ "menu item_home_grid_view\nidle\ntap recipelist_gridview 0\nidle\nmenu home\nidle\n"
					+ "menu item_home_grid_view\nidle\nmenu item_home_grid_view\nidle\nmenu item_home_grid_view\nidle\ntap recipelist_listview 0\nidle", true).Replace("\r", "");
				string[] screens = screen.Split(new[] { "> screen" }, StringSplitOptions.None);

				Assert.Equal(3, screen.Split(new[] { "Event recipe_opendetail" }, StringSplitOptions.None).Length - 1);
				Assert.Contains("item_home_grid_view \"List View\"", screens[1]);
				Assert.Contains("ImageButton recipelist_gridbutton (selected) (disabled)", screens[1]);
				Assert.Contains("GridView recipelist_gridview\n          0: RelativeLayout\n            TextView recipeGridItemText \"Pancakes\"", screens[1]);
				Assert.Contains("TextView rd_title \"Pancakes\"", screens[2]);
				Assert.Contains("item_home_grid_view \"Grid View\"", screens[3]);
				Assert.Contains("ImageButton recipelist_listbutton (selected) (disabled)", screens[3]);
				Assert.Contains("ListView recipelist_listview\n          0: RelativeLayout\n            TextView recipeListItemText \"Pancakes\"", screens[3]);
				Assert.DoesNotContain("GridView", screens[3]);
			}
		}

		[Fact]
		public void J19_TheMenuListBesideTheNewMenu()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToMenus + "screen\n" + Device.NewMenu("Weeknight") + Device.NewMenu("Brunch") + "screen", true).Replace("\r", "");
				string[] screens = screen.Split(new[] { "> screen" }, StringSplitOptions.None);

				Assert.Contains("menu: item_home_search \"Search\" item_home_sort \"Sort\"\n", screens[1]);
				Assert.Contains("TextView noItems \"No menus yet.\"\n        LinearLayout\n          TextView txtTitle \"\"", screens[1]);
				Assert.Contains("ListView listMenus\n            0: TextView \"Brunch\"\n            1: TextView \"Weeknight\"\n        LinearLayout\n          TextView txtTitle \"Brunch\"\n          TextView noRecipes \"No recipes in this menu.\"", screens[2]);
			}
		}

		[Fact]
		public void J21_TheSelectedMenusRecipesShowBesideTheList()
		{
			using (var device = Device.LoggedIn())
			{
				const string ToWeeknight = "tap recipelist_listview {0}\nidle\nmenu item_home_menu\nidle\ntap menus 1\nidle\nmenu home\nidle\n";
				string screen = device.Run(Device.NewRecipe("Pancakes") + Device.NewRecipe("Apple pie") + ToMenus + Device.NewMenu("Weeknight") + Device.NewMenu("Brunch")
					+ "menu home\ntap main_menu_recipes\nidle\n" + string.Format(ToWeeknight, 1) + string.Format(ToWeeknight, 0)
					+ ToMenus + "tap listMenus 1\nidle\nscreen\ntap listMenus 0\nidle\nscreen", true).Replace("\r", "");
				string[] screens = screen.Split(new[] { "> screen" }, StringSplitOptions.None);

				Assert.Contains("item_home_cook_now \"Cook Now\" item_home_add \"Add to Planner\" item_home_add_to_shopping \"Add to Shopping List\" item_home_edit_menu \"Edit Menu\" item_home_delete_menu \"Delete Menu\"", screens[1]);
				Assert.Contains("TextView txtTitle \"Weeknight\"\n          ListView listRecipes\n            0: TextView \"Pancakes\"\n            1: TextView \"Apple pie\"", screens[1]);
				Assert.Contains("TextView txtTitle \"Brunch\"\n          TextView noRecipes \"No recipes in this menu.\"", screens[2]);
			}
		}

		[Fact]
		public void J28_TheWeekBySevenDaysAndThreeMeals()
		{
			DateTime today = DateTime.Today;
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToPlanner + "screen", true).Replace("\r", "");

				Assert.Contains("menu: item_home_search \"Search\" item_home_cook_now \"Cook Now\"\n", screen);
				Assert.Contains("Button planner_prev_week_btn \"<\"\n          TextView planner_week_range_text \"" + WeekRange(today) + "\"", screen);
				Assert.Contains("TextView \"TODAY " + today.ToString("M/d") + "\"\n              TextView \"" + today.AddDays(1).ToString("ddd M/d").ToUpper() + "\"", screen);
				Assert.Contains("TextView \"" + today.AddDays(6).ToString("ddd M/d").ToUpper() + "\"\n            LinearLayout planner_week_breakfast_row", screen);
				foreach (string meal in new[] { "Breakfast", "Lunch", "Dinner" })
					Assert.Contains("TextView \"" + meal + "\"\n              Button \"\" (selected)\n" + string.Concat(new string[6].Select(s => "              Button \"\"\n")), screen);
			}
		}

		[Fact]
		public void J29_NextPreviousAndThisWeek()
		{
			DateTime today = DateTime.Today;
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToPlanner + "tap planner_next_week_btn\nidle\nscreen\ntap planner_prev_week_btn\nidle\ntap planner_prev_week_btn\nidle\nscreen\n"
					+ "tap planner_current_week_btn\nidle\nscreen", true).Replace("\r", "");
				string[] screens = screen.Split(new[] { "> screen" }, StringSplitOptions.None);

				Assert.Contains("planner_week_range_text \"" + WeekRange(today.AddDays(7)) + "\"", screens[1]);
				Assert.DoesNotContain("TODAY", screens[1]);
				Assert.Contains("planner_week_range_text \"" + WeekRange(today.AddDays(-7)) + "\"", screens[2]);
				Assert.Contains("planner_week_range_text \"" + WeekRange(today) + "\"", screens[3]);
				Assert.Contains("TextView \"TODAY " + today.ToString("M/d") + "\"", screens[3]);
			}
		}

		[Fact]
		public void J33_AMealSlotAddsAndDeletesEntriesAndCooksThem()
		{
			DateTime tomorrow = DateTime.Today.AddDays(1);
			using (var device = Device.LoggedIn())
			{
				const string Slot = "tap planner_week_lunch_row 2\nidle\n";
				string screen = device.Run(ToPlanner + Slot + "screen\nbutton Cook Now\n"
					+ "type PlannerDayMealDetail_AddEditText Soup\ntap PlannerDayMealDetail_AddButton\ntype PlannerDayMealDetail_AddEditText Bread\ntap PlannerDayMealDetail_AddButton\nidle\n"
					+ "tap PlannerDayMealDetail_Items 0 1\nidle\nscreen\nbutton Close\nidle\nscreen\n" + Slot + "button Cook Now\nidle\nscreen", true).Replace("\r", "");
				string[] screens = screen.Split(new[] { "> screen" }, StringSplitOptions.None);

				Assert.Contains("== dialog: " + tomorrow.ToShortDateString() + " - Mid-Day ==", screens[1]);
				Assert.Contains("TextView PlannerDayMealDetail_NoItems \"Nothing planned.\"\nbuttons: [Close] [Cook Now] (disabled)\n> button Cook Now\nCook Now is disabled", screen);
				Assert.Contains("ListView PlannerDayMealDetail_Items\n    0: LinearLayout\n      TextView plannerdaymealdetailitem_text \"Bread\"\n      Button plannerdaymealdetailitem_delete \"Delete\"\nbuttons: [Close] [Cook Now]\n", screens[2]);
				Assert.Contains("TextView \"Lunch\"\n              Button \"\" (selected)\n              Button \"Bread\"\n", screens[3]);
				Assert.Contains("[intent] CookModeActivity", screens[3]);
				Assert.Contains("== CookModeActivity ==", screens[4]);
				Assert.Contains("TextView cmTextItem \"Bread\"", screens[4]);
			}
		}
	}
}
