/*
 * Content provider that answers search-suggestion queries with recipe matches. It builds rows in
 * an in-memory cursor with id, display text and intent-data columns. Only Query does work; the
 * other overrides change nothing and report zero rows or a null URI.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Tornelio.Shared;

namespace Tornelio.Data
{
	[ContentProvider(new[] { "tornelio.RecipeSearchProvider" })]
	public class RecipeSearchProvider: ContentProvider
	{
		#region implemented abstract members of ContentProvider
		
		public override int Delete (Android.Net.Uri uri, string selection, string[] selectionArgs)
		{
			return 0;
		}

		public override string GetType (Android.Net.Uri uri)
		{
			return "Recipes";
		}

		public override Android.Net.Uri Insert (Android.Net.Uri uri, Android.Content.ContentValues values)
		{
			return null;
		}

		public override bool OnCreate ()
		{
			return true;
		}

		public override ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			// Each row uses the recipe id as both the row id and the suggestion's intent data, so
			// picking a suggestion hands that id to the launched intent.
			MatrixCursor mc = new MatrixCursor(new string[] { BaseColumns.Id, SearchManager.SuggestColumnText1, SearchManager.SuggestColumnIntentData });
			
			// When the last segment is search_suggest_query itself, no query text follows it and
			// the cursor stays empty. Otherwise that segment is the query, lower-cased, with
			// results capped at 50.
			if(uri.LastPathSegment.ToLower() != "search_suggest_query")
			{
				Utility.Log("searching for: {0}", uri.LastPathSegment.ToLower());
				List<SearchResultItem> recipes = RecipeDataContext.Instance.SearchRecipesNormalized(uri.LastPathSegment.ToLower(), 50);
				Utility.Log("{0} results for search: {1}", recipes.Count, uri.LastPathSegment.ToLower());
				
				foreach(SearchResultItem r in recipes)
				{
					mc.AddRow(new Java.Lang.Object[] { r.ItemId.ToString(), r.Text, r.ItemId.ToString() });
				}
			}
			
			return mc;
		}

		public override int Update (Android.Net.Uri uri, Android.Content.ContentValues values, string selection, string[] selectionArgs)
		{
			return 0;
		}

		#endregion


		
	}
}
