/*
 * Draws one month as a tappable grid: a weekday header row and six week rows filled by Android's
 * MonthDisplayHelper. Each day cell stores its row and column in its Tag, which the click handler
 * and ReloadDaysHaveItems parse to look up its day again. A click moves the highlight, computes
 * SelectedDate, including days of the adjacent months, and raises SelectedDayChanged. The grid is
 * built inside the constructor, so a DayHasItem delegate set afterwards shows only once
 * ReloadDaysHaveItems is called.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using Tornelio.Shared;

namespace Tornelio.Calendar
{
	/// <summary>
	/// Receives a day of the displayed month; returning true gives that cell the event background.
	/// </summary>
	public delegate bool DayHasItem (int day);

	public class MonthView : TableLayout
	{
		/// <summary>
		/// Fixed to the month of the date passed to the constructor; Android months are zero-based,
		/// hence Month - 1, and the 1 starts weeks on Sunday to match the header labels.
		/// </summary>
		MonthDisplayHelper _Helper;

		public DateTime SelectedDate { get; private set; }

		/// <summary>
		/// The cell currently drawn as selected; it is unselected before a clicked cell takes its
		/// place.
		/// </summary>
		TextView SelectedText { get; set; }

		/// <summary>
		/// Day cells in row-major order, filled by Bind and walked by ReloadDaysHaveItems.
		/// </summary>
		List<TextView> Cells { get; set; }

		public event EventHandler SelectedDayChanged;

		public DayHasItem DayHasItem { get; set; }
		
		public MonthView(Context ctx, DateTime selected)
			: base(ctx)
		{
			SelectedDate = selected;

			Cells = new List<TextView> ();

			_Helper = new MonthDisplayHelper (selected.Year, selected.Month - 1, 1);
			
			Bind();
		}

		void Bind()
		{
			Cells.Clear ();
			RemoveAllViews();
			
			StretchAllColumns = true;
			// Row weights add up to this: 0.4 for the header plus 6 × 1.2 for the week rows.
			WeightSum = 7.6f;
			SetBackgroundColor(Color.Argb(255, 232, 232, 232));
			
			string[] headerLabels = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
				
			TableRow headerRow = new TableRow(Context);
			for (int i = 0; i < headerLabels.Length; i++)
			{
				TextView tv = new TextView(Context);
				tv.SetBackgroundColor(Color.Black);
				tv.SetTextColor(Color.White);
				tv.Text = headerLabels[i];
				tv.Gravity = GravityFlags.Center;
				tv.SetPadding(0, this.PixelsFromDP(2), 0, this.PixelsFromDP(2));
				tv.SetTextSize(ComplexUnitType.Sp, 10);
				
				TableRow.LayoutParams tvParams = new TableRow.LayoutParams(i);
				tvParams.BottomMargin = this.PixelsFromDP(1);
				tvParams.TopMargin = this.PixelsFromDP(1);
				tvParams.Height = ViewGroup.LayoutParams.MatchParent;
				
				// Every column after the first gets weight 1.1 and a 1dp left margin, so seven
				// columns sum to 1 + 6 × 1.1 = 7.6.
				if (i > 0)
				{
					tvParams.Weight = 1.1f;
					tvParams.LeftMargin = this.PixelsFromDP(1);
				}
				else
				{
					tvParams.Weight = 1;
				}
				headerRow.AddView(tv, tvParams);
			}
			AddView(headerRow, new TableLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, .4f));
			
			for (int i = 0; i < 6; i++)
			{
				int[] rowData = _Helper.GetDigitsForRow(i);
				
				TableRow tr = new TableRow(Context);
				
				for (int j = 0; j < rowData.Length; j++)
				{
					TextView tv = new TextView(Context);
					tv.SetBackgroundResource(Resource.Drawable.calendarCell);

					tv.Text = rowData[j].ToString();
					tv.Gravity = GravityFlags.Center;
					// Row and column, e.g. "2|4", parsed back later to ask the helper for the day.
					tv.Tag = string.Format("{0}|{1}", i, j);
					tv.Focusable = true;
					tv.Clickable = true;
					tv.Click += tv_Click;

					if (_Helper.IsWithinCurrentMonth(i, j))
					{
						tv.SetTextColor(Color.Black);

						int day = _Helper.GetDayAt(i, j);

						if (day == this.SelectedDate.Day)
						{
							tv.Selected = true;
							this.SelectedText = tv;
						}

						if (this.DayHasItem != null && this.DayHasItem(day))
						{
							tv.SetBackgroundResource(Resource.Drawable.event_calendarcell);
						}
						else
						{
							tv.SetBackgroundResource(Resource.Drawable.calendarCell);
						}
					}
					else
					{
						// Out-of-month cells are greyed and keep the plain background here and in
						// ReloadDaysHaveItems.
						tv.SetTextColor(Color.LightGray);
					}
					
					TableRow.LayoutParams tvParams = new TableRow.LayoutParams(j);
					tvParams.BottomMargin = this.PixelsFromDP(1);
					tvParams.Height = ViewGroup.LayoutParams.MatchParent;
					
					if (j > 0)
					{
						tvParams.Weight = 1.1f;
						tvParams.LeftMargin = this.PixelsFromDP(1);
					}
					else
					{
						tvParams.Weight = 1;
					}
					tr.AddView(tv, tvParams);

					this.Cells.Add(tv);
				}
				AddView(tr, new TableLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, 1.2f));
			}
		}

		/// <summary>
		/// Asks DayHasItem again for in-month cells only and swaps their backgrounds; without a
		/// delegate it only logs.
		/// </summary>
		public void ReloadDaysHaveItems()
		{
			if (this.DayHasItem != null)
			{
				Utility.Log ("reload days have items w/ delegate");

				foreach (TextView tv in this.Cells)
				{
					string[] tagged = tv.Tag.ToString().Split('|');
					int i = Convert.ToInt32(tagged[0]), j = Convert.ToInt32(tagged[1]);
					int day = _Helper.GetDayAt(i, j);

					if (_Helper.IsWithinCurrentMonth(i, j))
					{
						if (this.DayHasItem(day))
						{
							Utility.Log ("day {0} has items", day);
							tv.SetBackgroundResource(Resource.Drawable.event_calendarcell);
						}
						else
						{
							Utility.Log ("day {0} doesnt have items", day);
							tv.SetBackgroundResource(Resource.Drawable.calendarCell);
						}
					}
				}
			}
			else
			{
				Utility.Log ("reload days have items no delegate");
			}
		}
		
		void tv_Click (object sender, EventArgs e)
		{
			if (SelectedText != null)
				SelectedText.Selected = false;
			
			TextView tv = sender as TextView;
			tv.Selected = true;
			SelectedText = tv;
			
			string[] tagged = tv.Tag.ToString().Split('|');
			int i = Convert.ToInt32(tagged[0]), j = Convert.ToInt32(tagged[1]);
			
			int day = _Helper.GetDayAt(i, j);
			
			if (_Helper.IsWithinCurrentMonth(i, j))
			{
				SelectedDate = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, day);
			}
			else
			{
				Utility.Log ("cal: " + day.ToString ());

				// Out-of-month cells with small numbers sit in the bottom rows and belong to the
				// next month, large ones fill the top row from the previous month; e.g. with March
				// shown, tapping 3 gives April 3.
				if (day <= 14)
				{
					SelectedDate = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, day).AddMonths(1);
				}
				else
				{
					// Counting from the previous month's first day keeps the date valid: with
					// March shown, 28 gives Feb 1 plus 27 days, Feb 28.
					DateTime firstOfMonth = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, 1);
					SelectedDate = firstOfMonth.AddMonths(-1).AddDays(day - 1);
				}
			}

			Utility.Log(SelectedDate.ToShortDateString ());
			
			// Raised on every click, even when the already selected cell is tapped again.
			if (SelectedDayChanged != null)
				SelectedDayChanged(this, EventArgs.Empty);
		}
	}
}
