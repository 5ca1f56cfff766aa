// Stands in for Mono.Android's Android.Content (+ .PM, .Res), Android.Database, Android.Net and Android.Provider:
// contexts, intents, shared preferences kept in a file in the device's data folder, resources read from the app's Resources/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string InputMethodService = "input_method";
		public const string AlarmService = "alarm";
		public const string ConnectivityService = "connectivity";
		public const string SearchService = "search";

		public virtual Resources Resources { get { return Resources.Device; } }
		public string PackageName { get { return StandIn.Res.PackageName; } }
		public Looper MainLooper { get { return Looper.Main; } }
		public virtual Context ApplicationContext { get { return StandIn.Device.App; } }
		public PackageManager PackageManager { get { return new PackageManager(); } }
		public ContentResolver ContentResolver { get { return new ContentResolver(); } }

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case LayoutInflaterService: return new Android.Views.LayoutInflater(this);
				case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
				case AlarmService: return AlarmManager.Device;
				case ConnectivityService: return new Android.Net.ConnectivityManager();
				case SearchService: return new SearchManager();
			}
			return null;
		}

		public virtual void StartActivity(Intent intent)
		{
			StandIn.Device.StartActivity(this, intent, -1);
		}

		public void StartActivity(Type type)
		{
			StartActivity(new Intent(this, type));
		}
	}

	public sealed class ComponentName : Java.Lang.Object
	{
		internal readonly Type Type;

		internal ComponentName(Type type)
		{
			Type = type;
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionSearch = "android.intent.action.SEARCH";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		internal const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		internal const string ExtraIntent = "android.intent.extra.INTENT";
		internal const string ExtraTitle = "android.intent.extra.TITLE";
		public const string CategoryDefault = "android.intent.category.DEFAULT";

		/// <summary>The activity class the intent names, if it names one.</summary>
		internal Type Component;
		internal string MimeType;
		Bundle _Extras;

		public Intent(Context context, Type type)
		{
			Component = type;
		}

		public Intent(string action)
		{
			Action = action;
		}

		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		public string DataString { get { return Data == null ? null : Data.ToString(); } }
		public Bundle Extras { get { return _Extras; } }

		Bundle Put(string name, object value)
		{
			if (_Extras == null)
				_Extras = new Bundle();
			_Extras.Put(name, value);
			return _Extras;
		}

		public Intent PutExtra(string name, int value) { Put(name, value); return this; }
		public Intent PutExtra(string name, string value) { Put(name, value); return this; }
		public Intent PutExtra(string name, int[] value) { Put(name, value); return this; }
		public Intent PutExtra(string name, IParcelable value) { Put(name, value); return this; }
		public int GetIntExtra(string name, int defaultValue) { return _Extras == null ? defaultValue : _Extras.GetInt(name, defaultValue); }
		public string GetStringExtra(string name) { return _Extras == null ? null : _Extras.GetString(name); }
		public int[] GetIntArrayExtra(string name) { return _Extras == null ? null : _Extras.GetIntArray(name); }
		public bool HasExtra(string name) { return _Extras != null && _Extras.ContainsKey(name); }
		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { MimeType = type; return this; }

		public static Intent CreateChooser(Intent target, string title)
		{
			Intent chooser = new Intent(ActionChooser);
			chooser.Put(ExtraIntent, target);
			chooser.Put(ExtraTitle, title);
			return chooser;
		}

		public override string ToString()
		{
			string text = Component != null ? Component.Name : Action;
			if (_Extras != null)
				foreach (string key in _Extras.Keys)
				{
					Java.Lang.Object value = _Extras.Get(key);
					text += " " + key + "=" + (value is Intent ? "{" + value + "}" : value == null ? "…" : value.ToString());
				}
			return text;
		}
	}

	public interface IDialogInterface
	{
		void Dismiss();
		void Cancel();
	}

	public interface IDialogInterfaceOnShowListener
	{
		void OnShow(IDialogInterface dialog);
	}

	public class DialogClickEventArgs : EventArgs
	{
		internal DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; private set; }
	}

	public interface ISharedPreferences
	{
		bool GetBoolean(string key, bool defValue);
		int GetInt(string key, int defValue);
		string GetString(string key, string defValue);
		float GetFloat(string key, float defValue);
		long GetLong(string key, long defValue);
		bool Contains(string key);
		ISharedPreferencesEditor Edit();
		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor Clear();
		bool Commit();
	}

	public interface ISharedPreferencesOnSharedPreferenceChangeListener
	{
		void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
	}

	public class ContentValues : Java.Lang.Object
	{
	}

	public sealed class ContentResolver : Java.Lang.Object
	{
		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			return File.OpenRead(uri.Path);
		}

		/// <summary>The device has no media store or other providers: nothing to query.</summary>
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			return null;
		}
	}

	/// <summary>Registers a content provider under its authorities, as the manifest's provider element does.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ContentProviderAttribute : Attribute
	{
		public ContentProviderAttribute(string[] authorities)
		{
			Authorities = authorities;
		}

		public string[] Authorities { get; private set; }
	}

	public abstract class ContentProvider : Java.Lang.Object
	{
		public abstract int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs);
		public abstract string GetType(Android.Net.Uri uri);
		public abstract Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values);
		public abstract bool OnCreate();
		public abstract ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
		public abstract int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);
	}
}

namespace Android.Content.PM
{
	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		KeyboardHidden = 32,
		ScreenSize = 1024
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1
	}

	public sealed class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
	}

	public sealed class PackageManager : Java.Lang.Object
	{
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			return new PackageInfo { VersionName = StandIn.Res.VersionName };
		}
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1
	}
}

namespace Android.Content.Res
{
	[Flags]
	public enum ScreenLayout
	{
		SizeSmall = 1,
		SizeNormal = 2,
		SizeLarge = 3,
		SizeXlarge = 4,
		SizeMask = 15
	}

	public sealed class Configuration : Java.Lang.Object
	{
		/// <summary>A phone-sized screen unless the device is told it is a tablet (DEVICE_SCREEN=large).</summary>
		public ScreenLayout ScreenLayout
		{
			get { return System.Environment.GetEnvironmentVariable("DEVICE_SCREEN") == "large" ? ScreenLayout.SizeLarge : ScreenLayout.SizeNormal; }
		}
	}

	public sealed class ColorStateList : Java.Lang.Object
	{
		internal readonly Color Color;

		internal ColorStateList(Color color)
		{
			Color = color;
		}
	}

	/// <summary>The app's resources, read from its Resources/ folder and named through its Resource class.</summary>
	public sealed class Resources : Java.Lang.Object
	{
		internal static readonly Resources Device = new Resources();

		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
		public Configuration Configuration { get; } = new Configuration();

		public string GetString(int id)
		{
			return StandIn.Res.String(id);
		}

		public string[] GetStringArray(int id)
		{
			return StandIn.Res.StringArray(id);
		}

		public Color GetColor(int id)
		{
			return StandIn.Res.Color(id);
		}

		public ColorStateList GetColorStateList(int id)
		{
			return new ColorStateList(GetColor(id));
		}

		public Drawable GetDrawable(int id)
		{
			return StandIn.Res.Drawable(id);
		}

		/// <summary>"android:id/name" names the framework's ids; other names are looked up in the app's Resource class.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			int id;
			if (name.StartsWith("android:"))
				return StandIn.Res.FrameworkIds.TryGetValue(name.Substring(name.IndexOf('/') + 1), out id) ? id : 0;
			return StandIn.Res.Id(defType, name);
		}
	}
}

namespace Android.Database
{
	public interface ICursor
	{
		int Count { get; }
		bool MoveToNext();
		int GetInt(int column);
		void Close();
	}

	public class MatrixCursor : Java.Lang.Object, ICursor
	{
		readonly List<Java.Lang.Object[]> _Rows = new List<Java.Lang.Object[]>();
		int _Position = -1;

		readonly string[] _Columns;

		public MatrixCursor(string[] columnNames)
		{
			_Columns = columnNames;
		}

		public int Count { get { return _Rows.Count; } }
		public void AddRow(Java.Lang.Object[] columnValues) { _Rows.Add(columnValues); }
		public bool MoveToNext() { return ++_Position < _Rows.Count; }
		public int GetInt(int column) { return int.Parse(_Rows[_Position][column].ToString()); }
		internal string GetString(string columnName) { return _Rows[_Position][Array.IndexOf(_Columns, columnName)].ToString(); }
		public void Close() { }
	}
}

namespace Android.Net
{
	public sealed class Uri : Java.Lang.Object
	{
		readonly string _Text;

		Uri(string text)
		{
			_Text = text;
		}

		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public string Path
		{
			get
			{
				System.Uri uri;
				return System.Uri.TryCreate(_Text, UriKind.Absolute, out uri) ? System.Uri.UnescapeDataString(uri.AbsolutePath) : _Text;
			}
		}

		public string LastPathSegment
		{
			get { return Path.Split('/').LastOrDefault(s => s.Length > 0); }
		}

		public override string ToString()
		{
			return _Text;
		}
	}

	public sealed class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected { get { return true; } }
	}

	/// <summary>The device is online unless told otherwise (DEVICE_OFFLINE=1).</summary>
	public sealed class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo
		{
			get { return System.Environment.GetEnvironmentVariable("DEVICE_OFFLINE") == "1" ? null : new NetworkInfo(); }
		}
	}
}

namespace Android.Provider
{
	public static class BaseColumns
	{
		public const string Id = "_id";
	}

	public static class MediaStore
	{
		public static class Images
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri { get { return Android.Net.Uri.Parse("content://media/external/images/media"); } }

				public static class InterfaceConsts
				{
					public const string Orientation = "orientation";
					public const string DateAdded = "date_added";
				}
			}
		}
	}
}
