/*
 * Drives an expandable shopping list that shows the same items either grouped by aisle, from a
 * list of merged groups, or grouped by recipe, from a dictionary keyed by recipe id whose group
 * order comes from the RecipeIds list. Mode chooses which source every group and child callback
 * reads, so both sources must stay in step when items are deleted. Two bool arrays hold, per
 * group, whether the section still has unfinished items; GenerateHeaders resizes them and has to
 * run whenever a group is added or removed. Row taps toggle completion through CheckItem, and the
 * edit icon raises ItemEdit with positions parsed from the view's tag.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;

using Tornelio.Shared;

namespace Tornelio.Data
{
	public class ShoppingListAdapter : BaseExpandableListAdapter
	{
		private Context _Context;
		public ShoppingListMode Mode { get; set; }
		public List<MergedShoppingListGroup> ItemsByAisle { get; private set; }
		public List<int> RecipeIds { get; private set; }
		public Dictionary<int, List<ShoppingListItem>> ItemsByRecipeId { get; private set; }

		/// <summary>
		/// Indexed by group position in each mode; true means the section still has an incomplete
		/// item and is drawn as open.
		/// </summary>
		private bool[] AislesExpanded { get; set; }
		private bool[] RecipesExpanded { get; set; }

		private int RowViewId { get; set; }
		private int RowCheckId { get; set; }
		private int RowTextId { get; set; }
		private int RowEditId { get; set; }
		private int HeaderViewId { get; set; }
		private int HeaderTextId { get; set; }
		private int HeaderBackgroundId { get; set; }
		private int HeaderBackgroundCompleteId { get; set; }


		public event ShoppingListItemEvent ItemEdit;
		public event ShoppingListGroupEvent GroupItemClicked;

		public ShoppingListAdapter(Context ctx, List<MergedShoppingListGroup> byAisle, Dictionary<int, List<ShoppingListItem>> byRecipe)
		{
			Mode = ShoppingListMode.ByAisle;
			_Context = ctx;
			// Resource ids are resolved by name at run time; GetIdentifier yields 0 for a missing
			// name.
			RowViewId = _Context.Resources.GetIdentifier("shoppinglistrow", "layout", _Context.PackageName);
			RowCheckId = _Context.Resources.GetIdentifier("shoppingItemCheck", "id", _Context.PackageName);
			RowTextId = _Context.Resources.GetIdentifier("shoppingItemText", "id", _Context.PackageName);
			RowEditId = _Context.Resources.GetIdentifier("shoppingItemEdit", "id", _Context.PackageName);
			HeaderViewId = _Context.Resources.GetIdentifier("shoppinglistrowheader", "layout", _Context.PackageName);
			HeaderTextId = _Context.Resources.GetIdentifier("shoppingHeaderTitle", "id", _Context.PackageName);
			HeaderBackgroundId = _Context.Resources.GetIdentifier("shoppingheader_back", "drawable", _Context.PackageName);
			HeaderBackgroundCompleteId = _Context.Resources.GetIdentifier("shoppingheadercomplete_back", "drawable", _Context.PackageName);

			UpdateData(byAisle, byRecipe);
		}

		public void UpdateData(List<MergedShoppingListGroup> byAisle, Dictionary<int, List<ShoppingListItem>> byRecipe)
		{
			ItemsByAisle = byAisle;
			ItemsByRecipeId = byRecipe;
			// RecipeIds fixes the by-recipe group order as the dictionary's key enumeration order
			// at this moment. Later changes to the dictionary must be mirrored here by hand, as
			// DeleteItem does.
			RecipeIds = byRecipe.Keys.ToList();

			// Must follow the assignments above, since the expansion arrays are sized from the new
			// counts.
			GenerateHeaders();
		}

		void Reset()
		{
		}

		public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
		{
			// Child and group ids are plain positions, not item ids.
			return childPosition;
		}

		public override long GetChildId(int groupPosition, int childPosition)
		{
			return childPosition;
		}

		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
		{
			var v = (convertView ?? LayoutInflater.FromContext(_Context)
				.Inflate(RowViewId, parent, false)) as RelativeLayout;

			// Positions are packed as "group|child", e.g. "2|5", and rewritten on every bind
			// because a recycled row may now show another position. The click handlers that parse
			// them are attached only once, when the row is first inflated.
			v.Tag = string.Format("{0}|{1}", groupPosition, childPosition);

			var btn = v.FindViewById<ImageView>(RowEditId);
			btn.Tag = string.Format("{0}|{1}", groupPosition, childPosition);
			btn.Clickable = true;

			if (convertView == null)
			{
				v.Clickable = true;
				v.Focusable = true;
				v.Click += container_Click;
				btn.Click += edit_Click;
			}

			var tv = v.FindViewById<TextView>(RowTextId);

			var chk = v.FindViewById<ImageView>(RowCheckId);

			if (Mode == ShoppingListMode.ByAisle)
			{
				var item = ItemsByAisle[groupPosition].Items[childPosition];

				tv.Text = item.Display;
				// Completed items are drawn light grey (201,201,201) and unfinished ones dark grey
				// (51,51,51). The check image uses its selected state to show completion.
				tv.SetTextColor(item.Complete ? Color.Argb(255, 201, 201, 201) : Color.Argb(255, 51, 51, 51));

				chk.Selected = item.Complete;
			}
			else
			{
				// The group position maps to a recipe id through RecipeIds, and that id maps to
				// the recipe's item list.
				var item = ItemsByRecipeId[RecipeIds[groupPosition]][childPosition];
				tv.Text = item.DisplayText;
				tv.SetTextColor(item.Complete ? Color.Argb(255, 201,201,201) : Color.Argb(255, 51,51,51));
				chk.Selected = item.Complete;
			}
			
			return v;
		}

		void edit_Click(object sender, EventArgs e)
		{
			var btn = (ImageButton)sender;
			var idx = btn.Tag.ToString().Split('|');
			
			if (ItemEdit != null)
				ItemEdit(Convert.ToInt32(idx[0]), Convert.ToInt32(idx[1]), btn);
		}

		void container_Click(object sender, EventArgs e)
		{
			var idx = ((RelativeLayout)sender).Tag.ToString().Split('|');
			CheckItem(Convert.ToInt32(idx[0]), Convert.ToInt32(idx[1]));
			if (GroupItemClicked != null)
			{
				int gp = Convert.ToInt32(idx[0]);
				// Read after CheckItem has recomputed it, so the listener learns whether the group
				// is still open. Example: checking the last open item of aisle group 3 reports (3,
				// false).
				bool exp = Mode == ShoppingListMode.ByAisle ? AislesExpanded[gp] : RecipesExpanded[gp];
				GroupItemClicked(gp, exp);
			}
		}

		public override int GetChildrenCount(int groupPosition)
		{
			if (Mode == ShoppingListMode.ByAisle)
				return ItemsByAisle[groupPosition].Items.Count;
			else
				return ItemsByRecipeId[RecipeIds[groupPosition]].Count;
		}

		public override Java.Lang.Object GetGroup(int groupPosition)
		{
			return groupPosition;
		}

		public override long GetGroupId(int groupPosition)
		{
			return groupPosition;
		}

		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			var v = (convertView ?? LayoutInflater.FromContext(_Context)
				.Inflate(HeaderViewId, parent, false)) as RelativeLayout;

			// A collapsed section means every item is done, and it gets the complete background
			// drawable.
			bool sectionExpanded = Mode == ShoppingListMode.ByAisle ? AislesExpanded[groupPosition] : RecipesExpanded[groupPosition];

			if (!sectionExpanded)
				v.SetBackgroundDrawable(_Context.Resources.GetDrawable(HeaderBackgroundCompleteId));
			else
				v.SetBackgroundDrawable(_Context.Resources.GetDrawable(HeaderBackgroundId));

			var tv = v.FindViewById<TextView>(HeaderTextId);

			if (Mode == ShoppingListMode.ByAisle)
				tv.Text = ItemsByAisle[groupPosition].Title;
			else
			{
				// A recipe id with no stored recipe shows an empty header and is logged, and no
				// exception is raised.
				var recipe = RecipeDataContext.Instance.GetRecipeById(RecipeIds[groupPosition]);
				if (recipe != null)
					tv.Text = recipe.Title;
				else
				{
					tv.Text = string.Empty;
					Utility.Log("no recipe for id: " + RecipeIds[groupPosition]);
				}
			}
			return v;
		}

		public override int GroupCount
		{
			get
			{
				// In recipe mode the count is the dictionary's key count, which equals
				// RecipeIds.Count only while the two are kept in sync.
				if (Mode == ShoppingListMode.ByAisle)
					return ItemsByAisle.Count;
				else
					return ItemsByRecipeId.Keys.Count;
			}
		}

		public override bool HasStableIds
		{
			get { return true; }
		}

		public override bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return true;
		}

		public void CheckItem(int groupPosition, int childPosition)
		{
			if (Mode == ShoppingListMode.ByAisle)
			{
				var itm = ItemsByAisle[groupPosition].Items[childPosition];
				// The aisle path only flips the merged item's flag here. The recipe path below
				// also marks the item as locally modified and saves it.
				itm.Complete = !itm.Complete;
				AislesExpanded[groupPosition] = !IsSectionCompleted(ShoppingListMode.ByAisle, groupPosition);

			}
			else
			{
				var itm = ItemsByRecipeId[RecipeIds[groupPosition]][childPosition];
				itm.Complete = !itm.Complete;
				itm.ModifiedLocally = true;
				// The data context instance is the lock object this adapter uses around database
				// access.
				lock (RecipeDataContext.Instance)
				{
					RecipeDataContext.Instance.Update(itm);
				}
				// Only this group's flag is recomputed, because a single toggle cannot change any
				// other section.
				RecipesExpanded[groupPosition] = !IsSectionCompleted(ShoppingListMode.ByRecipe, groupPosition);
			}
			NotifyDataSetChanged();
		}

		public bool AddManualItemToMergedList(ShoppingListItem item)
		{
			// There are two placement routes. An item tied to a shopping list group goes under the
			// merged entry for that group, or for the aisle containing it. Otherwise, an item with
			// a positive aisle id goes under that aisle's entry. Returns true when the item is
			// placed, and false when the group id is set but not found, or when neither id is set.
			if (item.ShoppingListGroupId != 0)
			{
				ShoppingListGroup group = null;
				lock (RecipeDataContext.Instance)
				{
					group = RecipeDataContext.Instance.Table<ShoppingListGroup>().SingleOrDefault(g => g.Id == item.ShoppingListGroupId);
				}
				if (group != null)
				{
					MergedShoppingListGroup merged = null;
					foreach (var m in ItemsByAisle)
					{
						// An entry matches either when it wraps this group directly or when its
						// aisle lists the group.
						if (m.Group != null && m.Group.Id == group.Id)
						{
							merged = m;
							break;
						}
						else if (m.Aisle != null)
						{
							foreach (var g in m.Aisle.Groups)
							{
								if (g.Id == group.Id)
								{
									merged = m;
									break;
								}
							}
						}
					}
					if (merged == null)
					{
						// With no existing entry, a new one wraps the group's aisle if it has one,
						// or else the group alone.
						var testAisle = RecipeDataContext.Instance.GetShoppingListAisleForGroup(group);
						if (testAisle == null)
							merged = new MergedShoppingListGroup(group);
						else
							merged = new MergedShoppingListGroup(testAisle);

						ItemsByAisle.Add(merged);
						// Regenerating before sorting only sizes the arrays to the new count.
						// ExpandAndCollapseAll, after the item is added, sets the flags in the
						// sorted order.
						GenerateHeaders();

						// Entries with an aisle come first, by DisplayOrder (e.g. 3 before 7),
						// then aisle-less entries by group title. Two aisle-less entries lacking a
						// group compare equal.
						ItemsByAisle.Sort((x, y) =>
						{
							if (x.Aisle != null && y.Aisle != null)
								return x.Aisle.DisplayOrder.CompareTo(y.Aisle.DisplayOrder);
							else if (x.Aisle != null && y.Aisle == null)
								return -1;
							else if (x.Aisle == null && y.Aisle != null)
								return 1;
							else if (x.Aisle == null && y.Aisle == null)
							{
								if (x.Group != null && y.Group != null)
									return x.Group.Title.CompareTo(y.Group.Title);
							}
							return 0;
						});

						// The item is attached through the data context, and the flags are
						// recomputed because the target section's completion may have changed.
						RecipeDataContext.Instance.AddShoppingItemToMergedGroup(item, merged);
						ExpandAndCollapseAll();
						return true;
					}
					else
					{
						RecipeDataContext.Instance.AddShoppingItemToMergedGroup(item, merged);
						ExpandAndCollapseAll();
						return true;
					}
				}
			}
			else if (item.AisleClientId > 0)
			{
				MergedShoppingListGroup merged = null;
				foreach (var m in ItemsByAisle)
				{
					if (m.Aisle != null && m.Aisle.Id == item.AisleClientId)
					{
						merged = m;
						break;
					}
				}
				if (merged == null)
				{
					// There is no entry for this aisle yet, so one is built from the item's own
					// aisle object and placed by the same ordering as above.
					merged = new MergedShoppingListGroup(item.ShoppingListAisle);
					ItemsByAisle.Add(merged);
					GenerateHeaders();

					ItemsByAisle.Sort((x, y) =>
					{
						if (x.Aisle != null && y.Aisle != null)
							return x.Aisle.DisplayOrder.CompareTo(y.Aisle.DisplayOrder);
						else if (x.Aisle != null && y.Aisle == null)
							return -1;
						else if (x.Aisle == null && y.Aisle != null)
							return 1;
						else if (x.Aisle == null && y.Aisle == null)
						{
							if (x.Group != null && y.Group != null)
								return x.Group.Title.CompareTo(y.Group.Title);
						}
						return 0;
					});

					RecipeDataContext.Instance.AddShoppingItemToMergedGroup(item, merged);
					ExpandAndCollapseAll();
					return true;
				}
				else
				{
					RecipeDataContext.Instance.AddShoppingItemToMergedGroup(item, merged);
					ExpandAndCollapseAll();
					return true;
				}
			}
			return false;
		}

		public void GenerateHeaders()
		{
			// Fresh arrays start all false and are filled at once, so any earlier expanded state
			// is dropped.
			AislesExpanded = new bool[ItemsByAisle.Count];
			RecipesExpanded = new bool[RecipeIds.Count];
			ExpandAndCollapseAll();
		}

		public void ExpandAndCollapseAll()
		{
			for (int i = 0; i < AislesExpanded.Length; i++)
				AislesExpanded[i] = !IsSectionCompleted(ShoppingListMode.ByAisle, i);

			for (int i = 0; i < RecipeIds.Count; i++)
				RecipesExpanded[i] = !IsSectionCompleted(ShoppingListMode.ByRecipe, i);
		}

		public bool IsExpanded(int section)
		{
			if (Mode == ShoppingListMode.ByAisle)
				return AislesExpanded[section];
			else
				return RecipesExpanded[section];
		}

		bool IsSectionCompleted(ShoppingListMode mode, int section)
		{
			// Starts true, so an empty section, or a recipe id missing from the dictionary, counts
			// as complete and collapsed. Example: items [done, not done] give false.
			bool result = true;
			if (mode == ShoppingListMode.ByRecipe)
			{
				if (ItemsByRecipeId.ContainsKey(RecipeIds[section]))
				{
					foreach (var i in ItemsByRecipeId[RecipeIds[section]])
					{
						if (!i.Complete)
						{
							result = false;
							break;
						}
					}
				}
			}
			else
			{
				foreach (var m in ItemsByAisle[section].Items)
				{
					if (!m.Complete)
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}

		void CheckForEmptySections()
		{
			// Ids and groups are gathered first and removed afterwards, since removing from a
			// collection while a foreach walks it throws.
			List<int> removeRecipes = new List<int>();
			foreach (var r in RecipeIds)
			{
				if (ItemsByRecipeId[r].Count == 0)
					removeRecipes.Add(r);
			}
			foreach (var r in removeRecipes)
			{
				ItemsByRecipeId.Remove(r);
				RecipeIds.Remove(r);
			}

			GenerateHeaders();

			List<MergedShoppingListGroup> removeMerged = new List<MergedShoppingListGroup>();
			foreach (var m in ItemsByAisle)
			{
				if (m.Items.Count == 0)
					removeMerged.Add(m);
			}
			foreach (var m in removeMerged)
			{
				ItemsByAisle.Remove(m);
			}

			GenerateHeaders();

			NotifyDataSetChanged();
		}

		public void DeleteItem(int groupPos, int childPos)
		{
			if (Mode == ShoppingListMode.ByAisle)
			{
				// In aisle mode the row is a merged item that bundles one or more
				// ShoppingListItems. Each of these is also removed from its recipe's list, recipe
				// groups left empty are dropped, and then the merged item deletes itself.
				var merged = ItemsByAisle[groupPos].Items[childPos];
				ItemsByAisle[groupPos].RemoveItem(merged);
				// An aisle group left empty is removed at once.
				if (ItemsByAisle[groupPos].Items.Count == 0)
					ItemsByAisle.RemoveAt(groupPos);

				foreach (var item in merged.Items)
				{
					if (ItemsByRecipeId.ContainsKey(item.RecipeClientId))
					{
						var items = ItemsByRecipeId[item.RecipeClientId];
						if (items.Contains(item))
							items.Remove(item);
						if (items.Count == 0)
						{
							ItemsByRecipeId.Remove(item.RecipeClientId);
							RecipeIds.Remove(item.RecipeClientId);
						}
					}
				}
				merged.Delete();
			}
			else
			{
				var item = ItemsByRecipeId[RecipeIds[groupPos]][childPos];
				// Recipe-mode deletion flags the item and saves it through Update below, and does
				// not delete it from the data context here.
				item.DeletedLocally = true;
				ItemsByRecipeId[RecipeIds[groupPos]].Remove(item);
				if (ItemsByRecipeId[RecipeIds[groupPos]].Count == 0)
				{
					ItemsByRecipeId.Remove(RecipeIds[groupPos]);
					// RemoveAt by position still hits this recipe id, because the dictionary entry
					// was removed by key just before.
					RecipeIds.RemoveAt(groupPos);
				}

				//remove from shoppingitemsbyaisle
				List<MergedShoppingListGroup> removeMergedGroups = new List<MergedShoppingListGroup>();
				// Finds the merged row holding this item and removes the item from the row's list
				// and from its per-recipe bucket. An emptied merged row is dropped, and the scan
				// stops once that happens. Groups left empty are only collected here and removed
				// after the loop, since ItemsByAisle is being enumerated.
				foreach (var group in ItemsByAisle)
				{
					MergedShoppingListItem emptyMerged = null;
					foreach (var merged in group.Items)
					{
						bool breakOut = false;
						if (merged.Items.Contains(item))
						{
							merged.Items.Remove(item);
							foreach (var recipeId in merged.GroupedItems.Keys)
							{
								if (merged.GroupedItems[recipeId].Contains(item))
								{
									merged.GroupedItems[recipeId].Remove(item);
									break;
								}
							}
							breakOut = true;
						}
						if (merged.Items.Count == 0)
							emptyMerged = merged;

						if (breakOut)
							break;
					}

					if (emptyMerged != null)
					{
						group.Items.Remove(emptyMerged);
						emptyMerged = null;
						if (group.Items.Count == 0)
						{
							removeMergedGroups.Add(group);
							break;
						}
						else
							break;
					}
				}
				foreach (var merged in removeMergedGroups)
				{
					ItemsByAisle.Remove(merged);
				}
				lock (RecipeDataContext.Instance)
				{
					RecipeDataContext.Instance.Update(item);
				}
			}
			// Group counts may have changed in either mode, so the arrays are resized before the
			// view refreshes.
			GenerateHeaders();
			NotifyDataSetChanged();
		}
	}
}
