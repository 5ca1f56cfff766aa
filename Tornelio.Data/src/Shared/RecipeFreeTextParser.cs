using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Tornelio.Data;

namespace Tornelio.Shared
{
	/// <summary>
	/// Parser for free text input of recipe ingredients and directions (splits into groups)
	/// </summary>
	public static class RecipeFreeTextParser
	{
		/// <summary>
		/// CALL ONLY FROM BACKGROUND THREAD!
		/// Parse recipe free text and update all ingredient groups & ingredients accordingly
		/// </summary>
		/// <param name="rec">Recipe</param>
		/// <param name="freeText">Free text of ingredients (group markers are in form [Group Title])</param>
		public static void FillRecipeIngredientsFromFreeText(Recipe rec, string freeText)
		{
			var analyzeIngredients = new List<Ingredient>();

			lock (RecipeDataContext.Instance)
			{
				var lines = Regex.Split(freeText.Replace("]", "]" + Environment.NewLine), Environment.NewLine);
				var existingGroups = rec.IngredientGroups;
				var unusedGroupIds = existingGroups.Select(g => g.Id).ToList();
				var existingIngredients = RecipeDataContext.Instance.GetExistingIngredients(existingGroups);
				var unusedIngredientIds = existingIngredients.Select(i => i.Id).ToList();

				IngredientGroup curGroup = null;
				var curGroupDisplayOrder = 0;
				var curIngDisplayOrder = 0;
				
				RecipeDataContext.Instance.BeginModificationBatch();
				RecipeDataContext.Instance.BeginTransaction();
				foreach (var curLine in lines)
				{
					var line = curLine.Trim();
					if (line.StartsWith("[") && line.EndsWith("]"))
					{
						// start a new group
						curGroup = null;
						// try to find an unused group
						if (unusedGroupIds.Count > 0)
						{
							var unusedGroup = existingGroups.SingleOrDefault(g => g.Id == unusedGroupIds[0]);
							if (unusedGroup != null)
							{
								curGroup = unusedGroup;
								unusedGroupIds.RemoveAt(0);
							}
						}
						// insert new group if needed
						if (curGroup == null)
						{
							curGroup = new IngredientGroup();
							RecipeDataContext.Instance.Insert(curGroup);
						}

						var groupTitle = line.Substring(1, line.Length - 2);
						if (groupTitle.Length > 512)
							groupTitle = groupTitle.Substring(0, 512);
						curGroup.RecipeId = rec.Id;
						curGroup.DisplayOrder = curGroupDisplayOrder;
						curGroup.Title = groupTitle;
						RecipeDataContext.Instance.Update(curGroup);
						curIngDisplayOrder = 0;
						++curGroupDisplayOrder;
					}
					else
					{
						if (!string.IsNullOrEmpty(line))
						{
							if (curGroup == null)
							{
								// no group defined... use the first one
								if (unusedGroupIds.Count > 0)
								{
									var unusedGroup = existingGroups.SingleOrDefault(g => g.Id == unusedGroupIds[0]);
									if (unusedGroup != null)
									{
										curGroup = unusedGroup;
										unusedGroupIds.RemoveAt(0);
									}
								}
								// insert new group if needed
								if (curGroup == null)
								{
									curGroup = new IngredientGroup();
									RecipeDataContext.Instance.Insert(curGroup);
								}
								curGroup.RecipeId = rec.Id;
								curGroup.DisplayOrder = curGroupDisplayOrder;
								curGroup.Title = null;
								RecipeDataContext.Instance.Update(curGroup);
								curIngDisplayOrder = 0;
								++curGroupDisplayOrder;
							}

							Ingredient curIng = null;
							if (unusedIngredientIds.Count > 0)
							{
								curIng = existingIngredients.SingleOrDefault(i => i.Id == unusedIngredientIds[0]);
								unusedIngredientIds.RemoveAt(0);
							}
							else
							{
								curIng = new Ingredient();
								RecipeDataContext.Instance.Insert(curIng);
							}

							string quantity = string.Empty;
							string ingText = string.Empty;
							IngredientAnalyzer.ParseQuantityAndText(line, out quantity, out ingText);
							if (quantity.Length > 512)
								quantity = quantity.Substring(0, 512);
							if (ingText.Length > 1024)
								ingText = ingText.Substring(0, 1024);

							curIng.DisplayOrder = curIngDisplayOrder;
							curIng.GroupId = curGroup.Id;
							curIng.LinkedImportUrl = string.Empty;
							curIng.LinkedRecipeRemoteId = -1;
							curIng.ParserIngredientVariationId = -1;
							curIng.ParserMeasurementId = -1;
							curIng.Quantity = quantity;
							if (curIng.Text != ingText)
								curIng.Text = ingText;
							analyzeIngredients.Add(curIng);

							RecipeDataContext.Instance.Update(curIng);
							++curIngDisplayOrder;
						}
					}
				}
				RecipeDataContext.Instance.Commit();
				RecipeDataContext.Instance.CommitModificationBatch();

				// unused stuff, just nuke it
				foreach (var id in unusedGroupIds)
				{
					RecipeDataContext.Instance.Delete(existingGroups.SingleOrDefault(i => i.Id == id));
				}
				foreach (var id in unusedIngredientIds)
				{
					RecipeDataContext.Instance.Delete(existingIngredients.SingleOrDefault(i => i.Id == id));
				}
			}

			// must be after we unlock or will deadlock
			foreach (var ing in analyzeIngredients)
			{
				ShoppingAnalyzerQueue.AnalyzeIngredient(ing);
			}
		}

		/// <summary>
		/// CALL ONLY FROM BACKGROUND THREAD!
		/// Parse recipe free text and update all direction groups & directions accordingly
		/// </summary>
		/// <param name="rec">Recipe</param>
		/// <param name="freeText">Free text of directions (group markers are in form [Group Title])</param>
		public static void FillRecipeDirectionsFromFreeText(Recipe rec, string freeText)
		{
			lock (RecipeDataContext.Instance)
			{
				var lines = Regex.Split(freeText.Replace("]", "]" + Environment.NewLine), Environment.NewLine);
				var existingGroups = rec.DirectionGroups;
				var unusedGroupIds = existingGroups.Select(g => g.Id).ToList();
				var existingDirections = RecipeDataContext.Instance.GetExistingDirections(existingGroups);
				var unusedDirectionIds = existingDirections.Select(i => i.Id).ToList();

				DirectionGroup curGroup = null;
				var curGroupDisplayOrder = 0;
				var curDirDisplayOrder = 0;
				
				RecipeDataContext.Instance.BeginModificationBatch();
				RecipeDataContext.Instance.BeginTransaction();
				foreach (var curLine in lines)
				{
					var line = curLine.Trim();
					if (line.StartsWith("[") && line.EndsWith("]"))
					{
						// start a new group
						curGroup = null;
						// try to find an unused group
						if (unusedGroupIds.Count > 0)
						{
							var unusedGroup = existingGroups.SingleOrDefault(g => g.Id == unusedGroupIds[0]);
							if (unusedGroup != null)
							{
								curGroup = unusedGroup;
								unusedGroupIds.RemoveAt(0);
							}
						}
						// insert new group if needed
						if (curGroup == null)
						{
							curGroup = new DirectionGroup();
							RecipeDataContext.Instance.Insert(curGroup);
						}

						var groupTitle = line.Substring(1, line.Length - 2);
						if (groupTitle.Length > 512)
							groupTitle = groupTitle.Substring(0, 512);
						curGroup.RecipeId = rec.Id;
						curGroup.DisplayOrder = curGroupDisplayOrder;
						curGroup.Title = groupTitle;
						RecipeDataContext.Instance.Update(curGroup);
						curDirDisplayOrder = 0;
						++curGroupDisplayOrder;
					}
					else
					{
						if (!string.IsNullOrEmpty(line))
						{
							if (curGroup == null)
							{
								// no group defined... use the first one
								if (unusedGroupIds.Count > 0)
								{
									var unusedGroup = existingGroups.SingleOrDefault(g => g.Id == unusedGroupIds[0]);
									if (unusedGroup != null)
									{
										curGroup = unusedGroup;
										unusedGroupIds.RemoveAt(0);
									}
								}
								// insert new group if needed
								if (curGroup == null)
								{
									curGroup = new DirectionGroup();
									RecipeDataContext.Instance.Insert(curGroup);
								}
								curGroup.RecipeId = rec.Id;
								curGroup.DisplayOrder = curGroupDisplayOrder;
								curGroup.Title = null;
								RecipeDataContext.Instance.Update(curGroup);
								curDirDisplayOrder = 0;
								++curGroupDisplayOrder;
							}

							Direction curDir = null;
							if (unusedDirectionIds.Count > 0)
							{
								curDir = existingDirections.SingleOrDefault(d => d.Id == unusedDirectionIds[0]);
								unusedDirectionIds.RemoveAt(0);
							}
							else
							{
								curDir = new Direction();
								RecipeDataContext.Instance.Insert(curDir);
							}

							string dirText = line;
							dirText = Regex.Replace(dirText, @"^[0-9]*\.", "", RegexOptions.IgnoreCase).Trim();
							if (dirText.Length > 4000)
								dirText = dirText.Substring(0, 4000);

							curDir.DisplayOrder = curDirDisplayOrder;
							curDir.GroupId = curGroup.Id;
							curDir.Text = dirText;

							RecipeDataContext.Instance.Update(curDir);
							++curDirDisplayOrder;
						}
					}
				}
				RecipeDataContext.Instance.Commit();
				RecipeDataContext.Instance.CommitModificationBatch();

				// unused stuff, just nuke it
				foreach (var id in unusedGroupIds)
				{
					RecipeDataContext.Instance.Delete(existingGroups.SingleOrDefault(i => i.Id == id));
				}
				foreach (var id in unusedDirectionIds)
				{
					RecipeDataContext.Instance.Delete(existingDirections.SingleOrDefault(i => i.Id == id));
				}
			}
		}

		/// <summary>
		/// CALL ONLY FROM BACKGROUND THREAD!
		/// Capture out recipe ingredients & headers into free text form (group markers are in form [Group Title])
		/// </summary>
		/// <returns>Free text</returns>
		public static string GenerateFreeTextFromIngredients(Recipe rec)
		{
			StringBuilder bldr = new StringBuilder();
			for (int i = 0; i < rec.IngredientGroups.Count; ++i)
			{
				if (i > 0)
					bldr.Append(Environment.NewLine);
				var group = rec.IngredientGroups[i];
				if (!string.IsNullOrEmpty(group.Title))
				{
					bldr.AppendFormat("[{0}]{1}", group.Title, Environment.NewLine);
				}
				for (int j = 0; j < group.Ingredients.Count; ++j)
				{
					var ing = group.Ingredients[j];
					bldr.Append(ing.DisplayText + Environment.NewLine);
				}
			}
			return bldr.ToString();
		}

		/// <summary>
		/// CALL ONLY FROM BACKGROUND THREAD!
		/// Capture out recipe directions and headers into free text form (group markers are in form [Group Title])
		/// </summary>
		/// <returns>Free text</returns>
		public static string GenerateFreeTextFromDirections(Recipe rec)
		{
			StringBuilder bldr = new StringBuilder();
			for (int i = 0; i < rec.DirectionGroups.Count; ++i)
			{
				if (i > 0)
					bldr.Append(Environment.NewLine);
				var group = rec.DirectionGroups[i];
				if (!string.IsNullOrEmpty(group.Title))
				{
					bldr.AppendFormat("[{0}]{1}", group.Title, Environment.NewLine);
				}
				for (int j = 0; j < group.Directions.Count; ++j)
				{
					var dir = group.Directions[j];
					bldr.Append(dir.Text + Environment.NewLine);
				}
			}
			return bldr.ToString();
		}
	}
}
