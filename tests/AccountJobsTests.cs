using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// The account, settings and sync jobs (J57-J74) on phones that sync with one running stubs/Server, as ./start joins them.
	/// </summary>
	public class AccountJobsTests : IClassFixture<DeviceServer>
	{
		const string ToSettings = "menu home\ntap main_menu_settings\nidle\n";
		readonly DeviceServer _Server;

		public AccountJobsTests(DeviceServer server)
		{
			_Server = server;
		}

		static string NewEmail()
		{
			return "ann" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
		}

		/// <summary>The register form filled in and sent; the screen once it shows the answer (by default the first sync's end).</summary>
		static string Register(string email, string confirm = "secret1", string answer = "Sync complete")
		{
			return "type txt_register_firstname Ann\ntype txt_register_lastname Cook\ntype txt_register_email " + email +
				"\ntype txt_register_password secret1\ntype txt_register_confirm " + confirm + "\ntap btn_register_signup\nidle " + answer + "\n";
		}

		Device NewDevice(Device device = null)
		{
			device = device ?? new Device();
			device.Server = _Server;
			return device;
		}

		[Fact]
		public void J62_J61_RegisterOnOnePhoneThenLogInOnAnother()
		{
			string email = NewEmail();
			using (Device first = NewDevice(), second = NewDevice())
			{
				string registered = first.Run("idle\ntap LoginActivity_RegisterButton\nidle\ntap btn_register_signup\nidle\nscreen\n" +
					Register(email, "secret2", "Passwords do not match") + "screen\n" + Register("ann@example", answer: "not valid") + Register(email) + "screen").Replace("\r", "");
				string login = second.Run("idle\ntap LoginActivity_RegisterButton\nidle\n" + Register(email, answer: "already registered") + "screen\nback\nidle\n" +
					"tap LoginActivity_Submit\nidle\nscreen\ntype LoginActivity_Email " + email + "\ntype LoginActivity_Password wrong1\n" +
					"tap LoginActivity_Submit\nidle combination is not valid\nscreen\ntype LoginActivity_Password secret1\ntap LoginActivity_Submit\nidle Sync complete\nscreen").Replace("\r", "");

				Assert.Contains("TextView txt_register_error_msg \"First Name is required\"", registered);
				Assert.Contains("TextView txt_register_error_msg \"Passwords do not match\"", registered);
				Assert.Contains("Sync complete: Success\n", registered);
				Assert.DoesNotContain("[crash]", registered);
				Assert.EndsWith("== HomeActivity: Recipes ==", registered.Substring(0, registered.LastIndexOf("\nmenu:")));
				Assert.Contains("\"That email address is already registered with another account. Please try again.\"", login);
				Assert.Contains("TextView LoginActivity_Error \"Email is required\"", login);
				Assert.Contains("TextView LoginActivity_Error \"That email address and password combination is not valid. Please try again.\"", login);
				Assert.Contains("Sync complete: Success\n", login);
				// two logins, each completed once
				Assert.Equal(2, Regex.Matches(second.Log, "Entered sync manager login complete").Count);
				Assert.EndsWith("== HomeActivity: Recipes ==", login.Substring(0, login.LastIndexOf("\nmenu:")));
			}
		}

		[Fact]
		public void J68_TheAppSyncsWhenItStartsAndWhenItComesBack()
		{
			using (Device device = NewDevice())
			{
				string screen = device.Run("idle\ntap LoginActivity_RegisterButton\nidle\n" + Register(NewEmail()) + "home\nwait 500\nresume\nidle Sync complete\nscreen").Replace("\r", "");

				Assert.Contains("Sync complete: Success\n", screen.Substring(0, screen.IndexOf("> home")));
				Assert.Contains("Sync complete: Success\n", screen.Substring(screen.IndexOf("> resume")));
				// the progress panel is gone once the sync is done
				Assert.DoesNotContain("syncTextView", screen.Substring(screen.IndexOf("> screen")));
			}
		}

		[Fact]
		public void J57_J69_J63_SettingsShowTheAccountSyncNowThenLogOutWipesTheUnsyncedRecipe()
		{
			string email = NewEmail();
			using (Device device = NewDevice())
			{
				string screen = device.Run("idle\ntap LoginActivity_RegisterButton\nidle\n" + Register(email) + ToSettings + "screen\ntap settings_sync\nscreen\nidle Sync complete\n" +
					"menu item_home_menu_add\nidle\ntype txtRecipeTitle Pancakes\ntap save_button\nidle\n" + ToSettings + "tap settings_logout\nidle\nscreen\nbutton Yes\nidle\nscreen\n" +
					"type LoginActivity_Email " + email + "\ntype LoginActivity_Password secret1\ntap LoginActivity_Submit\nidle Sync complete\nscreen").Replace("\r", "");
				string[] steps = screen.Split(new[] { "> tap settings_sync\n", "> tap settings_logout\n", "> button Yes\n", "> tap LoginActivity_Submit\n" }, StringSplitOptions.None);

				Assert.Contains("TextView settings_version \"1.0 (generic)\"\n  TextView settings_login \"Logged in as: " + email + "\"", steps[0]);
				Assert.Contains("Sync complete: Success\n", steps[1]);
				Assert.Contains("== dialog: Are you sure? ==\nThere are 1 unsynchronized recipes, if you logout they will be lost.", steps[2]);
				Assert.Contains("== LoginActivity ==", steps[3]);
				Assert.Contains("TextView recipelist_noitems \"No recipes yet.\"", steps[4]);
			}
		}

		[Fact]
		public void J71_J72_J74_WhatOnePhoneMakesChangesAndDeletesTheOtherGetsAfterASync()
		{
			string email = NewEmail();
			using (Device first = NewDevice(), second = NewDevice())
			{
				string photo = RecipeJobsTests.Png(first.Home, 80, 60);
				first.Run("idle\ntap LoginActivity_RegisterButton\nidle\n" + Register(email) +
					"menu item_home_menu_add\nidle\ntype txtRecipeTitle Pancakes\ntap btnImage\npick " + photo + "\ntap save_button\nidle\n" +
					"menu item_home_menu_add\nidle\ntype txtRecipeTitle Soup\ntap save_button\nidle\n" +
					"menu home\ntap main_menu_menus\nidle\ntype txtAdd Weeknight\nenter txtAdd\nidle\nmenu home\ntap main_menu_recipes\nidle\n" +
					"tap recipelist_listview 0\nidle\nmenu item_home_menu\nidle\ntap menus 0\nidle\nmenu home\nidle\n" +
					"menu home\ntap main_menu_planner\nidle\nmenu item_home_planner_text\nidle\ntype editTextBox Buy bread\nbutton Add\nidle\n" +
					"menu home\ntap main_menu_shopping\nidle\ntype shopping_new_item 3 lemons\nenter shopping_new_item\nidle\n" +
					ToSettings + "tap settings_sync\nidle Sync complete");
				second.Run("idle\ntype LoginActivity_Email " + email + "\ntype LoginActivity_Password secret1\ntap LoginActivity_Submit\nidle Sync complete\n");
				string[] got = second.Run("idle Sync complete\nscreen\nmenu home\ntap main_menu_menus\nidle\ntap listMenus 0\nidle\nscreen\nmenu home\nidle\n" +
					"menu home\ntap main_menu_planner\nidle\nscreen\nmenu home\ntap main_menu_shopping\nidle\nscreen\n" +
					// the second phone changes and deletes
					"menu home\ntap main_menu_recipes\nidle\ntap recipelist_listview 1\nidle\nmenu item_home_delete\nbutton Yes\nidle\n" +
					"tap recipelist_listview 0\nidle\nmenu item_home_edit\nidle\ntype txtRecipeTitle Crepes\ntap save_button\nidle\nmenu home\nidle\n" +
					"menu home\ntap main_menu_menus\nidle\ntap listMenus 0\nidle\nmenu item_home_delete_menu\nidle\nbutton Yes\nidle\n" +
					"menu home\ntap main_menu_shopping\nidle\ntap shoppingItemEdit\nmenu action_delete_shopping_item\nidle\ntype shopping_new_item 2 limes\nenter shopping_new_item\nidle\n" +
					ToSettings + "tap settings_sync\nidle Sync complete").Replace("\r", "").Split(new[] { "> screen\n" }, StringSplitOptions.None);
				string back = first.Run("idle Sync complete\nscreen\nmenu home\ntap main_menu_menus\nidle\nscreen\nmenu home\ntap main_menu_shopping\nidle\nscreen").Replace("\r", "");

				Assert.Contains("ImageView recipeListItemImage image 80x60\n            TextView recipeListItemText \"Pancakes\"", got[1]);
				Assert.Contains("TextView recipeListItemText \"Soup\"", got[1]);
				Assert.Contains("TextView title \"Weeknight\"", got[2]);
				Assert.Contains("0: TextView \"Pancakes\"", got[2]);
				Assert.Contains("ListView planner_day_items\n          0: TextView \"Buy bread\"", got[3]);
				// the parser package that the second phone's first sync installed puts the lemons in Produce
				Assert.Contains("TextView shoppingHeaderTitle \"Produce\"", got[4]);
				Assert.Contains("TextView shoppingItemText \"3 lemons\"", got[4]);
				Assert.Contains("TextView recipeListItemText \"Crepes\"", back);
				Assert.DoesNotContain("Soup", back);
				Assert.DoesNotContain("Weeknight", back);
				Assert.DoesNotContain("lemons", back);
				Assert.Contains("limes", back);
			}
		}

		[Fact]
		public void J64_WhenTheServerRefusesTheSavedPasswordTheAppAsksForItAndSyncs()
		{
			string email = NewEmail();
			using (Device first = NewDevice(), second = NewDevice(Device.LoggedIn(email, "old-secret")))
			{
				first.Run("idle\ntap LoginActivity_RegisterButton\nidle\n" + Register(email) + "menu item_home_menu_add\nidle\ntype txtRecipeTitle Pancakes\ntap save_button\nidle\n" +
					ToSettings + "tap settings_sync\nidle Sync complete");
				string screen = second.Run("idle Incorrect password\nscreen\ntype login_prompt_password secret1\ntap login_prompt_ok\nidle Sync complete\nscreen").Replace("\r", "");

				Assert.Contains("== dialog: Incorrect password ==\nLinearLayout\n  EditText login_prompt_password", screen);
				Assert.Contains("Sync complete: Success\n", screen);
				Assert.Contains("TextView recipeListItemText \"Pancakes\"", screen);
			}
		}

		[Fact]
		public void J58_J60_AutoSyncOffAndIntervalAreKeptAndAPrivateServerIdIsLookedUpForTheSync()
		{
			string email = NewEmail();
			using (Device device = NewDevice())
			{
				System.IO.File.WriteAllText(System.IO.Path.Combine(_Server.Data, "privateservers.txt"), "acme www.recipesync.example https\n");
				string set = device.Run("idle\ntap LoginActivity_RegisterButton\nidle\n" + Register(email) + ToSettings + "tap android:list 0\ntap android:list 1\nbutton Every 30 minutes\n" +
					"tap android:list 3\ntype android:edit acme\nbutton OK\nidle\ntap settings_sync\nidle Sync complete").Replace("\r", "");
				string restarted = device.Run("wait 3000\nidle\n" + ToSettings + "tap android:list 1\nscreen").Replace("\r", "");

				Assert.Contains("Resolving private server: acme\n", set);
				Assert.Contains("Private server found: www.recipesync.example\n", set);
				Assert.Contains("Sync complete: Success\n", set.Substring(set.IndexOf("Private server found")));
				Assert.DoesNotContain("Sync complete", restarted);
				Assert.Contains("(x) Every 30 minutes", restarted);
			}
		}

		[Fact]
		public void J70_J73_J78_ASyncShowsItsProgressLogOutCancelsItAndItsLogIsUploaded()
		{
			using (Device device = NewDevice(Device.LoggedIn(NewEmail(), "secret1")))
			using (var proxy = new HoldingProxy(_Server.Proxy))
			{
				device.Proxy = proxy.Proxy;
				string screen = device.Run("idle Synchronizing...\nscreen\n" + ToSettings + "tap settings_logout\nidle Sent sync log to server\nscreen").Replace("\r", "");
				string log = Directory.GetFiles(Path.Combine(_Server.Data, "synclogs")).Select(File.ReadAllText).Single(text => text.Contains("Exception in main worker"));

				Assert.Contains("TextView syncTextView \"Synchronizing...\"", screen.Substring(0, screen.IndexOf("> menu home")));
				Assert.Contains("Sync complete: UnknownError\n", screen.Substring(screen.IndexOf("> tap settings_logout")));
				Assert.Contains("== LoginActivity ==", screen.Substring(screen.LastIndexOf("> screen")));
				Assert.Contains("Sync complete: UnknownError", log);
			}
		}
	}

	/// <summary>A proxy before a device's server that holds the device's first connection unanswered and passes the others on.</summary>
	sealed class HoldingProxy : IDisposable
	{
		readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
		TcpClient _Held;

		public HoldingProxy(string serverProxy)
		{
			var server = new Uri(serverProxy);
			_Listener.Start();
			Task.Run(async () =>
			{
				_Held = await _Listener.AcceptTcpClientAsync();
				while (true)
				{
					TcpClient device = await _Listener.AcceptTcpClientAsync(), remote = new TcpClient(server.Host, server.Port);
					device.GetStream().CopyToAsync(remote.GetStream()).ContinueWith(copied => remote.Close());
					remote.GetStream().CopyToAsync(device.GetStream()).ContinueWith(copied => device.Close());
				}
			});
		}

		public string Proxy
		{
			get { return "http://127.0.0.1:" + ((IPEndPoint)_Listener.LocalEndpoint).Port; }
		}

		public void Dispose()
		{
			_Listener.Stop();
			_Held?.Close();
		}
	}
}
