/*
 * Protobuf-net contracts for shopping list sync replies, each property bound to a fixed wire tag;
 * constructors start Items empty, so a reply without items still yields an empty list.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Tornelio.Api.Shopping
{
	[ProtoContract]
	public class GetShoppingListResponse
	{
		[ProtoMember(1)]
		public List<ShoppingListItemSync> Items { get; set; }
		[ProtoMember(2)]
		public string SynchronizationToken { get; set; }

		public GetShoppingListResponse()
		{
			this.Items = new List<ShoppingListItemSync>();
		}
	}

	[ProtoContract]
	public class UpdateShoppingListResponse
	{
		/// <summary>
		/// Nullable, so a message without tag 1 leaves this null instead of zero.
		/// </summary>
		[ProtoMember(1)]
		public int? ShoppingListServerId { get; set; }
		[ProtoMember(2)]
		public List<ShoppingListItemSync> Items { get; set; }

		public UpdateShoppingListResponse()
		{
			this.Items = new List<ShoppingListItemSync>();
		}
	}
}
