/*
 * Kinds of device the app tells apart; Unknown is the default value.
 */
using Android.OS;

namespace Tornelio
{
	public enum DeviceModel
	{
		Unknown,
		AndroidPhone,
		AndroidTablet,
		NookColor,
		NookColor2,
		AmazonKindleFire,
	}
}
