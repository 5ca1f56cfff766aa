/*
 * Hosts the app's main screen: a navigation drawer swaps a single fragment in main_content between
 * recipes, menus, planner and shopping, and opens settings as a separate activity. Three pieces of
 * state, NavIndex, SelectedRecipeId and SelectedMenuId (-1 meaning no detail), decide which
 * fragment is shown, which options menu OnCreateOptionsMenu inflates, and what Back and the Home
 * button do. Menu items and dialog callbacks are routed by type-testing CurrentFragment and then
 * calling either that fragment or RecipeDataContext. Cook mode is entered by storing its target in
 * PepperApp and starting CookModeActivity with recipe, menu or schedule extras, while a header
 * button counts down the next expiring cooking timer. OnPause and OnResume use SwitchFromActivity,
 * _SwitchingToCoreActivity and the configuration-change flag to decide when PepperApp.Pause and
 * PepperApp.Resume run, and sync manager events drive the progress fragment and the password
 * prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Webkit;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views.Animations;
using Java.Lang.Reflect;
using Java.Interop;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

using Tornelio.Data;
using Tornelio.Shared;
using static Tornelio.Shared.UserSettings;
using Tornelio.Timers;
using System.Web;
using System.Timers;
using System.Threading;
using Fragment = Android.App.Fragment;
using FragmentTransaction = Android.App.FragmentTransaction;
using Timer = System.Timers.Timer;

namespace Tornelio
{
	/// <summary>
	/// SingleTask launch mode keeps one instance in its task, so later search and timer intents
	/// arrive through OnNewIntent instead of creating a new activity; the searchable metadata makes
	/// system search deliver ACTION_SEARCH here.
	/// </summary>
	[Activity (ClearTaskOnLaunch=true, LaunchMode=LaunchMode.SingleTask)]
    [IntentFilter(new[] { "android.intent.action.SEARCH" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [MetaData("android.app.searchable", Resource = "@xml/searchable")]
    [MetaData("android.app.default_searchable", Value = "tornelio.SearchActivity")]
	public class HomeActivity : BaseActivity, AdapterView.IOnItemSelectedListener, SearchView.IOnCloseListener
	{
        // Assigned to the most recently created instance in OnCreate, giving other code a static
        // way to call back into the home screen.
        public static HomeActivity Instance { get; private set; }

        // Bundle keys written in OnSaveInstanceState and read back in OnCreate, so the tab and
        // both selections survive recreation.
        private const string STATE_SELECTED_NAVIGATION_ITEM = "HomeActivity:SelectedNavigationItem";
        private const string STATE_SELECTED_RECIPE_ID = "HomeActivity:SelectedRecipeId";
        // Tag given to the recipe detail fragment when ShowRecipeDetail adds it.
        private const string RECIPE_DETAIL_TAG = "HomeActivity:RecipeDetail";
        private const string RECIPE_LIST_TAG = "HomeActivity:RecipeList";
        private const string STATE_SELECTED_MENU_ID = "HomeActivity:SelectedMenuId";
        private const string MENU_DETAIL_TAG = "HomeActivity:MenuDetail";

        // Found in the layout by the sync_progress id; every sync callback null-checks it before
        // writing text or visibility.
        SyncFragment _SyncFragment;
        // Clickable cook mode button in the header; it is made visible in OnCreate when cook mode
        // is already active, and later by ShowCookModeButton.
        LinearLayout _CookMode;
        // Countdown text inside the cook mode button; OnResume shows it only when some cooking
        // timer is pending.
        TextView _CookModeTimerDisplay;
        // Loaded once in OnCreate and restarted by UpdateTimerDisplay on each tick of an expired
        // timer.
        Animation _CookTimerAnimation;
        View _CookModeDivider;

        bool _IsUserInitiatedNavItemSelection;

        // Captured on each options menu build so the search click handler can demote it; it is
        // null when the inflated menu has no item_home_sort.
        IMenuItem _SortActionItem;

        // Action view of the search item, replaced every time the options menu is rebuilt.
        SearchView _SearchView;

        // Progress dialog shown while a share link is generated and dismissed in
        // SyncManager_ShareLinkGenerationComplete.
        ProgressDialog _ShareDialog;

        // Set just before starting cook mode or SearchActivity so that the following OnPause skips
        // PepperApp.Pause once; OnPause then clears it.
        bool _SwitchingToCoreActivity;
        // Static, so it outlives recreation of the activity; once OnNewIntent has handled one
        // elapsed-timer intent, later ones only set BlockResumeSync and do not reopen cook mode.
        static bool _HasElapsedTimerIntent;

		// List-style fragments are created lazily and cached so that drawer navigation reuses the
		// same instance, while detail fragments are built anew each time.
		RecipesFragment _RecipeListFragment;
		MenusFragment _MenuListFragment;
        PlannerFragment _PlannerFragment;
        ShoppingFragment _ShoppingFragment;

        DrawerLayout _MainDrawer;
        RelativeLayout _MainContentContainer;
        RelativeLayout _MainMenuContainer;

        // Draws the drawer indicator; OnCreateOptionsMenu disables the indicator on detail screens
        // so the Home button acts as Back instead of opening the drawer.
        ActionBarDrawerToggle _DrawerToggle;

        // Both arrays are indexed by drawer position 0 to 4; index 4 (settings) never reaches the
        // action bar, because NavigateFromDrawer creates no fragment for it.
        public string[] _NavTitles;
        public int[] _NavIcons;

        // Each drawer button calls NavigateFromDrawer with a fixed index: recipes 0, menus 1,
        // planner 2, shopping 3, settings 4.
        ImageButton _MainMenuRecipes;
        ImageButton _MainMenuMenus;
        ImageButton _MainMenuPlanner;
        ImageButton _MainMenuShopping;
        ImageButton _MainMenuSettings;

        // 0 recipes, 1 menus, 2 planner, 3 shopping; NavigateFromDrawer stores only indices below
        // 4.
        public int NavIndex { get; set; }
        // -1 means the recipe list is showing; any other value is the recipe whose detail is
        // showing or, when set from another tab, will be shown on the next visit to recipes.
        public int SelectedRecipeId { get; set; }
        public int SelectedMenuId { get; set; }
        // Read in OnResume after a return from SearchActivity: a positive value opens that
        // recipe's detail and is then reset to 0.
        public int SearchRecipeId { get; set; }

        // Consulted by OnCreateOptionsMenu; when a flag is false, or cook mode is unavailable, the
        // Cook Now item of that screen is hidden.
        public bool PlannerCookNowMenuItemEnabled { get; set; }
        public bool MenuCookNowMenuItemEnabled { get; set; }
        // Whatever fragment currently fills main_content, or null before one is added; every relay
        // method below type-tests it before casting.
        public Fragment CurrentFragment 
        {
            get 
            {
                return FragmentManager.FindFragmentById(Resource.Id.main_content);
            }
        }
        // Derived from state, not from the fragment: NavIndex 0 with SelectedRecipeId 12 counts as
        // showing, NavIndex 0 with -1 does not.
        bool RecipeDetailIsShowing
        {
            get { return NavIndex == 0 && SelectedRecipeId > -1; }
        }

        // Same rule for menus: true only on tab 1 with a selected menu id above -1.
        bool MenuDetailIsShowing
        {
            get { return NavIndex == 1 && SelectedMenuId > -1; } 
        }

        public bool InShoppingList 
        {
            get { return NavIndex == 3; }
        }
        // One-second System.Timers.Timer created in OnResume and stopped in OnPause; its Elapsed
        // event fires on a pool thread, so the display update is posted back to the UI thread.
        Timer _DisplayTimer { get; set; }
		// Starts AppCenter, forces the action bar overflow menu, initializes the app on a fresh
		// launch, subscribes to sync events, sets theme and layout, restores saved state, wires
		// the drawer, and on a fresh launch either sends the user to login or starts sync and cook
		// mode setup.
		protected override void OnCreate(Bundle bundle)
		{
            Utility.Log("homeactivity.oncreate, prebase oncreate");
			base.OnCreate (bundle);

          
            Utility.Log("homeactivity.oncreate, preappcenterstart");
			try
            {
                // Any failure to start AppCenter is caught and ignored so that startup continues.
                AppCenter.Start("APPCENTER_APP_SECRET",
                    typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
            }
            catch (Exception ex)
			{

			}
            Utility.Log("homeactivity.oncreate, postappcenterstart");
			// we use our own menu button
			try
			{
				ViewConfiguration config = ViewConfiguration.Get(this);
				// Uses reflection to set ViewConfiguration's private sHasPermanentMenuKey field to
				// false, so the device reports no hardware menu key and the action bar shows its
				// overflow button; any reflection failure is swallowed.
				Field menuKeyField = config.Class.GetDeclaredField("sHasPermanentMenuKey");
				if (menuKeyField != null)
				{
					menuKeyField.Accessible = true;
					menuKeyField.SetBoolean(config, false);
				}
			}
			catch { }

            Instance = this;
            Utility.Log("homeactivity.oncreate, postinstance");
            // App-wide initialization with the default shared preferences runs only on a fresh
            // launch, not when restoring from a saved bundle.
            if (bundle == null)
            {
                Utility.Log("homeactivity.oncreate, null bundle 1, pre init app");
                PepperApp.Initialize(Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this));
                Utility.Log("homeactivity.oncreate, null bundle 1, post init app");
            }

            // Handlers are added on every OnCreate; each one posts its work to the UI thread,
            // because sync events can be raised from other threads.
            PepperApp.SyncManager.SynchronizationStarted += SynchronizationStarted;
            PepperApp.SyncManager.SynchronizationStatusChanged += SynchronizationStatusChanged;
            PepperApp.SyncManager.SynchronizationComplete += SynchronizationComplete;
            Utility.Log("homeactivity.oncreate, pre settheme");
			// The theme and the action bar window feature must be set before SetContentView, since
			// Android rejects window features requested after content has been added.
			SetTheme(Resource.Style.AppTheme);
            Utility.Log("homeactivity.oncreate, post settheme");
            RequestWindowFeature(WindowFeatures.ActionBar);
            Utility.Log("homeactivity.oncreate, post actionbar");
			// set the layout
			SetContentView(Resource.Layout.Home);

            Utility.Log("homeactivity.oncreate, post setcontentview");

			// Defaults of recipes tab with nothing selected, overwritten below when a saved bundle
			// exists.
			NavIndex = 0;
            SelectedRecipeId = -1;
            SelectedMenuId = -1;

            if (bundle != null)
			{
                NavIndex = bundle.GetInt(STATE_SELECTED_NAVIGATION_ITEM);
                SelectedRecipeId = bundle.GetInt(STATE_SELECTED_RECIPE_ID);
                SelectedMenuId = bundle.GetInt(STATE_SELECTED_MENU_ID);
                Utility.Log("homeactivity.oncreate, post selecteditems");
            }
            

            _NavTitles = Resources.GetStringArray(Resource.Array.nav_titles);
            _NavIcons = new int[] { 
                Resource.Drawable.icon_recipe, 
                Resource.Drawable.icon_menu,
                Resource.Drawable.icon_planner,
                Resource.Drawable.icon_shopping,
                Resource.Drawable.icon_shopping
            };

            _MainDrawer = FindViewById<DrawerLayout>(Resource.Id.main_drawer);
            _MainContentContainer = FindViewById<RelativeLayout>(Resource.Id.main_content_container);
            _MainMenuContainer = FindViewById<RelativeLayout>(Resource.Id.main_menu);

            _DrawerToggle = new ActionBarDrawerToggle(this, _MainDrawer, Resource.Drawable.ic_drawer, 
                Resource.String.opened_navigation_drawer, Resource.String.closed_navigation_drawer);
            _MainDrawer.SetDrawerListener(_DrawerToggle);

            // Posted to the drawer's message queue so that SyncState runs after layout, when the
            // drawer's open or closed state is final and the indicator icon can match it.
            _MainDrawer.Post(new Action(()=>{
                _DrawerToggle.SyncState();
            }));
            Utility.Log("homeactivity.oncreate, post drawer");
            _MainMenuRecipes = FindViewById<ImageButton>(Resource.Id.main_menu_recipes);
            _MainMenuRecipes.Click += (a,b) => {NavigateFromDrawer(0);};
            _MainMenuMenus = FindViewById<ImageButton>(Resource.Id.main_menu_menus);
            _MainMenuMenus.Click += (a,b) => {NavigateFromDrawer(1);};
            _MainMenuPlanner = FindViewById<ImageButton>(Resource.Id.main_menu_planner);
            _MainMenuPlanner.Click += (a,b) => {NavigateFromDrawer(2);};
            _MainMenuShopping = FindViewById<ImageButton>(Resource.Id.main_menu_shopping);
            _MainMenuShopping.Click += (a,b) => {NavigateFromDrawer(3);};
            _MainMenuSettings = FindViewById<ImageButton>(Resource.Id.main_menu_settings);
            _MainMenuSettings.Click += (a,b) => {NavigateFromDrawer(4);};

            Utility.Log("homeactivity.oncreate, post tab init");
            ActionBar.SetHomeButtonEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Uses the restored NavIndex, so a recreated activity shows the correct title and logo
            // before any navigation happens.
            ActionBar.Title = _NavTitles[NavIndex];
            ActionBar.SetLogo(_NavIcons[NavIndex]);
            Utility.Log("homeactivity.oncreate, post actionbar");
            // Only on a fresh launch; after recreation the FragmentManager restores the previous
            // fragment into main_content itself.
            if (bundle == null)
            {
                NavigateFromDrawer(NavIndex);
            }

            _SyncFragment = (SyncFragment)FragmentManager.FindFragmentById(Resource.Id.sync_progress);

            _CookMode = FindViewById<LinearLayout>(Resource.Id.cook_mode_button);
            _CookModeTimerDisplay = FindViewById<TextView>(Resource.Id.cook_mode_button_timer);
            _CookModeDivider = FindViewById<View>(Resource.Id.cook_mode_divider);
            _CookMode.Click += delegate { BackToCookMode(); };
            _CookMode.Visibility = PepperApp.IsInCookMode ? ViewStates.Visible : ViewStates.Gone;

            _CookTimerAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.cook_timer_anim);

            // With no valid pairing the login screen is started and this activity finishes;
            // otherwise analytics, the periodic sync timer and cook mode setup are started.
            if (bundle == null)
            {
                if (!PepperApp.SyncManager.HasValidPairing())
                {
                    Utility.Log("homeactivity.oncreate, pre login");
                    Intent startLogin = new Intent(this, typeof(LoginActivity));
                    this.StartActivity(startLogin);
                    Utility.Log("homeactivity.oncreate, post login start activity");
                    Finish();
                    Utility.Log("homeactivity.oncreate, post login finish");
                }
                else
                {
                    Analytics.Initialize();
                    PepperApp.StartSyncTimer();
                    PepperApp.InitialCookModeSetup();

                }
            }

        }



        // Picks the fragment for a drawer index, swaps it into main_content, and updates the
        // title, logo and options menu. For recipes, returning from another tab with a recipe
        // still selected reopens its detail: NavIndex 2 and SelectedRecipeId 7 gives
        // RecipeDetailFragment for 7, while tapping recipes while already on recipes resets the
        // selection and shows the cached list.
        private void NavigateFromDrawer(int index)
        {
            Utility.Log("Navigated from drawer: " + index);
            Fragment nextFragment = null;
            switch (index)
            {
                case 0: // Recipes
                    if (SelectedRecipeId > 0 && NavIndex != 0)
						nextFragment = RecipeDetailFragment.NewInstance(SelectedRecipeId, string.Empty);
                    else
                    {
                        SelectedRecipeId = -1;
                        if (_RecipeListFragment == null)
                            _RecipeListFragment = RecipesFragment.NewInstance();
                        nextFragment = _RecipeListFragment;
                    }
                    break;
                case 1: // Menus
                    // Menus follow the same pattern, except that in split view the cached list
                    // fragment is shown even when a menu is selected.
                    if (SelectedMenuId > 0 && NavIndex != 1)
                    {
                        if (MenusFragment.SplitView)
                        {
                            if (_MenuListFragment == null)
                                _MenuListFragment = MenusFragment.NewInstance();
                            nextFragment = _MenuListFragment;
                        }
                        else
                            nextFragment = MenuDetailFragment.NewInstance(SelectedMenuId);
                    }
                    else
                    {
                        SelectedMenuId = -1;
                        if (_MenuListFragment == null)
                            _MenuListFragment = MenusFragment.NewInstance();
                        nextFragment = _MenuListFragment;
                    }
                    break;
                case 2: // Planner
                    if (_PlannerFragment == null)
                        _PlannerFragment = PlannerFragment.NewInstance();
                    nextFragment = _PlannerFragment;
                    break;
                case 3: // Shopping
                    if (_ShoppingFragment == null)
                        _ShoppingFragment = ShoppingFragment.NewInstance();
                    nextFragment = _ShoppingFragment;
                    break;
                // Settings opens its own activity and yields no fragment, so neither the content
                // nor the title changes.
                case 4: // Settings
                    Intent startSettings = new Intent(this, typeof(SettingsActivity));
                    this.StartActivity(startSettings);
                    break;
            }

            if (nextFragment != null)
            {
                Fragment currentFragment = this.CurrentFragment;
                FragmentTransaction trans = FragmentManager.BeginTransaction();
                trans.Replace(Resource.Id.main_content, nextFragment);
                // The previous fragment is removed explicitly in the same transaction unless it is
                // the fragment being shown again.
                if (currentFragment != null && currentFragment != nextFragment)
                        trans.Remove(currentFragment);
                trans.Commit();

                ActionBar.Title = _NavTitles[index];
                ActionBar.SetLogo(_NavIcons[index]);
                HideSoftKeyboard();
                InvalidateOptionsMenu();
            }

            // Index 4 is not stored, so NavIndex keeps describing the tab left underneath the
            // settings screen.
            if (index < 4)
                NavIndex = index;

            // Runs for every index, so the drawer closes whichever button was tapped.
            _MainDrawer.CloseDrawer(_MainMenuContainer);
        }

		// On recipes or menus with a positive selection, Back returns to the list and stops there.
		// Tabs 0 to 3 otherwise end with break and never call the base handler, so
		// base.OnBackPressed runs only for a NavIndex outside 0 to 3.
		public override void OnBackPressed()
		{
            switch (NavIndex)
            {
                case 0:
                    if (SelectedRecipeId > 0)
                    {
                        BackToRecipeList();
                        return;
                    }
                    break;
                case 1:
                    if (SelectedMenuId > 0)
                    {
                        BackToMenuList();
                        return;
                    }
                    break;
                case 2:
                case 3:
                    break;
                default:
                    base.OnBackPressed();
                    break;
            }
		}

        // Saves the three values that OnCreate reads back under the same keys.
        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutInt(STATE_SELECTED_NAVIGATION_ITEM, NavIndex);
            outState.PutInt(STATE_SELECTED_RECIPE_ID, SelectedRecipeId);
            outState.PutInt(STATE_SELECTED_MENU_ID, SelectedMenuId);
            base.OnSaveInstanceState(outState);
        }

        // Handles intents delivered to the running single-task instance: elapsed-timer
        // notifications and search requests.
        protected override void OnNewIntent(Intent intent)
        {
            if (intent.HasExtra("elapsedTimerId"))
            {
                Utility.Log("elapsed timer intent captured");

                // Repeat timer intents only set BlockResumeSync; the first one also prepares cook
                // mode and reopens it. That branch does not return, so it continues to the search
                // check and base.OnNewIntent.
                if (_HasElapsedTimerIntent)
                {
                    PepperApp.BlockResumeSync = true;
                    return;
                }
                else
                {
                    _HasElapsedTimerIntent = true;
                    PepperApp.BlockResumeSync = true;
                    PepperApp.InitialCookModeSetup();
                    BackToCookMode();
                }
            }

            // Pressed search button, either redirect to recipe detail or show search fragment with results
            if (intent.Action == Intent.ActionSearch)
            {
                string query = intent.GetStringExtra("user_query");
                if (string.IsNullOrEmpty(query))
                {
                    query = intent.GetStringExtra(SearchManager.Query);
                }
                // int.TryParse writes 0 when DataString is null or not numeric, replacing the
                // initial -1. For example, data "42" opens recipe 42 directly, while free text
                // with no data goes to SearchActivity with the query.
                int searchRecipeId = -1;
                int.TryParse(intent.DataString, out searchRecipeId);
                Utility.Log("search recipe id: " + searchRecipeId);
                PepperApp.BlockResumeSync = true;
                if (searchRecipeId == 0)
                {             
                    // Marks the launch of SearchActivity so the next OnPause skips
                    // PepperApp.Pause.
                    _SwitchingToCoreActivity = true;
                    Intent showSearch = new Intent(this, typeof(SearchActivity));
                    showSearch.PutExtra("recipe_id", searchRecipeId);
                    showSearch.PutExtra("query", query);
                    this.StartActivity(showSearch);
                }
                else
                {
                    // ShowRecipeDetail replaces the fragment only while on the recipes tab; on
                    // another tab it only stores the id, which NavigateFromDrawer opens on the
                    // next visit to recipes.
                    ShowRecipeDetail(searchRecipeId);
                }
            }

            base.OnNewIntent(intent);
        }

		// Stops the countdown timer, and calls PepperApp.Pause unless the activity is only
		// changing configuration or is handing off to cook mode or search. The configuration flag
		// is recorded for the next OnResume.
		protected override void OnPause()
		{
            if (_DisplayTimer != null)
            {
                _DisplayTimer.Stop();
                _DisplayTimer = null;
            }

			if (!IsChangingConfigurations)
			{
                if (_SwitchingToCoreActivity)
                {
                    _SwitchingToCoreActivity = false;
                }
                else 
				    PepperApp.Pause();
			}
            _ChangedConfigurationOnPause = IsChangingConfigurations;

			base.OnPause();
		}

		// Shows a countdown for the next expiring cooking timer, if any, and then decides whether
		// PepperApp.Resume runs: not after a configuration change, and only for the edit screen
		// when returning from an activity named in SwitchFromActivity.
		protected override void OnResume()
		{
            // is a cooking timer about to expire? If so, set its display to visible
            CookingTimer nextExpiringTimer = PepperApp.Timers.NextExpiringTimer;
            if (nextExpiringTimer != null)
            {
                _CookModeDivider.Visibility = ViewStates.Visible;
                _CookModeTimerDisplay.Visibility = ViewStates.Visible;
                UpdateTimerDisplay(nextExpiringTimer);

                // The closure captures the timer found now, so each one-second tick keeps showing
                // that same timer until the next resume builds a new one.
                _DisplayTimer = new Timer(1000);
                _DisplayTimer.Elapsed += delegate
                {
                    TornelioApplication.Instance.RunOnUIThread(() =>
                        UpdateTimerDisplay(nextExpiringTimer));
                };
                _DisplayTimer.AutoReset = true;
                _DisplayTimer.Enabled = true;
                _DisplayTimer.Start();

            }
            else
            {
                _CookModeDivider.Visibility = ViewStates.Gone;
                _CookModeTimerDisplay.Visibility = ViewStates.Gone;
            }

            bool performResume = false;
            if (_ChangedConfigurationOnPause)
            {
                _ChangedConfigurationOnPause = false;
            }
            else if (PepperApp.SwitchFromActivity != String.Empty)
            {
                // Matches the class name left in PepperApp.SwitchFromActivity; any name not listed
                // clears the value without calling Resume.
                switch (PepperApp.SwitchFromActivity)
                {
                    case "tornelio.EditRecipeActivity":
                        performResume = true;
                        // After editing, a recipe detail reloads its recipe; any other current
                        // fragment only redraws its view.
                        if (this.CurrentFragment is RecipeDetailFragment)
                        {
                            RecipeDetailFragment recipeDetailFragment = (RecipeDetailFragment)this.CurrentFragment;
                            recipeDetailFragment.RebindRecipe();
                            break;
                        }
                        this.CurrentFragment.View.Invalidate();
                        break;
                    case "tornelio.SearchActivity":
                        // Setting Iconified twice is deliberate: the first call clears any query
                        // text still in the SearchView and the second collapses it.
                        _SearchView.Iconified = true;
                        _SearchView.Iconified = true;
                        if (SearchRecipeId > 0)
                        {
                            ShowRecipeDetail(SearchRecipeId);
                            SearchRecipeId = 0;
                        }
                        break;
                }
                // Cleared so that a later plain resume takes the normal path.
                PepperApp.SwitchFromActivity = String.Empty;
            }
            else
            {
                performResume = true;

            }

            if (performResume)
            {
                PepperApp.Resume();
            }

			base.OnResume();
		}

        // Formats the timer as an optional minus sign, optional hours and two-digit minutes and
        // seconds. For example, 1 h 5 min 3 s remaining shows "1:05:03", and a timer expired for
        // 42 s shows "-00:42" in a fixed RGB colour with the pulse animation. TimeSpan.Hours holds
        // only 0 to 23, so whole days are not shown.
        private void UpdateTimerDisplay(CookingTimer timer)
        {
            TimeSpan display = timer.Expired ? timer.TimeSinceExpiration : timer.Remaining;
            string timerText = string.Format("{0}{1}{2}:{3}",
               timer.Expired ? "-" : "",
               display.Hours > 0 ? display.Hours + ":" : "",
               display.Minutes.ToString("00"), display.Seconds.ToString("00"));
            _CookModeTimerDisplay.Text = timerText;
            if (timer.Expired)
            {
                _CookModeTimerDisplay.SetTextColor(Color.Rgb(179, 217, 105));
                _CookModeTimerDisplay.StartAnimation(_CookTimerAnimation);
            }
            else
            {
                _CookModeTimerDisplay.SetTextColor(Color.White);
            }
        }

		// On Back, BackFromDetail first swaps a recipe detail, or a menu detail outside split
		// view, for its list and resets the id. It returns false in every branch, so the key is
		// always passed on to base.OnKeyDown.
		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back)
			{
				bool consumed = BackFromDetail();
				if (consumed)
					return false;
			}

			return base.OnKeyDown(keyCode, e);
		}

		// Chooses the menu resource from NavIndex, the current selection and the device idiom, and
		// sets the drawer indicator to match. It then wires the search item, which every inflated
		// menu must contain because it is used without a null check.
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
            Utility.Log("on create options menu");
            if (NavIndex == 1)
            {
                if (SelectedMenuId > -1)
                {
                    // Outside split view a menu detail fills the screen, so the indicator is
                    // turned off and Home acts as Back; the sort item is also hidden there.
                    if (!MenusFragment.SplitView)
                        _DrawerToggle.DrawerIndicatorEnabled = false;
                    if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
                        MenuInflater.Inflate(Resource.Menu.sub_home_active_menu_tablet, menu);
                    else
                        MenuInflater.Inflate(Resource.Menu.sub_home_active_menu, menu);

                    if (!MenusFragment.SplitView)
                    {
                        IMenuItem selectMenu = menu.FindItem(Resource.Id.item_home_sort);
                        selectMenu.SetVisible(false);
                    }
                    if (!MenuCookNowMenuItemEnabled || !PepperApp.IsCookModeAvailable)
                        this.HideCookNowMenuOption(menu);
                }
                else
                {
                    _DrawerToggle.DrawerIndicatorEnabled = true;
                    if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
                        MenuInflater.Inflate(Resource.Menu.sub_home_menu_tablet, menu);
                    else
                        MenuInflater.Inflate(Resource.Menu.sub_home_menu, menu);
                }
            }
            else if (NavIndex == 2)
            {
                _DrawerToggle.DrawerIndicatorEnabled = true;
                if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
                    MenuInflater.Inflate(Resource.Menu.sub_home_planner_menu_tablet, menu);
                else
                {
                    MenuInflater.Inflate(Resource.Menu.sub_home_planner_menu, menu);
                    if (!PlannerCookNowMenuItemEnabled || !PepperApp.IsCookModeAvailable)
                        this.HideCookNowMenuOption(menu);
                }
            }
            else if (NavIndex == 3)
            {
                _DrawerToggle.DrawerIndicatorEnabled = true;
                if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
                    MenuInflater.Inflate(Resource.Menu.sub_home_shopping_menu_tablet, menu);
                else
                    MenuInflater.Inflate(Resource.Menu.sub_home_shopping_menu, menu);
            }
            else if (RecipeDetailIsShowing)
            {
                // Recipe detail always turns the indicator off, so Home returns to the list
                // through OnOptionsItemSelected.
                _DrawerToggle.DrawerIndicatorEnabled = false;
                if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
                    MenuInflater.Inflate(Resource.Menu.sub_home_recipe_detail_menu_tablet, menu);
                else
                {
                    MenuInflater.Inflate(Resource.Menu.sub_recipe_detail_menu, menu);
                }
                if (!PepperApp.IsCookModeAvailable)
                    this.HideCookNowMenuOption(menu);
            }
            else
            {
                // recipe list
                _DrawerToggle.DrawerIndicatorEnabled = true;
                // The recipe list branch also resets the title and logo, since returning from a
                // detail does not restore them elsewhere.
                ActionBar.Title = _NavTitles[0];
                ActionBar.SetDisplayShowTitleEnabled(true);
                ActionBar.SetDisplayUseLogoEnabled(true);
                ActionBar.SetLogo(Resource.Drawable.icon_recipe);
                if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
                {
                    MenuInflater.Inflate(Resource.Menu.sub_home_recipe_menu_tablet, menu);
                    IMenuItem gridViewMenu = menu.FindItem(Resource.Id.item_home_grid_view);

                    // The toggle item offers the opposite of the current mode: grid mode shows the
                    // list view option, list mode shows the grid view option.
                    if (PepperApp.UseRecipeGrid)
                    {
                        gridViewMenu.SetIcon(Resource.Drawable.list_view);
                        gridViewMenu.SetTitle("List View");
                    }
                    else
                    {
                        gridViewMenu.SetIcon(Resource.Drawable.grid_view);
                        gridViewMenu.SetTitle("Grid View");
                    }

                    
                    

                    
                }
                else
                {
                    // phone
                    MenuInflater.Inflate(Resource.Menu.sub_home_recipe_menu, menu);
                }
            }

            _SortActionItem = menu.FindItem(Resource.Id.item_home_sort);

			IMenuItem searchView = menu.FindItem (Resource.Id.item_home_search);
            _SearchView = (SearchView)searchView.ActionView;
			if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
			{
                // On tablets the platform's internal search_button image is looked up by resource
                // name and given the app's own icon.
                int searchButtonIdentifier = Resources.GetIdentifier("android:id/search_button", null, null);
                ImageView searchButton = _SearchView.FindViewById<ImageView> (searchButtonIdentifier);
				searchButton.SetImageResource(Resource.Drawable.ic_action_search);
			}

			SearchManager searchManager = (SearchManager)GetSystemService(Context.SearchService);
            _SearchView.SetSearchableInfo(searchManager.GetSearchableInfo(ComponentName));



            _SearchView.SearchClick += (a,b) =>
			{
				_MainDrawer.CloseDrawer(_MainMenuContainer);
				// Converts the screen width to dp: 1080 px at density 3 is 360 dp, below 850, so
				// the sort item moves to overflow and the search field takes focus with its
				// current query.
				int width = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
				if (width < 850 && _SortActionItem != null)
				{
					// hide the sort button
                    _SortActionItem.SetShowAsAction(ShowAsAction.Never);

					// show search text and keyboard
                    _SearchView.SetQuery(_SearchView.Query, false);
                    _SearchView.RequestFocus();
				}
			};
            // OnClose invalidates the menu, which rebuilds the sort item with its inflated
            // show-as-action setting.
            _SearchView.SetOnCloseListener(this);

			return true;
		}

        private void HideCookNowMenuOption(IMenu menu)
        {
            // Requires the inflated menu to contain item_home_cook_now, because FindItem's result
            // is used directly.
            menu.FindItem(Resource.Id.item_home_cook_now).SetVisible(false);
        }

		// Lets the drawer toggle handle Home first when its indicator is enabled. Any other item
		// closes the drawer and collapses the search view, then is routed by id; unknown ids
		// return false so the framework can offer them elsewhere.
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
            Utility.Log("onoptionsitemselected: " + item.ItemId);
            if (_DrawerToggle.DrawerIndicatorEnabled && _DrawerToggle.OnOptionsItemSelected(item))
            {
                Utility.Log("onoptionsitemselected, returning true from drawertoggle");
                return true;
            }
			if (item.ItemId != global::Android.Resource.Id.Home)
				_MainDrawer.CloseDrawer(_MainMenuContainer);

			_SearchView.Iconified = true;
			_SearchView.Iconified = true;

			switch (item.ItemId)
			{
				// handle menu button in the activity; button may be pressed on search fragment, etc.
				case global::Android.Resource.Id.Home:
					Utility.Log ("oois: home");
                    // With the indicator disabled, Home leaves a recipe or menu detail the same
                    // way Back does; on other tabs it is consumed without effect.
                    switch (NavIndex)
                    {
                        case 0: // recipes
                            if (SelectedRecipeId > 0)
                                BackFromDetail();
                            break;
                        case 1: // menus
                            if (SelectedMenuId > 0)
                                BackFromDetail();
                            break;
                    }
                    	
					return true;
				// all tabs
				case Resource.Id.item_home_sort:
					// Sorting is delegated by fragment type: recipes open the sort and filter
					// dialog, while menus and shopping show their own sort menus.
					if (CurrentFragment is RecipesFragment)
					{
						SortFilterDialogFragment dialog = SortFilterDialogFragment.NewInstance();
						dialog.Show(FragmentManager, "sort_filter_dialog_fragment");
					}
					else if (CurrentFragment is MenusFragment)
					{
						MenusFragment fragment = (MenusFragment)CurrentFragment;
						fragment.ShowSortMenu();
					}
                    else if (CurrentFragment is ShoppingFragment)
                    {
                        ShoppingFragment fragment = (ShoppingFragment)CurrentFragment;
                        fragment.ShowSortMenu();
                    }
					return true;
                // recipe tab
                case Resource.Id.item_home_grid_view:
                    if (this.CurrentFragment is RecipesFragment)
                    {
                        ((RecipesFragment)this.CurrentFragment).ToggleListView();
                        // Rebuilds the menu so the toggle item's icon and title flip to the new
                        // mode.
                        InvalidateOptionsMenu();
                        return true;
                    }
                    return true;
                case Resource.Id.item_home_cook_now:
                    SelectedCookNow();
                    return true;
				case Resource.Id.item_home_menu_add:
					// -1 marks a new recipe and is the only value that logs the add-recipe event.
					StartEditRecipe(-1);
					return true;
				// recipe detail
				case Resource.Id.item_home_edit:
					StartEditRecipe(SelectedRecipeId);
					return true;
                case Resource.Id.item_home_scale:
                    ShowScalerPopup();
                    return true;
				case Resource.Id.item_home_delete:
                    DeleteRecipeDialogFragment recipeDialog = DeleteRecipeDialogFragment.NewInstance();
                    recipeDialog.Show(FragmentManager, "delete_recipe_dialog");
					return true;
				case Resource.Id.item_home_share:
					ShareRecipe();
					return true;
				case Resource.Id.item_home_add:
					OpenAddToPlannerDialog();
					return true;
                case Resource.Id.item_home_planner_text:
                    if (this.CurrentFragment is PlannerFragment)
                    {
                        PlannerFragment plannerFragment = (PlannerFragment)this.CurrentFragment;
                        // The dialog receives the planner's currently selected date as separate
                        // year, month and day values.
                        AddTextToPlannerDialogFragment addTextDialog = AddTextToPlannerDialogFragment.NewInstance(plannerFragment.SelectedDate.Year, plannerFragment.SelectedDate.Month, plannerFragment.SelectedDate.Day);

                        addTextDialog.Show(FragmentManager, "add_text_dialog");
                    }
                    
                    return true;
				case Resource.Id.item_home_menu:
                    if (this.CurrentFragment is RecipeDetailFragment)
                    {
                        RecipeDetailFragment recipeDetailFragment = (RecipeDetailFragment)this.CurrentFragment;
                        // Passes the detail's current scale multiplier so the menu entry keeps the
                        // scaled amounts.
                        AddToMenuDialogFragment menuDialog = AddToMenuDialogFragment.NewInstance(SelectedRecipeId, recipeDetailFragment.Multiplier);
                        
                        menuDialog.Show(FragmentManager, "add_to_menu_dialog");
                    }
                   
					return true;
				// menu detail
				case Resource.Id.item_home_delete_menu:
                    DeleteMenuDialogFragment menuDialogFragment = DeleteMenuDialogFragment.NewInstance();
                    menuDialogFragment.Show(FragmentManager, "delete_menu_dialog");
					return true;
				case Resource.Id.item_home_edit_menu:
                    EditMenuDialogFragment editDialog = EditMenuDialogFragment.NewInstance(SelectedMenuId);
                    editDialog.Show(FragmentManager, "edit_menu_dialog");
					return true;
				case Resource.Id.item_home_add_to_shopping:
					AddToShoppingList();
					return true;
                case Resource.Id.item_home_clear_shopping:
                    ClearShoppingDialogFragment dialogFrag = ClearShoppingDialogFragment.NewInstance();
                    dialogFrag.Show(FragmentManager, "clear_shopping");
                    return true;
			}


			return false;
		}

		// Sets BlockResumeSync before the system search UI takes over.
		public override bool OnSearchRequested()
		{
			PepperApp.BlockResumeSync = true;
			return base.OnSearchRequested();
		}

        // Selecting the current position is treated as a request to leave a detail screen; any
        // other position navigates.
        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            if (position == NavIndex)
            {
                // might be in detail screen
                BackFromDetail();
                return;
            }
			NavigateFromDrawer(position);

        }

        public void OnNothingSelected(AdapterView parent)
        {
            
        }

		// Callback from the sort and filter dialog; it only has an effect while the recipe list is
		// showing.
		public void SortFilterDialogChanged()
		{
			// only valid from recipe screen
			if (CurrentFragment is RecipesFragment)
			{
				RecipesFragment fragment = (RecipesFragment)CurrentFragment;
				fragment.NotifyRecipeSortFilterChanged();
			}
		}

        // Opens the scaler popup at the bottom of the content area, seeded with the detail's
        // multiplier or "1". Its size is 360 by 140 dp in pixels, with the width capped to the
        // container: at density 2 that is 720 by 280 px, and a 600 px container narrows the width
        // to 600.
        private void ShowScalerPopup()
        {
            string multiplierString = "1";
            if (this.CurrentFragment is RecipeDetailFragment)
            {
                RecipeDetailFragment fragment = (RecipeDetailFragment)this.CurrentFragment;
                multiplierString = fragment.Multiplier;
            }

            RelativeLayout base_layout = FindViewById<RelativeLayout>(Resource.Id.main_content_container);
            int dp_height = (int)Math.Round(Resources.DisplayMetrics.Density * 140);
            int dp_width = (int)Math.Round(Resources.DisplayMetrics.Density * 360);

            var scalerPopup = new RecipeScalerPopup(this, Math.Min(dp_width, base_layout.Width), dp_height, multiplierString);
            scalerPopup.ShowAtLocation(base_layout, GravityFlags.Bottom, 0, 0);
            scalerPopup.SelectedScale += SelectedScale;

        }

        // Applies the picked multiplier only if a recipe detail is still the current fragment.
        protected void SelectedScale(string multiplier)
        {
            if (this.CurrentFragment is RecipeDetailFragment)
            {
                RecipeDetailFragment fragment = (RecipeDetailFragment)this.CurrentFragment;
                fragment.ChangeMultiplier(multiplier);
            }
        }

		public void StartEditRecipe(int recipeId)
		{
			if (recipeId == -1)
				Analytics.TrackEvent("recipelist_addrecipe");
			
			// Records this activity's class name in SwitchFromActivity so that OnResume can handle
			// the return from the edit screen.
			PepperApp.SwitchFromActivity = this.Class.Name;
			Intent editRecipe = new Intent(this, typeof(EditRecipeActivity));
			this.StartActivity(editRecipe);
		}

		// Stores the id and, on the recipes tab, replaces the current fragment with a new detail
		// tagged RECIPE_DETAIL_TAG and refreshes the menu.
		public void ShowRecipeDetail(int recipeId)
		{
			SelectedRecipeId = recipeId;
            if (NavIndex == 0)
            {
                Fragment currentFragment = this.CurrentFragment;
                RecipeDetailFragment recipeDetailFragment = RecipeDetailFragment.NewInstance(recipeId, String.Empty);
                FragmentTransaction fragTransaction = FragmentManager.BeginTransaction();
                fragTransaction.Replace(Resource.Id.main_content, recipeDetailFragment, RECIPE_DETAIL_TAG);

                if (currentFragment != null)
                    fragTransaction.Remove(currentFragment);

                fragTransaction.Commit();
                InvalidateOptionsMenu();
            }

		}

		// Clears the selection and shows the cached list fragment, creating it if needed; callers
		// that need the options menu rebuilt call InvalidateOptionsMenu themselves.
		private void BackToRecipeList()
		{
			SelectedRecipeId = -1;
			if (_RecipeListFragment == null)
				_RecipeListFragment = RecipesFragment.NewInstance();
			
			FragmentTransaction fragTransaction = FragmentManager.BeginTransaction();
            fragTransaction.Replace(Resource.Id.main_content, _RecipeListFragment);
			fragTransaction.Commit();
		}

        // Deletes the recipe held by the current detail fragment, then returns to the list through
        // ActiveRecipeDeleted.
        public void DeletedSelectedRecipe()
        {
			if (this.CurrentFragment is RecipeDetailFragment)
			{
				RecipeDetailFragment fragment = (RecipeDetailFragment)this.CurrentFragment;
                RecipeDataContext.Instance.DeleteRecipe(fragment.Recipe);
				ActiveRecipeDeleted ();
			}
			
        }

		public void ActiveRecipeDeleted()
		{
			SelectedRecipeId = -1;
			BackToRecipeList();
			InvalidateOptionsMenu();
		}

		// Shows a progress dialog and requests a share link for the recipe's RemoteId, or shows a
		// connectivity alert when offline. Removing the handler before adding it keeps exactly one
		// subscription, so repeated shares trigger the callback once each.
		public void ShareRecipe()
		{
			if (this.CurrentFragment is RecipeDetailFragment)
			{
				RecipeDetailFragment fragment = (RecipeDetailFragment)this.CurrentFragment;

                if (Utility.HasConnectivity())
                {
                    _ShareDialog = ProgressDialog.Show(this, string.Empty, "Generating link, please wait...", true, false);
                    Analytics.TrackEvent("recipe_share");
                    PepperApp.SyncManager.ShareLinkGenerationComplete -= SyncManager_ShareLinkGenerationComplete;
                    PepperApp.SyncManager.ShareLinkGenerationComplete += SyncManager_ShareLinkGenerationComplete;
                    PepperApp.SyncManager.GenerateShareLinkAsync(fragment.Recipe.RemoteId, true);
                }
                else
                    Utility.ShowConnectivityAlert(this, "You must be connected to the Internet to share recipes.");				
			}
		}

		// Runs on the UI thread: it dismisses the progress dialog and offers a plain-text chooser
		// with the recipe title and the decoded link. Any exception is swallowed, for example when
		// the current fragment is no longer a recipe detail and the cast fails.
		void SyncManager_ShareLinkGenerationComplete(string url)
		{
            PepperApp.RunOnUIThread(() => {
                try
                {
                    RecipeDetailFragment fragment = (RecipeDetailFragment)this.CurrentFragment;
                    if (_ShareDialog != null)
                        _ShareDialog.Dismiss();
                    PepperApp.BlockResumeSync = true;
                    Intent send = new Intent(Intent.ActionSend);
                    send.SetType("text/plain");
                    send.PutExtra(Intent.ExtraText, string.Format("Check out my recipe for {0} on Tornelio!\n{1}", fragment.Recipe.Title, HttpUtility.UrlDecode(url)));
                    send.PutExtra(Intent.ExtraSubject, "Tornelio Recipe for " + fragment.Recipe.Title);
                    this.StartActivity(Intent.CreateChooser(send, "Share Using"));
                }
                catch
                {
                    
                }
            });
			
		}

        //+++++++++++++ MENU +++++++++++++//

        public void ShowMenuDetail(int menuId)
        {
            // Unlike ShowRecipeDetail, this swaps the content without checking NavIndex.
            SelectedMenuId = menuId;
            Fragment currentFragment = this.CurrentFragment;
            MenuDetailFragment menuDetailFragment = MenuDetailFragment.NewInstance(menuId);
            FragmentTransaction fragTransaction = FragmentManager.BeginTransaction();
            fragTransaction.Replace(Resource.Id.main_content, menuDetailFragment);

            if (currentFragment != null)
                fragTransaction.Remove(currentFragment);

            fragTransaction.Commit();
            InvalidateOptionsMenu();

        }

        // Only outside split view: a new list fragment replaces the detail, while in split view
        // the content is left as it is.
        private void BackToMenuList()
        {
            if (!MenusFragment.SplitView)
            {
                Fragment menuList = MenusFragment.NewInstance();
                FragmentTransaction fragTransaction = FragmentManager.BeginTransaction();
                fragTransaction.Replace(Resource.Id.main_content, menuList);
                fragTransaction.Commit();
            }
        }

        public void DeletedSelectedMenu()
        {
            // Only a positive id is looked up and deleted; the screen then returns to the list.
            if (SelectedMenuId > 0)
            {
                var menu = RecipeDataContext.Instance.GetMenuById(SelectedMenuId);
                RecipeDataContext.Instance.DeleteMenu(menu);
                ActiveMenuDeleted();
            }

        }

        public void ActiveMenuDeleted()
        {
            SelectedMenuId = -1;
            BackToMenuList();
            InvalidateOptionsMenu();
        }

        // Saves a free-text planner entry for the date and meal type, then reloads the planner if
        // it is showing.
        public void AddTextToPlanner(string text, DateTime date, MealType type)
        {
            RecipeDataContext.Instance.CreateCookingSchedule(text, type, date);
            Analytics.TrackEvent("planner_addtextitem");
            if (this.CurrentFragment is PlannerFragment)
            {
                PlannerFragment plannerFragment = (PlannerFragment)this.CurrentFragment;
                plannerFragment.ReloadData(null);
            }
        }

        public void OpenModifyPlannerItemDialog(int position)
        {
            ModifyPlannerItemDialogFragment modifyDialog = ModifyPlannerItemDialogFragment.NewInstance(position);
            modifyDialog.Show(FragmentManager, "modify_planner_day");
        }

        // Builds the add-to-planner dialog from the recipe detail on tab 0 or the selected menu on
        // tab 1, and reports whether a dialog was shown.
        private bool OpenAddToPlannerDialog()
        {
            AddToPlannerDialogFragment addDialog = null;
            if (NavIndex == 0)
            {
                if (this.CurrentFragment is RecipeDetailFragment)
                {
                    RecipeDetailFragment recipeDetailFragment = (RecipeDetailFragment)this.CurrentFragment;
                    addDialog = AddToPlannerDialogFragment.NewRecipeInstance(recipeDetailFragment.RecipeId, recipeDetailFragment.Multiplier);
                }
            }
            else if (NavIndex == 1)
            {
                addDialog = AddToPlannerDialogFragment.NewMenuInstance(SelectedMenuId);                
            }

            if (addDialog != null)
            {
                addDialog.Show(FragmentManager, "add_to_planner");
                return true;
            }
            return false;
            
        }

        // Clears the stored list first, then empties the visible adapters, logs the event and
        // starts the shopping data worker.
        public void ClearShoppingList()
        {
            RecipeDataContext.Instance.ClearShoppingList();

            if (this.CurrentFragment is ShoppingFragment)
            {
                ShoppingFragment fragment = (ShoppingFragment)this.CurrentFragment;
                fragment.ClearAdaptors();
            }
            Analytics.TrackEvent("shopping_clearlist");
            PepperApp.RunShoppingDataWorker();
        }

		public void UpdateShoppingList()
		{
            if (this.CurrentFragment is ShoppingFragment)
            {
                ShoppingFragment fragment = (ShoppingFragment)this.CurrentFragment;
                fragment.OnNewData();
            }
		}

        // A false result from the data context means the recipe or menu was already in the list,
        // and the message says so; on any other screen nothing happens.
        private void AddToShoppingList()
        {
            bool success;
            string message;
            if (this.CurrentFragment is RecipeDetailFragment)
            {
                RecipeDetailFragment fragment = (RecipeDetailFragment)this.CurrentFragment;

                success = RecipeDataContext.Instance.AddRecipeToShoppingList(fragment.Recipe, fragment.Multiplier);
                message = success ? "Recipe added to shopping list." : "This recipe is already in the shopping list.";
                Analytics.TrackEvent("recipe_addtoshopping");
            }
            else if (MenuDetailIsShowing)
            {
                var menu = RecipeDataContext.Instance.GetMenuById(SelectedMenuId);
                success = RecipeDataContext.Instance.AddMenuToShoppingList(menu);
                message = success ? "Menu added to shopping list." : "This menu is already in the shopping list.";
                Analytics.TrackEvent("menu_addtoshopping");
            }
            else
                return;

            AddedToShoppingDialogFragment dialog = AddedToShoppingDialogFragment.NewInstance(message);
            dialog.Show(FragmentManager, "modify_planner_day");
        }

		// Starts cook mode for the recipe detail, the selected menu or the planner's selected day.
		// If cook mode is already running a different recipe or menu, a change dialog is shown
		// instead; the same target simply reopens cook mode.
		public void SelectedCookNow()
		{
            if (this.CurrentFragment is RecipeDetailFragment)
			{
                //show alert dialog if current selected recipe is different from this 
                RecipeDetailFragment details = (RecipeDetailFragment)this.CurrentFragment;
                if (PepperApp.IsInCookMode && PepperApp.CookModeRecipeId != details.RecipeId)
				{
					ChangeCookingDialogFragment dialog = ChangeCookingDialogFragment.NewInstance(details.RecipeId, details.Multiplier);
					dialog.Show(FragmentManager, "change_cook_alert");
					//pop alert message
					return;
				}
				
				PepperApp.IsInCookMode = true;
				PepperApp.CookModeRecipeId = details.RecipeId;
				PepperApp.CookModeMultiplier = details.Multiplier;
				
				StartCookModeActivity(details.RecipeId, details.Multiplier);
			}
			else if (MenuDetailIsShowing)
			{

				if (PepperApp.IsInCookMode && PepperApp.CookModeMenuId != SelectedMenuId)
				{
					ChangeCookingDialogFragment dialog = ChangeCookingDialogFragment.NewInstance(SelectedMenuId);
					dialog.Show(FragmentManager, "change_cook_alert");
					return;
				}
				
				PepperApp.IsInCookMode = true;
				PepperApp.CookModeMenuId = SelectedMenuId;
				
				StartCookModeActivity(SelectedMenuId);
			}

            else if (this.CurrentFragment is PlannerFragment)
            {
                PlannerFragment fragment = (PlannerFragment)this.CurrentFragment;
                // On tablets the planner path stops here, and a null schedule list also starts
                // nothing.
                if (fragment.IsTablet)
                    return;

                var list = fragment.GetSchedulesForDay(fragment.SelectedDate);
                if (list == null)
                    return;

                SelectedCookNow(list);
            }
		}

		// Treats the request as unchanged when every requested id is already in the cached
		// schedule ids; extra cached ids are ignored. For example, cached [3,5,8] and items [3,5]
		// show no dialog and replace the cache with [3,5]. A null cache always counts as
		// different.
		public void SelectedCookNow(List<CookingSchedule> items)
		{
			// load the schedule
			int[] schedule_ids = items.Select(cs => cs.Id).ToArray();

			bool shouldShowDialog = false;
			if (PepperApp.IsInCookMode)
			{
				// if it is exactly the same as what we currently have going, just show the cache
				bool isSame = true;
				var cachedIds = PepperApp.CookModeScheduleIds;
                if (cachedIds != null)
                {
                    foreach (var item in items)
                    {
                        if (!cachedIds.Contains(item.Id))
                        {
                            isSame = false;
                            break;
                        }
                    }
                }
                else
                    isSame = false;

				shouldShowDialog = !isSame;
			}

			if (PepperApp.IsInCookMode && shouldShowDialog)
			{
				ChangeCookingDialogFragment dialog = ChangeCookingDialogFragment.NewInstance(schedule_ids);
				dialog.Show(FragmentManager, "change_cook_alert");
				return;
			}
	
			PepperApp.IsInCookMode = true;
			PepperApp.CookModeScheduleIds = schedule_ids;
			
			StartCookModeActivity(schedule_ids);
		}

		// The three overloads differ only in the analytics event and the extras: recipe_id with
		// multiplier, menu_id, or schedule_ids.
		private void StartCookModeActivity(int recipeId, string multiplier)
		{
			Analytics.TrackEvent("cookmode_recipe");

			Utility.Log("current cook mode recipe: {0}", recipeId);
			Intent cookMode = new Intent(this, typeof(CookModeActivity));
			
			cookMode.PutExtra("recipe_id", recipeId);
			cookMode.PutExtra ("multiplier", multiplier);
			
			StartCookModeWithIntent(cookMode);
		}

		private void StartCookModeActivity(int menuId)
		{
			Analytics.TrackEvent("cookmode_menu");

			Utility.Log("current cook mode menu: {0}", menuId);
			Intent cookMode = new Intent(this, typeof(CookModeActivity));
			
			cookMode.PutExtra("menu_id", menuId);
			
			StartCookModeWithIntent(cookMode);
		}

		private void StartCookModeActivity(int[] schedule_ids)
		{
			Analytics.TrackEvent("cookmode_planner");
			Intent cookMode = new Intent(this, typeof(CookModeActivity));
			
			cookMode.PutExtra("schedule_ids", schedule_ids);
			
			StartCookModeWithIntent(cookMode);
		}

		// Marks the hand-off so that OnPause skips PepperApp.Pause, then starts cook mode. If the
		// header button is still hidden, it is revealed later from a pool thread.
		private void StartCookModeWithIntent(Intent cookMode)
		{
			PepperApp.SwitchFromActivity = this.Class.Name;
            _SwitchingToCoreActivity = true;
			this.StartActivity(cookMode);
			if (_CookMode.Visibility != ViewStates.Visible)
			{
				// delay showing the cook mode button due to screen flicker on native page transition
				ThreadPool.QueueUserWorkItem(o => ShowCookModeButtonDelayed());
			}
		}

		// Reopens the active cook mode target, checking recipe first, then menu, then schedule
		// ids; nothing happens when cook mode is off.
		private void BackToCookMode()
		{
			if (PepperApp.IsInCookMode)
			{
				Analytics.TrackEvent("cookmode_toggle");
				Utility.Log("showing cook mode");
				
				if (PepperApp.CookModeRecipeId > 0)
				{
					StartCookModeActivity(PepperApp.CookModeRecipeId, PepperApp.CookModeMultiplier);
				}
				else if (PepperApp.CookModeMenuId > 0)
				{
					StartCookModeActivity(PepperApp.CookModeMenuId);
				}
				else if (PepperApp.CookModeScheduleIds != null)
				{
					StartCookModeActivity(PepperApp.CookModeScheduleIds);
				}
			}
		}

		// Closes the running cook mode before recording the new recipe and multiplier and starting
		// it; the menu and schedule variants below follow the same order.
		public void BackToCookModeNewRecipe(int recipeId, string multiplier)
		{
			PepperApp.CloseCookMode();
			PepperApp.IsInCookMode = true;
			PepperApp.CookModeRecipeId = recipeId;
			PepperApp.CookModeMultiplier = multiplier;
			
			StartCookModeActivity(recipeId, multiplier);
		}

		public void BackToCookModeNewMenu(int menuId)
		{
			PepperApp.CloseCookMode();
			PepperApp.IsInCookMode = true;
			PepperApp.CookModeMenuId = menuId;
			StartCookModeActivity(menuId);
		}

		public void BackToCookModeNewSchedule(int[] ids)
		{
			PepperApp.CloseCookMode();
			PepperApp.IsInCookMode = true;
			PepperApp.CookModeScheduleIds = ids;
			
			StartCookModeActivity(ids);
		}

		public void ShowCookModeButton()
		{
			_CookMode.Visibility = ViewStates.Visible;

			Utility.Log("showing cookmode button");
		}

		public void HideCookModeButton()
		{
            _CookMode.Visibility = ViewStates.Gone;

			Utility.Log("hiding cookmode button");
		}

		// Sleeps 600 ms on a pool thread, then posts the visibility change to the UI thread.
		private void ShowCookModeButtonDelayed()
		{
			// the New Activity can sometimes take a little while to finish its view, delay showing the cook mode buttton
			Thread.Sleep(600);
			
			RunOnUiThread(() => ShowCookModeButton());
		}

		// Shows the sync progress fragment with a checking message when synchronization begins.
		private void SynchronizationStarted()
		{
			PepperApp.RunOnUIThread(() => {
				
				if (_SyncFragment != null)
				{
					_SyncFragment.Visible = true;
					_SyncFragment.Text = "Checking for Updates...";
				}
				
			});
		}

		private void SynchronizationStatusChanged(SynchronizationState state, int updatedItems)
		{
			PepperApp.RunOnUIThread(() => {
				
				// Builds text such as "Sending Recipes 40%" from the state, the data type and the
				// count. Any state other than UpdatingServer reads "Downloading", and data type
				// None gives a plain "Synchronizing...".
				string text = state == SynchronizationState.UpdatingServer ? "Sending " : "Downloading ";
				if (PepperApp.SyncManager.DataType == SynchronizationDataType.None)
				{
					text = "Synchronizing...";
				}
				else
				{
					switch (PepperApp.SyncManager.DataType)
					{
						case SynchronizationDataType.Recipes:
							text += "Recipes";
							break;
						case SynchronizationDataType.Menus:
							text += "Menus";
							break;
						case SynchronizationDataType.CookingSchedule:
							text += "Planner";
							break;
						case SynchronizationDataType.ShoppingList:
							text += "Shopping List";
							break;
					}
					
					text += string.Format(" {0}%", updatedItems);
				}
				
				if (_SyncFragment != null)
				{
					_SyncFragment.Text = text;
				}
				
				
				
			});
		}

		// For invalid credentials, shows a password prompt and leaves the sync fragment as it is;
		// any other result clears and hides the sync fragment.
		private void SynchronizationComplete(SynchronizationResult result)
		{
			PepperApp.RunOnUIThread(() => {

                // check result
                if (result == SynchronizationResult.InvalidCredentials)
                {
                    Dialog prompt = new Dialog(this);
                    prompt.SetTitle("Incorrect password");
                    prompt.SetCancelable(true);

                    View loginview = LayoutInflater.Inflate(Resource.Layout.login_prompt, null);
                    prompt.SetContentView(loginview);

					Button cancelButton = loginview.FindViewById<Button> (Resource.Id.login_prompt_cancel);
                    cancelButton.Click += (a, b) => prompt.Cancel();
					Button okButton = loginview.FindViewById<Button> (Resource.Id.login_prompt_ok);
                    // OK stores a non-empty password, restarts the sync timer when automatic
                    // synchronization is enabled, starts a sync and closes the prompt.
                    okButton.Click += (a, b) =>
                    {
						EditText passwordText = loginview.FindViewById<EditText> (Resource.Id.login_prompt_password);
						if (!string.IsNullOrEmpty(passwordText.Text))
                        {
							Tornelio.Shared.UserSettings.Settings.Password = passwordText.Text;
                        }
                        if (Tornelio.Shared.UserSettings.Settings.AutomaticSynchronization)
                        {
                            PepperApp.StartSyncTimer();
                        }
                        PepperApp.SyncManager.SynchronizeAsync();
                        prompt.Dismiss();
                    };

                    prompt.Show();
                }
                else if (_SyncFragment != null)
                {
                    _SyncFragment.Text = string.Empty;
                    _SyncFragment.Visible = false;
                }




			});
		}


        // Rebuilds the options menu to undo changes made on search click; returning false lets the
        // SearchView carry out its normal collapse.
        public bool OnClose()
        {
            InvalidateOptionsMenu();
            return false;
        }

		// called when back is pressed inside the detail fragment
		// return true to consume back press
		private bool BackFromDetail()
		{
            // Resets the selection, shows the list and rebuilds the menu; the menu branch applies
            // only outside split view, where the detail fills the screen.
            if (NavIndex == 0 && SelectedRecipeId > -1)
            {
                SelectedRecipeId = -1;
                BackToRecipeList();
                InvalidateOptionsMenu();
                return false;
            }
            else if (NavIndex == 1 && SelectedMenuId > -1 && !MenusFragment.SplitView)
            {
                SelectedMenuId = -1;
                BackToMenuList();
                InvalidateOptionsMenu();
                return false;
            }
		    return false;
		}

        public void HideSoftKeyboard()
        {
            // Skipped when no view has focus, because the focused view's window token is needed to
            // hide the keyboard.
            if (this.CurrentFocus != null)
            {
                InputMethodManager inputManager = this.GetSystemService(Context.InputMethodService) as InputMethodManager;
                inputManager.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);
            }
        }

        public void Logout()
        {
            // Opens the login screen and finishes this activity.
            this.StartActivity(typeof(LoginActivity));
            this.Finish();
        }

        private void ActivateTestButton()
        {
            // Makes the layout's test button visible and attaches a click handler that does
            // nothing.
            Button test = FindViewById<Button>(Resource.Id.main_test_button);
            test.Visibility = ViewStates.Visible;

            test.Click += (sender, e) => 
            {
            };
            
        }
	}
}
