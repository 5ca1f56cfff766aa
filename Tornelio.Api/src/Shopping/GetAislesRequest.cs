using ProtoBuf;

namespace Tornelio.Api.Shopping
{
	[ProtoContract]
	public class GetAislesRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }

		[ProtoMember(2)]
		public string AisleToken { get; set; }

		[ProtoMember(3)]
		public int Count { get; set; }
	}
}
