using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SQLite;
using Tornelio.Data;
using Tornelio.Shared;
using Xunit;

namespace Tornelio.Tests
{
	[Collection("Database")]
	public class RecipeDataContextTests
	{
		static Recipe SaveRecipe(RecipeDataContext db, string title, string source = null, bool favorite = false, DateTime? modified = null)
		{
			var recipe = new Recipe { RemoteId = -1, Title = title, NormalizedTitle = title, Source = source, Favorite = favorite, Created = modified ?? DateTime.UtcNow, LastModified = modified ?? DateTime.UtcNow };
			db.Insert(recipe);
			return recipe;
		}

		static Tag SaveTag(RecipeDataContext db, string text)
		{
			var tag = new Tag { Text = text };
			db.Insert(tag);
			return tag;
		}

		[Fact]
		public void RecipeIsSavedWithGroupsAndTagsAndReadBack()
		{
			var db = TestDatabase.Wiped();
			var recipe = SaveRecipe(db, "Pancakes");
			db.UpdateRecipeTags(recipe, new List<Tag> { SaveTag(db, "Breakfast"), SaveTag(db, "Quick") });
			RecipeFreeTextParser.FillRecipeIngredientsFromFreeText(recipe, "[Batter]\n2 cups flour\n1 1/2 cups milk\n[Topping]\nmaple syrup");
			RecipeFreeTextParser.FillRecipeDirectionsFromFreeText(recipe, "Mix the batter.\nFry until golden.");

			var read = db.GetRecipeById(recipe.Id);
			Assert.Equal(new[] { "Batter", "Topping" }, read.IngredientGroups.Select(g => g.Title));
			Assert.Equal(new[] { "2 cups flour", "1 1/2 cups milk" }, read.IngredientGroups[0].Ingredients.Select(i => i.DisplayText));
			Assert.Equal(new[] { "Mix the batter.", "Fry until golden." }, read.DirectionGroups.Single().Directions.Select(d => d.Text));
			Assert.Equal(new[] { "Breakfast", "Quick" }, read.Tags.Select(t => t.Tag.Text).OrderBy(t => t));
			Assert.Equal("[Batter]\n2 cups flour\n1 1/2 cups milk\n\n[Topping]\nmaple syrup", RecipeFreeTextParser.GenerateFreeTextFromIngredients(read).Replace("\r", "").Trim());

			RecipeFreeTextParser.FillRecipeIngredientsFromFreeText(recipe, "3 cups flour");
			RecipeFreeTextParser.FillRecipeDirectionsFromFreeText(recipe, "[Mix]\nStir.");
			RecipeFreeTextParser.FillRecipeDirectionsFromFreeText(recipe, "Fry.");
			Assert.Equal("3 cups flour", RecipeFreeTextParser.GenerateFreeTextFromIngredients(recipe).Trim());
			Assert.Equal("Fry.", RecipeFreeTextParser.GenerateFreeTextFromDirections(recipe).Trim());
		}

		[Fact]
		public void DeletedRecipeTakesWhatHangsOnIt()
		{
			var db = TestDatabase.Wiped();
			var recipe = SaveRecipe(db, "Soup");
			db.UpdateRecipeTags(recipe, new List<Tag> { SaveTag(db, "Winter") });
			RecipeFreeTextParser.FillRecipeIngredientsFromFreeText(recipe, "1 onion");
			RecipeFreeTextParser.FillRecipeDirectionsFromFreeText(recipe, "Boil.");
			var menu = new Menu { Title = "Dinners", NormalizedTitle = "Dinners" };
			db.Insert(menu);
			db.AddRecipeToMenu(recipe, menu, "1");
			db.CreateCookingSchedule(recipe, MealType.Dinner, "1", DateTime.Today);
			Assert.True(db.CreateCookingSchedule(recipe, MealType.Lunch, "1", DateTime.Today));
			db.CreateCookingSchedule(menu, MealType.Dinner, DateTime.Today.AddDays(1));
			Assert.True(db.CreateCookingSchedule(menu, MealType.Lunch, DateTime.Today.AddDays(1)));
			db.AddRecipeToShoppingList(recipe, null);
			var told = new SemaphoreSlim(0);
			DatabaseModificationEventHandler<ShoppingListItem> handler = mods => { if (mods.Any(m => m.Item.RecipeClientId == -1)) told.Release(); };
			RecipeDataContext.ShoppingListItemsModified += handler;

			db.DeleteRecipe(recipe);
			bool itemTold = told.Wait(5000);
			RecipeDataContext.ShoppingListItemsModified -= handler;
			Assert.True(itemTold);

			Assert.Null(db.GetRecipeById(recipe.Id));
			Assert.Equal(0, db.Table<Ingredient>().Count() + db.Table<Direction>().Count() + db.Table<ItemTag>().Count());
			Assert.Empty(db.GetMenuRecipesForMenu(menu));
			Assert.Empty(db.GetScheduleForDay(DateTime.Today));
			Assert.Empty(db.GetAllTags());
			var kept = db.Table<ShoppingListItem>().Single();
			Assert.Equal(-1, kept.RecipeClientId);
			Assert.Equal("1 onion", kept.DisplayText);

			var synced = SaveRecipe(db, "Synced");
			synced.RemoteId = 40;
			db.Update(synced);
			db.DeleteRecipe(synced);
			Assert.True(db.GetRecipeById(synced.Id).DeletedLocally);
			Assert.Equal(0, db.GetRecipeCount());
		}

		[Fact]
		public void RecipesAreListedByTitleAndDateWithFilters()
		{
			var db = TestDatabase.Wiped();
			var soup = SaveRecipe(db, "Soup", "Grandma", modified: new DateTime(2026, 3, 1));
			var apple = SaveRecipe(db, "Apple pie", "Blog", true, new DateTime(2026, 1, 1));
			var bread = SaveRecipe(db, "Bread", "Grandma", true, new DateTime(2026, 2, 1));
			var baking = SaveTag(db, "Baking");
			db.UpdateRecipeTags(apple, new List<Tag> { baking });
			db.UpdateRecipeTags(bread, new List<Tag> { baking });

			Func<Recipe[], string[]> titles = list => list.Select(r => r.Title).ToArray();
			Assert.Equal(new[] { "Apple pie", "Bread", "Soup" }, titles(db.GetRecipeListByTitle(0, true, false, null, null)));
			Assert.Equal(new[] { "Soup", "Bread", "Apple pie" }, titles(db.GetRecipeListByDate(0, false, false, null, null)));
			Assert.Equal(new[] { "Bread" }, titles(db.GetRecipeListByTitle(0, true, true, new[] { baking }, new[] { "Grandma" })));
			Assert.Equal(new[] { "Apple pie", "Bread" }, titles(db.GetRecipeListByDate(0, true, true, null, new string[0])));
			Assert.Equal(2, db.GetRecipeCount(false, new[] { baking }, null));
			Assert.Equal(new[] { "Blog", "Grandma" }, db.GetRecipeSources().Select(s => s.Name));
			Assert.Equal(new[] { "Soup", "Bread" }, titles(db.GetMostRecentRecipes(2).ToArray()));

			var stew = SaveRecipe(db, "Mom's stew");
			RecipeFreeTextParser.FillRecipeIngredientsFromFreeText(stew, "1 cup Dad's broth");
			Assert.Equal(1, db.GetRecipeCountForSearch("mom's"));
			Assert.Equal(new[] { "Mom's stew" }, db.SearchRecipes("Mom's", 10).Select(r => r.Text));
			Assert.Equal(new[] { "Mom's stew" }, db.SearchRecipeIngredients(0, 10, "Dad's broth").Select(i => i.RecipeTitle));
		}

		[Fact]
		public void ModifiedEventsAreFiredForInsertsUpdatesAndDeletes()
		{
			var db = TestDatabase.Wiped();
			var seen = new List<DatabaseModificationType>();
			var done = new SemaphoreSlim(0);
			DatabaseModificationEventHandler<Menu> handler = mods =>
			{
				lock (seen)
					seen.AddRange(mods.Select(m => m.Type));
				done.Release();
			};
			RecipeDataContext.MenusModified += handler;
			try
			{
				var menu = new Menu { Title = "Party" };
				db.Insert(menu);
				menu.Title = "Big party";
				db.Update(menu);
				db.Delete(menu);
				for (int i = 0; i < 3; i++)
					Assert.True(done.Wait(5000));

				Assert.Equal(new[] { DatabaseModificationType.Insert, DatabaseModificationType.Update, DatabaseModificationType.Delete }, seen.OrderBy(t => t).ToArray());
			}
			finally
			{
				RecipeDataContext.MenusModified -= handler;
			}
		}
	}
}
