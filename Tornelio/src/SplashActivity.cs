/*
 * Serves as the launcher entry with the splash theme and immediately starts the home activity.
 * NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;

namespace Tornelio
{
	[Activity (
		Label = "Tornelio",
		MainLauncher = true,
		Icon = "@drawable/icon",
		Theme = "@style/Theme.Splash",
		NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate (Android.OS.Bundle bundle)
        {
            base.OnCreate (bundle);
            StartActivity (typeof(HomeActivity));
        }
    }  
}
