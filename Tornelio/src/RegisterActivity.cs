/*
 * Runs the sign-up screen. DoRegister checks the form and starts registration through the
 * application. The outcome comes back through the public RegisterComplete, reachable via the
 * static Instance. IsRegistering blocks duplicate submissions and is saved across re-creation, so
 * a re-created screen shows the progress dialog again. The flag is cleared by ShowError, by a
 * missing connection and by a successful result. A result of Success opens the home screen. Every
 * other result leaves the form open and shows an error message.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.OS;
using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
	/// <summary>
	/// StateHidden keeps the soft keyboard closed when the screen opens. AdjustResize shrinks the
	/// layout to fit above the keyboard.
	/// </summary>
	[Activity (
		Label = "Register",
		WindowSoftInputMode=Android.Views.SoftInput.StateHidden|Android.Views.SoftInput.AdjustResize,
		ClearTaskOnLaunch=true
	)]			
	public class RegisterActivity : BaseActivity, TextView.IOnEditorActionListener
	{
		public static string PrivacyUrl = @"http://www.recipe-box.example/ipad/privacy.aspx";
		public static string TermsUrl = @"http://www.recipe-box.example/ipad/terms.aspx";
		const string STATE_REGISTERING = "RegisterActivity:IsRegistering";

		/// <summary>
		/// Points at the most recently created register screen. It is cleared only when
		/// registration succeeds.
		/// </summary>
		public static RegisterActivity Instance { get; private set; }
		
		// Used for the loading window
		private ProgressDialog _Status;
		
		// used to confirm password matches
		private EditText _PassConfirm;
		/// <summary>
		/// Kept so that a no-connection alert is not stacked on top of one that is already showing.
		/// </summary>
		private AlertDialog _Alert;
		
		// This flag disables multiple registration requests while we are waiting for a response to that request.
		// It is also persisted in our saved state, so that when it is restored the registration process continues where it left off.
		private bool IsRegistering
		{
			get; set;
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// Window features must be requested before SetContentView, so this call has to stay
			// ahead of it.
			RequestWindowFeature(WindowFeatures.NoTitle);
			
			Instance = this;

			SetContentView (Resource.Layout.Register);
			
			// add listeners
			_PassConfirm = FindViewById<EditText>(Resource.Id.txt_register_confirm);
			// Lets the keyboard's action key on the confirm field submit the form through
			// OnEditorAction.
			_PassConfirm.SetOnEditorActionListener(this);
			
			// register
			var btnRegister = FindViewById<Button>(Resource.Id.btn_register_signup);
			btnRegister.Click += (a, b) => DoRegister();
			
			// go back to login
			var btnLogin = FindViewById<Button>(Resource.Id.btn_register_cancel);
			// Opens a new login screen and finishes this one.
			btnLogin.Click += (a, b) => 
			{ 
				var intent = new Intent(this, typeof(LoginActivity));
				StartActivity(intent);
				Finish();
			};
			
			// Restoring a saved state with the flag set means a request was in flight, so the
			// progress dialog is shown again.
			if (bundle != null)
			{
				IsRegistering = bundle.GetBoolean(STATE_REGISTERING);
				if (IsRegistering)
				{
					ShowProgress();	
				}
			}
		}
		
		protected override void OnResume ()
		{
			base.OnResume ();
			
			// if already paired, skip the registration
			if (this.PepperApp.SyncManager.HasValidPairing())
			{
				Finish();
			}
		}
		
		protected override void OnSaveInstanceState (Bundle outState)
		{
			outState.PutBoolean(STATE_REGISTERING, IsRegistering);
			base.OnSaveInstanceState (outState);
		}
		
		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
		}
		
		protected override void OnPause ()
		{
			base.OnPause ();	
		}

		protected override void OnDestroy ()
		{
			// Dismissing here stops the progress dialog from outliving the activity's window.
			if (_Status != null)
			{
				_Status.Dismiss();
			}
			base.OnDestroy();
		}
		
		private void DoRegister()
		{
			// don't execute register multiple times
			if (IsRegistering)
				return;
			
			// The flag is set before any check. Every early exit below must reset it, directly or
			// through ShowError, or later taps are ignored.
			IsRegistering = true;
			
			// if we have no connectivity, stop here
			if (!Utility.HasConnectivity())
			{
				if (_Alert == null || !_Alert.IsShowing)
				{
					_Alert = new AlertDialog.Builder(this)
						.SetTitle("You must be connected to the internet to register.")
						.SetPositiveButton("OK", (a, b) => { }).Create();
					_Alert.Show();
				}
				
				IsRegistering = false;
				
				return;
			}
			
			// add the appId to the regular analytics
			string appId = Tornelio.Shared.UserSettings.Settings.PrivateServerId;
			// Analytics is started at once only when no private server id is set and it is not yet
			// initialized. Otherwise the start event is queued until initialization.
			if (string.IsNullOrEmpty(appId) && !Analytics.Initialized)
			{
				Analytics.Initialize();
				Analytics.OnStartActivity(this);
			}
			else
			{
				Tornelio.Data.Analytics.QueueStartActivityForInitialization(this);
			}
			
			// get all the txt
			var txtFirstName = FindViewById<EditText>(Resource.Id.txt_register_firstname);
			var txtLastName = FindViewById<EditText>(Resource.Id.txt_register_lastname);
			var txtEmail = FindViewById<EditText>(Resource.Id.txt_register_email);
			var txtPassword = FindViewById<EditText>(Resource.Id.txt_register_password);
			
			// Registration is submitted only when all five fields are filled and the two passwords
			// match. The checks below then report the first failing rule in field order. For
			// example, with first name filled and last name empty, the message is "Last Name is
			// required".
			if (!string.IsNullOrEmpty(txtFirstName.Text) && 
			    !string.IsNullOrEmpty(txtLastName.Text) &&
			    !string.IsNullOrEmpty(txtEmail.Text) &&
			    !string.IsNullOrEmpty(txtPassword.Text) &&
			    !string.IsNullOrEmpty(_PassConfirm.Text) &&
				txtPassword.Text == _PassConfirm.Text)
			{
				ShowProgress();

				// Returns without clearing IsRegistering. The flag stays set until
				// RegisterComplete handles the result.
				PepperApp.Register(txtFirstName.Text, txtLastName.Text, txtEmail.Text, txtPassword.Text);
				return;
			}
			
			if (string.IsNullOrEmpty(txtFirstName.Text))
			{
				this.ShowError("First Name is required");
				return;
			}
			
			if (string.IsNullOrEmpty(txtLastName.Text))
			{
				this.ShowError("Last Name is required");
				return;	
			}
			
			if (string.IsNullOrEmpty(txtEmail.Text))
			{
				this.ShowError("Email is required");
				return;
			}
			
			if (string.IsNullOrEmpty(txtPassword.Text))
			{
				this.ShowError("Password is required");
				return;
			}
			
			if (string.IsNullOrEmpty(_PassConfirm.Text))
			{
				this.ShowError("Confirm is required");
				return;
			}

			if (txtPassword.Text != _PassConfirm.Text)
			{
				this.ShowError("Passwords do not match");
				return;	
			}
		}
		
		/// <summary>
		/// Maps each registration result to navigation or an error message. Only Success clears
		/// Instance and leaves the screen.
		/// </summary>
		public void RegisterComplete(RegisterResult result)
		{
			if (_Status != null)
			{
				_Status.Dismiss();
			}
			
			switch (result)
			{
				case RegisterResult.Success:
					
					IsRegistering = false;
					Instance = null;

					var intent = new Intent(this, typeof(HomeActivity));
					StartActivity(intent);
					Finish();

					break;
				case RegisterResult.EmailInUse:
					this.ShowError("That email address is already registered with another account. Please try again.");
					break;
				case RegisterResult.InvalidEmail:
					ShowError("That email address is not valid. Please try again.");
					break;
				case RegisterResult.InvalidPassword:
					// Other failures go through ShowError, which clears IsRegistering so the user
					// can submit again.
					ShowError("The password you entered is not valid. Please enter at least 5 letters or numbers to create a valid password.");
					break;
				case RegisterResult.InvalidPrivateServer:
					ShowError("Private server not found, please contact your administrator.");
					break;
				default:
					ShowError("An unknown registration error has occurred. Please try again.");
					break;
			}
		}
		
		private void ShowError(string message)
		{
			// Clearing the flag here re-enables DoRegister after any validation or server error.
			IsRegistering = false;
			
			var errorMsgLabel = FindViewById<TextView>(Resource.Id.txt_register_error_msg);
			errorMsgLabel.Visibility = Android.Views.ViewStates.Visible;
			errorMsgLabel.Text = message;
		}
		
		private void ShowProgress()
		{
			_Status = ProgressDialog.Show (this, string.Empty, "Signing up, please wait...");	
		}
		
		// back button should go to login page
		public override void OnBackPressed ()
		{
			Intent intent = new Intent(this, typeof(LoginActivity));
			StartActivity(intent);
			Finish();
		}
		
		public bool OnEditorAction (TextView v, Android.Views.InputMethods.ImeAction actionId, Android.Views.KeyEvent e)
		{
			// ImeNull is reported for a hardware Enter key and Done for the soft keyboard's action
			// key. Returning true consumes every editor action, including ones that do not submit.
			if (actionId == ImeAction.ImeNull || actionId == ImeAction.Done)
			{
				DoRegister();	
			}
			
			return true;
		}
	}
}
