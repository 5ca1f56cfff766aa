// Stands in for Mono.Android's Android.App: the Application, activities with their lifecycle, the action bar,
// manifest attributes, alarms, pending intents and search.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1
	}

	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 134217728
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
		public bool ClearTaskOnLaunch { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; private set; }
		public string[] Categories { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public string Resource { get; set; }
		public string Value { get; set; }
	}

	public class Application : Context
	{
		public Application()
		{
		}

		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
		{
		}

		public override Context ApplicationContext { get { return this; } }

		public virtual void OnCreate()
		{
		}
	}

	public class Activity : Context
	{
		internal State State;
		internal Activity Caller;
		internal int RequestCode = -1;
		internal IMenu OptionsMenu;
		internal WindowFeatures Features;
		internal View Focus;
		internal readonly ViewGroup Content;

		public Activity()
		{
			Content = new DecorView(this);
			FragmentManager = new FragmentManager(this);
			ActionBar = new ActionBar();
			Window = new Window();
		}

		internal void Attach(Intent intent, Activity caller, int requestCode)
		{
			Intent = intent;
			Caller = caller;
			RequestCode = requestCode;
		}

		public Intent Intent { get; set; }
		public Application Application { get { return Device.App; } }
		public Activity Parent { get { return null; } }
		public ActionBar ActionBar { get; private set; }
		public MenuInflater MenuInflater { get { return new MenuInflater(this); } }
		public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
		public FragmentManager FragmentManager { get; private set; }
		public Window Window { get; private set; }
		public IWindowManager WindowManager { get { return new WindowManagerImpl(); } }
		public bool IsChangingConfigurations { get { return false; } }
		public ComponentName ComponentName { get { return new ComponentName(GetType()); } }

		/// <summary>The view that has the focus, else the content itself (the window always has a focus).</summary>
		public View CurrentFocus
		{
			get { return Focus != null && Focus.IsAttachedTo(Content) ? Focus : Content; }
		}

		public void SetContentView(int layoutResID)
		{
			SetContentView(LayoutInflater.Inflate(layoutResID, Content, false));
		}

		public void SetContentView(View view)
		{
			Content.RemoveAllViews();
			Content.AddView(view);
			ContentChanged();
		}

		internal virtual void ContentChanged() { }

		/// <summary>A view of the content, else the action bar's view of a shown options-menu item, which has the item's id.</summary>
		public View FindViewById(int id)
		{
			View view = Content.FindViewById(id);
			if (view == null && OptionsMenu != null && ((Menu)OptionsMenu).Items.Any(i => i.ItemId == id && i.Visible))
				view = new View(this) { Id = id };
			return view;
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		public bool RequestWindowFeature(WindowFeatures featureId)
		{
			Features |= featureId;
			return true;
		}

		public void SetTheme(int resid)
		{
		}

		public void RunOnUiThread(Action action)
		{
			Device.OnUi(action);
		}

		public void Finish()
		{
			Device.Finish(this);
		}

		internal void StartActivityForResult(Intent intent, int requestCode)
		{
			Device.StartActivity(this, intent, requestCode);
		}

		public void InvalidateOptionsMenu()
		{
			Looper.Main.Post(() =>
			{
				if (State == State.Resumed)
					CreateOptionsMenu();
			});
		}

		void CreateOptionsMenu()
		{
			OptionsMenu = new Menu(this);
			if (!OnCreateOptionsMenu(OptionsMenu))
				OptionsMenu = null;
		}

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected internal virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

		public virtual void OnBackPressed()
		{
			Finish();
		}

		/// <summary>Back is tracked on key down and handled on key up, as Android does.</summary>
		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			return keyCode == Keycode.Back;
		}

		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
		{
			if (keyCode != Keycode.Back)
				return false;
			OnBackPressed();
			return true;
		}

		/// <summary>Asks for the search window; the text then comes to the activity searched as an ActionSearch intent.</summary>
		public virtual bool OnSearchRequested()
		{
			Device.Log("[search] requested by " + GetType().Name);
			return true;
		}

		internal virtual void DeliverResult(int requestCode, Result resultCode, Intent data)
		{
			OnActivityResult(requestCode, resultCode, data);
		}

		internal virtual void DispatchFragments(State state)
		{
			FragmentManager.Dispatch(state);
		}

		internal void PerformCreate()
		{
			State = State.Created;
			OnCreate(null);
			DispatchFragments(State.Created);
		}

		internal void PerformResume()
		{
			if (State != State.Started && State != State.Paused)
			{
				OnStart();
				State = State.Started;
				DispatchFragments(State.Started);
			}
			OnResume();
			State = State.Resumed;
			DispatchFragments(State.Resumed);
			CreateOptionsMenu();
		}

		internal void PerformPause()
		{
			if (State != State.Resumed)
				return;
			DispatchFragments(State.Paused);
			OnPause();
			State = State.Paused;
		}

		internal void PerformStop()
		{
			if (State != State.Paused && State != State.Started)
				return;
			DispatchFragments(State.Stopped);
			OnSaveInstanceState(new Bundle());
			OnStop();
			State = State.Stopped;
		}

		internal void PerformDestroy()
		{
			DispatchFragments(State.Destroyed);
			OnDestroy();
			State = State.Destroyed;
		}
	}

	/// <summary>An activity that can host others; none are hosted here.</summary>
	public class ActivityGroup : Activity
	{
	}

	public sealed class ActionBar : Java.Lang.Object
	{
		internal bool HomeButtonEnabled, DisplayHomeAsUp, DisplayShowTitle = true, UseLogo;
		internal int Logo;

		public string Title { get; set; }
		public void SetHomeButtonEnabled(bool enabled) { HomeButtonEnabled = enabled; }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { DisplayHomeAsUp = showHomeAsUp; }
		public void SetDisplayShowTitleEnabled(bool showTitle) { DisplayShowTitle = showTitle; }
		public void SetDisplayUseLogoEnabled(bool useLogo) { UseLogo = useLogo; }
		public void SetLogo(int resId) { Logo = resId; }
	}

	/// <summary>An activity's searchable configuration (its "android.app.searchable" xml): the suggestions come from the
	/// content provider named by searchSuggestAuthority, as content://AUTHORITY/search_suggest_query/TEXT.</summary>
	public sealed class SearchableInfo : Java.Lang.Object
	{
		internal readonly ComponentName Component;
		readonly string _SuggestAuthority;

		internal SearchableInfo(ComponentName component, string suggestAuthority)
		{
			Component = component;
			_SuggestAuthority = suggestAuthority;
		}

		/// <summary>Text and intent data of each suggestion for the text typed.</summary>
		internal List<Tuple<string, string>> Suggestions(string text)
		{
			var rows = new List<Tuple<string, string>>();
			ContentProvider provider = _SuggestAuthority == null || text.Length == 0 ? null : Device.Provider(_SuggestAuthority);
			var cursor = provider == null ? null : provider.Query(Android.Net.Uri.Parse("content://" + _SuggestAuthority + "/search_suggest_query/" + System.Uri.EscapeDataString(text)), null, null, null, null) as Android.Database.MatrixCursor;
			while (cursor != null && cursor.MoveToNext())
				rows.Add(Tuple.Create(cursor.GetString(SearchManager.SuggestColumnText1), cursor.GetString(SearchManager.SuggestColumnIntentData)));
			return rows;
		}

		/// <summary>The query, or a chosen suggestion's data, goes to the searchable activity as ActionSearch.</summary>
		internal void Search(Context context, string query, string data)
		{
			var intent = new Intent(context, Component.Type).SetAction(Intent.ActionSearch);
			if (data != null)
				intent.SetData(Android.Net.Uri.Parse(data));
			else
				intent.PutExtra(SearchManager.Query, query);
			intent.PutExtra(SearchManager.UserQuery, query);
			context.StartActivity(intent);
		}
	}

	public sealed class SearchManager : Java.Lang.Object
	{
		public const string Query = "query";
		internal const string UserQuery = "user_query";
		public const string SuggestColumnText1 = "suggest_text_1";
		public const string SuggestColumnIntentData = "suggest_intent_data";

		/// <summary>None for an activity that is not searchable.</summary>
		public SearchableInfo GetSearchableInfo(ComponentName componentName)
		{
			MetaDataAttribute searchable = componentName.Type.GetCustomAttributes(typeof(MetaDataAttribute), false).Cast<MetaDataAttribute>().FirstOrDefault(m => m.Name == "android.app.searchable");
			if (searchable == null)
				return null;
			var authority = Res.Xml("xml", Res.Id("xml", searchable.Resource.Substring("@xml/".Length))).Attributes().FirstOrDefault(a => a.Name.LocalName == "searchSuggestAuthority");
			return new SearchableInfo(componentName, authority == null ? null : authority.Value);
		}
	}

	/// <summary>An intent to start later; the same request code and target give the same pending intent.</summary>
	public sealed class PendingIntent : Java.Lang.Object
	{
		static readonly List<PendingIntent> All = new List<PendingIntent>();

		internal int RequestCode;
		internal Intent Intent;

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (All)
			{
				PendingIntent pending = All.FirstOrDefault(p => p.RequestCode == requestCode && p.Intent.Component == intent.Component && p.Intent.Action == intent.Action);
				if (pending == null)
					All.Add(pending = new PendingIntent { RequestCode = requestCode, Intent = intent });
				else if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
					pending.Intent = intent;
				return pending;
			}
		}
	}

	/// <summary>Records the alarms it is given and prints them.</summary>
	public sealed class AlarmManager : Java.Lang.Object
	{
		internal static readonly AlarmManager Device = new AlarmManager();
		internal readonly Dictionary<PendingIntent, long> Alarms = new Dictionary<PendingIntent, long>();

		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			lock (Alarms)
				Alarms[operation] = triggerAtMillis;
			StandIn.Device.Log("[alarm] at " + DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).ToLocalTime().ToString("HH:mm:ss") + ": " + operation.Intent);
		}

		public void Cancel(PendingIntent operation)
		{
			bool removed;
			lock (Alarms)
				removed = Alarms.Remove(operation);
			if (removed)
				StandIn.Device.Log("[alarm] cancelled: " + operation.Intent);
		}
	}
}
