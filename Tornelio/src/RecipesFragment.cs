/*
 * An Android fragment that shows the recipe collection through one RecipeListAdapter, in either a
 * ListView or a GridView. On tablet layouts it also wires an options bar with a sort indicator, an
 * add button, a filter summary and a list/grid toggle. OnCreate builds the adapter, and
 * OnCreateView binds the views, choosing phone or tablet wiring by whether the header layout
 * exists. Sort order and the favorites, tag and source filters live in application-wide state and
 * are pushed into the adapter by UpdateAdapterSettings, which NotifyRecipeSortFilterChanged reruns
 * before refreshing. Sync completion is handled only between OnResume and OnPause, and thumbnail
 * bitmaps are released on view switches and on detach.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Tornelio.Data;
using Tornelio.Data.Adapters;
using Tornelio.Shared;

namespace Tornelio
{	
	public class RecipesFragment : BaseFragment
	{
		/// <summary>
		/// Static, so it is shared by every instance. It is loaded from settings each time a view
		/// is created and cleared after the first sync completes, so the full adapter reset happens
		/// once.
		/// </summary>
		static bool _FirstSync = false;
		
		RecipeListAdapter _RecipeAdapter;
		ListView _RecipeList;
		GridView _GridView;
		TextView _NoItems;
		ImageView _ToggleIndicator;
		ImageButton _ListButton;
		ImageButton _GridButton;
		TextView _SortText;
		ImageView _SortArrow;
		TextView _FilterText;
		TextView PaddingFooter;
		/// <summary>
		/// The handlers are kept so InitRecipeListView and InitGridView can remove the previous
		/// lambda before adding a new one. Otherwise each rebind would stack another handler, and
		/// one tap would open the detail several times.
		/// </summary>
		EventHandler<AdapterView.ItemClickEventArgs> _ListItemClick;
		EventHandler<AdapterView.ItemClickEventArgs> _GridItemClick;

		public static RecipesFragment NewInstance() 
		{ 
			var recipesFragment = new RecipesFragment(); 
			return recipesFragment; 
		}

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			Utility.Log("recipelist oncreate");

			// Built before any view exists, with the current sort and filters applied. BindUI
			// replaces it on phone layouts.
			_RecipeAdapter = new RecipeListAdapter(Activity, PepperApp.UseRecipeGrid);
			
			UpdateAdapterSettings();
        }
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			
			var view = inflater.Inflate(Resource.Layout.RecipesFragment, container, false);
			
			BindUI(view);
			
			// Read after BindUI has run. SyncManager_SynchronizationComplete checks it to decide
			// whether to reset the adapter.
			_FirstSync = UserSettings.Settings.FirstSync;
			
			return view;
		}
		
		public override void OnResume()
		{
			// Subscribing here and unsubscribing in OnPause keeps sync events from reaching a
			// fragment that is not resumed. Removing with a new delegate instance works because
			// delegates compare by target and method.
			PepperApp.SyncManager.SynchronizationComplete += new SynchronizationCompleteHandler(SyncManager_SynchronizationComplete);
			
			// Cook mode may have changed while paused, so the footer is added or removed to match.
			AdjustBottomPadding();
			
			base.OnResume();
		}
		
		public override void OnPause()
		{
			PepperApp.SyncManager.SynchronizationComplete -= new SynchronizationCompleteHandler(SyncManager_SynchronizationComplete);
			
			base.OnPause();
		}

		public override void OnDetach()
		{
			// Thumbnails are freed while the cells still hold them, before the adapter itself is
			// disposed.
			DisposeThumbs();
			_RecipeAdapter.Dispose();
		
			base.OnDetach();
		}

		public void NotifyRecipeSortFilterChanged()
		{
			UpdateAdapterSettings();
			
			_RecipeAdapter.NotifyDataSetChanged();
			
			// _SortText is bound only in the tablet layout, so phones skip the sort indicator.
			if (_SortText != null)
				UpdateTabletSortIndicator();
			
			UpdateFilterText();
		}
		
		void UpdateAdapterSettings()
		{
			_RecipeAdapter.Favorites = PepperApp.FavoritesFilterOn;
			
			// SortIndex 0 sorts by title ascending, 1 by title descending, 2 by last modified
			// descending and 3 by last modified ascending. Any other value leaves Mode and
			// Ascending as they were.
			if (PepperApp.SortIndex == 0)
			{
				_RecipeAdapter.Ascending = true;
				_RecipeAdapter.Mode = ListMode.Alphabetical;
			}
			else if (PepperApp.SortIndex == 1)
			{
				_RecipeAdapter.Ascending = false;
				_RecipeAdapter.Mode = ListMode.Alphabetical;
			}
			else if (PepperApp.SortIndex == 2)
			{
				_RecipeAdapter.Ascending = false;
				_RecipeAdapter.Mode = ListMode.LastModified;
			}
			else if (PepperApp.SortIndex == 3)
			{
				_RecipeAdapter.Ascending = true;
				_RecipeAdapter.Mode = ListMode.LastModified;
			}
			
			// Only keys whose flag is true become filter tags, each looked up by key. For example,
			// {5: true, 7: false} yields just tag 5.
			var tags = new List<Tag>();
			
			foreach (var pair in TornelioApplication.Instance.FilterTagBooleans)
			{
				if (pair.Value)
				{
					var t = RecipeDataContext.Instance.Find<Tag>(pair.Key);
					
					tags.Add(t);
				}
			}
			
			_RecipeAdapter.TagFilter = tags.ToArray();
			
			var allSources = RecipeDataContext.Instance.GetRecipeSources();
			var sources = new List<string>();
			
			// Sources are filtered by the key strings themselves, with no lookup.
			foreach (var pair in TornelioApplication.Instance.FilterSourceBooleans)
			{
				if (pair.Value)
				{
					sources.Add(pair.Key);
				}
			}
			
			_RecipeAdapter.SourceFilter = sources.ToArray();
		}
		
		void SyncManager_SynchronizationComplete(SynchronizationResult result)
		{
			// Both the stored setting and the static flag are cleared first, so later syncs only
			// refresh the summary text.
			if (_FirstSync)
			{
				UserSettings.Settings.FirstSync = false;
				_FirstSync = false;
				
				// Blast everything away and bind again
				_RecipeAdapter.Reset();
				_RecipeAdapter.NotifyDataSetChanged();
			}
			
			UpdateFilterText();
		}
		
		void BindUI(View view)
		{
			_NoItems = view.FindViewById<TextView>(Resource.Id.recipelist_noitems);
			
			// With an empty database, the layout's own empty text stays. With recipes present, an
			// empty list can only mean the filters excluded everything.
			if (RecipeDataContext.Instance.GetRecipeCount() > 0)
			{
				_NoItems.Text = "No results found for your filters";
			}

			_RecipeList = view.FindViewById<ListView>(Resource.Id.recipelist_listview);
			
			var optionsBar = view.FindViewById<RelativeLayout>(Resource.Id.recipelist_header);

			// Only the tablet layout contains the header, so its presence selects the wiring.
			if (optionsBar != null)
			{
				// Tablet
				BindOptionsBar(view);
			}
			else
			{
				// Phone
				_RecipeAdapter.Dispose();
				// On phones the adapter is rebuilt with the current grid flag and settings.
				// _GridView stays null, so only the list is used.
				_RecipeAdapter = new RecipeListAdapter(Activity, PepperApp.UseRecipeGrid);
				UpdateAdapterSettings();
				
				InitRecipeListView();
			}
		}

		/// <summary>
		/// Depends on fields bound only by BindOptionsBar. The adapter takes the grid flag at
		/// construction, so each branch disposes and recreates it after flipping the flag.
		/// </summary>
		public void ToggleListView()
		{
			if (PepperApp.UseRecipeGrid)
			{
				// List View
				DisposeThumbs();
				
				PepperApp.UseRecipeGrid = false;
				
				IndicateGridViewActive();
				
				_GridView.Visibility = ViewStates.Gone;
				// The hidden view drops its adapter so only the visible view binds rows.
				_GridView.Adapter = null;
				_RecipeList.Visibility = ViewStates.Visible;
				
				_RecipeAdapter.Dispose();
				_RecipeAdapter = new RecipeListAdapter(Activity, PepperApp.UseRecipeGrid);
				UpdateAdapterSettings();
				
				InitRecipeListView();
			}
			else
			{
				// Grid View
				DisposeThumbs();
				
				PepperApp.UseRecipeGrid = true;
				
				IndicateGridViewActive();
				
				_RecipeList.Visibility = ViewStates.Gone;
				_RecipeList.Adapter = null;
				_GridView.Visibility = ViewStates.Visible;
				
				_RecipeAdapter.Dispose();
				_RecipeAdapter = new RecipeListAdapter(Activity, PepperApp.UseRecipeGrid);
				UpdateAdapterSettings();
				
				InitGridView();
			}
		}
		
		void BindOptionsBar(View view)
		{
			_ToggleIndicator = view.FindViewById<ImageView>(Resource.Id.recipelist_toggle_indicator);
			_ListButton = view.FindViewById<ImageButton>(Resource.Id.recipelist_listbutton);
			_GridButton = view.FindViewById<ImageButton>(Resource.Id.recipelist_gridbutton);
			
			_SortText = view.FindViewById<TextView>(Resource.Id.recipelist_header_sortdirection);
			_SortArrow = view.FindViewById<ImageView>(Resource.Id.recipelist_header_sortarrow);
			
			UpdateTabletSortIndicator();

			var addButton = view.FindViewById<ImageButton>(Resource.Id.recipelist_add);
			
			addButton.Click += delegate(object sender, EventArgs e)
			{	
				HomeActivity.Instance.StartEditRecipe(-1);
			};
			
			_FilterText = view.FindViewById<TextView>(Resource.Id.filterTextView);
			var clearFilters = view.FindViewById<RelativeLayout>(Resource.Id.clear_filter_layout);
			
			// Turns off favorites, tags and sources, then reruns UpdateAdapterSettings and
			// refreshes the list, sort indicator and summary.
			clearFilters.Click += delegate(object sender, EventArgs e)
			{
				PepperApp.FavoritesFilterOn = false;
				PepperApp.ClearTagFilter();
				PepperApp.ClearSourceFilter();
				
				NotifyRecipeSortFilterChanged();
			};
			
			_GridView = view.FindViewById<GridView>(Resource.Id.recipelist_gridview);
			
			// In list mode the layout's default visibility is kept. Grid mode swaps visibility
			// explicitly.
			if (PepperApp.UseRecipeGrid)
			{
				_GridView.Visibility = ViewStates.Visible;
				_RecipeList.Visibility = ViewStates.Gone;
				
				InitGridView();
			}
			else
			{
				InitRecipeListView();
			}
			
			UpdateFilterText();
		}

		void UpdateFilterText()
		{
			// The phone layout has no filter summary.
			if (_FilterText == null) return;
			
			if (UserSettings.Settings.FirstSync)
			{
				_FilterText.Text = string.Empty;
				return;
			}
			
			var text = string.Empty;
			
			var recipeCount = RecipeDataContext.Instance.GetRecipeCount();
			var tagsFilterCount = TornelioApplication.Instance.TagFilterCount;
			var tagsFilterOn = tagsFilterCount > 0;
			var sourcesFilterCount = TornelioApplication.Instance.SourceFilterCount;
			var sourcesFilterOn = sourcesFilterCount > 0;
			
			// Example: favorites on, 2 tags, 1 source, 40 recipes with 12 shown gives "12 of 40
			// Recipes / Filtered by Favorites and 2 Categories and 1 Source", with the numbers and
			// Favorites in bold.
			if (!PepperApp.FavoritesFilterOn && !tagsFilterOn && !sourcesFilterOn)
			{
				// No filters
				text = "<b>" + recipeCount + "</b> Recipes";
			}
			else
			{
				// The adapter's Count is the filtered row count, so it is only correct after
				// UpdateAdapterSettings has run.
				var filteredCount = _RecipeAdapter.Count;
				
				text = "<b>" + filteredCount + "</b> of <b>" + recipeCount + "</b> Recipes / Filtered by ";
				
				if (PepperApp.FavoritesFilterOn)
				{
					text += "<b>Favorites</b>";
					
					if (tagsFilterOn || sourcesFilterOn)
					{
						text += " and ";
					}
				}
				
				if (tagsFilterOn)
				{
					text += "<b>" + tagsFilterCount + "</b> ";
					
					text += tagsFilterCount == 1 ? "Category" : "Categories";
					
					if (sourcesFilterOn)
					{
						text += " and ";
					}
				}
				
				if (sourcesFilterOn)
				{
					text += "<b>" + sourcesFilterCount + "</b> ";
					
					text += sourcesFilterCount == 1 ? "Source" : "Sources";
				}
			}

			// If HTML conversion fails, the error is written to the console and the previous text
			// stays.
			try
			{
				_FilterText.TextFormatted = Android.Text.Html.FromHtml(text);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
			}
		}
		
		void InitRecipeListView()
		{
			// The footer goes in before the adapter is assigned, as older Android ListView
			// versions require for footers.
			if (PepperApp.IsInCookMode)
			{
				// Add additional padding at bottom to accomodate cook bar
				AddPaddingFooter();
			}
			
			_RecipeList.Adapter = _RecipeAdapter;
			
			_RecipeList.SetBackgroundColor(Utility.ColorFromResource(Activity, Resource.Color.listbg));
			
			// A light grey divider, 1 pixel high.
			_RecipeList.Divider = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Argb(255, 230, 230, 230));
			_RecipeList.DividerHeight = 1;
			// The cache color hint matches the background so scrolling does not flash a different
			// color.
			_RecipeList.CacheColorHint = Utility.ColorFromResource(Activity, Resource.Color.listbg);
			
			if (_NoItems != null)
			{
				// The view swaps to _NoItems automatically when the adapter reports no items.
				_RecipeList.EmptyView = _NoItems;
			}
			
			_RecipeList.ItemClick -= _ListItemClick;
			_RecipeList.ItemClick += _ListItemClick = (sender, e) =>
			{
				// The row id reported by the adapter is passed on as the recipe id.
				ListItemClicked((int)e.Id);
			};
		}
		
		void InitGridView()
		{			
			_GridView.Adapter = _RecipeAdapter;
			
			if (_NoItems != null)
			{
				_GridView.EmptyView = _NoItems;
			}
			
			_GridView.ItemClick -= _GridItemClick;
			_GridView.ItemClick += _GridItemClick = (sender, e) =>
			{
				ListItemClicked((int)e.Id);
			};
		}

		void ListItemClicked(int id)
		{
			Utility.Log("recipe list item clicked");
			
			Analytics.TrackEvent("recipe_opendetail");
			
			HomeActivity.Instance.ShowRecipeDetail(id);
		}
		
		void TabletSelectSort(int sortIndex)
		{
			// Reselecting the current sort does nothing.
			if (PepperApp.SortIndex != sortIndex)
			{
				PepperApp.SortIndex = sortIndex;
				
				UpdateTabletSortIndicator();
				
				NotifyRecipeSortFilterChanged();
			}
		}
		
		void UpdateTabletSortIndicator()
		{
			// The arrow mirrors UpdateAdapterSettings: up means ascending and down means
			// descending. Indices outside 0–3 leave the indicator unchanged.
			switch (PepperApp.SortIndex)
			{
				case 0:
					_SortText.TextFormatted = Android.Text.Html.FromHtml("Sorted by <b>TITLE</b>");
					_SortArrow.SetImageResource(Resource.Drawable.arrow_up);
					break;
				case 1:
					_SortText.TextFormatted = Android.Text.Html.FromHtml("Sorted by <b>TITLE</b>");
					_SortArrow.SetImageResource(Resource.Drawable.arrow_down);
					break;
				case 2:
					_SortText.TextFormatted = Android.Text.Html.FromHtml("Sorted by <b>DATE</b>");
					_SortArrow.SetImageResource(Resource.Drawable.arrow_down);
					break;
				case 3:
					_SortText.TextFormatted = Android.Text.Html.FromHtml("Sorted by <b>DATE</b>");
					_SortArrow.SetImageResource(Resource.Drawable.arrow_up);
					break;
			}
		}
		
		void IndicateGridViewActive()
		{
			// The active mode's button is shown selected and disabled, so only the other mode can
			// be picked.
			_ToggleIndicator.SetImageResource(PepperApp.UseRecipeGrid ? Resource.Drawable.header_toggleslider_2 : Resource.Drawable.header_toggleslider_1);
			
			_GridButton.Selected = PepperApp.UseRecipeGrid;
			_GridButton.Enabled = !PepperApp.UseRecipeGrid;
			_ListButton.Selected = !PepperApp.UseRecipeGrid;
			_ListButton.Enabled = PepperApp.UseRecipeGrid;
		}
		
		void DisposeThumbs()
		{
			// Try to release any downloaded images
			// The GC doesn't work so great since we have
			// a reference to images within ImageViews in
			// cells
			
			if (_GridView != null)
			{
				DisposeThumbs(_GridView, Resource.Id.RecipeGridCellView_image);
			}
			
			if (_RecipeList != null)
			{
				DisposeThumbs(_RecipeList, Resource.Id.RecipeListCellView_imageView);
			}
		}
		
		/// <summary>
		/// Visits only the currently attached child cells, not every adapter item. Each bitmap is
		/// detached from its ImageView before Recycle, so the view never draws a recycled bitmap.
		/// </summary>
		void DisposeThumbs(AbsListView listView, int thumbResourceId)
		{
			for (int i = 0; i < listView.ChildCount; i++)
			{
				var child = listView.GetChildAt(i);
				
				var imageView = child.FindViewById<ImageView>(thumbResourceId);
				
				if (imageView != null && imageView.Drawable is Android.Graphics.Drawables.BitmapDrawable)
				{
					var drawable = (Android.Graphics.Drawables.BitmapDrawable)imageView.Drawable;
					
					imageView.SetImageDrawable(null);
					
					drawable.Bitmap.Recycle();
					
					drawable.Dispose();
				}
			}
		}
		
		void AddPaddingFooter()
		{
			if (PaddingFooter != null)
				_RecipeList.RemoveFooterView(PaddingFooter);
			// SetHeight is in pixels, so the gap is 48 pixels, not density-scaled. Any earlier
			// footer is removed first, so at most one exists.
			PaddingFooter = new TextView(Activity);
			PaddingFooter.SetHeight(48);
			_RecipeList.AddFooterView(PaddingFooter);
		}
		
		void AdjustBottomPadding()
		{
			// Brings the footer in line with cook mode: adds one if missing and removes it when
			// cook mode is off.
			if (PepperApp.IsInCookMode)
			{
				if (PaddingFooter == null)
				{
					AddPaddingFooter();
				}
			}
			else
			{
				if (PaddingFooter != null)
				{
					_RecipeList.RemoveFooterView(PaddingFooter);
					PaddingFooter = null;
				}
			}
		}
	}
}
