using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Content.PM;
using Android.Runtime;
using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
	public abstract class BaseActivity : Activity
	{
		public TornelioApplication PepperApp
		{
			get
			{
				return (TornelioApplication)Application;
			}
		}

		protected bool _ReturningToHomeActivity = false;

		protected static bool _ChangedConfigurationOnPause = false;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
		}
		
		public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			if (Parent != null)
				return Parent.OnKeyDown (keyCode, e);
			else
				return base.OnKeyDown (keyCode, e);
		}

		public override bool OnKeyUp (Keycode keyCode, KeyEvent e)
		{
			if (Parent != null)
				return Parent.OnKeyUp (keyCode, e);
			else
				return base.OnKeyUp (keyCode, e);
		}

		public override void OnBackPressed ()
		{
			if (Parent != null)
				Parent.OnBackPressed ();
			else
				base.OnBackPressed ();
		}

        public virtual void OnBackStackNavigation ()
        {          
        }
		
		#region Analytics Calls
		
		// reminder:
		// Any event that sends data to analytics needs to get fired within one of the events
		// that could move the application to the background, namely OnPause, OnStop, OnDestroy, etc
			
		protected override void OnStart ()
		{
			base.OnStart ();
			Analytics.OnStartActivity (this);
		}
		
		protected override void OnStop ()
		{
			base.OnStop ();
			Analytics.OnStopActivity (this);
		}
		
		#endregion
	}
}
