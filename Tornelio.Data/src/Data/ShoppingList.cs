using System;
using SQLite;

namespace Tornelio.Data
{
	public class ShoppingList
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int RemoteId { get; set; }
		public DateTime CreatedUTC { get; set; }
		
		// This value is sent back to the server when getting a delta of changes for a
		// given shopping list to only return changes since the synchronization token
		// was issued. 
		public string SynchronizationToken { get; set; }
	}
}
