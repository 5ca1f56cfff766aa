using System;
using ProtoBuf;

namespace Tornelio.Api.Shopping
{
	[ProtoContract]
	public class HasUpdatesResponse
	{
		[ProtoMember(1)]
		public bool HasUpdates { get; set; }

		[ProtoMember(2)]
		public bool ParserUpdated { get; set; }
		
		[ProtoMember(3)]
		public string ParserPackageUrl { get; set; }
		
		[ProtoMember(4)]
		public string ParserPackageToken { get; set; }
				
		[ProtoMember(5)]
		public int AisleCount { get; set; }
				
		[ProtoMember(6)]
		public int ItemCount { get; set; }
		
		[ProtoMember(7)]
		public bool ListUpdated { get; set; }

		[ProtoMember(8)]
		public int? ListServerId { get; set; }
		
		[ProtoMember(9)]
		public DateTime ListCreatedUTC { get; set; }

	}
}
