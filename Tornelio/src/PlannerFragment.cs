/*
 * Shows cooking schedules in one of two layouts, chosen by which views the inflated layout
 * contains: a month calendar with a list for the selected day, or a seven-day grid of breakfast,
 * lunch and dinner rows. OnCreate restores the selected day or week start from the bundle, and
 * OnCreateView then calls ReloadData and BindUI on the new view. Both layouts read the shared
 * _Schedules list, which PopulateSchedules refills for the visible month or week before any
 * binding. While resumed, the fragment listens for schedule changes and reloads on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tornelio.Shared;
using Tornelio.Calendar;
using Tornelio.Data;
using CalendarView = Tornelio.Calendar.CalendarView;

namespace Tornelio
{
    public class PlannerFragment : BaseFragment
	{
        public PlannerFragment()
        {
        }

        /// <summary>
        /// Static and reassigned in OnCreate, so it points at the most recently created fragment.
        /// </summary>
        public static PlannerFragment Instance { get; private set; }

        private CalendarView _Calendar;

        private ListView _DayItems;
        private ViewGroup _MealContainer;

        private ArrayAdapter<CookingSchedule> _DayAdapter;
        private List<CookingSchedule> _Schedules;

        /// <summary>
        /// Only one of these keys is written per save: day ticks in the calendar layout, week ticks
        /// in the grid layout.
        /// </summary>
        public const string KEY_DAY_TICKS = "PlannerFragment:DayTicks";
        public const string KEY_WEEK_TICKS = "PlannerFragment:WeekTicks";

        private Button _PrevWeek;
        private Button _NextWeek;
        private Button _Today;

        public DateTime SelectedDate
        {
            get { return _Calendar.SelectedDate; }
        }

        public bool IsTablet
        {
            get
            {
                // True whenever no calendar view has been bound, including before BindUI runs.
                return _Calendar == null;
            }
        }

        /// <summary>
        /// First day of the seven-day window shown by the grid and by ReloadData's week branch.
        /// </summary>
        private DateTime WeekViewStartDate { get; set; }
        /// <summary>
        /// Left at default(DateTime), whose Ticks are 0, when nothing was restored; BindUI uses
        /// that to decide whether to apply it.
        /// </summary>
        private DateTime CalendarSelectedDate { get; set; }

        public static PlannerFragment NewInstance()
        {
            var fragment = new PlannerFragment();
            return fragment;
        }

		public override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
            Instance = this;

            // Set before reading the bundle, so a missing or zero value keeps today at midnight.
            WeekViewStartDate = DateTime.Now.Date;

			if (bundle != null) {
				var dayTicks = bundle.GetLong(KEY_DAY_TICKS, 0);

				// GetLong returns the default 0 when the key is absent, so only a positive value
				// counts as restored.
				if (dayTicks > 0) {
					CalendarSelectedDate = new DateTime(dayTicks);
				}

				var weekTicks = bundle.GetLong(KEY_WEEK_TICKS, 0);

				if (weekTicks > 0) {
					WeekViewStartDate = new DateTime(weekTicks);
				}
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.PlannerFragment, container, false);

            // On first creation _Calendar is still null here, so ReloadData takes the week branch;
            // BindUI then loads the month range itself.
            this.ReloadData(view);
            this.BindUI(view);

			return view;
		}

        public override void OnResume()
        {
            // Subscribed only between OnResume and OnPause, so the static event does not reload a
            // paused fragment's views.
            RecipeDataContext.CookingSchedulesModified += CookingSchedulesModified;
            base.OnResume();
        }

        public override void OnPause()
        {
            RecipeDataContext.CookingSchedulesModified -= CookingSchedulesModified;
            base.OnPause();
        }

		public override void OnSaveInstanceState(Bundle outState)
		{
			if (_Calendar != null) {
				outState.PutLong(KEY_DAY_TICKS, _Calendar.SelectedDate.Ticks);
			} else if (_MealContainer != null) {
				outState.PutLong(KEY_WEEK_TICKS, WeekViewStartDate.Ticks);
			}

			base.OnSaveInstanceState(outState);
		}

		public void ReloadData(View view)
        {
            if (view == null)
            {
                view = base.View;
            }

            // The calendar branch loads the whole month, e.g. a selection on the 15th of a 30-day
            // month gives the 1st to the 30th: the 1st of the next month minus one day.
            if (_Calendar != null)
            {
                var start = new DateTime(_Calendar.SelectedDate.Year, _Calendar.SelectedDate.Month, 1);
                var end = start.AddMonths(1).AddDays(-1);
                this.PopulateSchedules(start, end);
                _Calendar.ReloadDaysHaveItems();
                this.BindDayList();
            }
            else
            {
                // Start plus six days gives a seven-day inclusive range.
                this.PopulateSchedules(WeekViewStartDate, WeekViewStartDate.AddDays(6));
                this.BindWeekView(view);
            }
        }

        public static MealType MealTypeFromRadioGroup(RadioGroup radioGroup)
        {
            // Index of the checked button among the group's children; 1 maps to Lunch, 2 to
            // Dinner, and any other index, including no checked button, falls back to Breakfast.
            var selectedIndex = radioGroup.IndexOfChild((radioGroup.FindViewById(radioGroup.CheckedRadioButtonId)));
            
            MealType mealType = MealType.Breakfast;

            if (selectedIndex == 1)
            {
                mealType = MealType.Lunch;
            }
            else if (selectedIndex == 2)
            {
                mealType = MealType.Dinner;
            }

            return mealType;
        }

        public List<CookingSchedule> GetSchedulesForDayAndMeal(DateTime date, MealType meal)
        {
            // Compares only the date part and sorts by DisplayOrder; needs PopulateSchedules to
            // have filled _Schedules first.
            return _Schedules.Where(
                cs =>
                cs.Date == date.Date &&
                cs.Meal == meal).OrderBy(cs=>cs.DisplayOrder).ToList();
        }

        public Tornelio.Data.CookingSchedule CookingScheduleAt(int position)
        {
            // Positions follow the adapter's contents, which BindDayList fills in DisplayOrder for
            // the selected day.
            return _DayAdapter.GetItem(position);
        }

        /// <summary>
        /// The modification list is ignored; the whole visible range is refetched, and the Activity
        /// and View checks skip the reload once the fragment is detached.
        /// </summary>
        private void CookingSchedulesModified(List<DatabaseModification<CookingSchedule>> modifications)
        {
            if (this.Activity != null)
            {
                this.Activity.RunOnUiThread(() =>
                {
                    if (View != null)
                    {
                        this.ReloadData(View);
                    }
                });
            }
        }

        private CalendarView GetCalendar(View view)
        {
            var calendar = view.FindViewById<CalendarView>(Resource.Id.planner_calendarview);
            return calendar;
        }

        private void BindUI(View view)
        {
            var calendar = this.GetCalendar(view);
            
            if (calendar != null)
            {
                _Calendar = calendar;
                // Positive ticks mean OnCreate restored a day.
                if (CalendarSelectedDate.Ticks > 0)
                {
                    _Calendar.SelectedDate = CalendarSelectedDate;
                }
                _Calendar.DayHasItem = this.DayHasItem;
                // Reloads schedules for the new month and refreshes the day markers; the day list
                // is rebound only when the selected day changes.
                _Calendar.MonthChanged += delegate
                {
                    var start = new DateTime(_Calendar.SelectedDate.Year, _Calendar.SelectedDate.Month, 1);
                    var end = start.AddMonths(1).AddDays(-1);
                    this.PopulateSchedules(start, end);
                    _Calendar.ReloadDaysHaveItems();
                };
                _Calendar.SelectedDayChanged += delegate
                {
                    this.BindDayList();
					this.UpdateCookNowMenuOption();
                };

                // Needed because the earlier ReloadData call ran before _Calendar was set and so
                // loaded a week, not the month.
                var start2 = new DateTime(_Calendar.SelectedDate.Year, _Calendar.SelectedDate.Month, 1);
                var end2 = start2.AddMonths(1).AddDays(-1);
                this.PopulateSchedules(start2, end2);
                _Calendar.ReloadDaysHaveItems();

                _DayItems = view.FindViewById<ListView>(Resource.Id.planner_day_items);
                // The adapter's list is built once here and later cleared and refilled by
                // BindDayList.
                _DayAdapter = new ArrayAdapter<Tornelio.Data.CookingSchedule>(Activity, Resource.Layout.PlannerFragmentDayListItem, GetSchedulesForDay(_Calendar.SelectedDate));
                _DayItems.Adapter = _DayAdapter;
                _DayItems.ItemClick += _DayItems_ItemClick;

                this.UpdateCookNowMenuOption();
            }

            // Absent in the calendar layout; BindWeekView does nothing when its header row is
            // missing.
            _MealContainer = view.FindViewById<ViewGroup>(Resource.Id.planner_week_meals_container);

            this.BindWeekView(view);

            _PrevWeek = view.FindViewById<Button>(Resource.Id.planner_prev_week_btn);
            if (_PrevWeek != null)
            {
                _PrevWeek.Click += delegate
                {
                    // Shifting by seven days moves to the previous week, and ReloadData refetches
                    // that range and rebuilds the grid.
                    WeekViewStartDate = WeekViewStartDate.AddDays(-7);
                    ReloadData(view);
                };
            }
            _NextWeek = view.FindViewById<Button>(Resource.Id.planner_next_week_btn);
            if (_NextWeek != null)
            {
                _NextWeek.Click += delegate
                {
                    WeekViewStartDate = WeekViewStartDate.AddDays(7);
                    ReloadData(view);
                };
            }

            _Today = view.FindViewById<Button>(Resource.Id.planner_current_week_btn); 
            if (_Today != null)
            {
                _Today.Click += delegate
                {
                    // Skipped when the window already starts today, so the scroll position is only
                    // reset after a real change of week.
                    if (WeekViewStartDate.Date != DateTime.Now.Date)
                    {
                        WeekViewStartDate = DateTime.Now.Date;
                        ReloadData(view);

                        if (_MealContainer is HorizontalScrollView)
                        {
                            ((HorizontalScrollView) _MealContainer).ScrollTo(0, 0);
                        }
                    }
                };
            }
        }

		private void UpdateCookNowMenuOption() {
			// The Cook Now item is enabled only when the selected day has entries;
			// InvalidateOptionsMenu makes the activity rebuild its menu.
			HomeActivity.Instance.PlannerCookNowMenuItemEnabled = _DayAdapter.Count > 0;
            HomeActivity.Instance.InvalidateOptionsMenu();
		}

		private void BindDayList()
        {
            // Clearing and refilling keeps the same adapter attached to the ListView.
            _DayAdapter.Clear();
            foreach (var item in GetSchedulesForDay(_Calendar.SelectedDate))
            {
                _DayAdapter.Add(item);
            }
            _DayAdapter.NotifyDataSetChanged();
        }

		private void BindWeekView(View view)
        {
            var weekRange = view.FindViewById<TextView>(Resource.Id.planner_week_range_text);
            var weekHeader = view.FindViewById<LinearLayout>(Resource.Id.planner_meals_header);
            var weekBreakfast = view.FindViewById<LinearLayout>(Resource.Id.planner_week_breakfast_row);
            var weekLunch = view.FindViewById<LinearLayout>(Resource.Id.planner_week_lunch_row);
            var weekDinner = view.FindViewById<LinearLayout>(Resource.Id.planner_week_dinner_row);

            if (weekHeader != null)
            {
                // Shows the first and seventh day as weekday plus month/day, upper-cased.
                weekRange.Text = string.Format("{0:ddd} {0:MM}/{0:dd} - {1:ddd} {1:MM}/{1:dd}", WeekViewStartDate, WeekViewStartDate.AddDays(6)).ToUpper();

                // Keeps the first child and removes labels from any earlier bind, so rebinding
                // does not append a second week.
                weekHeader.RemoveViews(1, weekHeader.ChildCount - 1);
                for (var i = 0; i < 7; i++)
                {
                    var date = WeekViewStartDate.AddDays(i);
                    var label = this.Activity.LayoutInflater.Inflate(Resource.Layout.PlannerFragmentMealDay, weekHeader, false) as TextView;
                    // The inflated label's own text serves as the format string: argument 0 is
                    // "TODAY" or the short weekday, argument 1 is the date.
                    label.Text = string.Format(label.Text, date.Date == DateTime.Now.Date ? "TODAY" : date.ToString("ddd"), date).ToUpper();
                    weekHeader.AddView(label);
                }

                FillMeal(weekBreakfast, MealType.Breakfast);
                FillMeal(weekLunch, MealType.Lunch);
                FillMeal(weekDinner, MealType.Dinner);
            }
        }

        private void FillMeal(LinearLayout row, MealType meal)
        {
            // skip the first label, because it's the name of the meal
            row.RemoveViews(1, row.ChildCount - 1);
            
            for (int dayIndex = 0; dayIndex < 7; dayIndex++)
            {
                var date = WeekViewStartDate.AddDays(dayIndex);
                var dayMealButton = this.Activity.LayoutInflater.Inflate(Resource.Layout.PlannerFragmentMealCell, row, false) as Button;

                // Marks today's cell as selected.
                dayMealButton.Selected = date.Date == DateTime.Now.Date;
                dayMealButton.Click += WeekDayMeal_Click;
                // Encodes the cell as "binaryDate|mealNumber"; GetSchedulesForSelectedDayAndMeal
                // splits it back on '|'.
                dayMealButton.Tag = string.Format("{0}|{1}", date.ToBinary(), (int)meal);
                row.AddView(dayMealButton);

                var schedules = GetSchedulesForDayAndMeal(date, meal);

                if (schedules.Count > 0)
                {
                    // Cells with no schedules keep the layout's default text; several schedules
                    // are joined with a blank line between titles.
                    var text = string.Empty;

                    for (int subMealIndex = 0; subMealIndex < schedules.Count; subMealIndex++)
                    {
                        if (subMealIndex > 0)
                        {
                            text += "\n\n";
                        }

                        text += schedules[subMealIndex].DisplayTitle;
                    }

                    dayMealButton.Text = text;
                }
            }
        }

        private void WeekDayMeal_Click(object sender, EventArgs e)
        {
            var btn = (Button) sender;
            // Disabled until the dialog's Dismissed event, so repeated taps cannot open a second
            // dialog for the same cell.
            btn.Enabled = false;
            // Kept so GetSchedulesForSelectedDayAndMeal can recover the clicked cell later.
            DayMealTag = Convert.ToString(btn.Tag);

            var dialog = PlannerDayMealDetailDialogFragment.NewInstance(DayMealTag);
            dialog.Dismissed += () => btn.Enabled = true;
            dialog.Show(this.Activity.FragmentManager, "planner_meal_dialog");
        }

        private List<Button> _CurrentWeek = new List<Button>();
        
        public string DayMealTag { get; private set; }

        private void PopulateSchedules(DateTime start, DateTime end)
        {
            // Replaces the whole list with the range from start to end, both reduced to their date
            // part.
            _Schedules = RecipeDataContext.Instance.GetCookingSchedulesForRange(start.Date, end.Date);
        }

        public List<CookingSchedule> GetSchedulesForDay(DateTime date)
        {
            return _Schedules.Where(cs => cs.Date == date.Date).OrderBy(cs=>cs.DisplayOrder).ToList();
        }

        public List<CookingSchedule> GetSchedulesForSelectedDayAndMeal()
        {
            // Requires a grid cell to have been clicked first, since DayMealTag is null until
            // then.
            var parts = DayMealTag.Split('|');
            var date = DateTime.FromBinary(long.Parse(parts[0]));
            var meal = (MealType)Convert.ToInt32(parts[1]);

            return GetSchedulesForDayAndMeal(date, meal);
        }

        private bool DayHasItem(int day)
        {
            // Matches on month and day of the calendar's selected date, with the day number passed
            // in by the calendar.
            return _Schedules != null && _Schedules.Count > 0 && _Schedules.Count(c => c.Date.Month == _Calendar.SelectedDate.Month && c.Date.Day == day) > 0;
        }

        private void _DayItems_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var cs = CookingScheduleAt(e.Position);
            var m = new PopupMenu(Activity, e.View);

            // Entries with null Text get the manage menu, others the note menu.
            if (cs.Text == null)
            {
                m.MenuInflater.Inflate(Resource.Menu.PlannerDayManageMenu, m.Menu);
            }
            else
            {
                m.MenuInflater.Inflate(Resource.Menu.PlannerDayNoteMenu, m.Menu);
            }

            m.MenuItemClick += (s1, arg1) =>
            {
                // Moving and editing a note both open the same modify dialog, given the list
                // position.
                if (arg1.Item.ItemId == Resource.Id.action_move || arg1.Item.ItemId == Resource.Id.action_edit_note)
                {
                    var modify = ModifyPlannerItemDialogFragment.NewInstance(e.Position);
                    modify.Show(this.Activity.FragmentManager, "modify_planner_day");
                }
                else if (arg1.Item.ItemId == Resource.Id.action_remove)
                {
                    Analytics.TrackEvent("planner_deleteitem");
                    // Deletes the entry, then reloads with a null view, which falls back to the
                    // fragment's View.
                    RecipeDataContext.Instance.DeleteCookingSchedule(cs);
                    this.ReloadData(null);
                }
            };
            m.Show();
        }
    }
}
