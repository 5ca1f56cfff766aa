using System;
using System.IO;
using System.Linq;
using SQLite;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// J19–J32: the Menus and Planner tabs on a phone, driven through the device shell.
	/// </summary>
	public class MenuPlannerTests
	{
		const string ToMenus = "idle\nmenu home\ntap main_menu_menus\nidle\n";
		const string ToPlanner = "idle\nmenu home\ntap main_menu_planner\nidle\n";

		/// <summary>Row N of the A–Z recipe list put into row M of the Add to Menu dialog, then back to the list.</summary>
		static string RecipeToMenu(int recipe, int menu)
		{
			return "tap recipelist_listview " + recipe + "\nidle\nmenu item_home_menu\nidle\ntap menus " + menu + "\nidle\nmenu home\nidle\n";
		}

		/// <summary>The path of the day's cell in the planner's calendar (month view rows follow its header row).</summary>
		static string Cell(DateTime day)
		{
			int index = (int)new DateTime(day.Year, day.Month, 1).DayOfWeek + day.Day - 1;
			return "planner_calendarview 1 " + (index / 7 + 1) + " " + index % 7;
		}

		[Fact]
		public void J19MenuListShowsTheMenus()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToMenus + "screen\n" + Device.NewMenu("Weeknight") + "screen");

				Assert.Contains("TextView noItems \"No menus yet.\"", screen);
				Assert.Contains("== HomeActivity: Menus ==\nmenu: item_home_search \"Search\" item_home_sort \"Sort\"", screen);
				Assert.Contains("ListView listMenus\n          0: TextView \"Weeknight\"", screen);
			}
		}

		[Fact]
		public void J20AddBoxCreatesAMenuAndClears()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToMenus + Device.NewMenu("Weeknight") + Device.NewMenu("Brunch") + "screen");

				Assert.Contains("EditText txtAdd \"\" hint \"New menu\"", screen);
				Assert.Contains("0: TextView \"Brunch\"\n          1: TextView \"Weeknight\"", screen);
			}
		}

		[Fact]
		public void J21OpenedMenuShowsItsRecipesInTheirOrder()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(Device.NewRecipe("Pancakes") + Device.NewRecipe("Apple Pie") + ToMenus + Device.NewMenu("Weeknight")
					+ "menu home\ntap main_menu_recipes\nidle\n" + RecipeToMenu(1, 0) + RecipeToMenu(0, 0)
					+ ToMenus + "tap listMenus 0\nidle\nscreen");

				Assert.Contains("menu: item_home_search \"Search\" item_home_cook_now \"Cook Now\" item_home_add \"Add to Planner\" item_home_add_to_shopping \"Add to Shopping List\" item_home_edit_menu \"Edit Menu\" item_home_delete_menu \"Delete Menu\"", screen);
				Assert.Contains("TextView title \"Weeknight\"\n        TextView recipeHint \"Tap a recipe to remove it from the menu.\"", screen);
				Assert.Contains("ListView recipes\n          0: TextView \"Pancakes\"\n          1: TextView \"Apple Pie\"", screen);
			}
		}

		[Fact]
		public void J22SortShowsMenusAToZOrMostRecentFirst()
		{
			using (var device = Device.LoggedIn())
			{
				// Times are kept to the second: the second menu is made a second later.
				string screen = device.Run(ToMenus + Device.NewMenu("Brunch") + "wait 1100\n" + Device.NewMenu("Weeknight")
					+ "menu item_home_sort\nscreen\nmenu mnuRecent\nidle\nscreen\nmenu item_home_sort\nmenu mnuAtoZ\nidle\nscreen");

				Assert.Contains("== popup menu ==\nmenu: mnuAtoZ \"A to Z\" (checked) mnuRecent \"Most Recent\"", screen);
				int recent = screen.IndexOf("0: TextView \"Weeknight\"\n          1: TextView \"Brunch\"");
				Assert.True(recent > 0);
				Assert.True(screen.IndexOf("0: TextView \"Brunch\"\n          1: TextView \"Weeknight\"", recent) > recent);
			}
		}

		/// <summary>
		/// Recipes added again after others were removed sit out of insertion order; the row tapped is the one removed.
		/// </summary>
		[Fact]
		public void J23TappedRecipeIsTheOneRemoved()
		{
			using (var device = Device.LoggedIn())
			{
				const string Remove = "tap recipes 0\nmenu action_remove\nidle\n";
				string screen = device.Run(Device.NewRecipe("Apple Pie") + Device.NewRecipe("Corn Soup") + Device.NewRecipe("Pancakes") + ToMenus + Device.NewMenu("Weeknight")
					+ "menu home\ntap main_menu_recipes\nidle\n" + RecipeToMenu(0, 0) + RecipeToMenu(1, 0) + RecipeToMenu(2, 0)
					+ ToMenus + "tap listMenus 0\nidle\n" + Remove + Remove
					+ "menu home\nidle\nmenu home\ntap main_menu_recipes\nidle\n" + RecipeToMenu(0, 0)
					+ ToMenus + "tap listMenus 0\nidle\nscreen\n" + Remove + "screen");

				Assert.Contains("ListView recipes\n          0: TextView \"Apple Pie\"\n          1: TextView \"Pancakes\"", screen);
				Assert.EndsWith("ListView recipes\n          0: TextView \"Pancakes\"\n> quit", screen.TrimEnd());
			}
		}

		[Fact]
		public void J24EditChangesTitleTagsAndNotes()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToMenus + Device.NewMenu("Weeknight") + "wait 2100\ntap listMenus 0\nidle\nmenu item_home_edit_menu\nidle\n"
					+ "type menuTitle Weeknight Dinners\ntype menuNotes Quick ones\ntap menuTags\nidle\ntype editTextEditTag Fast\nenter editTextEditTag\nidle\nbutton Done\nidle\n"
					+ "button Save\nidle\nscreen\nmenu item_home_edit_menu\nidle\nscreen");

				Assert.Contains("TextView title \"Weeknight Dinners\"", screen);
				Assert.Contains("== dialog: Edit Menu ==\nLinearLayout\n  EditText menuTitle \"Weeknight Dinners\"\n  Button menuTags \"fast\"\n  EditText menuNotes \"Quick ones\"", screen);
				// the edit, two seconds after the menu was made, keeps its creation time
				using (var db = new SQLiteConnection(new SQLiteConnectionString(Path.Combine(device.Home, ".config", "recipes_2.db"), SQLiteOpenFlags.ReadOnly, false, dateTimeStringFormat: "yyyy-MM-dd HH:mm:ss")))
				{
					Data.Menu menu = db.Table<Data.Menu>().Single();
					Assert.True(menu.LastModified - menu.Created >= TimeSpan.FromSeconds(2));
				}
			}
		}

		[Fact]
		public void J25DeleteAsksFirst()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToMenus + Device.NewMenu("Weeknight") + "tap listMenus 0\nidle\nmenu item_home_delete_menu\nidle\nscreen\nbutton No\nidle\nscreen\n"
					+ "menu item_home_delete_menu\nidle\nbutton Yes\nidle\nscreen");

				Assert.Contains("== dialog: Are You Sure? ==\nThis menu will be permanently deleted.\nbuttons: [No] [Yes]", screen);
				Assert.Contains("> button No\n> idle\n> screen\n== HomeActivity: Menus ==", screen);
				Assert.Contains("TextView title \"Weeknight\"", screen);
				Assert.EndsWith("TextView noItems \"No menus yet.\"\n> quit", screen.TrimEnd());
			}
		}

		[Fact]
		public void J26MenuAddedToThePlannerShowsOnItsDay()
		{
			DateTime day = DateTime.Today.AddDays(DateTime.Today.Day > 20 ? -7 : 7);
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToMenus + Device.NewMenu("Weeknight") + "tap listMenus 0\nidle\nmenu item_home_add\nidle\nscreen\n"
					+ "date datePicker " + day.ToString("yyyy-MM-dd") + "\ntap mealOption3\nbutton Add\nidle\n"
					+ "menu home\nidle\n" + ToPlanner + "tap " + Cell(day) + "\nidle\nscreen");

				Assert.Contains("== dialog: Add Menu to Planner ==", screen);
				Assert.Contains("TextView \"" + day.Day + "\" (selected) [event_calendarcell]", screen);
				Assert.Contains("ListView planner_day_items\n          0: TextView \"Weeknight\"", screen);
			}
		}

		[Fact]
		public void J27MenuAddedToTheShoppingList()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(Device.NewRecipe("Pancakes") + ToMenus + Device.NewMenu("Weeknight") + "menu home\ntap main_menu_recipes\nidle\n" + RecipeToMenu(0, 0)
					+ ToMenus + "tap listMenus 0\nidle\nmenu item_home_add_to_shopping\nidle\nscreen");

				Assert.EndsWith("== dialog: Add to Shopping List ==\nMenu added to shopping list.\nbuttons: [OK]\n> quit", screen.TrimEnd());
			}
		}

		[Fact]
		public void J28PlannerShowsTheMonthWithTodaySelected()
		{
			DateTime today = DateTime.Today;
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToPlanner + "screen");

				Assert.Contains("== HomeActivity: Planner ==\nmenu: item_home_search \"Search\" item_home_planner_text \"Add Note\"", screen);
				Assert.Contains("TextView \"" + today.ToString("MMMM yyyy").ToUpper() + "\"", screen);
				Assert.Contains("TextView \"SUN\"\n              TextView \"MON\"", screen);
				Assert.Contains("TextView \"" + today.Day + "\" (selected) [calendarCell]", screen);
				Assert.EndsWith("ListView planner_day_items\n> quit", screen.TrimEnd());
			}
		}

		[Fact]
		public void J29NextAndPreviousMonthAndADayTapped()
		{
			DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), next = first.AddMonths(1);
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToPlanner + "tap planner_calendarview 0 2\nidle\nscreen\ntap " + Cell(next.AddDays(9)) + "\nidle\nscreen\n"
					+ "tap planner_calendarview 0 0\nidle\ntap planner_calendarview 0 0\nidle\nscreen");

				Assert.Contains("TextView \"" + next.ToString("MMMM yyyy").ToUpper() + "\"", screen);
				Assert.Contains("TextView \"10\" (selected)", screen);
				Assert.Contains("TextView \"" + first.AddMonths(-1).ToString("MMMM yyyy").ToUpper() + "\"", screen);
			}
		}

		[Fact]
		public void J30NoteAddedToTheSelectedDayAndMeal()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToPlanner + "menu item_home_planner_text\nidle\nscreen\ntype editTextBox Buy bread\ntap mealOption2\nbutton Add\nidle\nscreen\n"
					+ "tap planner_day_items 0\nmenu action_edit_note\nidle\nscreen");

				Assert.Contains("== dialog: " + DateTime.Today.ToString("D") + " ==", screen);
				Assert.Contains("TextView \"" + DateTime.Today.Day + "\" (selected) [event_calendarcell]", screen);
				Assert.Contains("ListView planner_day_items\n          0: TextView \"Buy bread\"", screen);
				Assert.Contains("RadioButton mealOption2 \"Lunch\" (checked)", screen);
			}
		}

		[Fact]
		public void J31NoteEditedAndMovedToAnotherDateAndMeal()
		{
			DateTime day = DateTime.Today.AddDays(DateTime.Today.Day > 20 ? -7 : 7);
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToPlanner + "menu item_home_planner_text\nidle\ntype editTextBox Buy bread\nbutton Add\nidle\n"
					+ "tap planner_day_items 0\nmenu action_edit_note\nidle\ntype editTextBox Buy rye bread\ndate datePicker " + day.ToString("yyyy-MM-dd") + "\ntap mealOption3\nbutton Save\nidle\nscreen\n"
					+ "tap " + Cell(day) + "\nidle\nscreen\ntap planner_day_items 0\nmenu action_edit_note\nidle\nscreen");

				Assert.Contains("TextView \"" + DateTime.Today.Day + "\" (selected) [calendarCell]", screen);
				Assert.Contains("TextView \"" + day.Day + "\" [event_calendarcell]", screen);
				Assert.Contains("ListView planner_day_items\n          0: TextView \"Buy rye bread\"", screen);
				Assert.Contains("RadioButton mealOption3 \"Dinner\" (checked)", screen);
			}
		}

		[Fact]
		public void J32EntryRemoved()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(ToPlanner + "menu item_home_planner_text\nidle\ntype editTextBox Buy bread\nbutton Add\nidle\n"
					+ "tap planner_day_items 0\nscreen\nmenu action_remove\nidle\nscreen");

				Assert.Contains("== popup menu ==\nmenu: action_edit_note \"Edit\" action_remove \"Remove\"", screen);
				Assert.Contains("TextView \"" + DateTime.Today.Day + "\" (selected) [calendarCell]", screen);
				Assert.EndsWith("ListView planner_day_items\n> quit", screen.TrimEnd());
			}
		}
	}
}
