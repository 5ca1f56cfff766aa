/*
 * Android adapter that renders recipes as list or grid items. It loads them from RecipeDataContext
 * in pages, filtered by favorites, tags and source, and ordered by modification date or by title.
 * Every filter and sort setter calls Reset, which drops the cached count and pages. A
 * RecipesModified handler does the same on the UI thread before notifying the view. GetView fills
 * title, source, tag line and thumbnail, taking thumbnails from a local file or from
 * ImageDownloader, whose callback checks that the view still shows the same position. Resource ids
 * are looked up by name once, in the constructor, from either the grid or the list layout.
 */
using System;
using Android.Widget;
using Android.Content;
using Android.Views;
using System.Text;
using System.Collections.Generic;
using Tornelio.Shared;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.Res;

namespace Tornelio.Data.Adapters
{
	public class RecipeListAdapter : BaseAdapter
	{
		private ListMode _Mode;
		public ListMode Mode
		{
			get { return this._Mode; }
			set { this._Mode = value; this.Reset(); }
		}

		private Boolean _Ascending;
		public Boolean Ascending
		{
			get { return this._Ascending; }
			set { this._Ascending = value; this.Reset(); }
		}

		private Tag[] _TagFilter;
		public Tag[] TagFilter
		{
			get { return this._TagFilter; }
			set { this._TagFilter = value; this.Reset(); }
		}

		private String[] _SourceFilter;
		public String[] SourceFilter
		{
			get { return this._SourceFilter; }
			set { this._SourceFilter = value; this.Reset(); }
		}

		private Boolean _Favorites;
		public Boolean Favorites
		{
			get { return this._Favorites; }
			set { this._Favorites = value; this.Reset(); }
		}

		private Context _Context;
		private int _ListItemViewId;
		private int _ListItemTextViewId;
		private int _ListItemImageViewId;
		private int _ListItemTagViewId;
		private int _ListItemSourceViewId;

		private List<Recipe> _RecipeCache = new List<Recipe>();
		private int _RecipeCount = 0;
		/// <summary>
		/// Kept in a field so Dispose can unsubscribe the same anonymous delegate that was added.
		/// </summary>
		private DatabaseModificationEventHandler<Recipe> _RecipesModified;

		public RecipeListAdapter(Context ctx, Boolean useRecipeGrid) 
		{
			// Defaults to newest first: date order, descending. These setters run before _Context
			// is set, which works because Reset touches only the caches.
			this.Mode = ListMode.LastModified;
			this.Ascending = false;
			
			this._Context = ctx;
			
			// Both branches look up ids by resource name, and a name missing from the package
			// yields 0.
			if(useRecipeGrid)
			{
			    _ListItemViewId = _Context.Resources.GetIdentifier("recipegriditem", "layout", _Context.PackageName);
				_ListItemTextViewId = _Context.Resources.GetIdentifier("recipeGridItemText", "id", _Context.PackageName);
				_ListItemImageViewId = _Context.Resources.GetIdentifier("recipeGridItemImage", "id", _Context.PackageName);
				_ListItemTagViewId = _Context.Resources.GetIdentifier("recipeGridItemTags", "id", _Context.PackageName);
				_ListItemSourceViewId = _Context.Resources.GetIdentifier("recipeGridItemSource", "id", _Context.PackageName);
			}
			else
			{
				_ListItemViewId = _Context.Resources.GetIdentifier("recipelistitem", "layout", _Context.PackageName);
				_ListItemTextViewId = _Context.Resources.GetIdentifier("recipeListItemText", "id", _Context.PackageName);
				_ListItemImageViewId = _Context.Resources.GetIdentifier("recipeListItemImage", "id", _Context.PackageName);
				_ListItemTagViewId = _Context.Resources.GetIdentifier("recipeListItemTags", "id", _Context.PackageName);
				_ListItemSourceViewId = _Context.Resources.GetIdentifier("recipeListItemSource", "id", _Context.PackageName);
			}

			// Reset and NotifyDataSetChanged are posted together to the UI thread, so the cache is
			// empty before the list asks for rows again.
			RecipeDataContext.RecipesModified += _RecipesModified = delegate(List<DatabaseModification<Recipe>> modifications) 
			{
				Utility.Log("Resetting recipe datasource");
				
				Utility.RunOnUIThread(_Context, delegate {
					this.Reset();
					NotifyDataSetChanged();	
	            });
			};
		}

		/// <summary>
		/// Clears the cached count and pages; the next Count, GetItemId or GetView reads fresh from
		/// the data context.
		/// </summary>
		public void Reset()
		{
			this._RecipeCount = 0;
			this._RecipeCache.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			RecipeDataContext.RecipesModified -= _RecipesModified;
			base.Dispose(disposing);
		}

		#region implemented abstract members of BaseAdapter
		
		public override int Count
		{
			get
			{
				// Zero means "not yet counted", so filters with no matches are counted again on
				// every read.
				if(this._RecipeCount == 0)
					this._RecipeCount = RecipeDataContext.Instance.GetRecipeCount(Favorites, TagFilter, SourceFilter);

				return this._RecipeCount;
			}
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override long GetItemId(int position)
		{
			// Unlike GetView, this fetches at most one page per call. Example: 20 cached and
			// position 50; one page is appended from offset 20, and unless it reaches past 50 the
			// id is 0.
			if(this._RecipeCache.Count == 0 || this._RecipeCache.Count <= position)
			{
				//Load incrementally
				Recipe[] recipes = null;
				if(this.Mode == ListMode.LastModified)
					recipes = RecipeDataContext.Instance.GetRecipeListByDate(this._RecipeCache.Count, this.Ascending, this.Favorites, TagFilter, SourceFilter);
				else
					recipes = RecipeDataContext.Instance.GetRecipeListByTitle(this._RecipeCache.Count, this.Ascending, this.Favorites, TagFilter, SourceFilter);

				Utility.Log("Loading {0} recipes starting at {1}", recipes.Length, this._RecipeCache.Count);
				this._RecipeCache.AddRange(recipes);
			}

			// 0 is returned whenever the position lies beyond what is cached.
			if(this._RecipeCache.Count > 0 && (this._RecipeCache.Count - 1) >= position)
				return this._RecipeCache[position].Id;
			else
   			    return 0;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			Utility.Log("Loading recipe list view: " + position);

			//Load incrementally
			while(this._RecipeCache.Count <= position)
			{
				if(this._RecipeCache.Count != 0 && this._RecipeCache.Count > position)
					break;

				Recipe[] recipes = null;
				if(this.Mode == ListMode.LastModified)
					recipes = RecipeDataContext.Instance.GetRecipeListByDate(this._RecipeCache.Count, this.Ascending, this.Favorites, TagFilter, SourceFilter);
				else
					recipes = RecipeDataContext.Instance.GetRecipeListByTitle(this._RecipeCache.Count, this.Ascending, this.Favorites, TagFilter, SourceFilter);

				Utility.Log("Loading {0} recipes starting at {1}", recipes.Length, this._RecipeCache.Count);
				this._RecipeCache.AddRange(recipes);

				// An empty page marks the end of the data, so the loop stops and a position past
				// the end falls through to return null.
				if(recipes.Length == 0)
					break;
			}

			if(this._RecipeCache.Count > position)
			{
				Recipe r = this._RecipeCache[position];

				// The reused or inflated root must be a RelativeLayout for the lookups below to
				// work.
				RelativeLayout view = (convertView ?? LayoutInflater.FromContext(this._Context).Inflate(this._ListItemViewId, parent, false)) as RelativeLayout;

				ImageView thumb = view.FindViewById<ImageView>(_ListItemImageViewId);
				
				if(thumb != null)
				{
					// A reused view may still hold another row's image, so it is hidden and
					// cleared before this row's image is decided.
					thumb.Visibility = ViewStates.Invisible;
					thumb.SetImageResource(0);
					thumb.Invalidate();
					// Records which row this ImageView now shows. The download callback compares
					// against it because the view can be reassigned to another row before the
					// download finishes.
					thumb.Tag = position;
					
					if(!String.IsNullOrEmpty(r.ImageUrl) || r.ImageModifiedLocally)
					{
				        thumb.Visibility = ViewStates.Visible;
				        // While FirstSync is true the thumbnail is made visible but left empty; no
				        // image is loaded.
				        if(!UserSettings.Settings.FirstSync)
				        {
							// A locally changed image takes priority over the remote URL and is
							// read from the local thumbnail path for this recipe id.
							if(r.ImageModifiedLocally)
							{
								//Load the thumb from the local pic we just uploaded
						        String path = ImageDownloader.GetPathToLocalThumbnail(r.Id);
								Utility.Log("showing image from local upload: " + path);
								// The drawable is decoded on the calling thread; only the swap
								// into the view is posted to the UI thread.
								Drawable img = Drawable.CreateFromPath(path);
								
								Utility.RunOnUIThread(Utility.AppContext, delegate() 
								{
									//Cleanup the image view
        	                        if(thumb.Drawable is BitmapDrawable)
            	                    {
                	                    // The old bitmap is detached from the view before Recycle
                	                    // frees its pixels.
                	                    BitmapDrawable bd = thumb.Drawable as BitmapDrawable;
                    	                thumb.SetImageDrawable(null);
                        	            bd.Bitmap.Recycle();
                            	        bd.Dispose();
                    	            }
				
        	                        //Show the actual image
            	                    thumb.SetImageDrawable(img);
                	                thumb.Invalidate();
			
            	                    thumb = null;
                	                img = null;
								});
							}
							else if(!String.IsNullOrEmpty(r.ImageUrl))
							{
					            //Show the pic to the user, start a background thread to download...
					            ImageDownloader.GetRecipeThumbEx(r.ImageUrl, position, delegate(String path, int posIndex) 
					            {
									//There it is!
									if(posIndex == Convert.ToInt32(thumb.Tag))
									{
					                    // Reached only while the view's Tag still equals the
					                    // position the download was for. Example: if the view was
					                    // reused for row 12 when row 3's download completes, the
					                    // image is dropped.
					                    Drawable img = Drawable.CreateFromPath(path);

										Utility.RunOnUIThread(Utility.AppContext, delegate() 
										{
					                        //Cleanup the image view
					                        if(thumb.Drawable is BitmapDrawable)
					                        {
					                            BitmapDrawable bd = thumb.Drawable as BitmapDrawable;
					                            thumb.SetImageDrawable(null);
					                            bd.Bitmap.Recycle();
					                            bd.Dispose();
					                        }

					                        //Show the actual image
					                        thumb.SetImageDrawable(img);
					                        thumb.Invalidate();
			
					                        thumb = null;
					                        img = null;
										});
									}
								});
							}
				        }
					}
					else
					{
				        thumb.Visibility = ViewStates.Invisible;
					}
				}
	
				TextView source = view.FindViewById<TextView>(_ListItemSourceViewId);
				
				if(source != null)
				{
                    // Dynamically hide layouts when views are hidden. This way we can share the same code with the recipe list and grid.
                    if(!String.IsNullOrEmpty(r.Source))
					{
                        // Source is shown upper-cased. An empty or null source hides the view with
                        // Gone, so the layout closes the gap.
                        source.Visibility = ViewStates.Visible;
						source.Text = r.Source.ToUpper();
					}
					else
					{
                        source.Visibility = ViewStates.Gone;
					}
				}
	
				TextView title = view.FindViewById<TextView>(_ListItemTextViewId);
				// The title view is not null-checked, so every layout used here must define it.
				title.SetText(r.Title, Android.Widget.TextView.BufferType.Normal);

				TextView tags = view.FindViewById<TextView>(_ListItemTagViewId);
				
	
                // Dynamically hide layouts when views are hidden. This way we can share the same code with the recipe list and grid.
                if(tags != null)
				{
					// Tag names are lower-cased and joined with " · ", so tags Soup and Quick give
					// "soup · quick".
					if(r.Tags.Count > 0)
					{
                        tags.Visibility = ViewStates.Visible;
						
						StringBuilder tagNames = new StringBuilder();
						int tagCount = 0;
			            foreach(ItemTag itemTag in r.Tags)
			            {
						   if(tagCount > 0)
						       tagNames.Append(" · ");
											
			                tagNames.Append(itemTag.Tag.Text.ToLower());
							tagCount++;
			            }
			
						tags.Text = tagNames.ToString();
					}
					else
					{
                        tags.Visibility = ViewStates.Gone;
					}
				}
				
				// And we need to give the recipe title the right number of lines because recipes can have their extra lines deleted
                int usedLines = 1;
                // Title line count: without a tag view it is 2, or 3 when the source is empty.
                // With a tag view and a source view but an empty source, it is 2 when there are
                // tags and 3 when there are none. Every other case keeps 1.
                if(tags == null)
                {
                    usedLines = 2;
                    if(String.IsNullOrEmpty(r.Source))
                        usedLines = 3;
                }
                else if(source != null && String.IsNullOrEmpty(r.Source))
                {
                    if(r.Tags.Count > 0)
                        usedLines = 2;
                    else
                        usedLines = 3;
                }

                title.SetLines(usedLines);
				
				return view;
			}
			
			// A position past the loaded data yields no view.
			return null;
		}
		#endregion
	}
}
