/*
 * Stores one shopping list entry as a SQLite row: text quantities and multipliers, local links to
 * recipe, schedule, ingredient and aisle, parser ids, ordering, completion and local change flags.
 * Derived properties scale quantities through Quantity.Parse and multiplication, build display
 * text, and look up linked rows in the shared data context under a lock. Custom serialization
 * writes a subset of fields and reads them back into the manual parser ids.
 */
using System;
using System.Linq;
using SQLite;
using Tornelio.Shared;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Tornelio.Data
{
	[Serializable]
	public class ShoppingListItem : ISerializable
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int RemoteId { get; set; }
		public int ShoppingListClientId { get; set; }
		public int RecipeClientId { get; set; }
		public int ScheduleClientId { get; set; }
		public int IngredientClientId { get; set; }
		public int AisleClientId { get; set; }
		public int GroupId { get; set; }
		public int ManualParserMeasurementId { get; set; }
		public int ManualParserIngredientVariationId { get; set; }
		public string Multiplier { get; set; }
		public string Multiplier2 { get; set; }
		public string Quantity { get; set; }
		public string Quantity2 { get; set; }
		public string Text { get; set; }
		public int DisplayOrder { get; set; }
		public int MergedDisplayOrder { get; set; }
		public bool Complete { get; set; }
		public bool Complete2 { get; set; }
		public bool BlockMerge { get; set; }
		public DateTime LastModified { get; set; }
		public DateTime Created { get; set; }
		
		public DateTime ServerLastModified { get; set; }
		public DateTime ServerCreated { get; set; }
		
		// Where the item has been modified locally but the change has not been sent over yet
		public bool ModifiedLocally { get; set; }
		
		// The item has been deleted locally, but this change has not been sent over yet
		public bool DeletedLocally { get; set; }
		
		public int ParserMeasurementId { get; set; }
		
		public int ParserIngredientVariationId { get; set; }
		
		public int ParserIngredientId { get; set; }
		
		public int ShoppingListGroupId { get; set; }
		
		/// <summary>
		/// Empty when there is no quantity, and the raw text when there is no multiplier. Otherwise
		/// both are parsed and multiplied, so quantity "1/2" with multiplier "2" yields the string
		/// form of their product.
		/// </summary>
		public string ScaledQuantity
		{
			get
			{
				if (!string.IsNullOrEmpty(Quantity))
				{
					if (string.IsNullOrEmpty(Multiplier))
					{
						return Quantity;
					}
					
					return (Tornelio.Shared.Quantity.Parse(Quantity) * Tornelio.Shared.Quantity.Parse(Multiplier)).ToString();
				}
				
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Same rule as ScaledQuantity, applied to Quantity2 and Multiplier2.
		/// </summary>
		public string ScaledQuantity2
		{
			get
			{
				if (!string.IsNullOrEmpty(Quantity2))
				{
					if (string.IsNullOrEmpty(Multiplier2))
					{
						return Quantity2;
					}
					
					return (Tornelio.Shared.Quantity.Parse(Quantity2) * Tornelio.Shared.Quantity.Parse(Multiplier2)).ToString();
				}
				
				return string.Empty;
			}
		} 
		
		public string DisplayText
		{
			get
			{
				// The separating space is added only when a scaled quantity exists, so an empty
				// quantity yields just Text.
				return string.Format("{0}{1}{2}", ScaledQuantity, ScaledQuantity == string.Empty ? "" : " ", Text);
			}
		}
		
		public Recipe Recipe
		{
			get
			{				
				// -1 is the constructor's "no link" value. Any other id, including 0, runs the
				// query, and SingleOrDefault returns null when no row matches.
				if (RecipeClientId != -1)
				{
					lock (RecipeDataContext.Instance)
					{
						return RecipeDataContext.Instance.Table<Recipe>().Where(r => r.Id == RecipeClientId).SingleOrDefault();
					}
				}
				
				return null;
			}
		}
		
		public Ingredient Ingredient
		{
			get
			{			
				if (IngredientClientId != -1)
				{
					lock (RecipeDataContext.Instance)
					{
						return RecipeDataContext.Instance.Table<Ingredient>().Where(i => i.Id == IngredientClientId).SingleOrDefault();
					}
				}
				
				return null;
			}
		}
		
		public ShoppingListAisle ShoppingListAisle
		{
			get
			{							
				if (AisleClientId != -1)
				{
					lock (RecipeDataContext.Instance)
					{
						return RecipeDataContext.Instance.Table<ShoppingListAisle>().Where(i => i.Id == AisleClientId).SingleOrDefault();
					}
				}
				
				return null;
			}
		}
		
		public CookingSchedule CookingSchedule
		{
			get
			{			
				if (ScheduleClientId != -1)
				{
					lock (RecipeDataContext.Instance)
					{
						return RecipeDataContext.Instance.Table<CookingSchedule>().Where(i => i.Id == ScheduleClientId).SingleOrDefault();
					}
				}
				
				return null;
			}
		}
		
		public ParserMeasurement ParserMeasurement
		{
			get
			{
				// A lookup happens only for a nonzero id. Otherwise the getter returns whatever
				// _ParserMeasurement last held, which starts as null.
				if (ParserMeasurementId != 0)
				{
					lock (RecipeDataContext.Instance)
					{
						_ParserMeasurement = RecipeDataContext.Instance.Table<ParserMeasurement>().Where(p => p.Id == ParserMeasurementId).SingleOrDefault();
					}
				}
				
				return _ParserMeasurement;
			}
		}
		
		/// <summary>
		/// Holds the result of the last lookup made by ParserMeasurement.
		/// </summary>
		ParserMeasurement _ParserMeasurement;
					
		public ShoppingListItem()
		{		
			// Have to init IDs to avoid matching parseed 0 values
			RemoteId = -1;
			// The Recipe, Ingredient, ShoppingListAisle and CookingSchedule getters test for this
			// -1.
			RecipeClientId = -1;
			ScheduleClientId = -1;
			IngredientClientId = -1;
			AisleClientId = -1;
			GroupId = -1;
			ManualParserMeasurementId = -1;
			ManualParserIngredientVariationId = -1;
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The parser ids are written under the manual key names, so a round trip lands them in
			// the Manual* properties.
			info.AddValue("manualParserMeasurementId", ParserMeasurementId);
			info.AddValue("manualParserIngredientVariationId", ParserIngredientVariationId);
			info.AddValue("multiplier", Multiplier);
			info.AddValue("quantity", Quantity);
			info.AddValue("text", Text);
			info.AddValue("displayOrder", DisplayOrder);
			info.AddValue("mergedDisplayOrder", MergedDisplayOrder);
			info.AddValue("complete", Complete);
		}
		
		/// <summary>
		/// Chains to the default constructor so the -1 defaults hold for every field not read back.
		/// </summary>
		public ShoppingListItem(SerializationInfo info, StreamingContext context) : this()
		{			
			int mId = info.GetInt32("manualParserMeasurementId");
			
			// A value of zero or less keeps the -1 default rather than storing a non-match.
			if (mId > 0)
			{
				ManualParserMeasurementId = mId;
			}
			
			int mIvId = info.GetInt32("manualParserIngredientVariationId");
			
			if (mIvId > 0)
			{
				ManualParserIngredientVariationId = mIvId;
			}
			
			Multiplier = info.GetString("multiplier");
			Quantity = info.GetString("quantity");
			Text = info.GetString("text");
			DisplayOrder = info.GetInt32("displayOrder");
			MergedDisplayOrder = info.GetInt32("mergedDisplayOrder");
			Complete = info.GetBoolean("complete");
		}
	}
}
