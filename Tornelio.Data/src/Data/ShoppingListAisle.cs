/*
 * Stores a shopping aisle row, and loads the groups placed in it by joining groups to aisle items
 * ordered by item display order.
 */
using System;
using System.Linq;
using SQLite;
using System.Collections.Generic;

namespace Tornelio.Data
{
	// Client side grouping of similar ingredients.
	public class ShoppingListAisle
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int RemoteId { get; set; }
		public int DisplayOrder { get; set; }
		public string Title { get; set; }
		public DateTime LastModified { get; set; }
		
		public List<ShoppingListGroup> Groups
		{
			get
			{						
				// The query runs under a lock on the shared data context, as the other lookups
				// here do.
				lock (RecipeDataContext.Instance)
				{
					// AisleId is matched against RemoteId, not the local Id.
					string Query = string.Format("SELECT g.* FROM ShoppingListGroup g JOIN ShoppingListAisleItem i ON i.GroupId = g.Id WHERE i.AisleId = {0} ORDER BY i.DisplayOrder", RemoteId);
	                return RecipeDataContext.Instance.Query<ShoppingListGroup>(Query).ToList();
				}
			}
		}
		
		public override string ToString()
		{
			return Title;
		}
	}
}
