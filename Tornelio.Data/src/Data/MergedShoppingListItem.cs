using System;
using System.Collections.Generic;
using System.Linq;
using Tornelio.Shared;

namespace Tornelio.Data
{
	/// <summary>
	/// One row of the shopping list sorted by aisle: the items that share a parser ingredient,
	/// shown as one line with their quantities added up.
	/// </summary>
	public class MergedShoppingListItem
	{
		/// <summary>
		/// The parser ingredients of the list being shown, keyed by id.
		/// </summary>
		public static Dictionary<int, ParserIngredient> CachedIngredients { get; set; }

		public List<ShoppingListItem> Items { get; private set; }

		/// <summary>
		/// The items keyed by the recipe they came from.
		/// </summary>
		public Dictionary<int, List<ShoppingListItem>> GroupedItems { get; private set; }

		private string _Display;

		public MergedShoppingListItem(ShoppingListItem item)
		{
			Items = new List<ShoppingListItem>();
			GroupedItems = new Dictionary<int, List<ShoppingListItem>>();
			AddItem(item);
		}

		public void AddItem(ShoppingListItem item)
		{
			Items.Add(item);
			if (!GroupedItems.ContainsKey(item.RecipeClientId))
			{
				GroupedItems.Add(item.RecipeClientId, new List<ShoppingListItem>());
			}
			GroupedItems[item.RecipeClientId].Add(item);
			_Display = null;
		}

		/// <summary>
		/// The quantities of each measurement added up, followed by that measurement's text, as in
		/// "3 cups flour".
		/// Items with no measurement (-1 when typed, 0 from a recipe) are one group.
		/// </summary>
		public string Display
		{
			get
			{
				if (_Display == null)
				{
					var parts = new List<string>();
					foreach (var measured in Items.GroupBy(i => Math.Max(i.ParserMeasurementId, 0)))
					{
						Quantity total = null;
						foreach (var item in measured.Where(i => !string.IsNullOrEmpty(i.ScaledQuantity)))
						{
							total = total + Quantity.Parse(item.ScaledQuantity);
						}
						var text = measured.First().Text;
						parts.Add(total == null ? text : string.Format("{0} {1}", total, text));
					}
					_Display = string.Join(", ", parts);
				}
				return _Display;
			}
		}

		public void ResetCache()
		{
			_Display = null;
		}

		public bool Complete
		{
			get { return Items.All(i => i.Complete); }
			set { Save(i => i.Complete = value); }
		}

		public int DisplayOrder
		{
			get { return Items[0].MergedDisplayOrder; }
			set { Save(i => i.MergedDisplayOrder = value); }
		}

		public void Delete()
		{
			Save(i => i.DeletedLocally = true);
		}

		/// <summary>
		/// Moves the items to the aisle, or to the group, of the section they were moved to.
		/// </summary>
		public void UpdateGroup(MergedShoppingListGroup newGroup)
		{
			Save(delegate (ShoppingListItem i)
			{
				if (newGroup.Aisle != null)
				{
					i.AisleClientId = newGroup.Aisle.Id;
				}
				else
				{
					i.AisleClientId = -1;
					i.GroupId = newGroup.Group.Id;
				}
			});
		}

		private void Save(Action<ShoppingListItem> change)
		{
			lock (RecipeDataContext.Instance)
			{
				foreach (var item in Items)
				{
					change(item);
					item.ModifiedLocally = true;
					RecipeDataContext.Instance.Update(item);
				}
			}
		}
	}
}
