/*
 * Callback type for handlers that receive the CookingTimer raising the event.
 */
using Android.Views;
using Android.OS;


namespace Tornelio.Timers
{
	public delegate void CookingTimerEvent (CookingTimer timer);
}
