/*
 * Builds the dialog for starting a new cooking timer or changing the time on an existing one,
 * which is passed in through the fragment arguments. The time picker starts at the timer's
 * remaining hours and minutes, or at one minute for a new timer. Four preset buttons set the
 * picker to fixed minute values. When the positive button is pressed, the picker's values become
 * Duration. That Duration either snoozes the existing timer or adds a new titled timer through the
 * application's timer collection.
 */
using System;

using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using Tornelio.Timers;

namespace Tornelio
{
	/// <summary>
	/// Pop up the dialog to set the timer
	/// </summary>
	public class SetTimerDialogFragment : DialogFragment
	{
		public CookingTimer Timer { get; set; }

		TimePicker _TimePicker;
		int _Hours;
		int _Minutes;
		string _TimerTitle;

		Button _5min;
		Button _10min;
		Button _15min;
		Button _30min;

		public TimeSpan Duration
		{
			// Built from the last hour and minute values read. For example, 1 hour and 30 minutes
			// gives 90 minutes.
			get{ return TimeSpan.FromMinutes((_Hours * 60) + _Minutes); }
		}



		public static SetTimerDialogFragment NewInstance(CookingTimer timer, string title, string dialogTitle)
		{
			var frag = new SetTimerDialogFragment();
			
			var bundle = new Bundle ();
			bundle.PutString ("title", title);
			bundle.PutString ("dialog_title", dialogTitle);

			// Leaving the key out marks a new timer, which OnCreateDialog then reads back as null.
			if (timer != null) {
				bundle.PutParcelable ("timer", timer);
			}

			frag.Arguments = bundle;
			return frag;
		}

		public override Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			// get the saved instance state
			var timer = Arguments.GetParcelable ("timer") as CookingTimer;
			if (timer != null) {
				Timer = timer;
			}
			_TimerTitle = Arguments.GetString ("title");
			var dialogTitle = Arguments.GetString ("dialog_title");

			// get the remaining time from the current CookingTimer (if this is an edit dialog)
			// start out with one minute by default for new timers
			TimeSpan remain;
			if (Timer != null) {
				remain = Timer.Remaining;
			} else {
				remain = TimeSpan.FromMinutes (1);
			}

			// TimeSpan.Hours and Minutes are components, not totals. For example, 90 minutes
			// remaining gives 1 and 30; seconds and whole days are dropped. A negative remaining
			// time gives negative components, which fall back to 0 hours and 1 minute.
			if (remain.Hours >= 0) {
				_Hours = remain.Hours;
			} else {
				_Hours = 0;
			}
			if (remain.Minutes >= 0) {
				_Minutes = remain.Minutes;
			} else {
				_Minutes = 1;
			}

			var context = CookModeActivity.Instance;

			var builder = new AlertDialog.Builder (context);
			var inflater = (LayoutInflater)context.GetSystemService (Context.LayoutInflaterService);

			var view = inflater.Inflate (Resource.Layout.timer_dialog, null);

			// set up the time picker
			_TimePicker = view.FindViewById<TimePicker> (Resource.Id.timerPicker);
			_TimePicker.SetIs24HourView (new Java.Lang.Boolean (true));
			_TimePicker.CurrentHour = new Java.Lang.Integer (_Hours);
			_TimePicker.CurrentMinute = new Java.Lang.Integer (_Minutes);
			_TimePicker.TimeChanged += _TimePicker_TimeChanged;

			// wire up the predef buttons
			_5min = view.FindViewById<Button> (Resource.Id.timer5);
			_5min.Click += delegate {
				_TimePicker.CurrentHour = new Java.Lang.Integer (0);
				_TimePicker.CurrentMinute = new Java.Lang.Integer (5);
			};

			_10min = view.FindViewById<Button> (Resource.Id.timer10);
			_10min.Click += delegate {
				_TimePicker.CurrentHour = new Java.Lang.Integer (0);
				_TimePicker.CurrentMinute = new Java.Lang.Integer (10);
			};

			_15min = view.FindViewById<Button> (Resource.Id.timer15);
			_15min.Click += delegate {
				_TimePicker.CurrentHour = new Java.Lang.Integer (0);
				_TimePicker.CurrentMinute = new Java.Lang.Integer (15);
			};

			_30min = view.FindViewById<Button> (Resource.Id.timer30);
			_30min.Click += delegate {
				_TimePicker.CurrentHour = new Java.Lang.Integer (0);
				_TimePicker.CurrentMinute = new Java.Lang.Integer (30);
			};

			builder.SetTitle (dialogTitle);
			builder.SetView (view);

			var positiveText = "Start";
			// The button text tells editing an existing timer apart from starting a new one.
			if (Timer != null) {
				positiveText = "Modify";
			}

			builder.SetPositiveButton (positiveText, (a, b) => {

				// have to do this hack around the nativity of the TimePicker control
				_TimePicker.ClearFocus ();

				// Read straight from the picker here, rather than relying only on the fields that
				// TimeChanged updates.
				_Hours = Convert.ToInt32 (_TimePicker.CurrentHour); 
				_Minutes = Convert.ToInt32 (_TimePicker.CurrentMinute);

				// An existing timer is passed to SnoozeTimer as is. A new one is stored in Timer,
				// so later reads of the property see it.
				if (Timer != null) {
					// snooze the existing timer
					TornelioApplication.Instance.Timers.SnoozeTimer (Timer, Duration);
				} else {
					// add the new timer
					Timer = TornelioApplication.Instance.Timers.AddTimer (_TimerTitle, Duration);
				}
			});

			var negativeText = "Cancel";
			builder.SetNegativeButton (negativeText, (a, b) => {

			});

			return builder.Create ();
		}

		void _TimePicker_TimeChanged (object sender, TimePicker.TimeChangedEventArgs e)
		{
			// Keeps the fields in step with the picker, so Duration follows every change.
			_Hours = e.HourOfDay; 
			_Minutes = e.Minute;

			// don't allow 0:00                
			if (_Hours == 0 && _Minutes == 0) {
				// Only the minute is raised, giving 0:01 as the shortest time the picker shows.
				_TimePicker.CurrentMinute = new Java.Lang.Integer (1);
			}
		} 
	}
}
