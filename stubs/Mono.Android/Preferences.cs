// Stands in for Mono.Android's Android.Preferences: shared preferences kept in an XML file in the device's data
// folder, and preference screens read from the app's preference XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context)
		{
			return SharedPreferences.Get(Res.PackageName + "_preferences");
		}
	}

	/// <summary>Typed values by key, in data/shared_prefs/NAME.xml under the device's HOME; listeners hear of each changed key.</summary>
	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> All = new Dictionary<string, SharedPreferences>();

		readonly string _Path;
		readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _Listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

		SharedPreferences(string path)
		{
			_Path = path;
			if (!File.Exists(path))
				return;
			foreach (XElement e in XDocument.Load(path).Root.Elements())
			{
				string value = (string)e.Attribute("value") ?? e.Value;
				switch (e.Name.LocalName)
				{
					case "boolean": _Values[(string)e.Attribute("name")] = bool.Parse(value); break;
					case "int": _Values[(string)e.Attribute("name")] = int.Parse(value); break;
					case "long": _Values[(string)e.Attribute("name")] = long.Parse(value); break;
					case "float": _Values[(string)e.Attribute("name")] = float.Parse(value, CultureInfo.InvariantCulture); break;
					default: _Values[(string)e.Attribute("name")] = value; break;
				}
			}
		}

		internal static SharedPreferences Get(string name)
		{
			lock (All)
			{
				SharedPreferences preferences;
				if (!All.TryGetValue(name, out preferences))
				{
					string data = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					All[name] = preferences = new SharedPreferences(Path.Combine(data, "shared_prefs", name + ".xml"));
				}
				return preferences;
			}
		}

		T Value<T>(string key, T defValue)
		{
			lock (_Values)
			{
				object value;
				return _Values.TryGetValue(key, out value) ? (T)value : defValue;
			}
		}

		public bool GetBoolean(string key, bool defValue) { return Value(key, defValue); }
		public int GetInt(string key, int defValue) { return Value(key, defValue); }
		public string GetString(string key, string defValue) { return Value(key, defValue); }
		public float GetFloat(string key, float defValue) { return Value(key, defValue); }
		public long GetLong(string key, long defValue) { return Value(key, defValue); }
		public bool Contains(string key) { lock (_Values) return _Values.ContainsKey(key); }
		public ISharedPreferencesEditor Edit() { return new Editor(this); }

		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			lock (_Listeners)
				if (!_Listeners.Contains(listener))
					_Listeners.Add(listener);
		}

		void Apply(bool clear, Dictionary<string, object> changes)
		{
			var changed = new List<string>();
			lock (_Values)
			{
				if (clear)
					_Values.Clear();
				foreach (var change in changes)
				{
					object old;
					bool had = _Values.TryGetValue(change.Key, out old);
					if (change.Value == null ? !had : had && Equals(old, change.Value))
						continue;
					if (change.Value == null)
						_Values.Remove(change.Key);
					else
						_Values[change.Key] = change.Value;
					changed.Add(change.Key);
				}
				Directory.CreateDirectory(Path.GetDirectoryName(_Path));
				new XElement("map", _Values.Select(v => v.Value is string
					? new XElement("string", new XAttribute("name", v.Key), v.Value)
					: new XElement(v.Value is bool ? "boolean" : v.Value is int ? "int" : v.Value is long ? "long" : "float",
						new XAttribute("name", v.Key), new XAttribute("value", Convert.ToString(v.Value, CultureInfo.InvariantCulture).ToLowerInvariant())))).Save(_Path);
			}
			List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners;
			lock (_Listeners)
				listeners = _Listeners.ToList();
			if (changed.Count > 0 && listeners.Count > 0)
				Device.OnUi(() => changed.ForEach(key => listeners.ForEach(l => l.OnSharedPreferenceChanged(this, key))));
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences _Preferences;
			readonly Dictionary<string, object> _Changes = new Dictionary<string, object>();
			bool _Clear;

			internal Editor(SharedPreferences preferences)
			{
				_Preferences = preferences;
			}

			ISharedPreferencesEditor Put(string key, object value)
			{
				_Changes[key] = value;
				return this;
			}

			public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
			public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
			public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
			public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }
			public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
			public ISharedPreferencesEditor Remove(string key) { return Put(key, null); }
			public ISharedPreferencesEditor Clear() { _Clear = true; return this; }

			public bool Commit()
			{
				_Preferences.Apply(_Clear, _Changes);
				return true;
			}
		}
	}

	/// <summary>One setting of a preference screen, stored under its key.</summary>
	public class Preference : Java.Lang.Object
	{
		internal readonly Attributes Attributes;

		public Preference(Context context, IAttributeSet attrs)
		{
			Context = context;
			Attributes = Attributes.Of(attrs);
		}

		internal Context Context { get; private set; }
		internal string Key { get { return Attributes["key"]; } }
		internal string Title { get { return Attributes.Text("title"); } }
		internal ISharedPreferences Preferences { get { return PreferenceManager.GetDefaultSharedPreferences(Context); } }

		/// <summary>A tap on the setting: a check box flips its value; a text setting asks for its text (android:edit) in a dialog; other kinds do nothing here.</summary>
		internal virtual void Click()
		{
			if (Attributes.Element.Name.LocalName.EndsWith("CheckBoxPreference"))
				Preferences.Edit().PutBoolean(Key, !Preferences.GetBoolean(Key, Attributes["defaultValue"] == "true")).Commit();
			else if (Attributes.Element.Name.LocalName.EndsWith("EditTextPreference"))
			{
				var text = new EditText(Context) { Id = Res.FrameworkIds["edit"], Text = Preferences.GetString(Key, Attributes["defaultValue"] ?? "") };
				new AlertDialog.Builder(Context).SetTitle(Title).SetView(text).SetNegativeButton("Cancel", null)
					.SetPositiveButton("OK", (s, e) => Preferences.Edit().PutString(Key, text.Text).Commit()).Show();
			}
		}

		/// <summary>The preferences of a preference screen XML, in order.</summary>
		internal static IEnumerable<Preference> Inflate(Context context, XElement element)
		{
			foreach (XElement child in element.Elements())
			{
				string name = child.Name.LocalName;
				if (name == "PreferenceCategory" || name == "PreferenceScreen")
				{
					foreach (Preference preference in Inflate(context, child))
						yield return preference;
					continue;
				}
				Type type = name.Contains('.') ? Res.App.GetTypes().First(t => new Java.Lang.Class(t).Name == name) : name == "ListPreference" ? typeof(ListPreference) : typeof(Preference);
				yield return (Preference)Activator.CreateInstance(type, context, new Attributes(child));
			}
		}
	}

	/// <summary>A choice among entries, picked in a single-choice dialog; the chosen entry value is stored.</summary>
	public class ListPreference : Preference
	{
		public ListPreference(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		string[] Array(string name)
		{
			string value = Attributes[name];
			return value == null ? new string[0] : Res.StringArray(Res.Id("array", value.Substring(value.IndexOf('/') + 1)));
		}

		public string[] GetEntries() { return Array("entries"); }
		public int FindIndexOfValue(string value) { return System.Array.IndexOf(Array("entryValues"), value); }
		public void SetValueIndex(int index) { Value = Array("entryValues")[index]; }

		public string Value
		{
			get { return Preferences.GetString(Key, Attributes["defaultValue"]); }
			set { Preferences.Edit().PutString(Key, value).Commit(); }
		}

		protected virtual void OnPrepareDialogBuilder(AlertDialog.Builder builder)
		{
			// as Android's list preference, a pick closes the dialog
			builder.SetSingleChoiceItems(GetEntries(), FindIndexOfValue(Value), (s, e) => { SetValueIndex(e.Which); ((AlertDialog)s).Dismiss(); });
		}

		protected virtual void OnDialogClosed(bool positiveResult)
		{
		}

		internal override void Click()
		{
			var builder = new AlertDialog.Builder(Context).SetTitle(Title);
			builder.SetNegativeButton("Cancel", null);
			OnPrepareDialogBuilder(builder);
			AlertDialog dialog = builder.Create();
			dialog.Dismissed += () => OnDialogClosed(dialog.ClickedButton == (int)DialogButtonType.Positive);
			dialog.Show();
		}
	}

	/// <summary>Settings screens: the preferences are the rows of the content's list (id android:id/list).</summary>
	public class PreferenceActivity : Activity
	{
		readonly List<Preference> _Preferences = new List<Preference>();

		public void AddPreferencesFromResource(int preferencesResId)
		{
			_Preferences.AddRange(Preference.Inflate(this, Res.Xml(Res.Name(preferencesResId).Item1.ToLowerInvariant(), preferencesResId)));
			ContentChanged();
		}

		public Preference FindPreference(string key)
		{
			return _Preferences.FirstOrDefault(p => p.Key == key);
		}

		public ListView ListView
		{
			get { return FindViewById(Res.FrameworkIds["list"]) as ListView; }
		}

		internal override void ContentChanged()
		{
			ListView list = ListView;
			if (list == null || list.Adapter != null)
				return;
			list.Adapter = new PreferenceAdapter(this, _Preferences);
			list.ItemClick += (s, e) => _Preferences[e.Position].Click();
		}
	}

	public class PreferenceFragment : Fragment
	{
		internal readonly List<Preference> Preferences = new List<Preference>();

		public void AddPreferencesFromResource(int preferencesResId)
		{
			Preferences.AddRange(Preference.Inflate(Activity, Res.Xml(Res.Name(preferencesResId).Item1.ToLowerInvariant(), preferencesResId)));
		}
	}

	/// <summary>A row per preference showing its title.</summary>
	internal sealed class PreferenceAdapter : BaseAdapter
	{
		readonly Context _Context;
		readonly List<Preference> _Preferences;

		internal PreferenceAdapter(Context context, List<Preference> preferences)
		{
			_Context = context;
			_Preferences = preferences;
		}

		public override int Count { get { return _Preferences.Count; } }
		public override Java.Lang.Object GetItem(int position) { return _Preferences[position]; }
		public override long GetItemId(int position) { return position; }
		public override View GetView(int position, View convertView, ViewGroup parent) { return new TextView(_Context) { Text = _Preferences[position].Title }; }
	}
}
