// Stands in for the phone's screen, touch and keys: the device shell starts the app as the phone does, then reads
// one command a line and prints what a person would see (screen) or does what a finger would (tap, type, back …).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace StandIn
{
	public static class Shell
	{
		/// <summary>Makes the app's data folders under the device's HOME, starts the UI thread, then on it the app's
		/// Application and its launcher activity.</summary>
		public static void Launch(Assembly app)
		{
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
			Console.SetOut(Output);
			var ui = new Thread(Looper.Main.Loop) { IsBackground = true, Name = "main" };
			ui.Start();
			Looper.Main.Post(() => Device.Launch(app));
		}

		/// <summary>Standard output, keeping what the app and the shell printed since the last command other than screen, wait or idle.</summary>
		static readonly Printed Output = new Printed(Console.Out);

		/// <summary>Runs the commands read, each on the UI thread, until quit or the end of the input; echo repeats each command.</summary>
		public static void Run(TextReader input, bool echo)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				Settle();
				if (echo)
					Output.Echo("> " + line);
				string[] words = line.Split(new[] { ' ' }, 2);
				string command = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
				if (command == "quit")
					return;
				if (command != "wait" && command != "idle" && command != "screen")
					Output.Clear();
				if (command == "wait")
				{
					int ms;
					if (int.TryParse(rest, out ms))
						Thread.Sleep(ms);
					else
						Device.Log("wait needs a number of milliseconds");
					continue;
				}
				string said = command == "idle" ? WaitFor(rest) : Ask(() => Do(command, rest));
				if (said != null)
					Device.Log(said);
			}
		}

		/// <summary>Runs the function on the UI thread and waits for what it says.</summary>
		static string Ask(Func<string> function)
		{
			string said = null;
			var done = new ManualResetEventSlim();
			Looper.Main.Post(() =>
			{
				try
				{
					said = function();
				}
				finally
				{
					done.Set();
				}
			});
			done.Wait();
			return said;
		}

		/// <summary>Waits, as a person would, until the UI thread has done what it was asked (10 s at most).</summary>
		static void Settle()
		{
			for (int i = 0; i < 1000 && !Looper.Main.Idle; i++)
				Thread.Sleep(10);
		}

		/// <summary>Waits until the UI queue is empty and the busy worker threads stay as they are for a while (30 s at most).</summary>
		static void WaitIdle()
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			int quiet = 0, busy = -1;
			while (quiet < 6 && DateTime.Now < end)
			{
				Thread.Sleep(50);
				int workers, io, maxWorkers, maxIo;
				ThreadPool.GetAvailableThreads(out workers, out io);
				ThreadPool.GetMaxThreads(out maxWorkers, out maxIo);
				int now = maxWorkers - workers + maxIo - io;
				quiet = Looper.Main.Idle && now == busy ? quiet + 1 : 0;
				busy = now;
			}
		}

		/// <summary>idle TEXT: waits as idle does, again and again, until the screen or what was printed since the last command
		/// shows the text (a minute at most), as a person waits for what they expect; then once more for what it brings.</summary>
		static string WaitFor(string text)
		{
			DateTime end = DateTime.Now.AddMinutes(1);
			while (text.Length > 0 && !Output.Since.Contains(text) && !Ask(() => Do("screen", "")).Contains(text))
			{
				if (DateTime.Now > end)
					return text + " did not show in a minute";
				WaitIdle();
			}
			WaitIdle();
			return null;
		}

		/// <summary>Does one command on the UI thread; what it prints, or why it cannot be done.</summary>
		static string Do(string command, string rest)
		{
			Activity activity = Device.Top;
			if (activity == null)
				return "the app is not running";
			if (activity.State == State.Stopped && command != "resume")
				return "the app is in the background (resume brings it back)";
			IWindow window = Device.Windows.LastOrDefault(w => w.Owner == activity);
			string[] args = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = args.Length > 1 ? args[1] : null;
			switch (command)
			{
				case "screen":
					return Screen(activity, window);
				case "back":
					return OnBack(activity, window);
				case "menu":
					return OnMenu(activity, window, rest);
				case "button":
					return OnButton(window as AlertDialog, rest);
				case "pick":
					return OnPick(rest);
				case "home":
					// The Home key: the app goes to the background, its top activity paused and stopped.
					activity.PerformPause();
					activity.PerformStop();
					return null;
				case "resume":
					// Back to the app from the recent apps: its top activity restarts.
					if (activity.State != State.Stopped)
						return "the app is not in the background";
					activity.PerformResume();
					return null;
				case "search":
					SearchView search = activity.OptionsMenu == null ? null : ((Menu)activity.OptionsMenu).Items.Select(i => i.ActionView).OfType<SearchView>().FirstOrDefault();
					if (search != null)
					{
						search.SetQuery(rest, true);
						return null;
					}
					// Else the search key: the activity asks for the search window of its own searchable configuration.
					SearchableInfo searchable = new SearchManager().GetSearchableInfo(activity.ComponentName);
					if (searchable == null || !activity.OnSearchRequested())
						return "there is no search on this screen";
					searchable.Search(activity, rest, null);
					return null;
				case "tap":
				case "longtap":
				case "type":
				case "enter":
				case "seek":
				case "date":
				case "time":
					if (args.Length == 0)
						return command + " needs an id";
					if (Id(args[0]) == 0)
						return "there is no id " + args[0] + " in Tornelio.Resource.Id";
					View view = Find(activity, window, args[0]);
					if (view == null)
						return args[0] + " is not on the screen";
					if (!Shown(view))
						return args[0] + " is hidden";
					return Touch(command, view, args[0], arg);
			}
			return "unknown command " + command + " (screen, tap, longtap, type, enter, menu, button, back, home, resume, pick, search, seek, date, time, wait, idle, quit)";
		}

		static string Touch(string command, View view, string name, string arg)
		{
			int number;
			bool hasNumber = int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
			switch (command)
			{
				case "tap":
				case "longtap":
					// Numbers before the last go down through children: "tap ID 1 3 2" is child 2 of child 3 of child 1.
					string[] path = (arg ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i + 1 < path.Length; i++)
					{
						var parent = view as ViewGroup;
						if (!int.TryParse(path[i], out number) || parent == null || (view = parent.GetChildAt(number)) == null)
							return name + " has no child " + arg;
					}
					if (path.Length > 1)
						hasNumber = int.TryParse(arg = path[path.Length - 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
					var group = view as ViewGroup;
					// The children of a scroll view are those of the one view it scrolls.
					if (group is ScrollView || group is HorizontalScrollView)
						group = group.GetChildAt(0) as ViewGroup;
					if (arg != null)
					{
						if (!hasNumber || group == null || group.GetChildAt(number) == null)
							return name + " has no row or child " + arg;
						var list = view as AdapterView;
						// A row that takes clicks itself gets the tap, as on a touch screen.
						if (command == "tap" && list != null && !group.GetChildAt(number).Clickable)
							return list.PerformItemClick(number) ? null : "nothing happens on a tap of " + name + " " + arg;
						view = group.GetChildAt(number);
					}
					if (!view.Enabled)
						return name + " is disabled";
					if (command == "longtap")
						return view.PerformLongClick() ? null : "nothing happens on a long tap of " + name;
					var radio = view as RadioButton;
					var compound = view as CompoundButton;
					if (radio != null)
						radio.Checked = true;
					else if (compound != null)
						compound.Toggle();
					return view.PerformClick() || compound != null ? null : "nothing happens on a tap of " + name;
				case "type":
					var edit = view as EditText;
					if (edit == null)
						return name + " is not a text field";
					edit.RequestFocus();
					// "\n" in the text is the keyboard's return key.
					edit.Type((arg ?? "").Replace("\\n", "\n"));
					return null;
				case "enter":
					var text = view as TextView;
					if (text == null)
						return name + " is not a text field";
					return text.PerformEditorAction(ImeAction.Done) || text.PerformKey(Keycode.Enter) ? null : "nothing happens on enter in " + name;
				case "seek":
					var bar = view as SeekBar;
					if (bar == null || !hasNumber)
						return "seek needs a seek bar and a number";
					bar.Seek(number);
					return null;
				case "date":
					DateTime date;
					var picker = view as DatePicker;
					if (picker == null || !DateTime.TryParseExact(arg, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
						return "date needs a date picker and YYYY-MM-DD";
					picker.UpdateDate(date.Year, date.Month - 1, date.Day);
					return null;
				default:
					DateTime time;
					var clock = view as TimePicker;
					if (clock == null || !DateTime.TryParseExact(arg, "H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
						return "time needs a time picker and HH:MM";
					clock.CurrentHour = new Java.Lang.Integer(time.Hour);
					clock.CurrentMinute = new Java.Lang.Integer(time.Minute);
					return null;
			}
		}

		static string OnBack(Activity activity, IWindow window)
		{
			var dialog = window as Dialog;
			if (dialog != null)
			{
				if (dialog.Cancelable)
					dialog.Cancel();
				return null;
			}
			var popup = window as PopupMenu;
			if (popup != null)
				popup.Dismiss();
			else if (window != null)
				((PopupWindow)window).Dismiss();
			else if (activity.OnKeyDown(Keycode.Back, new KeyEvent(Keycode.Back)))
				activity.OnKeyUp(Keycode.Back, new KeyEvent(Keycode.Back));
			return null;
		}

		/// <summary>Answers the waiting picker with the file, as the gallery does when a person picks an image.</summary>
		static string OnPick(string path)
		{
			if (Device.Picking == null)
				return "nothing waits for a file to be picked";
			if (!File.Exists(path))
				return "there is no file " + path;
			Tuple<Activity, int> picking = Device.Picking;
			Device.Picking = null;
			picking.Item1.DeliverResult(picking.Item2, Result.Ok, new Android.Content.Intent(Android.Content.Intent.ActionGetContent).SetData(Android.Net.Uri.Parse(new Uri(Path.GetFullPath(path)).AbsoluteUri)));
			return null;
		}

		static string OnMenu(Activity activity, IWindow window, string name)
		{
			var popup = window as PopupMenu;
			Menu menu = (Menu)(popup != null ? popup.Menu : activity.OptionsMenu);
			int id = Id(name);
			if (popup == null && id == Android.Resource.Id.Home)
				return activity.OnOptionsItemSelected(new MenuItem { ItemId = id }) ? null : "nothing happens on home";
			// An item the app added in code without an id goes by its title.
			MenuItem item = menu == null ? null : menu.Items.FirstOrDefault(i => (id != 0 ? i.ItemId == id : i.Title == name) && i.Visible);
			if (item == null)
				return "there is no menu item " + name + " here";
			if (popup != null)
				popup.PerformItem(item);
			else
				activity.OnOptionsItemSelected(item);
			return null;
		}

		static string OnButton(AlertDialog dialog, string label)
		{
			if (dialog == null)
				return "there is no dialog with buttons";
			Button button = dialog.Buttons.Values.FirstOrDefault(b => string.Equals(b.Text, label, StringComparison.OrdinalIgnoreCase));
			if (button != null)
			{
				if (!button.Enabled)
					return label + " is disabled";
				button.PerformClick();
				return null;
			}
			int index = dialog.Items == null ? -1 : Array.FindIndex(dialog.Items, i => string.Equals(i, label, StringComparison.OrdinalIgnoreCase));
			// A choice of the dialog's own view: the radio button or check box of that label.
			CompoundButton choice = index < 0 ? Choice(dialog.Content, label) : null;
			if (choice != null)
				return Touch("tap", choice, label, null);
			if (index < 0)
				return "the dialog has no button or item " + label;
			dialog.PickItem(index);
			return null;
		}

		static CompoundButton Choice(View view, string label)
		{
			var choice = view as CompoundButton;
			if (choice != null)
				return Shown(choice) && string.Equals(choice.Text, label, StringComparison.OrdinalIgnoreCase) ? choice : null;
			var group = view as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount && choice == null; i++)
				choice = Choice(group.GetChildAt(i), label);
			return choice;
		}

		/// <summary>The id named in the app's Resource.Id, else the framework's ("android:list" or "list").</summary>
		static int Id(string name)
		{
			int id;
			// A view the app numbered in code goes by its number.
			if (int.TryParse(name, NumberStyles.None, CultureInfo.InvariantCulture, out id))
				return id;
			id = name.StartsWith("android:") ? 0 : Res.Id("id", name);
			if (id == 0)
				Res.FrameworkIds.TryGetValue(name.Substring(name.IndexOf(':') + 1), out id);
			return id;
		}

		static string IdName(int id)
		{
			if (id == 0)
				return null;
			string framework = Res.FrameworkIds.Where(f => f.Value == id).Select(f => "android:" + f.Key).FirstOrDefault();
			if (framework != null)
				return framework;
			try
			{
				Tuple<string, string> name = Res.Name(id);
				return name.Item1 == "Id" ? name.Item2 : id.ToString(CultureInfo.InvariantCulture);
			}
			catch (FileNotFoundException)
			{
				return id.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>The view of that id in the top window, else in the activity (or its action bar) when no window is above it.</summary>
		static View Find(Activity activity, IWindow window, string name)
		{
			int id = Id(name);
			if (id == 0)
				return null;
			View root = Root(activity, window);
			View view = root == null ? null : root.FindViewById(id);
			// Else one in the action bar: in an options item's action view (the search view's field).
			if (view == null && window == null && activity.OptionsMenu != null)
				view = ((Menu)activity.OptionsMenu).Items.Where(i => i.Visible && i.ActionView != null).Select(i => i.ActionView.FindViewById(id)).FirstOrDefault(v => v != null);
			return view;
		}

		static View Root(Activity activity, IWindow window)
		{
			if (window == null)
				return activity.Content;
			var dialog = window as Dialog;
			if (dialog != null)
				return dialog.Content;
			var popup = window as PopupWindow;
			return popup == null ? null : popup.Decor;
		}

		/// <summary>The view and each of its parents are visible; a closed drawer is not.</summary>
		static bool Shown(View view)
		{
			for (View v = view; v != null; v = v.ParentGroup)
			{
				var drawer = v.ParentGroup as DrawerLayout;
				if (v.Visibility != ViewStates.Visible || drawer != null && v == drawer.Drawer && !drawer.IsOpen)
					return false;
			}
			return true;
		}

		static string Screen(Activity activity, IWindow window)
		{
			var s = new StringBuilder();
			if (window == null)
			{
				ActivityAttribute attribute = activity.GetType().GetCustomAttribute<ActivityAttribute>();
				s.Append("== " + activity.GetType().Name);
				if ((activity.Features & WindowFeatures.NoTitle) == 0)
					s.Append(": " + (activity.ActionBar.Title ?? (attribute != null ? attribute.Label : null) ?? ""));
				s.AppendLine(" ==");
				if (activity.OptionsMenu != null && ((Menu)activity.OptionsMenu).Items.Any(i => i.Visible))
					s.AppendLine("menu:" + Items((Menu)activity.OptionsMenu));
			}
			else
			{
				var popup = window as PopupMenu;
				var dialog = window as AlertDialog;
				s.AppendLine("== " + (popup != null ? "popup menu" : window is PopupWindow ? "popup" : "dialog: " + ((Dialog)window).Title) + " ==");
				if (popup != null)
					s.AppendLine("menu:" + Items((Menu)popup.Menu));
				if (dialog != null && !string.IsNullOrEmpty(dialog.Message))
					s.AppendLine(dialog.Message);
				for (int i = 0; dialog != null && dialog.Items != null && i < dialog.Items.Length; i++)
					s.AppendLine((i == dialog.CheckedItem ? "(x) " : "( ) ") + dialog.Items[i]);
			}
			View root = Root(activity, window);
			if (root != null)
				for (int i = 0; i < ((ViewGroup)root).ChildCount; i++)
					Describe(((ViewGroup)root).GetChildAt(i), 0, null, s);
			if (window is AlertDialog)
				s.AppendLine("buttons:" + string.Concat(((AlertDialog)window).Buttons.OrderByDescending(b => b.Key).Select(b => " [" + b.Value.Text + "]" + (b.Value.Enabled ? "" : " (disabled)"))));
			return s.ToString().TrimEnd();
		}

		static string Items(Menu menu)
		{
			return string.Concat(menu.Items.Where(i => i.Visible).Select(i => " " + (IdName(i.ItemId) ?? "?") + " \"" + i.Title + "\"" + (i.Checked ? " (checked)" : "")));
		}

		/// <summary>One line per visible view: type, id name, text and state, indented by depth; rows of lists are numbered.</summary>
		static void Describe(View view, int depth, string row, StringBuilder s)
		{
			if (!Shown(view))
				return;
			s.Append(new string(' ', depth * 2) + row + view.GetType().Name);
			string id = IdName(view.Id);
			if (id != null)
				s.Append(" " + id);
			var text = view as TextView;
			if (text != null)
				s.Append(" \"" + text.Text.Replace("\n", "\\n") + "\"" + (text.Text.Length == 0 && text.Hint != null ? " hint \"" + text.Hint + "\"" : ""));
			var compound = view as CompoundButton;
			if (compound != null && compound.Checked)
				s.Append(" (checked)");
			if (view.Selected)
				s.Append(" (selected)");
			if (!view.Enabled)
				s.Append(" (disabled)");
			var image = view as ImageView;
			if (image != null && image.Drawable != null && image.Drawable.IntrinsicWidth > 0)
				s.Append(" image " + image.Drawable.IntrinsicWidth + "x" + image.Drawable.IntrinsicHeight);
			else if (image != null && image.Drawable != null && image.Drawable.Name != null)
				s.Append(" image " + image.Drawable.Name);
			if (view.Background != null && view.Background.Name != null)
				s.Append(" [" + view.Background.Name + "]");
			var bar = view as SeekBar;
			if (bar != null)
				s.Append(" " + bar.Progress + "/" + bar.Max);
			var date = view as DatePicker;
			if (date != null)
				s.Append(string.Format(" {0:0000}-{1:00}-{2:00}", date.Year, date.Month + 1, date.DayOfMonth));
			var time = view as TimePicker;
			if (time != null)
				s.Append(string.Format(" {0:00}:{1:00}", time.CurrentHour.Value, time.CurrentMinute.Value));
			s.AppendLine();
			var group = view as ViewGroup;
			bool rows = view is AdapterView;
			for (int i = 0; group != null && i < group.ChildCount; i++)
				Describe(group.GetChildAt(i), depth + 1, rows ? i + ": " : null, s);
		}
	}

	/// <summary>Standard output that keeps what was written to it since it was last cleared.</summary>
	sealed class Printed : TextWriter
	{
		readonly TextWriter _Out;
		readonly StringBuilder _Since = new StringBuilder();

		public Printed(TextWriter output)
		{
			_Out = output;
		}

		public override Encoding Encoding
		{
			get { return _Out.Encoding; }
		}

		public string Since
		{
			get { lock (_Since) return _Since.ToString(); }
		}

		public void Clear()
		{
			lock (_Since)
				_Since.Clear();
		}

		/// <summary>Writes a line that is not kept: the shell's echo of a command.</summary>
		public void Echo(string line)
		{
			_Out.WriteLine(line);
		}

		public override void Write(char value)
		{
			Write(new[] { value }, 0, 1);
		}

		public override void Write(char[] buffer, int index, int count)
		{
			lock (_Since)
				_Since.Append(buffer, index, count);
			_Out.Write(buffer, index, count);
		}
	}
}
