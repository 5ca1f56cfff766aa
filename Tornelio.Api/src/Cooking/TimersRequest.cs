using ProtoBuf;

namespace Tornelio.Api.Cooking
{
	[ProtoContract]
	public class UpdateTimersRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }

		[ProtoMember(2)]
		public int SessionId { get; set; }

		[ProtoMember(3)]
		public byte UpdatePosition { get; set; }

		[ProtoMember(4)]
		public byte[] TimerData { get; set; }
	}

	[ProtoContract]
	public class UpdateTimersResponse
	{
		[ProtoMember(1)]
		public bool Success { get; set; }
	}

	[ProtoContract]
	public class TimerDataRequest
	{
		[ProtoMember(1)]
		public int SessionId { get; set; }
	}

	[ProtoContract]
	public class TimerDataResponse
	{
		[ProtoMember(1)]
		public bool SessionActive { get; set; }

		[ProtoMember(2)]
		public byte[] TimerData { get; set; }
	}
}
