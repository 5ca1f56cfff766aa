/*
 * A cooking-mode step row that shows up to two countdown timers for its step and sends taps either
 * to a row-selection callback or to timer dialogs and popups. Bind must run before anything else
 * touches the row, because it looks up every child view and wires the handlers that Minimize, the
 * timer setters and Selected rely on. Timers are matched to a row by its title text in the
 * application's timer collection. A one-second timer refreshes the countdown text on the UI
 * thread. When the first timer is dismissed, the second moves into its place.
 */
using System;
using System.Timers;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Util;

using Tornelio.Data;
using Tornelio.Timers;

namespace Tornelio
{
	public class CookModeItem : RelativeLayout
	{
		/// <summary>
		/// Raised with this row when an unselected row is tapped on any of its buttons; what
		/// selection means is left to the handler.
		/// </summary>
		public event ClickHandler OnClick;
		public Recipe Recipe { get; private set; }
		public string Multiplier { get; private set; }

		public string Text
		{ get { return _Title.Text; } }

		private bool _Minimized = false;
		/// <summary>
		/// Setting this reapplies visibility at once, so it needs Bind to have run first.
		/// </summary>
		public bool Minimized
		{
			get { return _Minimized; }
			set
			{

				_Minimized = value;
				Minimize();

			}
		}

		private TextView _Title;
		private View _Divider;

		private Button _Overlay;
		private Button _OverlayRight;
		private Button _TopButton;
		private LinearLayout _TextContainer;

		const string SET_TIMER_TEXT = "SET TIMER";
		const string ADD_TIMER_TEXT = "ADD TIMER";
		
		private TextView _Timer1Text, _Timer2Text;
		private View _TimerTextDivider;
		private CookingTimer _Timer1, _Timer2;
		/// <summary>
		/// Each setter refreshes the display immediately; a null slot shows the SET TIMER or ADD
		/// TIMER prompt instead of a countdown.
		/// </summary>
		public CookingTimer Timer1
		{
			get { return _Timer1; }
			set
			{
				_Timer1 = value;
				UpdateTimerDisplay();
			}
		}
		public CookingTimer Timer2
		{
			get { return _Timer2; }
			set
			{
				_Timer2 = value;
				UpdateTimerDisplay();
			}
		}

		/// <summary>
		/// The prompt text colors depend on selection, so changing it triggers a redraw.
		/// </summary>
		public override bool Selected
		{
			get
			{
				return base.Selected;
			}

			set
			{
				base.Selected = value;
				UpdateTimerDisplay();
			}
		}

		/// <summary>
		/// Loaded in Bind and replayed on the text of each expired timer.
		/// </summary>
		Animation _CookTimerAnimation;

		/// <summary>
		/// Created and started by Bind; it ticks every second until Unbind stops it.
		/// </summary>
		public Timer DisplayTimer { get; set; }

		/// <summary>
		/// Bind's handlers on the application's timers, which Unbind takes off again.
		/// </summary>
		private CookingTimerEvent _TimerDismissed, _TimerAdded;

		public CookModeItem(Context ctx) : base(ctx) { }
		public CookModeItem(Context ctx, IAttributeSet attr) : base(ctx, attr) { }
		public CookModeItem(IntPtr handle, Android.Runtime.JniHandleOwnership owner) : base(handle, owner) { }

		/// <summary>
		/// Hides the title and divider when minimized and shows them otherwise; the top button
		/// stays gone in both cases.
		/// </summary>
		public void Minimize()
		{
			if (Minimized)
			{
				_Title.Visibility = ViewStates.Gone;
				_Divider.Visibility = ViewStates.Gone;
				_TopButton.Visibility = ViewStates.Gone;
			}
			else
			{
				_Title.Visibility = ViewStates.Visible;
				_Divider.Visibility = ViewStates.Visible;
				_TopButton.Visibility = ViewStates.Gone;
			}
		}

		public void Bind(string title)
		{
			Bind(title, null, string.Empty);
		}

		public void Bind(string title, Recipe recipe, string multiplier)
		{
			// With no cook-mode activity, Bind returns before any view lookup, so the view fields
			// stay null.
			if (CookModeActivity.Instance == null)
				return;

			Recipe = recipe;
			Multiplier = multiplier;

			_Title = this.FindViewById<TextView>(Resource.Id.CookModeItem_Title);
			_Title.Text = title;

			_TopButton = this.FindViewById<Button>(Resource.Id.CookModeItem_TopButton);
			_TopButton.Click += (a, b) => { if (!Selected && OnClick != null)
					OnClick(this); };

			_Divider = this.FindViewById<View>(Resource.Id.CookModeItem_Divider);
			

			// On a selected row, the left button opens the set-timer dialog, passing the
			// still-empty first slot, or opens the popup for the existing first timer.
			_Overlay = this.FindViewById<Button>(Resource.Id.CookModeItem_LeftButton);
			_Overlay.Click += (a, b) => 
			{
				if (!Selected)
				{
					if (OnClick != null)
						OnClick(this);
				}
				else
				{
					if (_Timer1 == null)
						CookModeActivity.Instance.ShowSetTimerDialog(_Timer1, Text, "Set Timer");
					else
						OpenTimerPopup(_Overlay, _Timer1, Text);
				}
			};
			// The right button is visible only once a first timer exists. On a selected row it
			// fills the first empty slot through the dialog, or opens the popup for the second
			// timer when both are set.
			_OverlayRight = this.FindViewById<Button>(Resource.Id.CookModeItem_TopRightButton);
			_OverlayRight.Click += (a, b) => 
			{
				if (!Selected)
				{
					if (OnClick != null)
						OnClick(this);
				}
				else
				{
					if (_Timer1 == null)
						CookModeActivity.Instance.ShowSetTimerDialog(_Timer1, Text, "Set Timer");
					else if (_Timer2 == null)
						CookModeActivity.Instance.ShowSetTimerDialog(_Timer2, Text, "Add Timer");
					else
						OpenTimerPopup(_OverlayRight, _Timer2, Text);
				}
			};

			_TextContainer = this.FindViewById<LinearLayout>(Resource.Id.CookModeItem_TextContainer);
			_Timer1Text = this.FindViewById<TextView>(Resource.Id.CookModeItem_Timer1);
			_Timer2Text = this.FindViewById<TextView>(Resource.Id.CookModeItem_Timer2);
			_Timer1Text.Text = string.Empty;
			_Timer2Text.Text = string.Empty;
			_TimerTextDivider = this.FindViewById<View>(Resource.Id.CookModeItem_TextDivider);

			// System.Timers raises Elapsed off the UI thread, so each tick goes through
			// RunOnUIThread before touching views.
			this.DisplayTimer = new Timer(1000);
			this.DisplayTimer.Elapsed += (a, b) => {
				TornelioApplication.Instance.RunOnUIThread(() => {
					UpdateTimerDisplay();
				});
			};
			this.DisplayTimer.AutoReset = true;
			this.DisplayTimer.Enabled = true;
			this.DisplayTimer.Start();
			this._CookTimerAnimation = AnimationUtils.LoadAnimation(CookModeActivity.Instance, Resource.Animation.timerAnimation);
			// If the first timer is dismissed while a second exists, the second moves into the
			// first slot. This keeps Timer1 set whenever Timer2 is set.
			_TimerDismissed = (timer) =>
			{
				if (timer == Timer1)
				{
					this.Timer1 = null;
					if (this.Timer2 != null)
					{
						this.Timer1 = this.Timer2; 
						this.Timer2 = null;
					}
				}
				else if (timer == Timer2)
					this.Timer2 = null;
			};
			TornelioApplication.Instance.Timers.TimerDismissed += _TimerDismissed;
			// Any timer added anywhere triggers a rescan by this row's title.
			_TimerAdded = (a) =>
			{
				CheckForExistingTimers();
			};
			TornelioApplication.Instance.Timers.TimerAdded += _TimerAdded;

			CheckForExistingTimers();
			UpdateTimerDisplay();
		}

		/// <summary>
		/// Takes Bind's handlers off the application's timers and stops the display timer, so that
		/// nothing keeps a discarded row alive; the cook-mode activity calls it when it is destroyed.
		/// </summary>
		public void Unbind()
		{
			TornelioApplication.Instance.Timers.TimerDismissed -= _TimerDismissed;
			TornelioApplication.Instance.Timers.TimerAdded -= _TimerAdded;
			DisplayTimer.Stop();
		}

		/// <summary>
		/// The collection is keyed by the row's Text. Its first two entries fill the slots, and
		/// slots are only assigned here, never cleared.
		/// </summary>
		private void CheckForExistingTimers()
		{
			if (TornelioApplication.Instance.Timers.Timers.ContainsKey(this.Text))
			{
				var timers = TornelioApplication.Instance.Timers.Timers[this.Text];
				if (timers.Count > 0)
					this.Timer1 = timers[0];
				if (timers.Count > 1)
					this.Timer2 = timers[1];
			}
		}

		private void UpdateTimerDisplay()
		{
			// Hiding the right button until a first timer exists means a second timer cannot be
			// added before the first.
			_OverlayRight.Visibility = _Timer1 != null ? ViewStates.Visible : ViewStates.Gone;

			if (_Timer1 != null)
			{
				// An expired timer counts upward with a leading minus. Hours appear only when
				// nonzero. For example, 1 h 5 m 3 s remaining shows "1:05:03", and 42 s past
				// expiry shows "-00:42".
				var ts = Timer1.Expired ? Timer1.TimeSinceExpiration : Timer1.Remaining;
				var text = string.Format("{0}{1}{2}:{3}", Timer1.Expired ? "-" : "", ts.Hours > 0 ? "" + ts.Hours + ":" : "", ts.Minutes.ToString("00"), ts.Seconds.ToString("00"));
				_Timer1Text.Text = text;
				_Overlay.Text = string.Empty;
			}
			else
			{
				_Timer1Text.Text = string.Empty;
				_Overlay.Text = SET_TIMER_TEXT;
				// The prompt is green on a selected row and white otherwise.
				if (Selected)
					_Overlay.SetTextColor(Context.Resources.GetColorStateList(Resource.Color.cookPopupGreen));
				else
					_Overlay.SetTextColor(Color.White);
			}

			if (_Timer2 != null)
			{
				_TimerTextDivider.Visibility = ViewStates.Visible;
				_Timer2Text.Visibility = ViewStates.Visible;
				var ts = Timer2.Expired ? Timer2.TimeSinceExpiration : Timer2.Remaining;
				var text = string.Format("{0}{1}{2}:{3}", Timer2.Expired ? "-" : "", ts.Hours > 0 ? "" + ts.Hours + ":" : "", ts.Minutes.ToString("00"), ts.Seconds.ToString("00"));
				_Timer2Text.Text = text;

				_OverlayRight.Text = string.Empty;
			}
			else
			{
				_Timer2Text.Text = string.Empty;
				_OverlayRight.Text = ADD_TIMER_TEXT;
				if (Selected)
					_OverlayRight.SetTextColor(Context.Resources.GetColorStateList(Resource.Color.cookPopupGreen));
				else
					_OverlayRight.SetTextColor(Color.White);

				// With no timers, the second text and its divider are hidden; with only a first
				// timer, they stay visible but empty.
				if (_Timer1 == null)
				{
					_TimerTextDivider.Visibility = ViewStates.Gone;
					_Timer2Text.Visibility = ViewStates.Gone;
				}
				else
				{
					_TimerTextDivider.Visibility = ViewStates.Visible;
					_Timer2Text.Visibility = ViewStates.Visible;
				}
			}

			if (_Timer1 != null)
				UpdateTimerTextColor(_Timer1, _Timer1Text);

			if (_Timer2 != null)
				UpdateTimerTextColor(_Timer2, _Timer2Text);
		}

		/// <summary>
		/// This runs on every one-second tick, so an expired timer's text is recolored and its
		/// animation restarted each second.
		/// </summary>
		private void UpdateTimerTextColor(CookingTimer timer, TextView textView)
		{
			if (timer.Expired)
			{
				textView.SetTextColor(Color.Rgb(179, 217, 105));
				textView.StartAnimation(_CookTimerAnimation);
			}
			else
				textView.SetTextColor(Color.White);
		}

		/// <summary>
		/// Dismiss goes through the application's timer collection rather than clearing a slot
		/// here; slot updates are left to the TimerDismissed handler wired in Bind. Modify reopens
		/// the dialog on the same timer.
		/// </summary>
		private void OpenTimerPopup(Button button, CookingTimer timer, string title)
		{
			PopupMenu popup = new PopupMenu(CookModeActivity.Instance, button);
			popup.MenuInflater.Inflate(Resource.Menu.timer_popup, popup.Menu);
			popup.MenuItemClick += (s1, arg1) =>
			{
				switch (arg1.Item.ItemId)
				{
					case Resource.Id.CookModeItem_TimerPopup_Dismiss:
						TornelioApplication.Instance.Timers.DismissTimer(timer);
						break;
					case Resource.Id.CookModeItem_TimerPopup_Modify:
						CookModeActivity.Instance.ShowSetTimerDialog(timer, title, "Modify Timer");
						break;
				}
			};

			popup.Show();
		}

		public delegate void ClickHandler(CookModeItem cookModeItem);
	}
}
