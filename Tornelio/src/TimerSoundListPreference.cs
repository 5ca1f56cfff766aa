/*
 * A list preference for the timer alert sound that plays each choice as it is tapped. The
 * single-choice list tracks the tapped index, and only OK stores it as the value. Closing the
 * dialog in any way stops and releases the player.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using Tornelio.Shared;

namespace Tornelio
{
	public class TimerSoundListPreference : ListPreference
	{
		private int _SelectedIndex;
		private Context _Context;
		private MediaPlayer _Player;

		public TimerSoundListPreference(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_Context = context;
		}

		public void StopSound()
		{
			if (_Player != null)
			{
				_Player.Stop();
				_Player.Release();
				_Player = null;
			}
		}

		protected override void OnPrepareDialogBuilder(AlertDialog.Builder builder)
		{
			var choices = GetEntries();
			// FindIndexOfValue gives -1 when the stored value is not in the list, which leaves no
			// item checked.
			_SelectedIndex = FindIndexOfValue(Value);
			builder.SetSingleChoiceItems(choices, _SelectedIndex, ListClicked);
			builder.SetPositiveButton("OK", (sender, e) =>
			{
				SetValueIndex(_SelectedIndex);
			});
		}

		protected override void OnDialogClosed(bool positiveResult)
		{
			StopSound();
			base.OnDialogClosed(positiveResult);
		}

		private void ListClicked(object sender, DialogClickEventArgs e)
		{
			_SelectedIndex = e.Which;
			// The previous preview is stopped first, so only one player exists at a time.
			StopSound();

			// The list position is cast straight to TimerSound, so the entry order must match the
			// enum values.
			var sound = (TimerSound)_SelectedIndex;
			var soundRes = TornelioApplication.Instance.GetTimerSoundResourceId(sound);

			_Player = MediaPlayer.Create(_Context, soundRes);
			_Player.Looping = true;
			_Player.SetVolume(UserSettings.Settings.AlertVolume, UserSettings.Settings.AlertVolume);
			_Player.Start();
		}
	}
}
