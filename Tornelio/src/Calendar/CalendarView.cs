/*
 * Shows a month calendar: a top bar with previous and next buttons around a month title, and below
 * it a MonthView for the selected month. Every date change goes through MoveToDate, which raises
 * MonthChanged when the month or year differs and then rebuilds the month view in Bind. Bind swaps
 * in a fresh MonthView each time, carries over the DayHasItem callback and raises
 * SelectedDayChanged. A day tapped in the month view comes back through the SelectedDate setter,
 * so month navigation and day picks share the same path.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace Tornelio.Calendar
{
	public class CalendarView : LinearLayout
	{
		public DateTime SelectedDate 
		{ 
			get
			{
				return _SelectedDate;
			}
			set
			{
				// Only the date parts are compared, so setting another time on the same day does
				// nothing and raises no event.
				if (SelectedDate.Date != value.Date)
					MoveToDate(value);
			}
		}

		private DateTime _SelectedDate;

		public event EventHandler MonthChanged;
		public event EventHandler SelectedDayChanged;

		private LinearLayout _TopBar;
		private ImageButton _Previous;
		private ImageButton _Next;
		private TextView _MonthTitle;
		private MonthView _CurrentMonth;
		/// <summary>
		/// Forwards to the current MonthView, so it needs the view built in the constructor; Bind
		/// copies the value into each new month view.
		/// </summary>
		public DayHasItem DayHasItem { get { return _CurrentMonth.DayHasItem; } set { _CurrentMonth.DayHasItem = value; } }

		public CalendarView(Context ctx) : base(ctx)
		{
			_SelectedDate = DateTime.Now.Date;
			CreateTopBar();
			Bind();
		}

		public CalendarView(Context ctx, IAttributeSet attrs) : base(ctx, attrs)
		{
			_SelectedDate = DateTime.Now.Date;
			CreateTopBar();
			Bind();
		}

		public void PreviousMonth()
		{
			// Steps from the first of the month, so 31 March becomes 1 February rather than an
			// invalid or clamped day.
			SelectedDate = new DateTime(SelectedDate.Year, SelectedDate.Month, 1).AddMonths(-1);
		}

		public void NextMonth()
		{
			SelectedDate = new DateTime(SelectedDate.Year, SelectedDate.Month, 1).AddMonths(1);
		}

		public void MoveToToday()
		{
			// Calls MoveToDate directly rather than the setter, so the view is rebuilt and
			// SelectedDayChanged is raised even when today is already selected.
			MoveToDate(DateTime.Now);	
		}

		private void MoveToDate(DateTime date)
		{
			// Computed before the field is overwritten; the year is compared too, so the same
			// month in another year still counts as a month change.
			bool monthChanged = SelectedDate.Month != date.Month || SelectedDate.Year != date.Year;
			_SelectedDate = date.Date;
			if (monthChanged && MonthChanged != null)
			{
				MonthChanged(this, EventArgs.Empty);
			}
			Bind();
			
		}

		private void CreateTopBar()
		{
			Orientation = Android.Widget.Orientation.Vertical;
			_TopBar = new LinearLayout(Context);
			_TopBar.Orientation = Android.Widget.Orientation.Horizontal;
			AddView(_TopBar, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent){
				TopMargin = this.PixelsFromDP(3)});

			_Previous = new ImageButton(Context);
			_Previous.SetBackgroundColor(Color.Transparent);
			_Previous.SetImageResource(Resource.Drawable.PreviousArrow);
			_Previous.Click += (a,b) =>
			{
				PreviousMonth();
			};
			_TopBar.AddView(_Previous, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent){Gravity = GravityFlags.Center});

			_MonthTitle = new TextView(Context);
			_MonthTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
			_MonthTitle.SetTextColor(Color.Black);
			_MonthTitle.Gravity = GravityFlags.Center;
			_TopBar.AddView(_MonthTitle, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent){Gravity = GravityFlags.Center, Weight = 1});

			_Next = new ImageButton(Context);
			_Next.SetBackgroundColor(Color.Transparent);
			_Next.SetImageResource(Resource.Drawable.NextArrow);
			_Next.Click += (a, b) =>
			{
				NextMonth();
			};
			_TopBar.AddView(_Next, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent){Gravity = GravityFlags.Center});
		}

		private void Bind()
		{
			// Each Bind creates a new month view, so the old one is removed and its DayHasItem
			// callback kept to hand over.
			DayHasItem dayHasItem = null;
			if (_CurrentMonth != null)
			{
				this.RemoveView(_CurrentMonth);
				dayHasItem = _CurrentMonth.DayHasItem;
			}

			_MonthTitle.Text = SelectedDate.ToString("MMMM yyyy").ToUpper();
			_CurrentMonth = new MonthView(this.Context, SelectedDate);
			_CurrentMonth.DayHasItem = dayHasItem;
			_CurrentMonth.ReloadDaysHaveItems();
			_CurrentMonth.SelectedDayChanged += new EventHandler(_CurrentMonth_SelectedDayChanged);

			this.AddView(_CurrentMonth, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent){Weight = 1});

			// Raised on every rebind, including the one in the constructor, before any handler can
			// be attached.
			if (SelectedDayChanged != null)
				SelectedDayChanged(this, EventArgs.Empty);
		}

		void _CurrentMonth_SelectedDayChanged(object sender, EventArgs e)
		{
			// Goes through the setter, so the month view is rebuilt only when the tapped date
			// differs from the current one.
			SelectedDate = _CurrentMonth.SelectedDate;	
		}

		public void ReloadDaysHaveItems()
		{
			_CurrentMonth.ReloadDaysHaveItems();
		}
	}
}
