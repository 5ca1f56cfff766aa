using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Tornelio.Api.Shopping
{
	[ProtoContract]
	public class GetAislesResponse
	{
		[ProtoMember(1)]
		public List<AisleSync> Aisles { get; set; }

		[ProtoMember(2)]
		public string SynchronizationToken { get; set; }

		public GetAislesResponse()
		{
			this.Aisles = new List<AisleSync>();
		}
	}

	/// <summary>
	/// Returned and recieved data should be used to update client bundles to obtain client made changes.
	/// 
	/// RELY ONLY ON SERVERIDS, CLIENTIDS MAY LEAD TO UNEXPEXTED BEHAVIOR IF MIS-ASSUMED
	/// WILL CAUSE CLIENT RECIPE->SERVER RECIPE->CLIENT RECIPE DESYNC OF THE UPDATING CLIENT
	/// </summary>
	[ProtoContract]
	public class AisleSync
	{
		/// <summary>
		/// UNIQUE BETWEEN RECIPE AISLES. USER AISLES MAY OVERLAP
		/// </summary>
		[ProtoMember(1)]
		public int? ServerId { get; set; }


		/// <summary>
		/// UNIQUE BETWEEN RECIPE AISLES. USER AISLES MAY OVERLAP
		/// </summary>
		[ProtoMember(2)]
		public int? ClientId { get; set; }

		[ProtoMember(3)]
		public string Title { get; set; }

		[ProtoMember(4)]
		public int DisplayOrder { get; set; }

		[ProtoMember(5)]
		public List<int> Groups { get; set; }

		[ProtoMember(6)]
		public DateTime LastModified { get; set; }

		[ProtoMember(7)]
		public bool Deleted { get; set; }

		public AisleSync()
		{
			this.Groups = new List<int>();
		}
	}
}
