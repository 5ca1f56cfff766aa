using System;
using SQLite;

namespace Tornelio.Data
{
	// Client side representation of initially hardcoded lists of similar 
	// ingredients (ie. {sour cream, spreadable cream cheese, half and half}) are dairy
	// sources. 
	public class ShoppingListGroup
	{
		[PrimaryKey]
		public int Id { get; set; }
		public string Title { get; set; }
		public DateTime LastModified { get; set; }
		
		public override string ToString()
		{
			return Title;
		}
	}
}
