using ProtoBuf;

namespace Tornelio.Api.Shopping
{
	[ProtoContract]
	public class HasUpdatesRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }

		[ProtoMember(2)]
		public string ParserToken { get; set; }

		[ProtoMember(3)]
		public string AisleToken { get; set; }

		[ProtoMember(4)]
		public int? ServerListId { get; set; }

		[ProtoMember(5)]
		public string ListToken { get; set; }

	}
}
