/*
 * Shows the settings screen. It uses one of two preference layouts, depending on whether cook mode
 * is available, and adds buttons for manual sync, error reporting and logout. Sync and logout are
 * hidden when there is no valid pairing. Error reporting runs GenerateReport on a background
 * thread behind a progress dialog. The dialog is closed by the sync manager's ErrorReportComplete
 * event, or by GenerateReport's catch block on failure. The handler is kept in a field so
 * OnDestroy can unsubscribe it. Search intents are forwarded to the home activity.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Preferences;
using Android.Runtime;
using Android.Media;
using Tornelio.Shared;
using Tornelio.Data;

namespace Tornelio
{
	[Activity (Label = "Settings", Theme="@style/SettingsTheme",
		LaunchMode=Android.Content.PM.LaunchMode.SingleTask
	)]			
	[MetaData ("android.app.default_searchable", Value = "tornelio.SearchActivity")]
	[IntentFilter (new[]{ Intent.ActionSearch }, Categories = new[]{ Android.Content.Intent.CategoryDefault }) ]
	[MetaData("android.app.searchable", Resource = "@xml/searchable")]
	public class SettingsActivity : PreferenceActivity
	{
		private ProgressDialog _ErrorDialog;
		// Holds the subscribed handler so the same delegate can be removed in OnDestroy. Otherwise
		// the sync manager would keep a reference to this activity.
		private EventHandler _ErrorReportComplete;
		
		protected override void OnCreate (Bundle bundle)
		{	
			base.OnCreate (bundle);

			if (TornelioApplication.Instance.IsCookModeAvailable)
			{
				// with cook timers
				AddPreferencesFromResource (Resource.Layout.Settings);
			}
			else
			{
				AddPreferencesFromResource (Resource.Layout.SettingsNoHandset);
			}
			
			SetContentView(Resource.Layout.SettingsView);
			
			// set version number label
			var info = this.PackageManager.GetPackageInfo (this.PackageName, 0);
			var lblVersion = FindViewById<TextView>(Resource.Id.settings_version);
			// Shows the version name followed by the device model in parentheses.
			lblVersion.Text = string.Format("{0} ({1})", info.VersionName, Build.Model);
			
			// set user email label
			var lblUser = FindViewById<TextView>(Resource.Id.settings_login);
			lblUser.Text = string.Format("Logged in as: {0}", UserSettings.Settings.Email);

			var btnSyncNow = FindViewById<Button>(Resource.Id.settings_sync);
			btnSyncNow.Click += (a, b) => 
			{ 
				if (Utility.HasConnectivity())
				{
					// Only sets a flag and closes. The sync itself is left to whoever reads
					// ForceManualSync.
					TornelioApplication.Instance.ForceManualSync = true;
					this.Finish();
				}
				else
				{
					var message = Resources.GetString(Resource.String.result_no_internet_connection);
					Utility.ShowConnectivityAlert(this, message);
				}
			};

			var btnReportError = FindViewById<Button>(Resource.Id.settings_reporterror);
			btnReportError.Click += (a, b) => 
			{
				if (Utility.HasConnectivity())
				{
					// The trailing arguments make the dialog indeterminate and not cancelable. It
					// stays up until the completion event or GenerateReport's catch block hides
					// it.
					_ErrorDialog = ProgressDialog.Show(this, string.Empty, "Generating error report, please wait...", true, false);
			
					var reportThread = new Thread(GenerateReport);
					reportThread.Start();
				}
				else
				{
					Utility.ShowConnectivityAlert(this, "You must be connected to the Internet to send an error report");
				}
			};
			// The report button is hidden right after wiring, so its handler runs only if
			// something later makes it visible.
			btnReportError.Visibility = ViewStates.Gone;
			
			var btnLogout = FindViewById<Button>(Resource.Id.settings_logout);
			btnLogout.Click += (a, b) => 
			{
				// show alert
				int count = RecipeDataContext.Instance.RecipeCountForSync();
				// With unsynchronized recipes, logout asks first. "Yes" is on the negative button
				// and performs the same logout sequence as the else branch.
				if (count > 0)
				{
					new AlertDialog.Builder(this)
						.SetTitle("Are you sure?")
						.SetMessage(string.Format("There are {0} unsynchronized recipes, " + 
							"if you logout they will be lost.", count))
						.SetNegativeButton("Yes", (sender, args) => { TornelioApplication.Instance.Logout(); HomeActivity.Instance.Logout(); Finish(); })
						.SetPositiveButton("No", (sender, args) => { } )
						.Show();
				}
				else
				{
					TornelioApplication.Instance.Logout();
					HomeActivity.Instance.Logout();
					this.Finish();
				}
			};
			
			if (TornelioApplication.DeviceModel == DeviceModel.NookColor ||
			    TornelioApplication.DeviceModel == DeviceModel.NookColor2)
			{
				// explictly set the background color of the settings view
				var layout = FindViewById<LinearLayout>(Resource.Id.settings_button_area);
				layout.SetBackgroundColor(Color.White);
				ListView.SetBackgroundColor(Color.White);
			}

			if (!TornelioApplication.Instance.SyncManager.HasValidPairing())
			{
				// logged out
				btnLogout.Visibility = ViewStates.Gone;
			}
			
			if (!((TornelioApplication)Application).SyncManager.HasValidPairing())
			{
				btnSyncNow.Visibility = ViewStates.Gone;
			}
			
			// only complete on success
			TornelioApplication.Instance.SyncManager.ErrorReportComplete += _ErrorReportComplete = (a, b) => 
			{ 
				// Hides the dialog on the UI thread, whichever thread raises the event.
				this.RunOnUiThread(() => 
				{ 
					if (_ErrorDialog != null && _ErrorDialog.IsShowing)
					{
						_ErrorDialog.Hide();
					}
				});
			};
		}
		
		protected override void OnNewIntent (Intent intent)
		{
			if (intent.Action == Android.Content.Intent.ActionSearch)
			{
				string query = string.Empty;
				int recipeId = -1;

				query = intent.GetStringExtra("user_query");
				if (string.IsNullOrEmpty(query))
				{
					query = intent.GetStringExtra("query");
				}
				
				// A missing or non-numeric DataString makes TryParse set recipeId to 0, not -1, so
				// the forwarded intent then carries "0" as its data.
				int.TryParse(intent.DataString, out recipeId);
				
				var intent2 = new Intent(this, typeof(HomeActivity));
				intent2.SetAction(Android.Content.Intent.ActionSearch);
				if (!string.IsNullOrEmpty(query))
				{
					intent2.PutExtra("user_query", query);
				}
				if (recipeId != -1)
				{
					intent2.SetData(Android.Net.Uri.Parse(recipeId.ToString()));
				}
				StartActivity(intent2);
			}
			
			base.OnNewIntent (intent);
		}
		
		protected override void OnPause ()
		{
			var timerSound = (TimerSoundListPreference)this.FindPreference("timerSound");
			// Stops any timer sound that is still playing when the screen is left.
			timerSound.StopSound();
			
			base.OnPause ();
		}

		protected override void OnDestroy ()
		{
			TornelioApplication.Instance.SyncManager.ErrorReportComplete -= _ErrorReportComplete;
			base.OnDestroy ();
		}

		private void GenerateReport()
		{
			try
			{
				string log = string.Empty;
				
				// "logcat -d" dumps the current log buffer and exits, so the read loop below ends
				// when the dump is finished.
				Java.Lang.Process process = Java.Lang.Runtime.GetRuntime().Exec("logcat -d");
				using (var reader = new StreamReader(process.InputStream))
				{
					string line = null;
					while ((line = reader.ReadLine()) != null)
					{
						// Each line is joined with CRLF into a single string for the report.
						log = log + line + "\r\n";
					}
				}
				
				// Success does not hide the dialog here. That is left to the ErrorReportComplete
				// handler.
				TornelioApplication.Instance.SyncManager.ReportErrorAsync(string.Empty, log);
			}
			catch
			{
				// kill progress window
				this.RunOnUiThread(() => 
				{ 
					if (_ErrorDialog != null && _ErrorDialog.IsShowing)
						_ErrorDialog.Hide();
				});
			}
		}
		
	    public override void OnBackPressed ()
	    {
	        TornelioApplication.Instance.BlockResumeSync = true;
	        base.OnBackPressed ();
	    }
	}
}
