/*
 * Loads the settings screen from one of two preference XML resources, choosing the one with cook
 * mode options only when the application reports that cook mode is available.
 */
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;

namespace Tornelio
{
	public class SettingsFragment : PreferenceFragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			if (TornelioApplication.Instance.IsCookModeAvailable)
			{
				AddPreferencesFromResource(Resource.Xml.settings);	
			}
			else
			{
				AddPreferencesFromResource(Resource.Xml.settings_no_cookmode);
			}
			
		}

	}
}
