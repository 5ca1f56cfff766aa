using ProtoBuf;

namespace Tornelio.Api.Cooking
{
	/// <summary>
	/// Any of the inner items are nullable, though it is expected that one of the inner items will be provided.
	/// </summary>
	[ProtoContract]
	public class CookingRequestItem
	{
		[ProtoMember(1)]
		public int? ItemServerId { get; set; }
		
		[ProtoMember(2)]
		public int? RecipeServerId { get; set; }
		
		[ProtoMember(3)]
		public int? MenuServerId { get; set; }
		
		[ProtoMember(4)]
		public int? CookingScheduleServerId { get; set; }

		[ProtoMember(5)]
		public string Title { get; set; }
		
		[ProtoMember(6)]
		public string Multiplier { get; set; }
	}
}
