using SQLite;

namespace Tornelio.Data
{
	// Client side representation of the many to many relationship between items and
	// predefined groups. 
	public class ShoppingListAisleItem
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int AisleId { get; set; }
		public int GroupId { get; set; }
		public int DisplayOrder { get; set; }
	}
}
