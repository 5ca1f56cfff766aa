using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// J44–J52, J59: cook mode and its timers on a phone, driven through the device shell.
	/// </summary>
	public class CookModeTests
	{
		static string NewRecipe(string title)
		{
			return Device.NewRecipe(title, "type txtRecipeYield 4 servings\n");
		}

		/// <summary>Pancakes made and opened, then Cook Now.</summary>
		const string CookPancakes = "idle\nmenu item_home_menu_add\nidle\ntype txtRecipeTitle Pancakes\ntap save_button\nidle\n"
			+ "tap recipelist_listview 0\nidle\nmenu item_home_cook_now\nidle\n";

		/// <summary>The first timer set with the 5 min preset, the second with the time picker at 0:02.</summary>
		const string TwoTimers = "tap CookModeItem_LeftButton\nidle\ntap timer5\nbutton Start\nidle\n"
			+ "tap CookModeItem_TopRightButton\nidle\ntime timerPicker 0:02\nbutton Start\nidle\n";

		/// <summary>A device whose preferences hold more values (the timer's sound and volume).</summary>
		static Device LoggedInWith(string values)
		{
			var device = Device.LoggedIn();
			string path = Path.Combine(device.Home, "shared_prefs", "tornelio_preferences.xml");
			File.WriteAllText(path, File.ReadAllText(path).Replace("</map>", values + "</map>"));
			return device;
		}

		static string[] Texts(string screen, string id)
		{
			MatchCollection found = Regex.Matches(screen, "TextView " + id + " \"([^\"]*)\"");
			var texts = new string[found.Count];
			for (int i = 0; i < found.Count; i++)
				texts[i] = found[i].Groups[1].Value;
			return texts;
		}

		[Fact]
		public void J44_CookNowFromAScaledRecipe()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run("idle\nmenu home\ntap main_menu_planner\nidle\nscreen\nmenu home\ntap main_menu_recipes\nidle\n"
					+ NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nmenu item_home_scale\ntap buttonDouble\nback\n"
					+ "menu item_home_cook_now\nidle\nscreen\nback\nidle\nscreen");

				// an empty planner day offers no Cook Now
				Assert.Contains("== HomeActivity: Planner ==\nmenu: item_home_search \"Search\" item_home_planner_text \"Add Note\"\n", screen);
				Assert.Contains("[intent] CookModeActivity recipe_id=1 multiplier=2", screen);
				Assert.Contains("== CookModeActivity ==\nRelativeLayout\n  ScrollView cmTextItemRecipeContainer\n    LinearLayout\n      TextView rd_title \"Pancakes\"", screen);
				Assert.Contains("TextView rd_yield \"(4 servings) x 2\"", screen);
				Assert.Contains("RelativeLayout cmSingleItemContainer\n    CookModeItem (selected)\n      Button CookModeItem_LeftButton \"SET TIMER\"", screen);
				Assert.EndsWith("LinearLayout cook_mode_button\n> quit", screen.TrimEnd());
			}
		}

		/// <summary>
		/// A recipe put back in a menu after others were taken out sits out of insertion order; each recipe keeps the multiplier
		/// it was added with.
		/// </summary>
		[Fact]
		public void J44_CookNowFromAMenuGivesEachRecipeItsOwnMultiplier()
		{
			const string Remove = "tap recipes 0\nmenu action_remove\nidle\n";
			const string ToMenus = "menu home\ntap main_menu_menus\nidle\n";
			const string ToRecipes = "menu home\ntap main_menu_recipes\nidle\n";
			using (var device = Device.LoggedIn())
			{
				string toMenu = "menu item_home_menu\nidle\ntap menus 0\nidle\nmenu home\nidle\n";
				string screen = device.Run("idle\n" + NewRecipe("Apple Pie") + NewRecipe("Corn Soup") + NewRecipe("Pancakes")
					+ ToMenus + "type txtAdd Weeknight\nenter txtAdd\nidle\n" + ToRecipes
					+ "tap recipelist_listview 0\nidle\n" + toMenu + "tap recipelist_listview 1\nidle\n" + toMenu + "tap recipelist_listview 2\nidle\n" + toMenu
					+ ToMenus + "tap listMenus 0\nidle\n" + Remove + Remove + "menu home\nidle\n" + ToRecipes
					+ "tap recipelist_listview 0\nidle\nmenu item_home_scale\ntap buttonDouble\nback\n" + toMenu
					+ ToMenus + "tap listMenus 0\nidle\nmenu item_home_cook_now\nidle\nscreen");

				Assert.Contains("TextView rd_title \"Apple Pie\"\n      LinearLayout rd_metadatacontainer\n        LinearLayout rd_yieldcontainer\n          TextView rd_yield \"(4 servings) x 2\"", screen);
				Assert.Contains("CookModeItem (selected)\n        TextView CookModeItem_Title \"Apple Pie\"", screen);
				Assert.Contains("CookModeItem\n        TextView CookModeItem_Title \"Pancakes\"", screen);
			}
		}

		[Fact]
		public void J45_CookNowWhileCookingAsksToReplaceTheSession()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run("idle\n" + NewRecipe("Apple Pie") + NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nmenu item_home_cook_now\nidle\nback\nidle\n"
					+ "menu home\nidle\ntap recipelist_listview 1\nidle\nmenu item_home_cook_now\nidle\nscreen\nbutton Yes\nidle\nback\nidle\n"
					+ "tap cook_mode_button\nidle\nscreen");

				Assert.Contains("== dialog: Clear Cook Panel? ==\nThere are active items in the Cook Panel.\nbuttons: [No] [Yes]", screen);
				string back = screen.Substring(screen.IndexOf("> tap cook_mode_button"));
				Assert.Contains("[intent] CookModeActivity recipe_id=2", back);
				Assert.Contains("TextView rd_title \"Pancakes\"", back);
			}
		}

		/// <summary>Cook Now from a planner day (a scaled recipe and a note), then the note tapped in the cook panel.</summary>
		[Fact]
		public void J46_TheTappedItemIsShownInFull()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run("idle\n" + NewRecipe("Pancakes") + "tap recipelist_listview 0\nidle\nmenu item_home_scale\ntap buttonTriple\nback\n"
					+ "menu item_home_add\nbutton Dinner\nbutton Add\nidle\nmenu home\nidle\nmenu home\ntap main_menu_planner\nidle\n"
					+ "menu item_home_planner_text\nidle\ntype editTextBox Set the table\nbutton Add\nidle\n"
					+ "menu item_home_cook_now\nidle\nscreen\ntap cmScrollerContainer 1 3\nidle\nscreen");

				Assert.Contains("TextView rd_title \"Pancakes\"\n      LinearLayout rd_metadatacontainer\n        LinearLayout rd_yieldcontainer\n          TextView rd_yield \"(4 servings) x 3\"", screen);
				Assert.Contains("CookModeItem (selected)\n        TextView CookModeItem_Title \"Pancakes\"", screen);
				string tapped = screen.Substring(screen.IndexOf("> tap cmScrollerContainer"));
				Assert.Contains("== CookModeActivity ==\nRelativeLayout\n  TextView cmTextItem \"Set the table\"", tapped);
				Assert.Contains("CookModeItem\n        TextView CookModeItem_Title \"Pancakes\"", tapped);
				Assert.Contains("CookModeItem (selected)\n        TextView CookModeItem_Title \"Set the table\"", tapped);
			}
		}

		[Fact]
		public void J47_TwoTimersSetCountDown()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(CookPancakes + "tap CookModeItem_LeftButton\nidle\nscreen\ntap timer5\nbutton Start\nidle\nscreen\n"
					+ "tap CookModeItem_TopRightButton\nidle\ntime timerPicker 0:02\nbutton Start\nidle\nscreen\nwait 1100\nscreen");

				Assert.Contains("== dialog: Set Timer ==\nLinearLayout\n  TimePicker timerPicker 00:01\n  LinearLayout\n    Button timer5 \"5 min\"\n    Button timer10 \"10 min\"\n    Button timer15 \"15 min\"\n    Button timer30 \"30 min\"\nbuttons: [Start] [Cancel]", screen);
				Assert.Contains("Button CookModeItem_TopRightButton \"ADD TIMER\"", screen);
				string[] first = Texts(screen, "CookModeItem_Timer1"), second = Texts(screen, "CookModeItem_Timer2");
				Assert.Equal(3, first.Length);
				Assert.All(first, t => Assert.Matches("^04:5\\d$", t));
				Assert.Matches("^01:5\\d$", second[1]);
				Assert.NotEqual(first[1], first[2]);
				Assert.NotEqual(second[1], second[2]);
			}
		}

		[Fact]
		public void J48_ATimerModifiedAndOneDismissed()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(CookPancakes + TwoTimers + "tap CookModeItem_LeftButton\nscreen\nmenu CookModeItem_TimerPopup_Modify\nidle\nscreen\n"
					+ "time timerPicker 0:10\nbutton Modify\nwait 1100\nscreen\ntap CookModeItem_TopRightButton\nmenu CookModeItem_TimerPopup_Dismiss\nidle\nscreen");

				Assert.Contains("== popup menu ==\nmenu: CookModeItem_TimerPopup_Dismiss \"Dismiss\" CookModeItem_TimerPopup_Modify \"Modify\"", screen);
				Assert.Contains("== dialog: Modify Timer ==\nLinearLayout\n  TimePicker timerPicker 00:04", screen);
				Assert.Contains("buttons: [Modify] [Cancel]", screen);
				Assert.Matches("TextView CookModeItem_Timer1 \"09:5\\d\"\n        View CookModeItem_TextDivider\n        TextView CookModeItem_Timer2 \"01:5\\d\"", screen);
				Assert.Matches("Button CookModeItem_TopRightButton \"ADD TIMER\"\n      LinearLayout CookModeItem_TextContainer\n        TextView CookModeItem_Timer1 \"09:5\\d\"\n        View CookModeItem_TextDivider\n        TextView CookModeItem_Timer2 \"\"\n  Button cmExitButton", screen);
			}
		}

		/// <summary>The shortest timer is a minute: this run waits for it. It is set right after the only other timer was dismissed.</summary>
		[Fact]
		public void J49_AnExpiredTimerCountsUpAndRingsUntilDismissed()
		{
			using (var device = LoggedInWith("<string name=\"timerSound\">Ring</string><int name=\"alertSound\" value=\"5\" /><float name=\"alertVolume\" value=\"0.5\" />"))
			{
				string screen = device.Run(CookPancakes + "tap CookModeItem_LeftButton\nidle\nbutton Start\nidle\ntap CookModeItem_LeftButton\nmenu CookModeItem_TimerPopup_Dismiss\n"
					+ "tap CookModeItem_LeftButton\nbutton Start\nwait 61000\nscreen\n"
					+ "tap CookModeItem_LeftButton\nmenu CookModeItem_TimerPopup_Dismiss\nidle\nscreen");

				Assert.Single(Regex.Matches(screen, "\\[sound\\] ring \\(looping\\) at volume 0\\.5\n"));
				Assert.Matches("TextView CookModeItem_Timer1 \"-00:0\\d\"", screen);
				Assert.Contains("> menu CookModeItem_TimerPopup_Dismiss\n[sound] stopped", screen);
				Assert.EndsWith("Button CookModeItem_LeftButton \"SET TIMER\"\n      LinearLayout CookModeItem_TextContainer\n        TextView CookModeItem_Timer1 \"\"\n  Button cmExitButton \"Exit Cook Mode\"\n> quit", screen.TrimEnd());
			}
		}

		[Fact]
		public void J50_EachRunningTimerGetsAnAlarmWhileTheAppIsAway()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(CookPancakes + TwoTimers + "home\nscreen\nresume\nidle\nhome\nresume\nidle");

				string away = screen.Substring(screen.IndexOf("> home"), screen.IndexOf("> resume") - screen.IndexOf("> home"));
				Assert.Matches("\\[alarm\\] at [0-9:]+: HomeActivity elapsedTimerId=1\n\\[alarm\\] at [0-9:]+: HomeActivity elapsedTimerId=2\n> screen\nthe app is in the background", away);
				Assert.Equal(4, Regex.Matches(screen, "\\[alarm\\] at").Count);
				Assert.Equal(2, Regex.Matches(screen, "\\[alarm\\] cancelled: HomeActivity elapsedTimerId=1\n").Count);
				Assert.Equal(2, Regex.Matches(screen, "\\[alarm\\] cancelled: HomeActivity elapsedTimerId=2\n").Count);
			}
		}

		[Fact]
		public void J51_TheHomeButtonShowsTheNextTimerAndReturnsToCookMode()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(CookPancakes + TwoTimers + "back\nidle\nscreen\ntap cook_mode_button\nidle\nscreen");

				Assert.Matches("LinearLayout cook_mode_button\n      TextView cook_mode_button_timer \"01:5\\d\"", screen);
				Assert.Contains("[intent] CookModeActivity recipe_id=1 multiplier=1", screen.Substring(screen.IndexOf("> tap cook_mode_button")));
				Assert.Matches("TextView CookModeItem_Timer1 \"04:5\\d\"\n        View CookModeItem_TextDivider\n        TextView CookModeItem_Timer2 \"01:5\\d\"\n  Button cmExitButton \"Exit Cook Mode\"\n> quit", screen);
			}
		}

		[Fact]
		public void J52_FinishingAsksThenClearsThePanelTheButtonAndTheTimers()
		{
			using (var device = Device.LoggedIn())
			{
				string screen = device.Run(CookPancakes + "tap CookModeItem_LeftButton\nidle\nbutton Start\nidle\ntap cmExitButton\nidle\nscreen\nbutton No\nidle\n"
					+ "tap cmExitButton\nidle\nbutton Yes\nidle\nscreen\nmenu item_home_cook_now\nidle\nscreen");

				Assert.Contains("== dialog: Are you sure? ==\nThis will clear the cook panel and your timers.\nbuttons: [No] [Yes]", screen);
				Assert.Contains("> button Yes\n[AppCenter] Event cookmode_finish\n> idle\n> screen\n== HomeActivity: Recipes ==", screen);
				string home = screen.Substring(screen.IndexOf("> button Yes"));
				Assert.DoesNotContain("cook_mode_button", home.Substring(0, home.IndexOf("> menu item_home_cook_now")));
				Assert.EndsWith("Button CookModeItem_LeftButton \"SET TIMER\"\n      LinearLayout CookModeItem_TextContainer\n        TextView CookModeItem_Timer1 \"\"\n  Button cmExitButton \"Exit Cook Mode\"\n> quit", screen.TrimEnd());
			}
		}

		[Fact]
		public void J59_TheTimerSoundIsPreviewedAtTheAlertVolumeAndSaved()
		{
			using (var device = LoggedInWith("<float name=\"alertVolume\" value=\"0.5\" />"))
			{
				string screen = device.Run("idle\nmenu home\ntap main_menu_settings\nidle\ntap android:list 2\nidle\nscreen\nbutton Ring\nbutton OK\nidle\ntap android:list 2\nidle\nscreen");

				Assert.Contains("== dialog: Timer sound ==\n(x) Ding\n( ) Triangle\n( ) Syncopated\n( ) Drumroll\n( ) Symbols\n( ) Ring\nbuttons: [OK] [Cancel]", screen);
				Assert.Contains("> button Ring\n[sound] ring (looping) at volume 0.5\n> button OK\n[sound] ring stopped", screen);
				Assert.EndsWith("( ) Symbols\n(x) Ring\nbuttons: [OK] [Cancel]\n> quit", screen.TrimEnd());
				Assert.Contains("<int name=\"alertSound\" value=\"5\" />", File.ReadAllText(Path.Combine(device.Home, "shared_prefs", "tornelio_preferences.xml")));
			}
		}
	}
}
