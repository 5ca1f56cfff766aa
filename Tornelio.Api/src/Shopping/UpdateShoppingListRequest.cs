using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Tornelio.Api.Shopping
{
	[ProtoContract]
	public class UpdateShoppingListRequest
	{
		[ProtoMember(1)]
		public string UserToken { get; set; }

		[ProtoMember(2)]
		public int? ShoppingListServerId { get; set; }

		[ProtoMember(3)]
		public DateTime ListCreatedUTC { get; set; }

		[ProtoMember(4)]
		public List<ShoppingListItemSync> Items { get; set; }

		/// <summary>
		/// DELETED SERVER ID ONLY
		/// </summary>
		[ProtoMember(5)]
		public List<int> Deleted { get; set; }

		public UpdateShoppingListRequest()
		{
			this.Items = new List<ShoppingListItemSync>();
			this.Deleted = new List<int>();
		}
	}
}
