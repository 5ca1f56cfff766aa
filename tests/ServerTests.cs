using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Tornelio.Data;
using Tornelio.Shared;
using Xunit;

namespace Tornelio.Tests
{
	/// <summary>
	/// stubs/Server started on a loopback port, reached as a device reaches it: the server is the
	/// HTTP proxy, and its certificate is trusted with cert-sync under the device's HOME. Stopped at the end.
	/// </summary>
	public sealed class ServerProcess : IDisposable
	{
		readonly DeviceServer _Server = new DeviceServer();

		public ServerProcess()
		{
			string proxy = _Server.Proxy;
			string certificate = _Server.Certificate;

			string home = Path.Combine(TestDatabase.Folder, "home");
			var trust = new ProcessStartInfo("cert-sync", "--quiet --user \"" + certificate + "\"") { UseShellExecute = false };
			trust.EnvironmentVariables["HOME"] = home;
			trust.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
			using (var p = Process.Start(trust))
				Assert.True(p.WaitForExit(60000) && p.ExitCode == 0, "cert-sync");

			// Mono reads the trusted certificates of HOME/.config, and the proxy, when it first needs them.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
			Environment.SetEnvironmentVariable("http_proxy", proxy);
			WebRequest.DefaultWebProxy = new WebProxy(proxy);
			Utility.AppContext = new Android.App.Application();

			// A first device brings the parser package, so that the ingredient analyzer's worker
			// finishes what earlier tests queued, into that device's database.
			var first = new SyncDevice("first");
			first.Use();
			Assert.Equal(RegisterResult.Success, first.Register("first" + Guid.NewGuid().ToString("N") + "@example.com", "secret1"));
			Assert.Equal(SynchronizationResult.Success, first.Synchronize());
			SyncDevice.WaitForAnalyzer(0);
		}

		public void Dispose()
		{
			// later tests find the test database where they left it
			RecipeDataContext.SetBaseUrl(Path.Combine(TestDatabase.Folder, "scratch"));
			RecipeDataContext.DeleteDbFile();
			RecipeDataContext.SetBaseUrl(TestDatabase.Folder);
			_Server.Dispose();
		}
	}

	/// <summary>One device: its database folder, its settings and the app's SynchronizationManager.</summary>
	public sealed class SyncDevice
	{
		static readonly string Scratch = Directory.CreateDirectory(Path.Combine(TestDatabase.Folder, "scratch")).FullName;
		readonly string _Folder;
		readonly TestSettings _Settings = new TestSettings();
		SynchronizationManager _Sync;

		public SyncDevice(string name)
		{
			_Folder = Directory.CreateDirectory(Path.Combine(TestDatabase.Folder, name + Guid.NewGuid().ToString("N"))).FullName;
		}

		/// <summary>Makes this the device that the app's statics serve: its database, settings and sync.</summary>
		public RecipeDataContext Use()
		{
			SynchronizationContext.SetSynchronizationContext(null);
			// closes the other device's database (the scratch folder has none to delete), again if
			// the ingredient analyzer's worker opened one in between
			do
			{
				RecipeDataContext.SetBaseUrl(Scratch);
				RecipeDataContext.DeleteDbFile();
				RecipeDataContext.SetBaseUrl(_Folder);
			}
			while (Path.GetDirectoryName(RecipeDataContext.Instance.DatabasePath) != _Folder);
			UserSettings.Initialize(_Settings);
			_Sync = _Sync ?? new SynchronizationManager();
			return RecipeDataContext.Instance;
		}

		public string Folder
		{
			get { return _Folder; }
		}

		public SynchronizationManager Sync
		{
			get { return _Sync; }
		}

		public RegisterResult Register(string email, string password)
		{
			return Wait<RegisterResult>(done => { _Sync.RegisterComplete += r => done(r); _Sync.RegisterAsync("Ann", "Cook", email, password); });
		}

		public LoginResult Login(string email, string password)
		{
			return Wait<LoginResult>(done => { _Sync.LoginComplete += r => done(r); _Sync.LoginAsync(email, password); });
		}

		public SynchronizationResult Synchronize()
		{
			return Wait<SynchronizationResult>(done => { _Sync.SynchronizationComplete += r => done(r); _Sync.SynchronizeAsync(); });
		}

		/// <summary>Waits until the ingredient analyzer has done count more ingredients and is then quiet for two seconds.</summary>
		public static void WaitForAnalyzer(int count, Action start = null)
		{
			int done = 0;
			var last = DateTime.Now;
			IngredientAnalyzed counter = (ing, matched) => { Interlocked.Increment(ref done); last = DateTime.Now; };
			ShoppingAnalyzerQueue.IngredientComplete += counter;
			start?.Invoke();
			Assert.True(SpinWait.SpinUntil(() => done >= count && DateTime.Now - last > TimeSpan.FromSeconds(2), 60000), "ingredient analyzer");
			ShoppingAnalyzerQueue.IngredientComplete -= counter;
		}

		public static T Wait<T>(Action<Action<T>> start)
		{
			var answer = new TaskCompletionSource<T>();
			start(r => answer.TrySetResult(r));
			Assert.True(answer.Task.Wait(TimeSpan.FromSeconds(90)), "no answer in time");
			return answer.Task.Result;
		}
	}

	public sealed class TestSettings : IUserSettings
	{
		public string Email { get; set; } = "";
		public string Password { get; set; } = "";
		public bool AutomaticSynchronization { get; set; }
		public int AutomaticSynchronizationInterval { get; set; } = 15;
		public TimerSound AlertSound { get; set; }
		public float AlertVolume { get; set; }
		public bool AllowRemoteTimers { get; set; }
		public string PrivateServerId { get; set; } = "";
		public string PrivateServerIdCached { get; set; } = "";
		public double AppVersionCached { get; set; }
		public DateTime LastSynchronization { get; set; }
		public string RecipeSynchronizationToken { get; set; } = "";
		public string RelatedRecipeSynchronizationToken { get; set; } = "";
		public string MenuSynchronizationToken { get; set; } = "";
		public string ScheduleSynchronizationToken { get; set; } = "";
		public string TagSynchronizationToken { get; set; } = "";
		public string ShoppingParserSynchronizationToken { get; set; } = "";
		public string ShoppingAisleSynchronizationToken { get; set; } = "";
		public string MarketPurchaseSynchronizationToken { get; set; } = "";
		public string AppType { get; set; } = "AndroidPhone";
		public bool FirstSync { get; set; } = true;
		public string FacebookEmail { get; set; } = "";
		public int UserFlag { get; set; }

		public void Reload()
		{
		}

		public void Reset()
		{
		}
	}

	[Collection("Database")]
	public class ServerTests : IClassFixture<ServerProcess>
	{
		static string NewEmail()
		{
			return "cook" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
		}

		/// <summary>
		/// A new recipe on a device that has the parser package, whose ingredients the analyzer has
		/// done (it writes them back whole, and would undo their server ids if it ran after a sync).
		/// </summary>
		static Recipe SaveRecipe(RecipeDataContext db, string title)
		{
			var recipe = new Recipe { RemoteId = -1, Title = title, NormalizedTitle = title, Created = DateTime.Now, LastModified = DateTime.Now, ModifiedLocally = true };
			SyncDevice.WaitForAnalyzer(3, () =>
			{
				db.Insert(recipe);
				RecipeFreeTextParser.FillRecipeIngredientsFromFreeText(recipe, "[Batter]\n2 cups flour\n1 egg\n[Topping]\nmaple syrup");
				RecipeFreeTextParser.FillRecipeDirectionsFromFreeText(recipe, "Mix the batter.\nFry until golden.");
			});
			return recipe;
		}

		[Fact]
		public void RegisteredAccountLogsInAndRefusesAWrongPassword()
		{
			var device = new SyncDevice("register");
			device.Use();
			string email = NewEmail();

			Assert.Equal(RegisterResult.Success, device.Register(email, "secret1"));
			Assert.Equal(RegisterResult.EmailInUse, device.Register(email, "secret1"));
			Assert.Equal(LoginResult.Success, device.Login(email, "secret1"));
			Assert.Equal(LoginResult.IncorrectPassword, device.Login(email, "wrong1"));
			Assert.Equal(SynchronizationResult.Success, device.Synchronize());
		}

		[Fact]
		public void WhatOneDeviceMakesOrDeletesReachesTheOther()
		{
			string email = NewEmail();
			var one = new SyncDevice("one");
			var db = one.Use();
			Assert.Equal(RegisterResult.Success, one.Register(email, "secret1"));
			// the first sync brings the parser package, which the analyzer of new ingredients needs
			Assert.Equal(SynchronizationResult.Success, one.Synchronize());
			db = RecipeDataContext.Instance;
			var recipe = SaveRecipe(db, "Pancakes");
			recipe.ImageModifiedLocally = true;
			db.Update(recipe);
			var tags = new[] { new Tag { Text = "Breakfast" }, new Tag { Text = "Quick" } };
			db.InsertAll(tags);
			db.UpdateRecipeTags(recipe, tags.ToList());
			byte[] image = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 };
			File.WriteAllBytes(ImageDownloader.SaveLocalImagePath(recipe.Id, null), image);
			var menu = new Menu { Title = "Brunch", NormalizedTitle = "Brunch", Created = DateTime.Now, LastModified = DateTime.Now, ModifiedLocally = true };
			db.Insert(menu);
			db.AddRecipeToMenu(recipe, menu, "2");
			db.CreateCookingSchedule(recipe, MealType.Breakfast, "1", DateTime.Today);
			db.AddRecipeToShoppingList(recipe, null);
			Assert.Equal(SynchronizationResult.Success, one.Synchronize());

			var two = new SyncDevice("two");
			db = two.Use();
			Assert.Equal(LoginResult.Success, two.Login(email, "secret1"));
			// A new device's first sync loses the list it fetches (a second list with the same
			// creation time, SynchronizationManager.cs:2035, which CleanupShoppingList may drop); its next sync has it.
			Assert.Equal(SynchronizationResult.Success, two.Synchronize());
			Assert.Equal(SynchronizationResult.Success, two.Synchronize());
			var synced = db.Table<Recipe>().Single();
			Assert.Equal("Pancakes", synced.Title);
			Assert.Equal(new[] { "Batter", "Topping" }, synced.IngredientGroups.Select(g => g.Title));
			Assert.Equal(new[] { "Mix the batter.", "Fry until golden." }, synced.DirectionGroups.Single().Directions.Select(d => d.Text));
			Assert.Equal(new[] { "Breakfast", "Quick" }, synced.Tags.Select(t => t.Tag.Text).OrderBy(t => t));
			Assert.Equal(image, new WebClient().DownloadData(synced.ImageUrl));
			var syncedMenu = db.GetAllMenus().Single();
			Assert.Equal("Pancakes", db.GetRecipesForMenu(syncedMenu).Single().Title);
			Assert.Equal(synced.Id, db.GetScheduleForDay(DateTime.Today).Single().RecipeId);
			Assert.Equal(3, db.ShoppingListItemCount());

			db.RemoveRecipeFromShoppingList(synced);
			db.DeleteCookingSchedule(db.GetScheduleForDay(DateTime.Today).Single());
			db.DeleteMenu(syncedMenu);
			db.DeleteRecipe(synced);
			Assert.Equal(SynchronizationResult.Success, two.Synchronize());

			db = one.Use();
			Assert.Equal(SynchronizationResult.Success, one.Synchronize());
			Assert.Equal(0, db.GetRecipeCount());
			Assert.Empty(db.GetAllMenus());
			Assert.Empty(db.GetScheduleForDay(DateTime.Today));
			Assert.Equal(0, db.ShoppingListItemCount());
		}

		[Fact]
		public void ShareLinkOfASyncedRecipeServesItsPage()
		{
			var device = new SyncDevice("share");
			device.Use();
			Assert.Equal(RegisterResult.Success, device.Register(NewEmail(), "secret1"));
			Assert.Equal(SynchronizationResult.Success, device.Synchronize());
			var recipe = SaveRecipe(RecipeDataContext.Instance, "Crêpes");
			Assert.Equal(SynchronizationResult.Success, device.Synchronize());
			recipe = RecipeDataContext.Instance.GetRecipeById(recipe.Id);

			string url = SyncDevice.Wait<string>(done => { device.Sync.ShareLinkGenerationComplete += u => done(u); device.Sync.GenerateShareLinkAsync(recipe.RemoteId, true); });
			string page = WebUtility.HtmlDecode(new WebClient { Encoding = System.Text.Encoding.UTF8 }.DownloadString(url));

			Assert.Contains("<h1>Crêpes</h1>", page);
			Assert.Contains("2 cups flour", page);
			Assert.Contains("Fry until golden.", page);
		}

		[Fact]
		public void ParserPackageIsDownloadedAndAttached()
		{
			var device = new SyncDevice("parser");
			device.Use();
			Assert.Equal(RegisterResult.Success, device.Register(NewEmail(), "secret1"));
			Assert.Equal(SynchronizationResult.Success, device.Synchronize());

			Assert.True(File.Exists(Path.Combine(device.Folder, "shoppingparser.db")));
			Assert.NotEqual("", UserSettings.Settings.ShoppingParserSynchronizationToken);
			var flour = IngredientAnalyzer.ParseIngredient("2 cups flour");
			Assert.Equal("Pantry", RecipeDataContext.Instance.Table<ShoppingListGroup>().Single(g => g.Id == flour.ParserIngredient.ShoppingListGroupId).Title);
			Assert.Equal("cups", System.Text.RegularExpressions.Regex.Match("2 cups flour", IngredientAnalyzer.ParseMeasurement("2 cups flour").SearchText).Value);
			Assert.Contains("Baking and spices", RecipeDataContext.Instance.GetShoppingListAisles().Select(a => a.Title));
		}
	}
}
