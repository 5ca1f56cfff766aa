/*
 * Manages the current shopping list in the local SQLite store. It picks the current list, counts
 * and loads its items with their parser ingredient and group data, sorts those items into aisles
 * and groups, builds merged display groups, and adds or removes recipe ingredients. The current
 * list is the one with the latest CreatedUTC, and most queries limit themselves to it. Items
 * loaded with parser fields (from GetShoppingListItemsForAnalysis or FillParserValues) go through
 * GetMergedShoppingList, which calls the grouping helpers and reloads the static
 * MergedShoppingListItem.CachedIngredients. Most database access is serialized by locking
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tornelio.Shared;
using System.Linq;

namespace Tornelio.Data
{
	public partial class RecipeDataContext
	{
		#region Shopping

		/// <summary>
		/// Removes all shopping lists and their items except the current one.
		/// </summary>
		public void CleanupShoppingList()
		{
			// Fetched before taking the lock; if no list exists yet this inserts one, so the
			// deletes below always have an Id to keep.
			var current = CurrentShoppingList();
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				// Removes every list row but the current one; the second statement then drops
				// items that pointed at any other list, including items of lists already gone.
				c.CommandText = "DELETE FROM ShoppingList WHERE Id != " + current.Id;
				c.ExecuteNonQuery();
				c.CommandText = "DELETE FROM ShoppingListItem WHERE ShoppingListClientId != " + current.Id;
				c.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Starts a new, empty shopping list.
		/// </summary>
		public void ClearShoppingList()
		{
			lock (Instance)
			{
				// A list stamped with UtcNow sorts after any existing list, so CurrentShoppingList
				// returns this one from now on. Items of the older lists stay in the table until
				// CleanupShoppingList runs.
				var list = new ShoppingList();
				list.CreatedUTC = DateTime.UtcNow;
				Insert(list);
			}
			// The event is raised outside the lock with an empty modification list, which
			// subscribers get as a signal to reload rather than as a set of changes.
			if (ShoppingListItemsModified != null)
			{
				ShoppingListItemsModified(new List<DatabaseModification<ShoppingListItem>>());
			}
		}

		/// <summary>
		/// Does no database work; it only raises ShoppingListItemsModified with an empty list, the
		/// same notice ClearShoppingList gives.
		/// </summary>
		public void NewShoppingListCreated()
		{
			if (ShoppingListItemsModified != null)
			{
				ShoppingListItemsModified(new List<DatabaseModification<ShoppingListItem>>());
			}
		}

		public ShoppingListItem GetShoppingListItemByRemoteId(int remoteId)
		{
			lock (Instance)
			{
				// SingleOrDefault returns null when no item has this remote id and throws if more
				// than one does.
				return
					this.Table<ShoppingListItem>().Where(i => i.RemoteId == remoteId).SingleOrDefault();
			}
		}

		/// <summary>
		/// Gets the most recently created shopping list, creating one if none exists.
		/// </summary>
		/// <returns>The current shopping list.</returns>
		public ShoppingList CurrentShoppingList()
		{
			lock (Instance)
			{
				// Newest CreatedUTC wins, and Id breaks ties, so two lists created in the same
				// tick resolve to the later insert.
				var list = this.Table<ShoppingList>().OrderByDescending(l => l.CreatedUTC).ThenByDescending(l => l.Id).Take(1).SingleOrDefault();
				if (list == null)
				{
					list = new ShoppingList();
					// The placeholder gets the earliest possible timestamp, so any list later
					// created with a real time sorts ahead of it.
					list.CreatedUTC = DateTime.MinValue.ToUniversalTime();
					Insert(list);
				}
				return list;
			}
		}

		/// <summary>
		/// Check to see if the shopping list is empty.
		/// </summary>
		/// <returns>The item count.</returns>
		public int ShoppingListItemCount()
		{
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				// The subquery picks the list with the latest CreatedUTC. It creates nothing, so
				// with no list the count is 0, and locally deleted items are never counted.
				c.CommandText = "SELECT COUNT(Id) FROM ShoppingListItem WHERE DeletedLocally = 0 AND ShoppingListClientId IN ( SELECT Id FROM ShoppingList ORDER BY CreatedUTC DESC Limit 1 )";
				return c.ExecuteScalar<int>();
			}
		}

		/// <summary>
		/// Returns the number items that haven't been marked as complete.
		/// </summary>
		/// <returns>The item count that are not complete.</returns>
		public int ShoppingListItemUncheckedCount()
		{
			lock (Instance)
			{
				var c = new SQLite.SQLiteCommand(this);
				// Same scope as ShoppingListItemCount, with checked items (Complete = 1) also
				// excluded.
				c.CommandText = "SELECT COUNT(Id) FROM ShoppingListItem WHERE Complete = 0 AND DeletedLocally = 0 AND ShoppingListClientId IN ( SELECT Id FROM ShoppingList ORDER BY CreatedUTC DESC Limit 1 )";
				return c.ExecuteScalar<int>();
			}
		}

		public List<ShoppingListItem> GetShoppingListItemsForAnalysis()
		{
			lock (Instance)
			{
				// Only logs each list's id and creation time to the console; it has no effect on
				// the result.
				foreach (var l in Table<ShoppingList>().OrderByDescending(l => l.CreatedUTC))
				{
					Console.WriteLine("list, id: {0}, created: {1}", l.Id, l.CreatedUTC.ToString());
				}

				// Loads items with no manual override (both manual ids are -1). Parser ids come
				// from following the linked Ingredient to its measurement, variation, parser
				// ingredient and group. The aliases map those columns onto ShoppingListItem
				// properties by name. Outer joins keep items that have no ingredient or no match.
				var query = @"SELECT sli.*, pm.Id AS ParserMeasurementId, pv.Id AS ParserIngredientVariationId, pi.Id AS ParserIngredientId, slg.Id AS ShoppingListGroupId FROM ShoppingListItem sli
								LEFT OUTER JOIN Ingredient i ON i.Id = sli.IngredientClientId
								LEFT OUTER JOIN ParserMeasurement pm ON pm.Id = i.ParserMeasurementId
								LEFT OUTER JOIN ParserIngredientVariation pv ON pv.Id = i.ParserIngredientVariationId
								LEFT OUTER JOIN ParserIngredient pi ON pv.ParserIngredientId = pi.Id
								LEFT OUTER JOIN ShoppingListGroup slg ON pi.ShoppingListGroupId = slg.Id WHERE sli.DeletedLocally = 0 AND sli.ManualParserMeasurementId == -1 AND ManualParserIngredientVariationId == -1  AND sli.ShoppingListClientId IN ( SELECT Id FROM ShoppingList ORDER BY CreatedUTC DESC Limit 1 )";
				var shoppingItems = Query<ShoppingListItem>(query).ToList();

				// Loads items that have a manual override. The manual ids are used directly as the
				// parser ids, and the group is found through the manual variation. The WHERE
				// clauses of the two queries are complementary, so no item is returned twice.
				query = @"SELECT sli.*, sli.ManualParserMeasurementId AS ParserMeasurementId, sli.ManualParserIngredientVariationId AS ParserIngredientVariationId, pi.Id AS ParserIngredientId, slg.Id AS ShoppingListGroupId FROM ShoppingListItem sli
								LEFT OUTER JOIN ParserIngredientVariation pv ON pv.Id = sli.ManualParserIngredientVariationId
								LEFT OUTER JOIN ParserIngredient pi ON pv.ParserIngredientId = pi.Id
								LEFT OUTER JOIN ShoppingListGroup slg ON pi.ShoppingListGroupId = slg.Id WHERE sli.DeletedLocally = 0 AND ( sli.ManualParserMeasurementId != -1 OR ManualParserIngredientVariationId != -1 ) AND sli.ShoppingListClientId IN ( SELECT Id FROM ShoppingList ORDER BY CreatedUTC DESC Limit 1 )";
				shoppingItems.AddRange(Query<ShoppingListItem>(query).ToList());

				return shoppingItems;
			}
		}

		/// <summary>
		/// Sets the parser values for a shopping list item by looking
		/// up using the referred ingedient, or using the manual fields.
		/// </summary>
		/// <param name="item">Item.</param>
		public void FillParserValues(ShoppingListItem item)
		{
			lock (Instance)
			{
				// The manual variation runs first. If the item also links to an ingredient that
				// has a variation, the block below overwrites the ingredient and group set here.
				var iv = Table<ParserIngredientVariation>().SingleOrDefault(v => v.Id == item.ManualParserIngredientVariationId);
				if (iv != null)
				{
					if (iv.ParserIngredientId > 0)
					{
						var ingredient = iv.ParserIngredient;
						item.ParserIngredientId = ingredient.Id;
						item.ShoppingListGroupId = ingredient.ShoppingListGroupId;
					}
				}
				// Example: an item linked to ingredient 5, whose variation is 12, takes its parser
				// ingredient, group and variation from 12. The measurement is copied only when the
				// ingredient has one, so a missing measurement leaves the earlier value in place.
				if (item.IngredientClientId > 0)
				{
					var ing = item.Ingredient;
					if (ing.ParserIngredientVariationId > 0)
					{
						var ingredient = ing.ParserIngredientVariation.ParserIngredient;
						item.ParserIngredientId = ingredient.Id;
						item.ShoppingListGroupId = ingredient.ShoppingListGroupId;
						item.ParserIngredientVariationId = ing.ParserIngredientVariationId;
						if (ing.ParserMeasurementId > 0)
						{
							item.ParserMeasurementId = ing.ParserMeasurementId;
						}
					}
				}
				else
				{
					// Items with no linked ingredient use their manual ids as the parser ids, even
					// when those are -1.
					item.ParserIngredientVariationId = item.ManualParserIngredientVariationId;
					item.ParserMeasurementId = item.ManualParserMeasurementId;
				}
			}
		}

		/// <summary>
		/// Sorts items into three buckets: group id to items, ungrouped items, and the distinct
		/// parser ingredient ids seen. An explicit GroupId on the item wins over its detected
		/// ShoppingListGroupId, and both share one key space. When the current list has no items in
		/// the database, all three outputs are null rather than empty.
		/// </summary>
		private void GetGroupedShoppingListForUser(List<ShoppingListItem> items, out Dictionary<int, List<ShoppingListItem>> groupedItems, out List<ShoppingListItem> ungroupedItems, out List<int> ingredientsToCache)
		{
			// The check uses the database count for the current list, not items.Count, so a
			// non-empty items argument still yields nulls when the stored list is empty.
			if (ShoppingListItemCount() > 0)
			{
				groupedItems = new Dictionary<int, List<ShoppingListItem>>();
				ungroupedItems = new List<ShoppingListItem>();
				ingredientsToCache = new List<int>();
				foreach (var item in items)
				{
					if (item.GroupId != -1)
					{
						if (!groupedItems.ContainsKey(item.GroupId))
						{
							groupedItems.Add(item.GroupId, new List<ShoppingListItem>());
						}
						groupedItems[item.GroupId].Add(item);
					}
					else if (item.IngredientClientId == -1)
					{
						// A manual item is grouped only if it has both a manual variation and a
						// parser ingredient; any other item without a linked ingredient is
						// ungrouped.
						if (item.ManualParserIngredientVariationId != -1 && item.ParserIngredientId != -1)
						{
							//determine if it has a group for a parser ingredient
							if (!ingredientsToCache.Contains(item.ParserIngredientId))
							{
								ingredientsToCache.Add(item.ParserIngredientId);
							}
							// A ShoppingListGroupId of 0 means the parser ingredient has no group.
							// Its id is still kept for caching, but the item goes to the ungrouped
							// list.
							if (item.ShoppingListGroupId == 0)
							{
								ungroupedItems.Add(item);
							}
							else
							{
								if (!groupedItems.ContainsKey(item.ShoppingListGroupId))
								{
									groupedItems.Add(item.ShoppingListGroupId, new List<ShoppingListItem>());
								}
								groupedItems[item.ShoppingListGroupId].Add(item);
							}
						}
						else
						{
							ungroupedItems.Add(item);
						}
					}
					else
					{
						// For an item linked to an ingredient, a ParserIngredientId of 0 means no
						// parser ingredient was resolved, so the item is neither cached nor
						// grouped.
						if (item.ParserIngredientId == 0)
						{
							ungroupedItems.Add(item);
						}
						else
						{
							if (!ingredientsToCache.Contains(item.ParserIngredientId))
							{
								ingredientsToCache.Add(item.ParserIngredientId);
							}
							if (item.ShoppingListGroupId == 0)
							{
								ungroupedItems.Add(item);
							}
							else
							{
								if (!groupedItems.ContainsKey(item.ShoppingListGroupId))
								{
									groupedItems.Add(item.ShoppingListGroupId, new List<ShoppingListItem>());
								}
								groupedItems[item.ShoppingListGroupId].Add(item);
							}
						}
					}
				}
			}
			else
			{
				groupedItems = null;
				ungroupedItems = null;
				ingredientsToCache = null;
			}
		}

		/// <summary>
		/// Builds on the three-way split and moves items into user-defined aisles in four passes.
		/// First, whole groups are assigned to aisles. Then items whose own AisleClientId points to
		/// a different aisle are moved there. Then items from auto-detected groups with an aisle
		/// are moved, and finally ungrouped items with an aisle. If the split returned nulls,
		/// userGroupedItems is empty and the other outputs stay null.
		/// </summary>
		private void GetGroupedShoppingListForUser(List<ShoppingListItem> items, out Dictionary<ShoppingListAisle, List<ShoppingListItem>> userGroupedItems, out Dictionary<int, List<ShoppingListItem>> groupedItems, out List<ShoppingListItem> ungroupedItems, out List<int> ingredientsToCache)
		{
			userGroupedItems = new Dictionary<ShoppingListAisle, List<ShoppingListItem>>(new ShoppingListAisleComparer());
			groupedItems = null;
			ungroupedItems = null;
			ingredientsToCache = null;
			GetGroupedShoppingListForUser(items, out groupedItems, out ungroupedItems, out ingredientsToCache);
			if (groupedItems != null && ungroupedItems != null)
			{
				// Aisles are visited in DisplayOrder. Removing a group from groupedItems after its
				// first match means a group listed under two aisles lands only in the earlier one.
				foreach (var a in Table<ShoppingListAisle>().OrderBy(a => a.DisplayOrder).ToList())
				{
					foreach (var g in a.Groups)
					{
						if (groupedItems.ContainsKey(g.Id))
						{
							//found a user grouped item
							if (!userGroupedItems.ContainsKey(a))
							{
								userGroupedItems.Add(a, new List<ShoppingListItem>());
							}
							userGroupedItems[a].AddRange(groupedItems[g.Id]);
							groupedItems.Remove(g.Id);
						}
					}
				}

				// Moves are collected in remove and add and applied after the loop, because the
				// dictionary being enumerated cannot be changed in the loop.
				Dictionary<ShoppingListAisle, List<ShoppingListItem>> remove = new Dictionary<ShoppingListAisle, List<ShoppingListItem>>();
				Dictionary<ShoppingListAisle, List<ShoppingListItem>> add = new Dictionary<ShoppingListAisle, List<ShoppingListItem>>();
				foreach (var a in userGroupedItems.Keys)
				{
					foreach (var i in userGroupedItems[a])
					{
						//check to see if the item aisle doesn't equal the grouped aisle
						if (i.AisleClientId != -1 && i.AisleClientId != a.Id)
						{
							var aisle = i.ShoppingListAisle;
							// An item whose aisle reference no longer resolves stays in its
							// current aisle.
							if (aisle == null)
								continue;
							if (!remove.ContainsKey(a))
							{
								remove.Add(a, new List<ShoppingListItem>());
							}
							remove[a].Add(i);
							//item has a reference a different aisle, so move it there, and if that aisle doesn't exist as a grouped aisle, add it
							if (!userGroupedItems.ContainsKey(aisle))
							{
								if (!add.ContainsKey(aisle))
								{
									add.Add(aisle, new List<ShoppingListItem>());
								}
								add[aisle].Add(i);
							}
							else
							{
								// The target aisle already has a bucket, so the item is appended
								// to that list directly. Only the dictionary must not change
								// during enumeration; its lists may.
								userGroupedItems[aisle].Add(i);
							}
						}
					}
				}
				foreach (var a in add.Keys)
				{
					if (userGroupedItems.ContainsKey(a))
					{
						userGroupedItems[a].AddRange(add[a]);
					}
					else
					{
						userGroupedItems.Add(a, add[a]);
					}
				}
				//remove all groupings mathing their reference
				foreach (var a in remove.Keys)
				{
					foreach (var i in remove[a])
					{
						userGroupedItems[a].Remove(i);
						// An aisle emptied by the moves is dropped, so no empty aisle group is
						// returned.
						if (userGroupedItems[a].Count == 0)
							userGroupedItems.Remove(a);
					}
				}

				//check auto detected groups
				Dictionary<int, List<ShoppingListItem>> removeDetect = new Dictionary<int, List<ShoppingListItem>>();
				foreach (var group in groupedItems.Keys)
				{
					foreach (var i in groupedItems[group])
					{
						// Any aisle reference on an auto-detected item overrides its group. Unlike
						// the user aisle pass, a bucket for that aisle may be created here.
						if (i.AisleClientId != -1)
						{
							var aisle = i.ShoppingListAisle;
							if (aisle == null)
								continue;
							if (!removeDetect.ContainsKey(group))
							{
								removeDetect.Add(group, new List<ShoppingListItem>());
							}
							removeDetect[group].Add(i);
							//item has reference to a grouped aisle, so move it there - can be new aisle here
							if (!userGroupedItems.ContainsKey(aisle))
							{
								userGroupedItems.Add(aisle, new List<ShoppingListItem>());
							}
							userGroupedItems[aisle].Add(i);
						}
					}
				}
				//remove all groupings mathing their reference
				foreach (var group in removeDetect.Keys)
				{
					foreach (var i in removeDetect[group])
					{
						groupedItems[group].Remove(i);
						// A detected group emptied this way is removed, so it is neither looked up
						// nor turned into an empty merged group later.
						if (groupedItems[group].Count == 0)
							groupedItems.Remove(group);
					}
				}

				// Items are collected first and removed from ungroupedItems afterwards, because
				// the Where clause is still enumerating that list.
				var newUngrouped = new List<ShoppingListItem>();
				//check ungrouped - add and delete from userGrouped and remove them
				foreach (var ug in ungroupedItems.Where(i => i.AisleClientId != -1))
				{
					if (ug.ShoppingListAisle == null)
						continue;
					if (!userGroupedItems.ContainsKey(ug.ShoppingListAisle))
					{
						userGroupedItems.Add(ug.ShoppingListAisle, new List<ShoppingListItem>());
					}
					userGroupedItems[ug.ShoppingListAisle].Add(ug);
					newUngrouped.Add(ug);
				}

				//delete them
				foreach (var ug in newUngrouped)
				{
					ungroupedItems.Remove(ug);
				}
			}
		}

		/// <summary>
		/// Returns the groups whose Id is among ids, ordered by Title. The ids are joined with
		/// commas into the IN clause.
		/// </summary>
		public List<ShoppingListGroup> GetShoppingListGroups(List<int> ids)
		{
			lock (Instance)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("SELECT * FROM ShoppingListGroup WHERE Id IN (");
				for (int i = 0; i < ids.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(ids[i]);
				}
				sb.Append(") ORDER BY Title");

				return Query<ShoppingListGroup>(sb.ToString()).ToList();
			}
		}

		public ShoppingListAisle GetShoppingListAisleForGroup(ShoppingListGroup grp)
		{
			lock (Instance)
			{
				// The aisle link uses the aisle's RemoteId but the group's local Id.
				// SingleOrDefault returns null when the group is in no aisle and throws if it is
				// in several.
				var query = string.Format("SELECT a.* FROM ShoppingListAisle a, ShoppingListAisleItem ai WHERE ai.AisleId = a.RemoteId AND ai.GroupId = {0}", grp.Id);
				return Query<ShoppingListAisle>(query).SingleOrDefault();
			}
		}

		public List<ShoppingListAisle> GetShoppingListAisles()
		{
			lock (Instance)
			{
				return
					Table<ShoppingListAisle>().OrderBy(a => a.DisplayOrder).ToList();
			}
		}

		public List<ShoppingListGroup> GetUnassignedShoppingListGroups()
		{
			lock (Instance)
			{
				// Groups that appear in no aisle mapping, sorted by Title in memory after the
				// query.
				var query = "SELECT g.* FROM ShoppingListGroup g WHERE g.Id NOT IN ( SELECT GroupId FROM ShoppingListAisleItem )";
				return
					Query<ShoppingListGroup>(query).OrderBy(g => g.Title).ToList();
			}
		}

		public List<ParserMeasurement> GetParserMeasurements(List<int> ids)
		{
			lock (Instance)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("SELECT * FROM ParserMeasurement WHERE Id IN (");
				for (int i = 0; i < ids.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(ids[i]);
				}
				// Larger sizes come first, because the order is SizeOrder descending.
				sb.Append(") ORDER BY SizeOrder DESC");
				return Query<ParserMeasurement>(sb.ToString()).ToList();
			}
		}

		public Dictionary<int, ParserIngredient> GetParserIngredients(List<int> ids)
		{
			lock (Instance)
			{
				var retVal = new Dictionary<int, ParserIngredient>();
				StringBuilder sb = new StringBuilder();
				sb.Append("SELECT * FROM ParserIngredient WHERE Id IN (");
				for (int i = 0; i < ids.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(ids[i]);
				}
				sb.Append(")");
				// Keyed by Id; if the same id appears twice, the first row is kept.
				foreach (var pi in Query<ParserIngredient>(sb.ToString()))
				{
					if (!retVal.ContainsKey(pi.Id))
					{
						retVal.Add(pi.Id, pi);
					}
				}
				return retVal;
			}
		}

		/// <summary>
		/// Wraps the other overload and adds a final group, built with the parameterless
		/// constructor, for items that fit no aisle or group. It merges by ingredient the same way
		/// AddShoppingItemToMergedGroup does, but does not sort that group by DisplayOrder.
		/// </summary>
		public List<MergedShoppingListGroup> GetMergedShoppingList(List<ShoppingListItem> items)
		{
			List<ShoppingListItem> ungrouped = null;
			var merged = GetMergedShoppingList(items, out ungrouped);
			if (ungrouped != null && ungrouped.Count > 0)
			{
				var grp = new MergedShoppingListGroup();
				foreach (var item in ungrouped)
				{
					if (item.ParserIngredientVariationId > 0)
					{
						if (grp.ItemsByIngredient.ContainsKey(item.ParserIngredientId))
						{
							grp.ItemsByIngredient[item.ParserIngredientId].AddItem(item);
						}
						else
						{
							var mergedItem = new MergedShoppingListItem(item);
							grp.ItemsByIngredient.Add(item.ParserIngredientId, mergedItem);
							grp.Items.Add(mergedItem);
						}
					}
					else
					{
						grp.Items.Add(new MergedShoppingListItem(item));
					}
				}
				merged.Add(grp);
			}
			return merged;
		}

		/// <summary>
		/// Returns aisle groups first, ordered by aisle DisplayOrder, then detected groups in the
		/// Title order from GetShoppingListGroups. Items left unplaced go out through ungrouped.
		/// With no items, the list is empty and the ingredient cache is reset to empty.
		/// </summary>
		public List<MergedShoppingListGroup> GetMergedShoppingList(List<ShoppingListItem> items, out List<ShoppingListItem> ungrouped)
		{
			lock (Instance)
			{
				var retVal = new List<MergedShoppingListGroup>();
				ungrouped = new List<ShoppingListItem>();

				if (items.Count > 0)
				{
					Dictionary<ShoppingListAisle, List<ShoppingListItem>> groupedByAisle = null;
					Dictionary<int, List<ShoppingListItem>> grouped = null;
					List<int> ingredientsToCache = null;
					// The ungrouped list created above is replaced by the one from the grouping,
					// which is null when the stored list has no items.
					GetGroupedShoppingListForUser(items, out groupedByAisle, out grouped, out ungrouped, out ingredientsToCache);

					var cachedIngredients = GetParserIngredients(ingredientsToCache);
					// The cache is static and shared by every MergedShoppingListItem, and it is
					// filled before any merged item is built here. ResetIngredientCache replaces
					// it the same way.
					MergedShoppingListItem.CachedIngredients = cachedIngredients;
					foreach (var a in groupedByAisle.Keys.OrderBy(a => a.DisplayOrder))
					{
						var grp = new MergedShoppingListGroup(a);
						foreach (var i in groupedByAisle[a])
						{
							AddShoppingItemToMergedGroup(i, grp);
						}
						retVal.Add(grp);
					}

					foreach (var g in GetShoppingListGroups(grouped.Keys.ToList()))
					{
						var grp = new MergedShoppingListGroup(g);
						foreach (var i in grouped[g.Id])
						{
							AddShoppingItemToMergedGroup(i, grp);
						}
						retVal.Add(grp);
					}

					foreach (var grp in retVal)
					{
						// Sorts each group by DisplayOrder. Because List.Sort is not stable, items
						// with equal DisplayOrder may come out in any order, as when two recipes
						// both start at 0.
						grp.Items.Sort(delegate (MergedShoppingListItem x, MergedShoppingListItem y)
						{
							return x.DisplayOrder.CompareTo(y.DisplayOrder);
						});
					}
				}
				else
				{
					MergedShoppingListItem.CachedIngredients = new Dictionary<int, ParserIngredient>();
				}

				return retVal;
			}
		}

		/// <summary>
		/// Items with a parser variation merge into one entry per ParserIngredientId. Example: two
		/// items for ingredient 7 become one merged item holding both. Items without a variation
		/// are always added as separate entries. The key is the ingredient, not the variation.
		/// </summary>
		public void AddShoppingItemToMergedGroup(ShoppingListItem item, MergedShoppingListGroup grp)
		{
			if (item.ParserIngredientVariationId > 0)
			{
				if (grp.ItemsByIngredient.ContainsKey(item.ParserIngredientId))
				{
					grp.ItemsByIngredient[item.ParserIngredientId].AddItem(item);
				}
				else
				{
					var mergedItem = new MergedShoppingListItem(item);
					grp.ItemsByIngredient.Add(item.ParserIngredientId, mergedItem);
					grp.Items.Add(mergedItem);
				}
			}
			else
			{
				grp.Items.Add(new MergedShoppingListItem(item));
			}

		}

		/// <summary>
		/// Resets the ingredient cache used in the merged shopping
		/// groups. Basically, called when the grouping of items has
		/// been modified.
		/// </summary>
		/// <param name="groups">List of merged shopping list groups to update.</param>
		public void ResetIngredientCache(List<MergedShoppingListGroup> groups)
		{
			// Collects the distinct ingredient ids that still key merged items across all groups,
			// then reloads the shared static cache from the database for just those.
			var ingredientsToCache = new List<int>();
			foreach (var grp in groups)
			{
				foreach (var eingid in grp.ItemsByIngredient.Keys)
				{
					if (!ingredientsToCache.Contains(eingid))
					{
						ingredientsToCache.Add(eingid);
					}
				}
			}
			MergedShoppingListItem.CachedIngredients = GetParserIngredients(ingredientsToCache);
		}

		public List<int> GetShoppingListRecipeIds()
		{
			lock (Instance)
			{
				var list = CurrentShoppingList();
				// Pull all recipe items by recipe id
				return
					this.Table<ShoppingListItem>().Where(i => i.RecipeClientId != -1 && i.DeletedLocally == false && i.ShoppingListClientId == list.Id).Select(i => i.RecipeClientId).Distinct().ToList();
			}
		}

		public List<Recipe> GetRecipesByIds(List<int> ids)
		{
			lock (Instance)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < ids.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(ids[i]);
				}
				// Looks recipes up by local Id, not by RemoteId.
				var query = string.Format("SELECT * FROM Recipe WHERE Id IN ({0})", sb.ToString());
				return Query<Recipe>(query).ToList();
			}
		}

		public List<ShoppingListItem> GetNonRecipeShoppingListItems(List<ShoppingListItem> items)
		{
			lock (Instance)
			{
				var list = CurrentShoppingList();
				// Filters the given items in memory; the only database call is resolving the
				// current list.
				return items.Where(i => i.RecipeClientId == -1 && i.ShoppingListClientId == list.Id).ToList();
			}
		}

		public Dictionary<int, List<ShoppingListItem>> GetShoppingListGroupedByRecipe(List<ShoppingListItem> items)
		{
			lock (Instance)
			{
				// Items from no recipe are grouped together under key -1. Each bucket is then
				// sorted by DisplayOrder.
				var retVal = new Dictionary<int, List<ShoppingListItem>>();
				foreach (var item in items)
				{
					if (!retVal.ContainsKey(item.RecipeClientId))
					{
						retVal.Add(item.RecipeClientId, new List<ShoppingListItem>());
					}
					retVal[item.RecipeClientId].Add(item);
				}

				foreach (var k in retVal.Keys)
				{
					retVal[k].Sort(delegate (ShoppingListItem x, ShoppingListItem y)
					{
						return x.DisplayOrder.CompareTo(y.DisplayOrder);
					});
				}

				return retVal;
			}
		}

		/// <summary>
		/// Add a recipe's ingredients to the shopping list.
		/// </summary>
		/// <param name="r">Recipe to add</param>
		public bool AddRecipeToShoppingList(Recipe r, string multiplier, bool batch)
		{
			// Returns false and changes nothing when the recipe already has non-deleted items in
			// the current list.
			bool retVal = false;
			lock (Instance)
			{
				// Check to see if this recipe was already added
				var list = CurrentShoppingList();
				if (Table<ShoppingListItem>().Count(i => i.RecipeClientId == r.Id && !i.DeletedLocally && i.ShoppingListClientId == list.Id) == 0)
				{
					// A nested call passes batch false, so the whole recipe tree is committed in
					// the caller's single batch.
					if (batch)
						BeginModificationBatch();

					var nestedRecipes = new List<int>();
					var itemsToAdd = new List<ShoppingListItem>();
					foreach (var ig in r.IngredientGroups)
					{
						// Order restarts in each ingredient group, so two groups of three get
						// orders 0,1,2,0,1,2. Skipped blank lines do not use up a number.
						var order = 0;
						foreach (var i in ig.Ingredients)
						{
							if (i.LinkedRecipeRemoteId > 0)
								nestedRecipes.Add(i.LinkedRecipeRemoteId);
							// Skip blank ingredients
							if (!String.IsNullOrEmpty(i.DisplayText.Trim()))
							{
								var item = new ShoppingListItem();
								item.DisplayOrder = order;
								item.IngredientClientId = i.Id;
								item.RecipeClientId = r.Id;
								item.Quantity = i.Quantity;
								item.Text = i.Text;
								item.ShoppingListClientId = list.Id;
								if(!string.IsNullOrEmpty(multiplier))
								{
									// When no multiplier is given, the item keeps the multiplier
									// it was constructed with.
									item.Multiplier = multiplier;
								}
								item.ModifiedLocally = true;
								itemsToAdd.Add(item);
								order++;
							}
						}
					}
					if (itemsToAdd.Count > 0)
						InsertAll(itemsToAdd);

					foreach (var nid in nestedRecipes)
					{
						// Linked recipes are looked up by remote id. Recipes not found locally, or
						// already on the list, are skipped, and each one added gets the same
						// multiplier.
						var nested = GetRecipeByRemoteId(nid);
						if (nested != null && Table<ShoppingListItem>().Count(i => i.RecipeClientId == nested.Id && !i.DeletedLocally && i.ShoppingListClientId == list.Id) == 0)
							AddRecipeToShoppingList(nested, multiplier, false);
					}

					if (batch)
						CommitModificationBatch();

					retVal = true;
				}
			}
			return retVal;
		}

		public bool AddRecipeToShoppingList(Recipe r, string multiplier)
		{
			return AddRecipeToShoppingList(r, multiplier, true);
		}

		public bool AddMenuToShoppingList(Menu m)
		{
			// Puts every menu recipe in one batch. Recipes already on the list are skipped by the
			// inner check, and the method returns true whatever is added.
			BeginModificationBatch();
			foreach (var mr in m.MenuRecipes)
			{
				AddRecipeToShoppingList(mr.Recipe, mr.Multiplier, false);
			}
			CommitModificationBatch();
			return true;
		}

		public void RemoveRecipeFromShoppingList(Recipe r)
		{
			lock (Instance)
			{
				// select for delete
				foreach (var i in Table<ShoppingListItem>().Where(i => i.RecipeClientId == r.Id))
				{
					// A soft delete: rows are flagged rather than removed, and this covers the
					// recipe's items in every list, not only the current one.
					i.DeletedLocally = true;
					i.ModifiedLocally = true;
					Update(i);
				}
			}
		}

		public List<ShoppingListAisle> GetShoppingListAislesForRemoteIds(List<int> remoteIds)
		{
			var retVal = new List<ShoppingListAisle>();
			// With no ids the query is skipped and an empty list is returned; the lock is held
			// only around the query itself.
			if (remoteIds.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < remoteIds.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(remoteIds[i]);
				}
				lock (Instance)
				{
					var query = string.Format("SELECT * FROM ShoppingListAisle WHERE RemoteId IN ({0})", sb.ToString());
					retVal.AddRange(Query<ShoppingListAisle>(query));
				}
			}
			return retVal;
		}

		public List<Ingredient> GetIngredientsForRemoteIds(List<int> remoteIds)
		{
			var retVal = new List<Ingredient>();
			// Same pattern as the aisle lookup: an empty input returns an empty list without
			// querying, and matching is on RemoteId.
			if (remoteIds.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < remoteIds.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(remoteIds[i]);
				}
				lock (Instance)
				{
					var query = string.Format("SELECT * FROM Ingredient WHERE RemoteId IN ({0})", sb.ToString());
					retVal.AddRange(Query<Ingredient>(query));
				}
			}
			return retVal;
		}

		public List<CookingSchedule> GetCookingSchedulesByIds(List<int> ids)
		{
			var retVal = new List<CookingSchedule>();
			// Matches on local Id. An empty ids list returns an empty result without a query.
			if (ids.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < ids.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(ids[i]);
				}
				lock (Instance)
				{
					var query = string.Format("SELECT * FROM CookingSchedule WHERE Id IN ({0})", sb.ToString());
					retVal.AddRange(Query<CookingSchedule>(query));
				}
			}
			return retVal;
		}

		public List<CookingSchedule> GetCookingSchedulesForRemoteIds(List<int> remoteIds)
		{
			var retVal = new List<CookingSchedule>();
			// Matches on RemoteId instead; an empty input again gives an empty list without
			// querying.
			if (remoteIds.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < remoteIds.Count; i++)
				{
					if (i > 0)
						sb.Append(",");
					sb.Append(remoteIds[i]);
				}
				lock (Instance)
				{
					var query = string.Format("SELECT * FROM CookingSchedule WHERE RemoteId IN ({0})", sb.ToString());
					retVal.AddRange(Query<CookingSchedule>(query));
				}
			}
			return retVal;
		}

		#endregion Shopping
	}
}
