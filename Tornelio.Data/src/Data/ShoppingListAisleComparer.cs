using System.Collections.Generic;

namespace Tornelio.Data
{
	/// <summary>
	/// Aisles are read afresh by each query, so they are the same aisle when their ids are.
	/// </summary>
	public class ShoppingListAisleComparer : IEqualityComparer<ShoppingListAisle>
	{
		public bool Equals(ShoppingListAisle x, ShoppingListAisle y)
		{
			return x.Id == y.Id;
		}

		public int GetHashCode(ShoppingListAisle obj)
		{
			return obj.Id;
		}
	}
}
