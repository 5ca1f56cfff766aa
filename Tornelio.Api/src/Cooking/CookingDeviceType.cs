using ProtoBuf;

namespace Tornelio.Api.Cooking
{
	public enum CookingDeviceType : byte
	{
		iPad = 1,

		iPhone = 2,

		Win8 = 3,

		WinPhone8 = 4,

		AndroidTablet = 5,

		AndroidPhone = 6,

		Nook = 7,

		Kindle = 8,
		
		Web = 9,
		
		AppleWatch = 10,
		
		AndroidWear = 11

	}
}
