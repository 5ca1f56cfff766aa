/*
 * One section of a merged shopping list, tied to a group or an aisle, holds its items both as a
 * list and as an integer-keyed dictionary; RemoveItem clears an item from both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tornelio.Data
{
	public class MergedShoppingListGroup
	{
		public ShoppingListGroup Group { get; set; }

		public ShoppingListAisle Aisle { get; set; }

		public string Title
		{
			get
			{
				// A set Group wins even if its Title is null.
				if (Group != null)
				{
					return Group.Title;
				} 
				if (Aisle != null && Aisle.Title != null)
				{
					return Aisle.Title;
				}

				return "Ungrouped";
			}
		}

		public Dictionary<int, MergedShoppingListItem> ItemsByIngredient { get; private set; }

		public List<MergedShoppingListItem> Items { get; private set; }

		public MergedShoppingListGroup()
		{
			Items = new List<MergedShoppingListItem>();
			ItemsByIngredient = new Dictionary<int, MergedShoppingListItem>();
		}

		public MergedShoppingListGroup(ShoppingListGroup group) : this()
		{
			Group = group;
		}

		public MergedShoppingListGroup(ShoppingListAisle aisle) : this()
		{
			Aisle = aisle;
		}

		public void RemoveItem(MergedShoppingListItem item)
		{
			if (Items.Contains(item))
			{
				Items.Remove(item);
			}

			// The key is found by value and removed only after the loop, because removing while
			// enumerating Keys would throw; only the first matching key is removed.
			int? keyToDelete = null;
			foreach (var k in ItemsByIngredient.Keys)
			{
				if (ItemsByIngredient[k] == item)
				{
					keyToDelete = k;
					break;
				}
			}

			if (keyToDelete.HasValue)
			{
				ItemsByIngredient.Remove(keyToDelete.Value);
			}
		}
	}
}
