using System.Collections.Generic;
using Tornelio.Data;

namespace Tornelio.Shared
{
	/// <summary>
	/// Data for loading a shopping list
	/// </summary>
	public class ShoppingLoadingData
	{
		/// <summary>
		/// Recipe IDs involved in the shopping list
		/// </summary>
		public List<int> RecipeIds { get; set; }
		/// <summary>
		/// Items associated with given recipes (collated by recipe)
		/// </summary>
		public Dictionary<int, List<ShoppingListItem>> ItemsByRecipeIds { get; set; }
		/// <summary>
		/// Items in a merged shopping list (collated by aisle)
		/// </summary>
		public List<MergedShoppingListGroup> ItemsByAisle { get; set; }
		/// <summary>
		/// Items associated with given recipes
		/// </summary>
		public List<ShoppingListItem> UnsortedItems { get; set; }
		/// <summary>
		/// Items that are not associated with any recipes
		/// </summary>
		public List<ShoppingListItem> NonRecipeItems { get; set; }
	}
}
