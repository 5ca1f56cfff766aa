/*
 * The sign-in screen checks connectivity and input, starts a login, and handles the outcome in the
 * public LoginComplete. IsLoggingIn blocks a second attempt while one is running. It is saved
 * across recreation so the progress dialog can be shown again. The static Instance points at the
 * current screen and is cleared on success. Submit is disabled when tapped and re-enabled on every
 * path that ends without a login in progress.
 */
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Tornelio;
using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
	/// <summary>
	/// Keeps the keyboard closed when the screen opens and resizes the layout when the keyboard
	/// appears.
	/// </summary>
	[Activity(WindowSoftInputMode = Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.AdjustResize, ClearTaskOnLaunch = true)]
	public class LoginActivity : BaseActivity, TextView.IOnEditorActionListener
	{
		public static LoginActivity Instance { get; private set; }
		private const string STATE_LOGGING_IN = "LoginActivity:IsLoggingIn";
		private ProgressDialog _Status;

		/// <summary>
		/// True from the start of DoLogin until success, an error or a missing connection.
		/// </summary>
		private bool IsLoggingIn { get; set; }

		private EditText _Email, _Password;
		private AlertDialog _Alert;
		private Button _Submit;
		private Button _FbLoginButton;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Android requires window features to be requested before SetContentView.
			this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

			Instance = this;
			SetContentView(Resource.Layout.login_activity);

			_Email = this.FindViewById<EditText>(Resource.Id.LoginActivity_Email);
			_Password = this.FindViewById<EditText>(Resource.Id.LoginActivity_Password);
			_Password.SetOnEditorActionListener(this);
			_Submit = this.FindViewById<Button>(Resource.Id.LoginActivity_Submit);
			_Submit.Click += (a, b) =>
			{
				_Submit.Enabled = false;
				DoLogin();
			};
			Button registerButton = this.FindViewById<Button>(Resource.Id.LoginActivity_RegisterButton);
			registerButton.Click += (a, b) =>
			{
				var intent = new Intent(this, typeof(RegisterActivity));
				this.StartActivity(intent);
				this.Finish();
			};
			registerButton.LongClick += (a, b) =>
			{
				// Best-effort attempt to add a way to access settings pre-login
				var intent = new Intent(this, typeof(SettingsActivity));
				this.StartActivity(intent);
			};

			// The old progress dialog went away with the previous instance, so a login still in
			// flight shows a new one.
			if (bundle != null)
			{
				this.IsLoggingIn = bundle.GetBoolean(STATE_LOGGING_IN);
				if (IsLoggingIn)
					ShowProgress();
			}

		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBoolean(STATE_LOGGING_IN, IsLoggingIn);
			base.OnSaveInstanceState(outState);
		}

		public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
		{
			this.MenuInflater.Inflate(Resource.Menu.login_menu, menu);

			return true;
		}

		public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.settings:
					Intent intent = new Intent(this, typeof(SettingsActivity));
					this.StartActivity(intent);
					break;
			}
			return true;
		}

		/// <summary>
		/// Dismisses any progress dialog first. Success opens the home screen and finishes this
		/// one. Every other result goes through ShowError, which clears the flag and re-enables
		/// Submit.
		/// </summary>
		public void LoginComplete(LoginResult result)
		{
			Utility.Log("Entered loginactivity.logincomplete");
			if (_Status != null)
				_Status.Dismiss();

			switch (result)
			{
				case LoginResult.Success:
					Utility.Log("loginactivity.logincomplete, success");
					IsLoggingIn = false;
					// Cleared before leaving, so nothing keeps reaching this finished screen
					// through Instance.
					LoginActivity.Instance = null;

					var intent = new Intent(this, typeof(HomeActivity));
					this.StartActivity(intent);
					Utility.Log("loginactivity.logincomplete, success, afterstartactivity");
					this.Finish();
					Utility.Log("loginactivity.logincomplete, success, afterfinish");
					break;
				case LoginResult.AccountLocked:
					Utility.Log("loginactivity.logincomplete, locked");
					ShowError("Your account is locked, please verify your email address.");
					break;
				case LoginResult.IncorrectPassword:
				case LoginResult.UnknownEmail:
					Utility.Log("loginactivity.logincomplete, incorrectpass/unknownemail");
					ShowError("That email address and password combination is not valid. Please try again.");
					break;
				case LoginResult.InvalidPrivateServer:
					Utility.Log("loginactivity.logincomplete, privateserver");
					ShowError("Private server not found, please contact your administrator.");
					break;
				// Error and any unlisted result share the generic message.
				case LoginResult.UnknownError:
				default:
					Utility.Log("loginactivity.logincomplete, default");
					ShowError("An unknown login error has occurred. Please try again.");
					break;
			}
		}

		/// <summary>
		/// Does nothing while a login is already running. Analytics starts immediately only when no
		/// private server is set and it is not yet initialized; every other case queues the start
		/// instead.
		/// </summary>
		private void DoLogin()
		{
			if (!IsLoggingIn)
			{
				IsLoggingIn = true;
				if (Utility.HasConnectivity())
				{
					if (string.IsNullOrEmpty(UserSettings.Settings.PrivateServerId) && !Analytics.Initialized)
					{
						Analytics.Initialize();
						Analytics.OnStartActivity(this);
					}
					else
					{
						Analytics.QueueStartActivityForInitialization(this);
					}

					// Both fields must be filled. Otherwise the first empty one, email before
					// password, is reported.
					if (!string.IsNullOrEmpty(_Email.Text) && !string.IsNullOrEmpty(_Password.Text))
					{
						ShowProgress();
						PepperApp.Login(_Email.Text, _Password.Text);
					}
					else
					{
						if (string.IsNullOrEmpty(_Email.Text))
						{
							ShowError("Email is required");
						}
						else if (string.IsNullOrEmpty(_Password.Text))
						{
							ShowError("Password is required");
						}
					}
				}
				else
				{
					// Avoids stacking a second alert over one that is still showing.
					if (_Alert == null || !_Alert.IsShowing)
					{
						_Alert = new AlertDialog.Builder(this)
							.SetTitle("You must be connected to the internet to login.")
							.SetPositiveButton("OK", (a, b) => { })
							.Create();
						_Alert.Show();
					}
					// No login was started, so the button and flag are reset here rather than in
					// ShowError.
					_Submit.Enabled = true;
					IsLoggingIn = false;
				}
			}
		}

		/// <summary>
		/// Every failure path goes through here: it clears the in-progress flag, shows the message
		/// label and re-enables Submit.
		/// </summary>
		private void ShowError(string message)
		{
			this.IsLoggingIn = false;
			var errorLabel = this.FindViewById<TextView>(Resource.Id.LoginActivity_Error);
			errorLabel.Visibility = ViewStates.Visible;
			errorLabel.Text = message;
			_Submit.Enabled = true;
		}

		private void ShowProgress()
		{
			_Status = ProgressDialog.Show(this, string.Empty, "Logging in, please wait...");
		}

		/// <summary>
		/// Enter (ImeNull) or Done on the password field submits. Returning true consumes the event
		/// in all cases.
		/// </summary>
		public bool OnEditorAction(TextView v, ImeAction actionId, Android.Views.KeyEvent e)
		{
			if (actionId == ImeAction.ImeNull || actionId == ImeAction.Done)
			{
				DoLogin();
			}
			return true;
		}
	}
}
