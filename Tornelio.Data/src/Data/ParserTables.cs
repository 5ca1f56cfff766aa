using System.Linq;
using SQLite;

namespace Tornelio.Data
{
	// The tables of the shopping parser package (shoppingparser.db). They are read in the attached
	// 'parser' database and never created in the recipe database.

	public class ParserMeasurement
	{
		[PrimaryKey]
		public int Id { get; set; }
		public string SearchText { get; set; }
		public int Weight { get; set; }
		public int SizeOrder { get; set; }
	}

	public class ParserIngredient
	{
		[PrimaryKey]
		public int Id { get; set; }
		public int ShoppingListGroupId { get; set; }
	}

	public class ParserIngredientVariation
	{
		[PrimaryKey]
		public int Id { get; set; }
		public int ParserIngredientId { get; set; }
		public string SearchText { get; set; }
		public int WordCount { get; set; }

		public ParserIngredient ParserIngredient
		{
			get
			{
				lock (RecipeDataContext.Instance)
				{
					return RecipeDataContext.Instance.Table<ParserIngredient>().Where(i => i.Id == ParserIngredientId).SingleOrDefault();
				}
			}
		}
	}

	public class ParserYield
	{
		public bool Exclude { get; set; }
		public string Expression { get; set; }
		public string ScaleGroups { get; set; }
	}
}
