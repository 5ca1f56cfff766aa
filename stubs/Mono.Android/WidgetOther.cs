// Stands in for Mono.Android's Android.Widget pickers, seek bar, popups and search view.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
	public class CalendarView : ViewGroup
	{
		public CalendarView(Context context) : base(context) { }
		public CalendarView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool ShowWeekNumber { get; set; }
	}

	/// <summary>Holds a date (month from 0), today's at first.</summary>
	public class DatePicker : ViewGroup
	{
		public DatePicker(Context context) : this(context, null) { }

		public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			CalendarView = new CalendarView(context);
			DateTime today = DateTime.Today;
			UpdateDate(today.Year, today.Month - 1, today.Day);
		}

		public CalendarView CalendarView { get; private set; }
		public int Year { get; private set; }
		public int Month { get; private set; }
		public int DayOfMonth { get; private set; }

		public void UpdateDate(int year, int month, int dayOfMonth)
		{
			Year = year;
			Month = month;
			DayOfMonth = dayOfMonth;
		}
	}

	public class TimePicker : ViewGroup
	{
		Java.Lang.Integer _Hour = new Java.Lang.Integer(DateTime.Now.Hour), _Minute = new Java.Lang.Integer(DateTime.Now.Minute);

		public TimePicker(Context context) : base(context) { }
		public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal bool Is24Hour;

		public void SetIs24HourView(Java.Lang.Boolean is24HourView) { Is24Hour = is24HourView.Value; }

		public Java.Lang.Integer CurrentHour
		{
			get { return _Hour; }
			set { _Hour = value; Changed(); }
		}

		public Java.Lang.Integer CurrentMinute
		{
			get { return _Minute; }
			set { _Minute = value; Changed(); }
		}

		void Changed()
		{
			if (TimeChanged != null)
				TimeChanged(this, new TimeChangedEventArgs(_Hour.Value, _Minute.Value));
		}

		public event EventHandler<TimeChangedEventArgs> TimeChanged;

		public class TimeChangedEventArgs : EventArgs
		{
			internal TimeChangedEventArgs(int hourOfDay, int minute)
			{
				HourOfDay = hourOfDay;
				Minute = minute;
			}

			public int HourOfDay { get; private set; }
			public int Minute { get; private set; }
		}
	}

	public class SeekBar : View
	{
		int _Progress;

		public SeekBar(Context context) : base(context) { }
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal int Max = 100;

		public int Progress
		{
			get { return _Progress; }
			set { SetProgress(value, false); }
		}

		/// <summary>Moves the bar as a finger would: progress changes from the user, then the touch stops.</summary>
		internal void Seek(int progress)
		{
			SetProgress(progress, true);
			if (StopTrackingTouch != null)
				StopTrackingTouch(this, new StopTrackingTouchEventArgs(this));
		}

		void SetProgress(int progress, bool fromUser)
		{
			progress = Math.Max(0, Math.Min(Max, progress));
			if (progress == _Progress)
				return;
			_Progress = progress;
			if (ProgressChanged != null)
				ProgressChanged(this, new ProgressChangedEventArgs(this, progress, fromUser));
		}

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

		public class ProgressChangedEventArgs : EventArgs
		{
			internal ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
			{
				SeekBar = seekBar;
				Progress = progress;
				FromUser = fromUser;
			}

			public SeekBar SeekBar { get; private set; }
			public int Progress { get; private set; }
			public bool FromUser { get; private set; }
		}

		public class StopTrackingTouchEventArgs : EventArgs
		{
			internal StopTrackingTouchEventArgs(SeekBar seekBar)
			{
				SeekBar = seekBar;
			}

			public SeekBar SeekBar { get; private set; }
		}
	}

	/// <summary>A window holding its content view, shown above the activity of the view it is shown at.</summary>
	public class PopupWindow : Java.Lang.Object, IWindow
	{
		internal DecorView Decor;
		internal Context Owner;

		public PopupWindow(int width, int height)
		{
		}

		Context IWindow.Owner { get { return Owner; } }
		public View ContentView { get; set; }
		public bool Focusable { get; set; }
		public bool OutsideTouchable { get; set; }
		public int AnimationStyle { get; set; }
		public void SetBackgroundDrawable(Drawable background) { }

		public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
		{
			Owner = parent.Context;
			Decor = new DecorView(Owner);
			Decor.AddView(ContentView);
			Device.Windows.Add(this);
		}

		public void Dismiss()
		{
			Device.OnUi(() =>
			{
				if (!Device.Windows.Remove(this))
					return;
				Decor.RemoveView(ContentView);
			});
		}
	}

	/// <summary>A menu window anchored to a view; picking an item tells MenuItemClick, then the menu closes.</summary>
	public class PopupMenu : Java.Lang.Object, IWindow
	{
		readonly Context _Context;

		public PopupMenu(Context context, View anchor)
		{
			_Context = context;
			Menu = new Menu(context);
		}

		Context IWindow.Owner { get { return _Context; } }
		public IMenu Menu { get; private set; }
		public MenuInflater MenuInflater { get { return new MenuInflater(_Context); } }

		public void Show()
		{
			Device.OnUi(() => Device.Windows.Add(this));
		}

		internal void Dismiss()
		{
			if (Device.Windows.Remove(this) && DismissEvent != null)
				DismissEvent(this, new DismissEventArgs(Menu));
		}

		internal bool PerformItem(IMenuItem item)
		{
			var e = new MenuItemClickEventArgs(item);
			if (MenuItemClick != null)
				MenuItemClick(this, e);
			Dismiss();
			return e.Handled;
		}

		public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
		public event EventHandler<DismissEventArgs> DismissEvent;

		public class MenuItemClickEventArgs : EventArgs
		{
			internal MenuItemClickEventArgs(IMenuItem item)
			{
				Item = item;
				Handled = true;
			}

			public IMenuItem Item { get; private set; }
			public bool Handled { get; set; }
		}

		public class DismissEventArgs : EventArgs
		{
			internal DismissEventArgs(IMenu menu)
			{
				Menu = menu;
			}

			public IMenu Menu { get; private set; }
		}
	}

	/// <summary>A search box with its search button and query field (shown once the button is tapped); a submitted query
	/// goes to the searchable activity as ActionSearch. The suggestions for the text typed show in a list below.</summary>
	public class SearchView : LinearLayout
	{
		SearchableInfo _Searchable;
		IOnCloseListener _OnClose;
		bool _Iconified = true;
		readonly QueryField _Field;
		PopupWindow _Suggestions;

		public SearchView(Context context) : base(context)
		{
			var button = new ImageView(context) { Id = Res.FrameworkIds["search_button"] };
			button.Click += (s, e) =>
			{
				Iconified = false;
				if (SearchClick != null)
					SearchClick(this, EventArgs.Empty);
			};
			AddView(button);
			_Field = new QueryField(this) { Id = Res.FrameworkIds["search_src_text"], Visibility = ViewStates.Gone };
			AddView(_Field);
		}

		public SearchView(Context context, IAttributeSet attrs) : this(context)
		{
		}

		public string Query { get { return _Field.Text; } }

		public bool Iconified
		{
			get { return _Iconified; }
			set
			{
				if (value && !_Iconified)
				{
					_Field.Text = "";
					if (_OnClose != null && _OnClose.OnClose())
						return;
				}
				_Iconified = value;
				_Field.Visibility = value ? ViewStates.Gone : ViewStates.Visible;
			}
		}

		public void SetSearchableInfo(SearchableInfo searchable) { _Searchable = searchable; }
		public void SetOnCloseListener(IOnCloseListener listener) { _OnClose = listener; }

		public void SetQuery(string query, bool submit)
		{
			_Field.Text = query;
			if (!submit || _Searchable == null)
				return;
			ShowSuggestions(null);
			_Searchable.Search(Context, Query, null);
		}

		/// <summary>The suggestions for the text typed in the open search view, in a list below it; a chosen one is searched.</summary>
		void ShowSuggestions(List<Tuple<string, string>> rows)
		{
			if (_Suggestions != null)
				_Suggestions.Dismiss();
			_Suggestions = null;
			if (rows == null || rows.Count == 0)
				return;
			var list = new ListView(Context) { Id = Res.FrameworkIds["list"] };
			list.Adapter = new Rows(rows);
			list.ItemClick += (s, e) =>
			{
				ShowSuggestions(null);
				_Searchable.Search(Context, Query, rows[e.Position].Item2);
			};
			_Suggestions = new PopupWindow(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) { ContentView = list };
			_Suggestions.ShowAtLocation(this, GravityFlags.Top, 0, 0);
		}

		class QueryField : EditText
		{
			readonly SearchView _Owner;

			internal QueryField(SearchView owner) : base(owner.Context)
			{
				_Owner = owner;
				Focusable = true;
			}

			public override string Text
			{
				get { return base.Text; }
				set
				{
					base.Text = value;
					if (_Owner != null && !_Owner._Iconified && _Owner._Searchable != null)
						_Owner.ShowSuggestions(_Owner._Searchable.Suggestions(base.Text));
				}
			}
		}

		class Rows : Java.Lang.Object, IListAdapter
		{
			readonly List<Tuple<string, string>> _Rows;

			internal Rows(List<Tuple<string, string>> rows)
			{
				_Rows = rows;
			}

			public int Count { get { return _Rows.Count; } }
			public Java.Lang.Object GetItem(int position) { return null; }
			public long GetItemId(int position) { return position; }
			public View GetView(int position, View convertView, ViewGroup parent) { return new TextView(parent.Context) { Text = _Rows[position].Item1 }; }
		}

		public event EventHandler SearchClick;

		public interface IOnCloseListener
		{
			bool OnClose();
		}
	}
}
