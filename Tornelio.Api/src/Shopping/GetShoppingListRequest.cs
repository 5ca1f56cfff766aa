using ProtoBuf;

namespace Tornelio.Api.Shopping
{
	[ProtoContract]
	public class GetShoppingListRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }

		[ProtoMember(2)]
		public string ListToken { get; set; }

		[ProtoMember(3)]
		public int Count { get; set; }
	}
}
