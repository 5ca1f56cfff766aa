using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Tornelio.Shared;

namespace Tornelio.Data
{    
    /// <summary>
    /// This is a hard-coded helper class that will attempt to break up ingredient strings 
    /// en masse in an attempt to group similar ingredients (ie. sour cream and reduced fat 
    /// sour cream may be grouped together). 
    /// </summary>
    public static class IngredientAnalyzer
    {
    	/// <summary>
    	/// Takes the raw ingredient input string.
    	/// </summary>
    	public static void ParseQuantityAndText(string input, out string quantity, out string text)
    	{    		
    		string quantityAndUnits = CleanText(input).Trim();
    		
    		text = string.Empty;
    		quantity = string.Empty;
    		int textIndex = 0;
    		var currentQuantity = Tornelio.Shared.Quantity.Parse(quantityAndUnits, out textIndex);
    		
    		if (currentQuantity != null)
    		{
    			quantity = currentQuantity.ToString();
    		}
    		
    		text = quantityAndUnits.Substring(textIndex).Trim();
    	}
    	
    	// Cleans up old cruft that may be in the text returned as the result of a manual or
    	// automated recipe parse. 
    	public static string CleanText(string input)
    	{
    		input = input.Trim()
    			.Replace("Â","")
				.Replace("\\r", " ")
            	.Replace("\\n", " ")
				.Replace("\\t", "");
    		
    		input = System.Web.HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(input, 
    			@"<(.|\n)*?>", 
    			" ", 
    			RegexOptions.IgnoreCase | RegexOptions.Singleline), 
    			@"\s+", 
    			" ", 
    			RegexOptions.Singleline));
    			
			return input
				.Replace("¼", "1/4")
				.Replace("½", "1/2")
				.Replace("¾", "3/4")
				.Replace("&#176", "°")
				.Replace("⁄", "/")
				.Replace("⅔","2/3")
				.Replace("⅛","1/8")
            	.Trim();
    	}
    	
    	/// <summary>
    	/// Parses the ingredient text for measurements and ingredients and updates the shopping
    	/// list item with their Ids as they are found.
    	/// </summary>
    	public static bool ParseShoppingItem(ShoppingListItem item)
    	{    		
    		// Determine if there is an ingredient in the text
    		var ingredientVariation = ParseIngredient(item.Text);
    		
    		if (ingredientVariation != null)
    		{
    			item.ManualParserIngredientVariationId = ingredientVariation.Id;
    		}
    		
    		// Determine if there is a measurement in the text
    		var measurement = ParseMeasurement(item.Text);
    		
    		if (measurement != null)
    		{
    			item.ManualParserMeasurementId = measurement.Id;
    		}
    		
    		if (ingredientVariation != null || measurement != null)
    		{
    			// Fill in the values on this item with the new data
    			RecipeDataContext.Instance.FillParserValues(item);
    			
    			return ingredientVariation != null;
    		}
    		
    		return false;
    	}    	
    	
    	/// <summary>
    	/// Parses the ingredient text for measurements and ingredients and updates the parser IDs 
    	/// accordingly.
    	/// </summary>
    	public static bool ParseIngredientAndUpdate(Ingredient ing)
    	{    		
    		// Determine if there is an ingredient in the text
    		var ingredientVariation = ParseIngredient(ing.Text);
    		
    		if (ingredientVariation != null)
    		{
    			ing.ParserIngredientVariationId = ingredientVariation.Id;
    		}
    		
    		// Determine if there is a measurement in the text
    		var measurement = ParseMeasurement(ing.Text);
    		
    		if (measurement != null)
    		{
    			ing.ParserMeasurementId = measurement.Id;
    		}
    		
    		return ingredientVariation != null;
    	}
    	
    	public static ParserIngredientVariation ParseIngredient(string text)
    	{
    		// Parse the text for the specified ingredient and/or measurement)
    		ParserIngredientVariation ingredientVariation = null;    		
    		int indexPos = 0;
    		
    		// Query 50 at a time to avoid ridiculous memory hogging. Should provide reasonable fallback
    		// when not found. 
    		while (true)
    		{    			
    			bool foundIngredient = false;
    			List<ParserIngredientVariation> queryResult = null;
    			
    			// Query for all matches and choose the longest one
	    		lock (RecipeDataContext.Instance)
	    		{
	    			queryResult = RecipeDataContext.Instance.Table<ParserIngredientVariation>()
	    				.OrderByDescending(v => v.WordCount)
	    				.Skip(indexPos * 50)
	    				.Take(50)
	    				.ToList();
	    		}
	    		
	    		if (queryResult.Count == 0)
	    		{
	    			// Not found!
	    			break;
	    		}
	    		
	    		foreach (var ing in queryResult)
	    		{
	    			if (IsMatch(text, ing.SearchText))
	    			{
						foundIngredient = true;
	    				ingredientVariation = ing;
	    				break;    				
	    			}
	    		}
	    		
	    		if (foundIngredient)
	    		{	    			
	    			break;
	    		}
	    		
	    		indexPos++;
	    	}
    		
    		return ingredientVariation;
    	}
    	
    	public static ParserMeasurement ParseMeasurement(string text)
    	{
    		// Parse the text for the specified ingredient and/or measurement)
    		ParserMeasurement measurement = null;    
    		int currentIndex = 0;
    		
    		// Get all measurements, as they are a tiny list
    		List<ParserMeasurement> measurements = null;
    		
    		lock (RecipeDataContext.Instance)
    		{
    			measurements = RecipeDataContext.Instance.Table<ParserMeasurement>().ToList();
    		}
    		
    		foreach (var m in measurements)
			{
    			int textIndex = 0;
    						
    			if (IsMatch(text, m.SearchText, out textIndex))
    			{
    				// Prefer measurements of greater weight to determine quantity and text.
    				// Prefer measurements of lesser index if of same weight. 
    				if(measurement == null || measurement.Weight < m.Weight || (textIndex < currentIndex && m.Weight >= measurement.Weight))
    				{
	    				measurement = m;
	    				currentIndex = textIndex;
					}
				}
    		}
    		
    		return measurement;
    	}
    	
    	public static bool IsMatch(string input, string expression)
    	{
    		int position = 0;
			return IsMatch(input, expression, out position);
		}
		
		public static bool IsMatch(string input, string expression, out int position)
		{
			position = 0;
    		int length = 0;
    		return IsMatch(input, expression, out position, out length);
    	}
        
        public static bool IsMatch(string input, string expression, out int position, out int length)
        {
        	position = 0;
        	length = 0;
        	
            var m = Regex.Match(input, expression, RegexOptions.IgnoreCase);
            
            if (m.Success)
            {
            	position = m.Index;
            	length = m.Length;
            }
            
            return m.Success;
        }
    }
}
