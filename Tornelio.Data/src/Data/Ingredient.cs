/*
 * Stores one ingredient line in a group, with optional links to a parsed variation, a parsed
 * measurement, and another recipe by its remote id. Each parser link is re-queried on every read
 * while its id is not -1, and the result is stored in a backing field. The linked recipe comes
 * from the data context's lookup by remote id.
 */
using System.Linq;
using SQLite;

namespace Tornelio.Data
{
  public class Ingredient
  {
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [Indexed]
    public int GroupId { get; set; }

    [Indexed]
    public int DisplayOrder { get; set; }

    [Indexed]
    public int RemoteId { get; set; }

    public int LinkedRecipeRemoteId { get; set; }

    public string LinkedImportUrl { get; set; }


    private ParserIngredientVariation _ParserIngredientVariation;

    [Indexed]
    public int ParserIngredientVariationId { get; set; }

    public ParserIngredientVariation ParserIngredientVariation
    {
      get
      {
        // When the id is -1 the query is skipped, and the field's last value is returned; it
        // starts as null.
        if (ParserIngredientVariationId != -1)
          lock (RecipeDataContext.Instance)
            _ParserIngredientVariation = RecipeDataContext.Instance
              .Table<ParserIngredientVariation>()
              .Where(p => p.Id == ParserIngredientVariationId)
              .SingleOrDefault();

        return _ParserIngredientVariation;
      }
    }


    private ParserMeasurement _ParserMeasurement;

    [Indexed]
    public int ParserMeasurementId { get; set; }

    public ParserMeasurement ParserMeasurement
    {
      get
      {
        if (ParserMeasurementId != -1)
          lock (RecipeDataContext.Instance)
            _ParserMeasurement = RecipeDataContext.Instance
              .Table<ParserMeasurement>()
              .Where(p => p.Id == ParserMeasurementId)
              .SingleOrDefault();

        return _ParserMeasurement;
      }
    }


    public string Quantity { get; set; }

    [Indexed]
    public string Text { get; set; }


    /// <summary>
    /// A space is added only when there is a quantity. "2 cups" and "flour" give "2 cups flour",
    /// while an empty quantity gives just "flour".
    /// </summary>
    [Ignore]
    public string DisplayText => $"{Quantity}{(!string.IsNullOrEmpty(Quantity) ? " " : "")}{Text}";


    public Recipe LinkedRecipe
    {
      get
      {
        // Only positive remote ids are looked up; zero or below gives null.
        return this.LinkedRecipeRemoteId > 0 ?
          RecipeDataContext.Instance.GetRecipeByRemoteId(this.LinkedRecipeRemoteId) : null;
      }
    }
  }
}
