/*
 * Serves as the Android application object that holds app-wide state and connects the data layer,
 * synchronization, cook mode and cooking timers. Initialize must run first: it stores the
 * preferences, sets up user settings, detects the device, creates the timer server and sync
 * manager, and subscribes to data events. Shopping list data is built on a background worker and
 * pushed to the home screen when the worker finishes. Cook mode state is stored in shared
 * preferences, so it survives restarts. Pause hands running timers to system alarms and Resume
 * takes them back, and sync runs on resume, on a periodic timer or on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.OS;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.IO;
using Tornelio.Data;
using System.Threading;
using Tornelio.Data.Adapters;
using System.Timers;
using Android.Content;
using Tornelio.Timers;
using Android.Media;
using System.Net;
using Android.Views;
using Tornelio.Shared;
using System.ComponentModel;
using System.Net.NetworkInformation;

using System.Security.Cryptography;

namespace Tornelio
{
    /// <summary>
    /// Registers this class with Android as the process-wide application object.
    /// </summary>
    [Application]
    public class TornelioApplication : Application, ISharedPreferencesOnSharedPreferenceChangeListener, IFacebookLoginHandler
    {
        #region fields
        /// <summary>
        /// Read by FacebookAppId and by Initialize, where true forces the private server id below
        /// into user settings.
        /// </summary>
        public bool IS_QA_VERSION = false;
        /// <summary>
        /// Written into UserSettings.Settings.PrivateServerId during Initialize, and only when
        /// IS_QA_VERSION is true.
        /// </summary>
        public string QA_PRIVATE_SERVER_ID = "193-413-789";

        public string FacebookAppId 
        { 
            get
            {
                // Both branches return the same literal, so the result does not depend on
                // IS_QA_VERSION.
                return IS_QA_VERSION ? "YOUR_FACEBOOK_APP_ID" : "YOUR_FACEBOOK_APP_ID";
            }
        } 
        #endregion

        #region properties
        public ListMode MenusListMode { get; set; }
        public bool MenusAscending { get; set; }
        /// <summary>
        /// Assigned in HandleWorkerRunWorkerCompleted. It stays null until the first worker run
        /// ends, and it is set to null again when a run throws, because that run leaves no result.
        /// </summary>
        public ShoppingLoadingData ShoppingData { get; set; }
        /// <summary>
        /// Created on first use by InitShoppingDataWorker and reused by every later
        /// RunShoppingDataWorker call.
        /// </summary>
        public BackgroundWorker ShoppingDataWorker { get; private set; }

        /// <summary>
        /// Assigned in Initialize rather than in the constructor, so it is null until Initialize
        /// has run.
        /// </summary>
        public static TornelioApplication Instance { get; private set; }
        public SynchronizationManager SyncManager { get; set; }

        private object _InitLock = new object();
        private bool _Initialized = false;
        /// <summary>
        /// Reads and writes go through _InitLock so that Initialize and Resume see the same flag
        /// value across threads.
        /// </summary>
        private bool Initialized
        {
            get
            {
                Boolean result;

                lock (_InitLock)
                {
                    result = _Initialized;
                }

                return result;
            }
            set
            {
                lock (_InitLock)
                {
                    _Initialized = value;
                }
            }
        }

        #region cooking timer

        public CookingTimerServer Timers { get; set; }
        /// <summary>
        /// Preferences handed to Initialize; all the cook mode properties read and write through
        /// it. It is null before Initialize, so the setters require Initialize to have run.
        /// </summary>
        private ISharedPreferences _Global;
        /// <summary>
        /// Holds the PendingIntent registered with AlarmManager for each timer while the app is
        /// paused. Pause fills it, and Resume and CloseCookMode cancel the alarms and empty it.
        /// </summary>
        private Dictionary<CookingTimer, PendingIntent> TimerAlarms { get; set; }
        private SoundPool TimerSounds { get; set; }
        /// <summary>
        /// Sample id returned by SoundPool.Load, which UpdateTimerAudio passes to Play.
        /// </summary>
        private int TimerSoundPoolId { get; set; }
        /// <summary>
        /// Stream id of the looping alert that is playing, or null when none plays.
        /// UpdateTimerAudio uses it to start the alert only once and to stop it later.
        /// </summary>
        private int? CurrentTimerSoundId { get; set; }

        #endregion

        /// <summary>
        /// Null whenever automatic sync is not scheduled; StartSyncTimer creates a timer only while
        /// it is null.
        /// </summary>
        private System.Timers.Timer _SyncTimer;
        /// <summary>
        /// When true, the next Resume skips its sync and sets this back to false.
        /// </summary>
        public Boolean BlockResumeSync { get; set; }
        /// <summary>
        /// When true, the next Resume syncs if a valid pairing exists, even when automatic sync is
        /// off, and then clears the flag.
        /// </summary>
        public Boolean ForceManualSync { get; set; }

        /// <summary>
        /// Both of these static values are set by DetermineDevice during Initialize.
        /// </summary>
        public static DeviceModel DeviceModel { get; private set; }
        public static InterfaceIdiom DeviceIdiom { get; private set; }

        public bool UseRecipeGrid { get; set; }

        public int MenusSortIndex { get; set; }

        public ShoppingListMode ShoppingListMode { get; set; }

        public string SwitchFromActivity { get; set; }

        public bool IsCookModeAvailable { get { return true; } }
        /// <summary>
        /// Stored under "isInCookMode". The getter returns false when preferences are not yet set
        /// or the read throws.
        /// </summary>
        public bool IsInCookMode
        {
            get
            {
                try
                {
                    if (_Global == null)
                        return false;

                    return _Global.GetBoolean("isInCookMode", false);
                }
                catch
                {
                }

                return false;
            }
            set
            {
                var editor = _Global.Edit();
                editor.PutBoolean("isInCookMode", value);
                // Commit writes the change synchronously before the setter returns.
                editor.Commit();
            }
        }

        /// <summary>
        /// Zero means no recipe; InitialCookModeSetup treats any nonzero value as an active cook
        /// mode.
        /// </summary>
        public int CookModeRecipeId
        {
            get
            {
                try
                {
                    return _Global.GetInt("cookModeRecipeId", 0);
                }
                catch
                {
                }

                return 0;
            }

            set
            {
                var editor = _Global.Edit();
                editor.PutInt("cookModeRecipeId", value);
                editor.Commit();
            }
        }

        /// <summary>
        /// Kept as a string, with "1" as the value when nothing is stored or the read fails.
        /// </summary>
        public string CookModeMultiplier
        {
            get
            {
                try
                {
                    return _Global.GetString("cookModeMultiplier", "1");
                }
                catch
                {
                }

                return "1";
            }
            set
            {
                var editor = _Global.Edit();
                editor.PutString("cookModeMultiplier", value);
                editor.Commit();
            }
        }

        public int CookModeMenuId
        {
            get
            {
                try
                {
                    return _Global.GetInt("cookModeMenuId", 0);
                }
                catch
                {
                }

                return 0;
            }

            set
            {
                var editor = _Global.Edit();
                editor.PutInt("cookModeMenuId", value);
                editor.Commit();
            }
        }

        /// <summary>
        /// Persisted as one pipe-separated string; null means no schedules are set.
        /// </summary>
        public int[] CookModeScheduleIds
        {
            get
            {
                try
                {
                    // Checking for the key first separates "never set" (null) from a stored list.
                    if (_Global.Contains("cookModeScheduleIds"))
                    {
                        string list = _Global.GetString("cookModeScheduleIds", string.Empty);
                        // For example, "3|17|42" splits into three parts and yields {3, 17, 42}.
                        // An empty array written by the setter is stored as "", which fails to
                        // convert and so reads back as null through the catch.
                        string[] scheduleIdArray = list.Split('|');

                        int[] result = new int[scheduleIdArray.Length];

                        for (int i = 0; i < scheduleIdArray.Length; i++)
                        {
                            result[i] = Convert.ToInt32(scheduleIdArray[i]);
                        }

                        return result;
                    }
                }
                catch
                {
                }

                return null;
            }

            set
            {
                var editor = _Global.Edit();

                // Removing the key makes the getter return null, and InitialCookModeSetup then
                // ignores schedules.
                if (value == null)
                {
                    editor.Remove("cookModeScheduleIds");
                }
                else
                {
                    // Joins ids with '|' and no trailing separator, e.g. {3, 17, 42} becomes
                    // "3|17|42".
                    string idListString = string.Empty;
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (i > 0)
                        {
                            idListString += "|";
                        }

                        idListString += value[i].ToString();
                    }

                    editor.PutString("cookModeScheduleIds", idListString);
                }

                editor.Commit();
            }
        }

        public int SortIndex { get; set; }

        public bool FavoritesFilterOn { get; set; }

        /// <summary>
        /// Counts the tags currently switched on; it needs FilterTagBooleans, which Initialize
        /// creates.
        /// </summary>
        public int TagFilterCount
        {
            get
            {
                int count = 0;

                foreach (var tag in FilterTagBooleans)
                {
                    if (tag.Value)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Counts the sources currently switched on; it needs FilterSourceBooleans, which
        /// Initialize creates.
        /// </summary>
        public int SourceFilterCount
        {
            get
            {
                int count = 0;

                foreach (var source in FilterSourceBooleans)
                {
                    if (source.Value)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        #endregion

        /// <summary>
        /// The Xamarin.Android runtime builds the managed wrapper for the Java application object
        /// through this constructor.
        /// </summary>
        public TornelioApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        #region ISharedPreferencesOnSharedPreferenceChangeListener Members

        /// <summary>
        /// Called for changes to the preferences passed to Initialize, once Initialize has
        /// registered this object as listener.
        /// </summary>
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            if (sharedPreferences == null)
                return;

            if (key == null)
                return;

            if (key == "privateServerId")
            {
                // A new private server id makes the sync manager rebuild its server configuration.
                if (SyncManager != null)
                    SyncManager.ResetServerConfiguration();
            }
            else if (key == "timerSound")
            {
                // Ding stays the choice when the stored name is missing or matches none of the
                // cases.
                TimerSound sound = Tornelio.Shared.TimerSound.Ding;

                switch (sharedPreferences.GetString("timerSound", string.Empty))
                {
                    case "Ding": sound = Tornelio.Shared.TimerSound.Ding; break;
                    case "Triangle": sound = Tornelio.Shared.TimerSound.Triangle; break;
                    case "Syncopated": sound = Tornelio.Shared.TimerSound.Syncopated; break;
                    case "Drumroll": sound = Tornelio.Shared.TimerSound.Drumroll; break;
                    case "Symbols": sound = Tornelio.Shared.TimerSound.Symbols; break;
                    case "Ring": sound = Tornelio.Shared.TimerSound.Ring; break;
                }

                // This only updates the setting; the sound pool is reloaded when the "alertSound"
                // key changes.
                UserSettings.Settings.AlertSound = sound;
            }
            else if (key == "alertSound")
            {
                // Rebuilds the pool so the next alert plays the sound now selected in
                // UserSettings.
                InitializeTimerSoundPool();
            }
        }

        #endregion

        /// <summary>
        /// Creates the worker once and starts its first run at once; when the worker already
        /// exists, this does nothing.
        /// </summary>
        public void InitShoppingDataWorker()
        {
            if (ShoppingDataWorker == null)
            {
                ShoppingDataWorker = new BackgroundWorker();
                ShoppingDataWorker.WorkerSupportsCancellation = true;
                ShoppingDataWorker.DoWork += HandleWorkerDoWork;
                ShoppingDataWorker.RunWorkerCompleted += HandleWorkerRunWorkerCompleted;

                ShoppingDataWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs off the UI thread and builds a ShoppingLoadingData in stages, logging each stage's
        /// duration in milliseconds.
        /// </summary>
        private void HandleWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ShoppingLoadingData shoppingData = new ShoppingLoadingData();

                DateTime begin = DateTime.Now;
                // Items are loaded once here and passed to the grouping and merging calls below.
                List<ShoppingListItem> shoppingListItems = RecipeDataContext.Instance.GetShoppingListItemsForAnalysis();
                Utility.Log("itemloading: " + (DateTime.Now - begin).TotalMilliseconds);

                begin = DateTime.Now;
                shoppingData.ItemsByRecipeIds = RecipeDataContext.Instance.GetShoppingListGroupedByRecipe(shoppingListItems);
                Utility.Log("itemsbyrecipeid: " + (DateTime.Now - begin).TotalMilliseconds);

                begin = DateTime.Now;
                shoppingData.RecipeIds = RecipeDataContext.Instance.GetShoppingListRecipeIds();

                // Key -1 collects the items that belong to no recipe.
                if (shoppingData.ItemsByRecipeIds.ContainsKey(-1))
                {
                    // screen device shows non recipe items kind of like recipes (accessible in groups), so don't remove them
                    if (DeviceModel == DeviceModel.AmazonKindleFire || DeviceModel == DeviceModel.AndroidTablet || DeviceModel == DeviceModel.NookColor || DeviceModel == DeviceModel.NookColor2)
                    {
                        // On the tablet models the no-recipe group is listed like a recipe, so -1
                        // is added to the recipe ids.
                        shoppingData.RecipeIds.Add(-1);
                    }
                    else
                    {
                        // the -1 recipe id signifies items without a recipe
                        shoppingData.ItemsByRecipeIds.Remove(-1);
                    }
                }

                Utility.Log("byrecipeid: " + (DateTime.Now - begin).TotalMilliseconds);

                begin = DateTime.Now;
                List<ShoppingListItem> unsortedItems;
                // Returns the merged list keyed by aisle and hands back the items it reports as
                // unsorted through the out parameter.
                shoppingData.ItemsByAisle = RecipeDataContext.Instance.GetMergedShoppingList(shoppingListItems, out unsortedItems);
                shoppingData.UnsortedItems = unsortedItems;

                shoppingData.NonRecipeItems = RecipeDataContext.Instance.GetNonRecipeShoppingListItems(shoppingListItems);

                Utility.Log("all shopping: " + (DateTime.Now - begin).TotalMilliseconds);

                // A result is set only when every stage succeeds; after an exception the
                // completion handler receives null.
                e.Result = shoppingData;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                System.Console.WriteLine(ex.StackTrace);
            }
        }

        private void HandleWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stores the result even when it is null. The UI refresh then needs
            // HomeActivity.Instance to be non-null.
            this.ShoppingData = (ShoppingLoadingData)e.Result;
            
            HomeActivity.Instance.RunOnUiThread(() => { HomeActivity.Instance.UpdateShoppingList(); });
        }

        public void RunOnUIThread(Action action)
        {
            // Passes the action to the shared utility together with this application's context.
            Tornelio.Shared.Utility.RunOnUIThread(this.ApplicationContext, action);
        }

        /// <summary>
        /// Returns false if already initialized and true on the first call. Order matters: user
        /// settings must exist before the private server id, the app type and the sound pool are
        /// set, because each of those reads or writes them.
        /// </summary>
        public bool Initialize(ISharedPreferences globalPrefs)
        {
            if (Initialized)
                return false;

            Utility.Log("initializing app");

            // initialize data objects
            this.Initialized = true;

            // track the current instance
            Instance = this;
            // Setting this enables the cook mode properties, which all read and write through
            // _Global.
            _Global = globalPrefs;

            // make sure the utility class has access to app services, just cause
            Utility.AppContext = this.ApplicationContext;

            // handle preference updates
            globalPrefs.RegisterOnSharedPreferenceChangeListener(this);

            // initialize context
            UserSettings.Initialize(new AndroidUserSettings(globalPrefs));

            // if this is the qa version, then set this server id
            if (IS_QA_VERSION)
            {
                // Overwrites whatever server id was stored before.
                UserSettings.Settings.PrivateServerId = QA_PRIVATE_SERVER_ID;
            }

            // Must precede the next line, because AppType is the detected DeviceModel as text.
            DetermineDevice();
            UserSettings.Settings.AppType = TornelioApplication.DeviceModel.ToString();
            Utility.Log("Setting device type: " + UserSettings.Settings.AppType);

            // set up local image paths
            RecipeDataContext.SetBaseUrl(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData));

            // ensures timers are still around after app restart
            Timers = new CookingTimerServer();
            // The handlers below keep the alert sound in step with timer state changes.
            Timers.TimerAdded += Timers_TimerAdded;
            Timers.TimerDismissed += Timers_TimerDismissed;
            Timers.TimerSnoozed += Timers_TimerSnoozed;
            Timers.TimerElapsed += Timers_TimerElapsed;
            // Created here so Pause and Resume can use it on their first call.
            TimerAlarms = new Dictionary<CookingTimer, PendingIntent>();
            // Loads the alert sound chosen in the user settings created above.
            InitializeTimerSoundPool();

            // adjust backward compat stuff so we can increase
            ServicePoint sp = ServicePointManager.FindServicePoint(new Uri("http://www.cookbook-service.example"));
            // Raises the number of concurrent connections the .NET HTTP stack allows to each of
            // the two service hosts.
            sp.ConnectionLimit = 10000;
            ServicePoint sp2 = ServicePointManager.FindServicePoint(new Uri("http://qa.cookbook-service.example"));
            sp2.ConnectionLimit = 10000; 

            // create syncmanager, and configure it to go if needed
            SyncManager = new SynchronizationManager();

            // wire up sync manager events
            SyncManager.SynchronizationStarted += SyncManager_SynchronizationStarted;
            // Each completed sync clears FirstSync, and a successful one rebuilds the shopping
            // data.
            SyncManager.SynchronizationComplete += SyncManager_SynchronizationComplete;

            // give the syncmanager the ability to get to facebook
            SyncManager.FacebookHandler = this;


            // syncmanager will run on timer, or on demand:
            // startsynctimer/stopsynctimer

            RecipeDataContext.ShoppingListItemsModified += (List<DatabaseModification<ShoppingListItem>> modifications) =>
            {
                // Rebuilds the cached shopping data only while the shopping list screen is not
                // showing.
                if (!HomeActivity.Instance.InShoppingList)
                    this.RunShoppingDataWorker();
            };

            // an ingredient of the list analyzed while the list is away: the list is built again with it
            ShoppingAnalyzerQueue.IngredientComplete += (Ingredient ing, bool matched) =>
            {
                // Rebuilds only when the matched ingredient belongs to a cached unsorted item;
                // e.g. an unsorted item with IngredientClientId 7 triggers a rerun when ingredient
                // 7 matches.
                if (matched && !HomeActivity.Instance.InShoppingList && ShoppingData != null && ShoppingData.UnsortedItems.Any(i => i.IngredientClientId == ing.Id))
                    this.RunShoppingDataWorker();
            };

            // Defaults for the list views; they are not read from preferences.
            ShoppingListMode = ShoppingListMode.ByAisle;

            // build default list modes
            MenusListMode = ListMode.Alphabetical;

            MenusAscending = true;

            // Both filters start empty and are filled by PopulateTagFilter and
            // PopulateSourceFilter.
            FilterTagBooleans = new Dictionary<int, bool>();
            FilterSourceBooleans = new Dictionary<string, bool>();

            return true;
        }

        /// <summary>
        /// A request that arrives while the worker is busy is not queued; the next trigger after
        /// that run picks up later changes.
        /// </summary>
        public void RunShoppingDataWorker()
        {
            if (ShoppingDataWorker == null)
            {
                InitShoppingDataWorker();
            }
            else if (ShoppingDataWorker != null && !ShoppingDataWorker.IsBusy)
            {
                ShoppingDataWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Maps each tag id to whether that tag is selected as a filter.
        /// </summary>
        public Dictionary<int, bool> FilterTagBooleans;
        /// <summary>
        /// Rebuilds the filter from the current tags, keeping the selection of tags that still
        /// exist and dropping removed ones. New tags start unselected, because TryGetValue leaves
        /// false when the key is absent.
        /// </summary>
        public void PopulateTagFilter()
        {
            List<Tag> tags = RecipeDataContext.Instance.GetAllTags();
            Dictionary<int, bool> newTags = new Dictionary<int, bool>();

            foreach (Tag tag in tags)
            {
                bool currentValue = false;

                FilterTagBooleans.TryGetValue(tag.Id, out currentValue);

                // Add requires the ids from GetAllTags to be distinct; a repeated id throws
                // ArgumentException.
                newTags.Add(tag.Id, currentValue);
            }

            // The dictionary is replaced as a whole, so code holding the old one keeps the old
            // selections.
            FilterTagBooleans = newTags;
        }

        /// <summary>
        /// Keeps every tag key but sets all of them to false.
        /// </summary>
        public void ClearTagFilter()
        {
            Dictionary<int, bool> newTags = new Dictionary<int, bool>();

            foreach (var tag in FilterTagBooleans)
            {
                newTags.Add(tag.Key, false);
            }

            FilterTagBooleans = newTags;
        }

        public Dictionary<string, bool> FilterSourceBooleans;
        /// <summary>
        /// Works like PopulateTagFilter but keys on source name, and tolerates a null dictionary.
        /// </summary>
        public void PopulateSourceFilter()
        {
            List<RecipeSource> sources = RecipeDataContext.Instance.GetRecipeSources();
            Dictionary<string, bool> newSources = new Dictionary<string, bool>();


            foreach (RecipeSource source in sources)
            {
                bool currentValue = false;

                if (FilterSourceBooleans != null)
                {
                    FilterSourceBooleans.TryGetValue(source.Name, out currentValue);
                }

                // Two sources with the same name would make Add throw ArgumentException.
                newSources.Add(source.Name, currentValue);
            }

            FilterSourceBooleans = newSources;
        }

        public void ClearSourceFilter()
        {
            Dictionary<string, bool> newSources = new Dictionary<string, bool>();

            foreach (var source in FilterSourceBooleans)
            {
                newSources.Add(source.Key, false);
            }

            FilterSourceBooleans = newSources;
        }

        /// <summary>
        /// The model string is checked first, so those named devices are classed as tablets at any
        /// screen size. For any other device, a large or extra-large screen bucket means
        /// AndroidTablet and anything smaller means AndroidPhone.
        /// </summary>
        private void DetermineDevice()
        {
            var deviceType = Android.OS.Build.Model.ToLower();
            // The mask extracts the screen size bucket from the ScreenLayout bit field, so it can
            // be compared with SizeLarge.
            int screenSize = ((int)Resources.Configuration.ScreenLayout) & ((int)Android.Content.Res.ScreenLayout.SizeMask);
            Utility.Log("Device size: " + screenSize);
            if (deviceType.Contains("nookcolor") || deviceType.Contains("bnrv200"))
            {
                TornelioApplication.DeviceModel = Tornelio.DeviceModel.NookColor;
                DeviceIdiom = InterfaceIdiom.Tablet;
            }
            else if (deviceType.Contains("bntv250"))
            {
                TornelioApplication.DeviceModel = Tornelio.DeviceModel.NookColor2;
                DeviceIdiom = InterfaceIdiom.Tablet;
            }
            else if (deviceType.Contains("kindle fire"))
            {
                TornelioApplication.DeviceModel = Tornelio.DeviceModel.AmazonKindleFire;
                DeviceIdiom = InterfaceIdiom.Tablet;
            }
            else if (screenSize >= (int)Android.Content.Res.ScreenLayout.SizeLarge)
            {
                TornelioApplication.DeviceModel = Tornelio.DeviceModel.AndroidTablet;
                DeviceIdiom = InterfaceIdiom.Tablet;
            }
            else
            {
                TornelioApplication.DeviceModel = Tornelio.DeviceModel.AndroidPhone;
                DeviceIdiom = InterfaceIdiom.Phone;
            }
        }

        public void Login(string email, string pass)
        {
            // Removing the handler before adding it keeps repeated logins from attaching it more
            // than once.
            SyncManager.LoginComplete -= SyncManager_LoginComplete;
            SyncManager.LoginComplete += SyncManager_LoginComplete;
            SyncManager.LoginAsync(email, pass);
        }

        void SyncManager_LoginComplete(LoginResult result)
        {
            // The login result arrives off the UI thread, so it is marshalled across, and it is
            // dropped if no login screen exists.
            RunOnUIThread(() =>
            {
                Tornelio.Shared.Utility.Log("Entered sync manager login complete");
                if (LoginActivity.Instance != null)
                {
                    LoginActivity.Instance.LoginComplete(result);
                }
            });
        }

        /// <summary>
        /// Cancels any running sync, then resets all data.
        /// </summary>
        public void Logout()
        {
            // stop the rain
            if (SyncManager.IsRunning)
            {
                SyncManager.CancelAsync();
            }

            // These three values are read before ResetAllData and written back after it, so they
            // come out of the reset as they went in.
            string privateServerId = UserSettings.Settings.PrivateServerId;
            string privateServerIdCached = UserSettings.Settings.PrivateServerIdCached;
            string appType = UserSettings.Settings.AppType;

            // reload all data from web service
            SyncManager.ResetAllData();

            UserSettings.Settings.PrivateServerId = privateServerId;
            UserSettings.Settings.PrivateServerIdCached = privateServerIdCached;
            UserSettings.Settings.AppType = appType;

            // Runs after the restore, so the configuration is built from the restored server id.
            SyncManager.ResetServerConfiguration();
        }

        public void Register(string firstName, string lastName, string email, string pass)
        {
            // Same unsubscribe-then-subscribe pattern as Login, so the handler is attached once.
            SyncManager.RegisterComplete -= SyncManager_RegisterComplete;
            SyncManager.RegisterComplete += SyncManager_RegisterComplete;
            SyncManager.RegisterAsync(firstName, lastName, email, pass);
        }

        void SyncManager_RegisterComplete(RegisterResult result)
        {
            // Requires RegisterActivity.Instance to be set when the result arrives.
            RunOnUIThread(() => RegisterActivity.Instance.RegisterComplete(result));
        }

        public void ForgotPassword(string email)
        {
        }

        /// <summary>
        /// Does nothing before Initialize. Otherwise it runs a forced sync, an automatic sync or no
        /// sync depending on the flags, then restores cook mode and takes the timers back from
        /// system alarms.
        /// </summary>
        public void Resume()
        {
            if (Initialized)
            {
                if (ForceManualSync)
                {
                    // A forced sync ignores the AutomaticSynchronization setting but still needs a
                    // valid pairing.
                    if (SyncManager.HasValidPairing())
                    {
                        if (!SyncManager.IsRunning)
                        {
                            SyncManager.SynchronizeAsync();
                            Utility.Log("manual sync from settings");
                        }
                    }

                    this.ForceManualSync = false;
                }
                else if (!BlockResumeSync)
                {
                    Utility.Log("post resume initialize");

                    if (SyncManager.HasValidPairing() && UserSettings.Settings.AutomaticSynchronization)
                    {
                        if (!SyncManager.IsRunning)
                        {
                            SyncManager.SynchronizeAsync();
                            Utility.Log("post resume sync");
                        }
                    }
                }
                else
                {
                    BlockResumeSync = false;
                }

                // Turns cook mode back on when stored ids show that it was active.
                InitialCookModeSetup();

                // Alarms registered by Pause are cancelled, because the timers now run in-process
                // again.
                foreach (var timerId in this.Timers.TimersById.Keys)
                {
                    var timer = this.Timers.TimersById[timerId];

                    if (TimerAlarms.ContainsKey(timer))
                    {
                        var pendingIntent = TimerAlarms[timer];

                        AlarmManager alarms = this.GetSystemService(Context.AlarmService) as AlarmManager;
                        alarms.Cancel(pendingIntent);

                        TimerAlarms.Remove(timer);
                    }
                }
            }
        }

        /// <summary>
        /// Only in cook mode with at least one timer: each timer gets a wake-up alarm that opens
        /// HomeActivity with the timer id as an extra.
        /// </summary>
        public void Pause()
        {
            // turn on alarms for running timers
            if (this.IsInCookMode)
            {
                if (this.Timers.Timers.Count > 0)
                {
                    foreach (var timerId in this.Timers.TimersById.Keys)
                    {
                        var timer = this.Timers.TimersById[timerId];

                        AlarmManager alarms = this.GetSystemService(Context.AlarmService) as AlarmManager;

                        var intent = new Intent(this.ApplicationContext, typeof(HomeActivity));
                        intent.PutExtra("elapsedTimerId", timer.Id);

                        // Using timer.Id as the request code keeps one PendingIntent per timer;
                        // UpdateCurrent refreshes the extras of an existing one.
                        var pendingIntent = PendingIntent.GetActivity(this.ApplicationContext, timer.Id, intent, PendingIntentFlags.UpdateCurrent);

                        TimerAlarms.Add(timer, pendingIntent);

                        // Fires at wall-clock time now plus remaining time; e.g. 90 seconds
                        // remaining schedules the alarm 90000 ms from now.
                        alarms.Set(AlarmType.RtcWakeup, Java.Lang.JavaSystem.CurrentTimeMillis() + (long)timer.Remaining.TotalMilliseconds, pendingIntent);
                    }
                }
            }
        }

        /// <summary>
        /// Syncs once right away and then repeats on an interval given in minutes; e.g. an interval
        /// of 15 gives 1000 * 60 * 15 = 900000 ms.
        /// </summary>
        public void StartSyncTimer()
        {
            if (this.SyncManager.HasValidPairing() && UserSettings.Settings.AutomaticSynchronization && _SyncTimer == null)
            {
                this.SyncManager.SynchronizeAsync();

                // setup the auto-sync timer
                _SyncTimer = new System.Timers.Timer(1000 * 60 * UserSettings.Settings.AutomaticSynchronizationInterval);

                _SyncTimer.Elapsed += (a, b) =>
                {
                    // Pairing and the setting are checked again on each tick, so turning automatic
                    // sync off stops further syncs even while the timer runs.
                    if (this.SyncManager.HasValidPairing() && UserSettings.Settings.AutomaticSynchronization)
                    {
                        this.SyncManager.SynchronizeAsync();
                    }
                };

                _SyncTimer.Start();
            }
        }

        public void StopSyncTimer()
        {
            if (_SyncTimer != null)
            {
                _SyncTimer.Stop();
                // Clearing the field lets a later StartSyncTimer create a new timer.
                _SyncTimer = null;
            }
        }

        void SyncManager_SynchronizationComplete(SynchronizationResult result)
        {
            UserSettings.Settings.FirstSync = false;

            // Only a successful sync rebuilds the shopping data.
            if (result == SynchronizationResult.Success)
            {
                RunShoppingDataWorker();
            }
        }

        void SyncManager_SynchronizationStarted()
        {
        }

        /// <summary>
        /// Can only switch cook mode on: any stored recipe, menu or schedule ids make it active,
        /// and otherwise the flag is left as it is.
        /// </summary>
        public void InitialCookModeSetup()
        {
            Utility.Log("initializing cookmode");

            if (this.CookModeRecipeId != 0)
            {
                this.IsInCookMode = true;
            }
            else if (this.CookModeMenuId != 0)
            {
                this.IsInCookMode = true;
            }
            else if (CookModeScheduleIds != null)
            {
                this.IsInCookMode = true;
            }
        }

        public void CloseCookMode()
        {
            // The event is tracked even when cook mode is not active.
            Tornelio.Data.Analytics.TrackEvent("cookmode_finish");
            if (IsInCookMode)
            {
                IsInCookMode = false;

                this.CookModeRecipeId = 0;
                this.CookModeMenuId = 0;
                // The stored ids are cleared so that InitialCookModeSetup on the next Resume does
                // not turn cook mode back on.
                this.CookModeScheduleIds = null;

                HomeActivity.Instance.HideCookModeButton();

                // get rid of any pending alarms
                foreach (var timer in TimerAlarms.Keys)
                {
                    var pendingIntent = TimerAlarms[timer];

                    AlarmManager alarms = this.GetSystemService(Context.AlarmService) as AlarmManager;
                    alarms.Cancel(pendingIntent);
                }

                TimerAlarms.Clear();
                Timers.ResetAllTimers();
            }
        }

        #region cooking timers

        /// <summary>
        /// Each timer event below re-evaluates whether the looping alert should be playing.
        /// </summary>
        private void Timers_TimerElapsed(CookingTimer timer)
        {
            UpdateTimerAudio();
        }

        private void Timers_TimerAdded(CookingTimer timer)
        {
            AddTimer(timer);
            UpdateTimerAudio();
            Analytics.TrackEvent("cookmode_timeradded");
        }

        private void AddTimer(CookingTimer timer)
        {
        }

        private void RemoveTimer(CookingTimer timer)
        {
        }

        private void Timers_TimerDismissed(CookingTimer timer)
        {
            RemoveTimer(timer);
            UpdateTimerAudio();
        }

        /// <summary>
        /// Snoozing removes the timer and adds it again, then updates the alert state.
        /// </summary>
        private void Timers_TimerSnoozed(CookingTimer timer)
        {
            RemoveTimer(timer);
            AddTimer(timer);

            UpdateTimerAudio();
        }

        /// <summary>
        /// Releases any earlier pool before creating a new one, so at most one pool is held at a
        /// time.
        /// </summary>
        private void InitializeTimerSoundPool()
        {
            if (TimerSounds != null)
            {
                TimerSounds.Release();
                TimerSounds.Dispose();
            }

            // One stream at most, on the notification audio stream.
            TimerSounds = new SoundPool(1, Android.Media.Stream.Notification, 0);
            var sound = UserSettings.Settings.AlertSound;
            var soundResourceId = GetTimerSoundResourceId(sound);
            // The sample id is kept for UpdateTimerAudio; the priority argument is 1.
            TimerSoundPoolId = TimerSounds.Load(this.ApplicationContext, soundResourceId, 1);
        }

        /// <summary>
        /// Maps each sound to its raw resource; a value that matches no case returns 0.
        /// </summary>
        public int GetTimerSoundResourceId(TimerSound sound)
        {
            int soundResourceId = 0;

            switch (sound)
            {
                case Tornelio.Shared.TimerSound.Ding:
                    soundResourceId = Resource.Raw.ding;
                    break;
                case Tornelio.Shared.TimerSound.Drumroll:
                    soundResourceId = Resource.Raw.droning;
                    break;
                case Tornelio.Shared.TimerSound.Ring:
                    soundResourceId = Resource.Raw.ring;
                    break;
                case Tornelio.Shared.TimerSound.Symbols:
                    soundResourceId = Resource.Raw.symbols;
                    break;
                case Tornelio.Shared.TimerSound.Syncopated:
                    soundResourceId = Resource.Raw.sync4;
                    break;
                case Tornelio.Shared.TimerSound.Triangle:
                    soundResourceId = Resource.Raw.triangle;
                    break;
            }

            return soundResourceId;
        }

        /// <summary>
        /// Starts one looping alert while any timer has expired, and stops it once none has.
        /// </summary>
        private void UpdateTimerAudio()
        {
            if (this.Timers.HasExpiredTimers)
            {
                if (!this.CurrentTimerSoundId.HasValue)
                {
                    Tornelio.Shared.Utility.Log("initiating timer audio");
                    // Both channels use AlertVolume, with priority 0, loop -1 (repeat until
                    // stopped) and playback rate 1.0.
                    this.CurrentTimerSoundId = this.TimerSounds.Play(this.TimerSoundPoolId, UserSettings.Settings.AlertVolume, UserSettings.Settings.AlertVolume, 0, -1, 1.0f);
                }
            }

            if (!this.Timers.HasExpiredTimers)
            {
                if (this.CurrentTimerSoundId.HasValue)
                {
                    Tornelio.Shared.Utility.Log("resetting timer audio");

                    this.TimerSounds.Stop(this.CurrentTimerSoundId.Value);
                    this.CurrentTimerSoundId = null;

                    // The pool is rebuilt after stopping, so the next alert starts from a freshly
                    // loaded sound.
                    this.InitializeTimerSoundPool();
                }
            }
        }

        #endregion

        #region facebook

        /// <summary>
        /// Part of IFacebookLoginHandler, which Initialize hands to the sync manager through
        /// FacebookHandler.
        /// </summary>
        public void FacebookLogin(Action<bool> onComplete)
        {
        }

        public void FacebookLogout()
        {
        }

        /// <summary>
        /// Always false, so the sync manager is told that no valid Facebook pairing exists.
        /// </summary>
        public bool HasValidFacebookPairing
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Always null; no Facebook token data is supplied.
        /// </summary>
        public Tornelio.Shared.FacebookLoginData FacebookTokenData
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
