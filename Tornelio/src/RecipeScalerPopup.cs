/*
 * Shows a popup of seven fixed scale factors, from one quarter up to four, both as a row of
 * buttons and as a seek bar. The buttons and the bar stay in step through one selected index.
 * Dragging the bar highlights the nearest factor as it moves. Releasing the bar, or tapping a
 * button, snaps the thumb onto that factor and raises SelectedScale with the factor's text. The
 * constructor selects the given initial factor, or "1" when that text is not one of the seven
 * strings.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;

namespace Tornelio
{
	public class RecipeScalerPopup: PopupWindow
	{
		public delegate void SelectedScaleHandler(string scaleString);
		public event SelectedScaleHandler SelectedScale;
		internal SeekBar ScalerSeekBar;
		List<Button> buttons;
		Context _Context;
		/// <summary>
		/// This is -1 until the constructor's first Select call, and from then on it is always an
		/// index into both multipliers and buttons.
		/// </summary>
		int SelectedIndex = -1;
		/// <summary>
		/// The order must match the buttons list built in the constructor, because one index
		/// addresses both.
		/// </summary>
		String[] multipliers = new string[]{"1/4", "1/3", "1/2", "1", "2", "3", "4"};

		public RecipeScalerPopup (Context context, int width, int height, String initialMultiplier) 
			: base (width, height)
		{

			_Context = context;
			LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService (Context.LayoutInflaterService);
			ContentView = layoutInflater.Inflate (Resource.Layout.multiplier_popup, null);

			Focusable = true;
			OutsideTouchable = true;
			SetBackgroundDrawable (new BitmapDrawable ());
			AnimationStyle = Resource.Style.PopupAnimation;

			ScalerSeekBar = ContentView.FindViewById<SeekBar> (Resource.Id.scalerSeekBar);
			ScalerSeekBar.StopTrackingTouch += delegate {
				// snap the seekbar to the nearest fraction
				SnapProgress();
				SendEvent();

			};
			ScalerSeekBar.ProgressChanged += delegate(object sender, SeekBar.ProgressChangedEventArgs e) {
				// Maps the progress onto the seven slots, treating progress as 0..100. For
				// example, progress 40 gives 2.4, which rounds to 2, the "1/2" button.
				var pos = (e.Progress * 6) / 100f;
				var npos = Math.Round(pos);
				Select ((int)npos);

			};

			// build the button views
			buttons = new List<Button> ();
			buttons.Add (ContentView.FindViewById<Button> (Resource.Id.buttonQsingle));
			buttons.Add (ContentView.FindViewById<Button> (Resource.Id.buttonTsingle));
			buttons.Add (ContentView.FindViewById<Button> (Resource.Id.buttonHsingle));
			buttons.Add (ContentView.FindViewById<Button> (Resource.Id.buttonSingle));
			buttons.Add (ContentView.FindViewById<Button> (Resource.Id.buttonDouble));
			buttons.Add (ContentView.FindViewById<Button> (Resource.Id.buttonTriple));
			buttons.Add (ContentView.FindViewById<Button> (Resource.Id.buttonQuad));

			for (int i = 0; i < buttons.Count; i++) {
				
				// Copied on each pass of the loop so that every click handler keeps its own index
				// instead of sharing i.
				int sel = i;
				
				buttons [i].Click += delegate {
					Select (sel);
					// modify the seekbar to match this selection, and send off the event
					SnapProgress();
					SendEvent();
				};

			}

			// select the initial multiplier
			int idx = Array.IndexOf(multipliers, initialMultiplier);
			if (idx < 0) {
				// initial multiplier was not in the list, select the center (1.0)
				idx = 3;
			}
			Select (idx);

			// snap the seekbar to the nearest fraction
			SnapProgress ();
		}


		void SendEvent()
		{
			if (SelectedScale != null) {
				SelectedScale (multipliers[SelectedIndex]);
			}
		}

		void Select(int index)
		{
			// Skipped on the first call, when no button has been highlighted yet.
			if (SelectedIndex > -1) {
				// de-select any previous button
				buttons[SelectedIndex].SetTextColor(_Context.Resources.GetColor(Resource.Color.butter5));
			}
			SelectedIndex = index;

			// select the new button
			buttons[index].SetTextColor(_Context.Resources.GetColor(Resource.Color.burntOrange2));


		}

		void SnapProgress()
		{
			if (SelectedIndex > -1) {
				// The inverse of the mapping in ProgressChanged. Index 4 gives 66.67, which is set
				// as progress 67; that maps back to 4.02 and so to index 4 again.
				var pos = (SelectedIndex * 100f) / 6f; 
				var npos = Math.Round(pos);
				ScalerSeekBar.Progress = (int)npos;
			}
		}
	}
}
