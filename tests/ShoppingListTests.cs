using System.IO;
using System.Linq;
using SQLite;
using Tornelio.Data;
using Tornelio.Shared;
using Xunit;

namespace Tornelio.Tests
{
	[Collection("Database")]
	public class ShoppingListTests
	{
		/// <summary>
		/// Installs a parser package as a sync does: downloaded to shoppingtemp.db, then swapped in.
		/// </summary>
		static void InstallParserPackage()
		{
			using (var parser = new SQLiteConnection(Path.Combine(TestDatabase.Folder, "shoppingtemp.db"), false))
			{
				parser.CreateTable<ShoppingListGroup>();
				parser.CreateTable<ParserIngredient>();
				parser.CreateTable<ParserIngredientVariation>();
				parser.CreateTable<ParserMeasurement>();
				parser.Insert(new ShoppingListGroup { Id = 1, Title = "Baking" });
				parser.Insert(new ParserIngredient { Id = 10, ShoppingListGroupId = 1 });
				parser.Insert(new ParserIngredientVariation { Id = 100, ParserIngredientId = 10, SearchText = @"\bflour\b", WordCount = 1 });
				parser.Insert(new ParserMeasurement { Id = 5, SearchText = @"\bcups?\b", Weight = 1, SizeOrder = 1 });
			}
			RecipeDataContext.UpdateShoppingDbFile();
		}

		static Recipe SaveAnalyzedRecipe(RecipeDataContext db, string title, string ingredients)
		{
			var recipe = new Recipe { RemoteId = -1, Title = title, NormalizedTitle = title };
			db.Insert(recipe);
			RecipeFreeTextParser.FillRecipeIngredientsFromFreeText(recipe, ingredients);
			foreach (var ing in recipe.IngredientGroups.SelectMany(g => g.Ingredients))
			{
				IngredientAnalyzer.ParseIngredientAndUpdate(ing);
				db.Update(ing);
			}
			return recipe;
		}

		[Fact]
		public void RecipeAndMenuAreMergedByParserIngredient()
		{
			var db = TestDatabase.Wiped();
			InstallParserPackage();
			var cake = SaveAnalyzedRecipe(db, "Cake", "2 cups flour\n1 egg");
			var bread = SaveAnalyzedRecipe(db, "Bread", "1 cup flour");
			var menu = new Menu { Title = "Sunday" };
			db.Insert(menu);
			db.AddRecipeToMenu(bread, menu, "2");

			Assert.True(db.AddRecipeToShoppingList(cake, null));
			Assert.False(db.AddRecipeToShoppingList(cake, null));
			db.AddMenuToShoppingList(menu);

			var merged = db.GetMergedShoppingList(db.GetShoppingListItemsForAnalysis());
			Assert.Equal(new[] { "Baking", "Ungrouped" }, merged.Select(g => g.Title));
			var flour = merged[0].Items.Single();
			Assert.Equal("4 cups flour", flour.Display);
			Assert.Equal(new[] { cake.Id, bread.Id }, flour.GroupedItems.Keys.OrderBy(k => k == bread.Id));
			Assert.Equal("1 egg", merged[1].Items.Single().Display);

			flour.Complete = true;
			Assert.Equal(1, db.ShoppingListItemUncheckedCount());

			db.ClearShoppingList();
			var tart = SaveAnalyzedRecipe(db, "Tart", "1 egg\n1 Bread");
			var link = tart.IngredientGroups[0].Ingredients[1];
			link.LinkedRecipeRemoteId = bread.RemoteId = 7;
			db.Update(link);
			db.Update(bread);
			foreach (var text in new[] { "2 cups zest", "1 cup grits" })
			{
				var item = new ShoppingListItem { Text = text, ShoppingListClientId = db.CurrentShoppingList().Id };
				IngredientAnalyzer.ParseShoppingItem(item);
				db.Insert(item);
			}
			db.AddRecipeToShoppingList(tart, null);
			Assert.Equal(new[] { "1 cup flour", "1 egg", "1 Bread", "2 cups zest", "1 cup grits" }, db.GetMergedShoppingList(db.GetShoppingListItemsForAnalysis()).SelectMany(g => g.Items).Select(i => i.Display));
		}
	}
}
