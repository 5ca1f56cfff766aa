// Stands in for the Android device itself: the running app's Application, its activity stack and
// windows, and the app's resources (named through its Resource class, read from its Resources/ folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace StandIn
{
	internal enum State
	{
		Initial, Created, Started, Resumed, Paused, Stopped, Destroyed
	}

	/// <summary>A window shown above its activity: a dialog or a popup.</summary>
	internal interface IWindow
	{
		Context Owner { get; }
	}

	/// <summary>The device: the app's Application, the activity back stack (top last) and the windows above it.</summary>
	internal static class Device
	{
		internal static Application App;
		internal static readonly List<Activity> Activities = new List<Activity>();
		internal static readonly List<IWindow> Windows = new List<IWindow>();
		/// <summary>The activity and request code waiting for the file a person picks (ACTION_GET_CONTENT), if one waits.</summary>
		internal static Tuple<Activity, int> Picking;

		static readonly Dictionary<string, ContentProvider> Providers = new Dictionary<string, ContentProvider>();

		/// <summary>The app's content provider registered under that authority, created on first use; none if no class has it.</summary>
		internal static ContentProvider Provider(string authority)
		{
			ContentProvider provider;
			if (Providers.TryGetValue(authority, out provider))
				return provider;
			Type type = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == typeof(Device).Assembly.GetName().Name))
				.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.GetCustomAttributes<ContentProviderAttribute>(false).Any(p => p.Authorities.Contains(authority)));
			if (type != null)
			{
				provider = (ContentProvider)Activator.CreateInstance(type);
				provider.OnCreate();
			}
			return Providers[authority] = provider;
		}

		internal static Activity Top
		{
			get { return Activities.LastOrDefault(); }
		}

		internal static void Log(string text)
		{
			Console.WriteLine(text);
		}

		/// <summary>Runs the action now on the UI thread, or queues it from any other thread.</summary>
		internal static void OnUi(Action action)
		{
			if (Looper.Main.IsCurrentThread)
				action();
			else
				Looper.Main.Post(action);
		}

		/// <summary>Creates the app's Application (the class marked [Application]) and starts its launcher activity.</summary>
		internal static void Launch(Assembly app)
		{
			Res.App = app;
			Type type = app.GetTypes().FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute), false));
			App = type == null ? new Application() : (Application)Activator.CreateInstance(type, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			App.OnCreate();
			Type main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>() != null && t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
			StartActivity(App, new Intent(App, main), -1);
		}

		internal static void StartActivity(Context from, Intent intent, int requestCode)
		{
			Looper.Main.Post(() => Start(from as Activity, intent, requestCode));
		}

		static void Start(Activity from, Intent intent, int requestCode)
		{
			Log("[intent] " + intent);
			if (intent.Component == null)
			{
				// The picker (the gallery) answers when the person picks a file: the shell's pick command.
				if (intent.Action == Intent.ActionGetContent && from != null && requestCode >= 0)
					Picking = Tuple.Create(from, requestCode);
				return;
			}
			ActivityAttribute attribute = intent.Component.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
			Activity top = Top;
			Activity existing = null;
			if (attribute.LaunchMode == LaunchMode.SingleTop && top != null && top.GetType() == intent.Component)
				existing = top;
			else if (attribute.LaunchMode == LaunchMode.SingleTask || attribute.LaunchMode == LaunchMode.SingleInstance)
				existing = Activities.LastOrDefault(a => a.GetType() == intent.Component);
			if (existing != null)
			{
				while (Top != existing)
					Destroy(Top);
				existing.PerformPause();
				existing.OnNewIntent(intent);
				existing.PerformResume();
				return;
			}
			Activity activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Attach(intent, from, requestCode);
			if (top != null)
				top.PerformPause();
			Activities.Add(activity);
			activity.PerformCreate();
			activity.PerformResume();
			if (top != null)
			{
				top.PerformStop();
				ActivityAttribute topAttribute = top.GetType().GetCustomAttribute<ActivityAttribute>();
				if (topAttribute != null && topAttribute.NoHistory)
					Destroy(top);
			}
		}

		internal static void Finish(Activity activity)
		{
			Looper.Main.Post(() =>
			{
				if (!Activities.Contains(activity))
					return;
				bool wasTop = activity == Top;
				Destroy(activity);
				Activity top = Top;
				if (top == null)
				{
					Log("[device] the app has no activity left");
					return;
				}
				if (activity.RequestCode >= 0 && activity.Caller == top)
					top.DeliverResult(activity.RequestCode, Result.Canceled, null);
				if (wasTop)
					top.PerformResume();
			});
		}

		static void Destroy(Activity activity)
		{
			activity.PerformPause();
			activity.PerformStop();
			Activities.Remove(activity);
			Windows.RemoveAll(w => w.Owner == activity);
			activity.PerformDestroy();
		}
	}

	/// <summary>The app's resources: ids and names through the app's Resource class, contents from its Resources/ folder.</summary>
	internal static class Res
	{
		internal static readonly Dictionary<string, int> FrameworkIds = new Dictionary<string, int>
		{
			{ "home", Android.Resource.Id.Home },
			{ "search_button", 16909234 },
			{ "search_src_text", 16909236 },
			{ "list", 16908298 },
			{ "edit", 16908291 }
		};

		static Assembly _App;
		static Dictionary<int, Tuple<string, string>> _Names;

		internal static Assembly App
		{
			get
			{
				return _App ?? (_App = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetTypes().Any(t => t.IsDefined(typeof(ActivityAttribute), false))));
			}
			set { _App = value; }
		}

		static Type ResourceClass
		{
			get { return App == null ? null : App.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null); }
		}

		internal static string Folder
		{
			get { return Path.Combine(Path.GetDirectoryName(App.Location), "Resources"); }
		}

		static XElement Manifest
		{
			get
			{
				string path = Path.Combine(Path.GetDirectoryName(App.Location), "AndroidManifest.xml");
				return File.Exists(path) ? XDocument.Load(path).Root : null;
			}
		}

		internal static string PackageName
		{
			get
			{
				XElement manifest = Manifest;
				return manifest != null ? (string)manifest.Attribute("package") : App.GetTypes().First(t => t.IsDefined(typeof(ActivityAttribute), false)).Namespace.ToLowerInvariant();
			}
		}

		internal static string VersionName
		{
			get
			{
				XElement manifest = Manifest;
				return manifest != null ? (string)manifest.Attributes().FirstOrDefault(a => a.Name.LocalName == "versionName") : App.GetName().Version.ToString();
			}
		}

		/// <summary>The value of the Resource constant kind.name (kind as in "@layout/name"); 0 when there is none.</summary>
		internal static int Id(string kind, string name)
		{
			Type nested = ResourceClass == null ? null : ResourceClass.GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, kind == "anim" ? "Animation" : kind, StringComparison.OrdinalIgnoreCase));
			if (nested == null)
				return 0;
			FieldInfo field = nested.GetField(name) ?? (kind == "id" ? null : nested.GetFields().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)));
			return field == null ? 0 : (int)field.GetRawConstantValue();
		}

		/// <summary>The kind ("Layout", "Id", …) and name of a Resource constant.</summary>
		internal static Tuple<string, string> Name(int id)
		{
			if (_Names == null)
			{
				var names = new Dictionary<int, Tuple<string, string>>();
				foreach (Type nested in ResourceClass.GetNestedTypes())
					foreach (FieldInfo field in nested.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)))
						names[(int)field.GetRawConstantValue()] = Tuple.Create(nested.Name, field.Name);
				_Names = names;
			}
			Tuple<string, string> name;
			if (_Names.TryGetValue(id, out name))
				return name;
			throw new FileNotFoundException("Resource ID #0x" + id.ToString("x"));
		}

		/// <summary>The root element of Resources/folder/name.xml, for the resource id given; on a large screen folder-large/ comes first.</summary>
		internal static XElement Xml(string folder, int id)
		{
			string name = Name(id).Item2;
			bool large = Resources.Device.Configuration.ScreenLayout >= ScreenLayout.SizeLarge;
			string path = (large ? new[] { folder + "-large", folder } : new[] { folder }).Select(d => Path.Combine(Folder, d)).Where(Directory.Exists)
				.SelectMany(d => Directory.GetFiles(d, "*.xml")).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
			if (path == null)
				throw new FileNotFoundException(folder + "/" + name + ".xml is not among the app's resources");
			return XDocument.Load(path).Root;
		}

		/// <summary>An entry of Resources/values/*.xml by element and resource id.</summary>
		static XElement Value(string element, int id)
		{
			string name = Name(id).Item2;
			string dir = Path.Combine(Folder, "values");
			XElement value = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements(element)).FirstOrDefault(e => (string)e.Attribute("name") == name) : null;
			if (value == null)
				throw new FileNotFoundException(element + " " + name + " is not among the app's resources");
			return value;
		}

		/// <summary>Resolves "@string/name" and literal text.</summary>
		internal static string Text(string text)
		{
			return text != null && text.StartsWith("@string/") ? String(Id("string", text.Substring(8))) : text;
		}

		internal static string String(int id)
		{
			return Value("string", id).Value;
		}

		internal static string[] StringArray(int id)
		{
			return Value("string-array", id).Elements("item").Select(i => Text(i.Value)).ToArray();
		}

		internal static Color Color(int id)
		{
			return ParseColor(Value("color", id).Value);
		}

		internal static Color ParseColor(string text)
		{
			string hex = text.TrimStart('#');
			if (hex.Length == 3 || hex.Length == 4)
				hex = string.Concat(hex.Select(c => new string(c, 2)));
			uint argb = Convert.ToUInt32(hex, 16);
			return new Color((int)(hex.Length == 6 ? argb | 0xff000000 : argb));
		}

		/// <summary>Drawables are blank placeholders; an animation-list gives an AnimationDrawable.</summary>
		internal static Drawable Drawable(int id)
		{
			string dir = Path.Combine(Folder, "drawable");
			string name = Name(id).Item2;
			string path = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
			if (path != null && XDocument.Load(path).Root.Name.LocalName == "animation-list")
				return new AnimationDrawable { Name = name };
			return new BitmapDrawable { Name = name };
		}
	}
}
