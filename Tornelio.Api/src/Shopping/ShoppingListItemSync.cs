using System;
using ProtoBuf;

namespace Tornelio.Api.Shopping
{
	/// <summary>
	/// Returned and received data should be used to update client bundles to obtain client made changes.
	/// 
	/// RELY ONLY ON SERVERIDS, CLIENTIDS MAY LEAD TO UNEXPEXTED BEHAVIOR IF MIS-ASSUMED
	/// WILL CAUSE CLIENT RECIPE->SERVER RECIPE->CLIENT RECIPE DESYNC OF THE UPDATING CLIENT
	/// </summary>
	[ProtoContract]
	public class ShoppingListItemSync
	{
		[ProtoMember(1)]
		public int? ServerId { get; set; }
		[ProtoMember(2)]
		public int? ClientId { get; set; }
		[ProtoMember(3)]
		public int? RecipeServerId { get; set; }
		[ProtoMember(4)]
		public int? ScheduleServerId { get; set; }
		[ProtoMember(5)]
		public int? IngredientServerId { get; set; }
		[ProtoMember(6)]
		public int? AisleServerId { get; set; }
		[ProtoMember(7)]
		public int? GroupId { get; set; }
		[ProtoMember(8)]
		public int? ManualParserIngredientVariationId { get; set; }
		[ProtoMember(9)]
		public int? ManualParserMeasurementId { get; set; }

		[ProtoMember(10)]
		public string Multiplier { get; set; }
		[ProtoMember(11)]
		public string Multiplier2 { get; set; }

		[ProtoMember(12)]
		public string Quantity { get; set; }
		[ProtoMember(13)]
		public string Quantity2 { get; set; }

		[ProtoMember(14)]
		public string Text { get; set; }
		[ProtoMember(15)]
		public int DisplayOrder { get; set; }
		[ProtoMember(16)]
		public int MergedDisplayOrder { get; set; }
		[ProtoMember(17)]
		public bool Complete { get; set; }
		[ProtoMember(18)]
		public bool? Complete2 { get; set; }
		[ProtoMember(19)]
		public bool? BlockMerge { get; set; }

		[ProtoMember(20)]
		public DateTime? ServerCreated { get; set; }
		[ProtoMember(21)]
		public DateTime? ServerLastModified { get; set; }

		[ProtoMember(22)]
		public DateTime? ClientCreated { get; set; }
		[ProtoMember(23)]
		public DateTime? ClientLastModified { get; set; }

		/// <summary>
		/// SET BY SERVER TO TELL CLIENT TO DELETE THIS ITEM. 
		/// </summary>
		[ProtoMember(24)]
		public bool Delete { get; set; }
		/// <summary>
		/// SET BY SERVER TO TELL CLIENT THAT THIS ITEM WAS UPDATED OK.
		/// </summary>
		[ProtoMember(25)]
		public bool Success { get; set; }
	}
}
