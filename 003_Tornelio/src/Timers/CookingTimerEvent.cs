using Android.Views;
using Android.OS;

using Tornelio.Fragments;

namespace Tornelio.Timers
{
	public delegate void CookingTimerEvent (CookingTimer timer);
}
