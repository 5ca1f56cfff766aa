/*
 * Plain data holders for search and planning results. There is a typed item with text and image, a
 * recipe hit, an ingredient hit that carries its recipe's details and a hit count, and a planner
 * suggestion whose recipe id may be absent.
 */
using SQLite;

namespace Tornelio.Data
{
    public class SearchResultItem
    {				
    	public SearchItemType ItemType { get; set; }
    	
        public int ItemId { get; set; }

        public string Text { get; set; }
        
        public string ImageUrl { get; set; }
        
        /// <summary>
        /// Gives Text as the item's string form, which is what a plain list display shows.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
    
    public class RecipeSearchItem
    {			
        public int Id { get; set; }

        public string Title { get; set; }
        
        public string Source { get; set; }
        
        public string ImageUrl { get; set; }
    }
    
    public class IngredientSearchItem
    {			
        public int RecipeId { get; set; }

        public string RecipeSource { get; set; }

        public string RecipeTitle { get; set; }
        
        public string RecipeImageUrl{ get; set; }
        
        public string IngredientQuantity { get; set; }
        
        public string IngredientText { get; set; }
        
        public int HitCount { get; set; }
    }
    
    public class PlannerSuggestionItem
    {			
        /// <summary>
        /// Nullable, so a suggestion can carry text with no recipe id.
        /// </summary>
        public int? RecipeId { get; set; }

        public string Text { get; set; }
    }
}
