/*
 * Shows recipe search results. OnCreate reads the query from the launching intent and lists up to
 * 100 matches. Because the activity is single-top, later search intents arrive in OnNewIntent.
 * There a numeric intent data value picks a recipe directly, and anything else re-runs the text
 * search. Picking a recipe, from the list or from such an intent, stores its id on the home
 * activity, flags the application to skip its resume sync and finishes. The action bar's logo and
 * title are taken from the home activity's current navigation entry.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Graphics;
using Tornelio.Data;
using Tornelio.Shared;
using Java.Lang;
using Android.Util;

namespace Tornelio
{
	/// <summary>
	/// SingleTop sends a new search to OnNewIntent of the instance already on top instead of
	/// stacking another results screen.
	/// </summary>
	[Activity (
		Label = "Search Results",
		LaunchMode=Android.Content.PM.LaunchMode.SingleTop,
		ConfigurationChanges=Android.Content.PM.ConfigChanges.Orientation,
		ScreenOrientation = ScreenOrientation.Portrait
	)]	
    [IntentFilter(new[] { Android.Content.Intent.ActionSearch }, Categories = new[] { Intent.CategoryDefault })]
    [MetaData("android.app.default_searchable", Value = "tornelio.SearchActivity")]
    [MetaData("android.app.searchable", Resource = "@xml/searchable")]
    public class SearchActivity : BaseActivity
	{
		List<SearchResultItem> _Results;
		ListView _RecipeList;
		TextView _NoResults;
		
		int _RecipeId;
		string _Query;

		protected override void OnCreate (Bundle bundle)
		{
			SetContentView (Resource.Layout.SearchResults);
			
			// Read here only for logging. Picking a recipe from an intent is handled in
			// OnNewIntent.
			_RecipeId = Intent.GetIntExtra("recipe_id", -1);
			_Query = Intent.GetStringExtra("query");

			Utility.Log("search query: " + _Query);
			Utility.Log("search recipe: " + _RecipeId);
			
			_RecipeList = FindViewById<ListView>(Resource.Id.search_are_results_list);
			_NoResults = FindViewById<TextView>(Resource.Id.search_are_results_noresults);
			
			_NoResults.Text = string.Format("No results found for \"{0}\"", _Query);
			
			// Results are capped at 100 items.
			_Results = RecipeDataContext.Instance.SearchRecipes(_Query, 100);
			
			_RecipeList.Adapter = new ArrayAdapter(this, Resource.Layout.RecipeItem, _Results);
			_RecipeList.SetBackgroundColor(Utility.ColorFromResource(this, Resource.Color.listview_background));
			_RecipeList.Divider = new ColorDrawable(Color.Argb(255, 230, 230, 230));
			_RecipeList.DividerHeight = 1;
			_RecipeList.CacheColorHint = Utility.ColorFromResource(this, Resource.Color.listview_background);
			_RecipeList.ItemClick += _RecipeList_ItemClick;
			// When the result list is empty, the list view shows the "No results" label in its
			// place.
			_RecipeList.EmptyView = _NoResults;
			
			ActionBar.SetDisplayHomeAsUpEnabled(true);
			ActionBar.SetDisplayUseLogoEnabled(true);
			// Relies on HomeActivity.Instance being set. The logo and title are indexed by its
			// NavIndex.
			ActionBar.SetLogo(HomeActivity.Instance._NavIcons[HomeActivity.Instance.NavIndex]);
			ActionBar.Title = HomeActivity.Instance._NavTitles[HomeActivity.Instance.NavIndex];
			
			base.OnCreate (bundle);
		}
		
		protected override void OnNewIntent (Intent intent)
		{
			if (intent.Action == Intent.ActionSearch)
			{
				// user_query is preferred, and query is the fallback when it is missing or empty.
				string query = intent.GetStringExtra("user_query");
				if (string.IsNullOrEmpty(query))
					query = intent.GetStringExtra("query");
				
				int recipeId = -1;
				// A missing or non-numeric DataString makes TryParse yield 0, which runs a text
				// search. A numeric value such as "42" calls ShowRecipe(42).
				int.TryParse(intent.DataString, out recipeId);
				
				switch (recipeId)
				{
					case 0:
						_Query = query;
						_NoResults.Text = string.Format("No results found for \"{0}\"", _Query);
						_Results = RecipeDataContext.Instance.SearchRecipes(query, 100);
						_RecipeList.Adapter = new ArrayAdapter(this, Resource.Layout.RecipeItem, _Results);
						_RecipeList.Invalidate();
						break;
					default:
						ShowRecipe(recipeId);
						break;	
				}
			}
			
			base.OnNewIntent(intent);
		}
		
		#region Menu Actions
		
		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.MainIcons, menu);
			
			var searchView = (SearchView)menu.FindItem (Resource.Id.search).ActionView;
			// Pre-fills the search box with the current query without submitting it.
			searchView.SetQuery(_Query, false);

			var mgr = (SearchManager)GetSystemService(Context.SearchService);
			searchView.SetSearchableInfo(mgr.GetSearchableInfo(ComponentName));
			
			return true;
		}
		
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					PepperApp.BlockResumeSync = true;
					PepperApp.SwitchFromActivity = Class.Name;
					Finish();
					return true;
			}
			
			return false;
		}
		
		public override void OnBackPressed ()
		{
			PepperApp.BlockResumeSync = true;
			PepperApp.SwitchFromActivity = Class.Name;
			
			base.OnBackPressed ();
		}
		#endregion
		
		#region List Item Actions

		void _RecipeList_ItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			// The list position indexes _Results directly, which holds because the adapter was
			// built from the same list.
			ShowRecipe(_Results[e.Position].ItemId);
		}
		
		// Hands the recipe id to the home activity through its SearchRecipeId field, then closes
		// so the home screen is shown.
		public void ShowRecipe(int recipeId)
		{
			PepperApp.BlockResumeSync = true;
			PepperApp.SwitchFromActivity = "tornelio.SearchActivity";
			
			HomeActivity.Instance.SearchRecipeId = recipeId;
			
			Finish();
		}
		
		#endregion
	}
}
