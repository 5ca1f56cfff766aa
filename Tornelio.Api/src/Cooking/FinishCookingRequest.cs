using System;
using ProtoBuf;

namespace Tornelio.Api.Cooking
{
	[ProtoContract]
	public class FinishCookingRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }

		[ProtoMember(2)]
		public int SessionId { get; set; }

		[ProtoMember(3)]
		public DateTime FinishedUTC { get; set; }

		[ProtoMember(4)]
		public int ActiveMinutes { get; set; }
	}

	[ProtoContract]
	public class FinishCookingResponse 
	{ 
		[ProtoMember(1)]
		public bool Success { get; set; }
	}

	[ProtoContract]
	public class CookingSessionRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }

		[ProtoMember(2)]
		public CookingDeviceType DeviceType { get; set; }

		[ProtoMember(3)]
		public string DeviceIdentifier { get; set; }
	}

}
