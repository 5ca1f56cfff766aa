/*
 * Gives fragments typed access to the hosting activity's application object.
 */
using Android.OS;
using Android.App;
using Android.Util;
using Android.Views;

namespace Tornelio
{
	public class BaseFragment : Fragment
	{
		public TornelioApplication PepperApp
		{
			get{ return (TornelioApplication)Activity.Application; }
		}
	}
}
