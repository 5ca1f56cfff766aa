/*
 * Stores a link between two recipes as a SQLite row with indexed ids and local change flags. Both
 * recipe properties look their id up through the shared data context.
 */
using SQLite;

namespace Tornelio.Data
{
	/// <summary>
	/// Represents genericly connecting two recipes together.
	/// </summary>
	public class RelatedRecipe
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		
		[Indexed]
		public int RemoteId { get; set; }

		[Indexed]
		public int RecipeId { get; set; }
		
		[Indexed]
		public int LinkedRecipeId { get; set; }
		
		public bool ModifiedLocally { get; set; }
		
		public bool DeletedLocally { get; set; }
		
		public Recipe Recipe
		{
			get
			{
				// An id of zero or less stops the lookup, so the getter returns null.
				if (RecipeId > 0)
				{
					return RecipeDataContext.Instance.GetRecipeById(RecipeId);
				}
				
				return null;
			}
		}
		
		public Recipe LinkedRecipe
		{
			get
			{
				if (LinkedRecipeId > 0)
				{
					return RecipeDataContext.Instance.GetRecipeById(LinkedRecipeId);
				}
				
				return null;
			}
		} 
	}
}
