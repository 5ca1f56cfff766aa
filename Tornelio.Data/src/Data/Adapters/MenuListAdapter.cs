/*
 * Android list adapter that shows menu titles, fetching menus from RecipeDataContext in pages and
 * caching them in order. Count is cached until Reset clears it. Reset runs whenever Mode or
 * Ascending changes, or when the data context reports menu modifications; in that case it runs on
 * the UI thread and the list is then notified. GetItemId and GetView extend the cache page by page
 * until the requested position is covered, requesting each new page at an offset equal to the
 * cache's current size.
 */
using System;
using Android.Widget;
using Android.Content;
using Android.Views;
using System.Collections.Generic;
using Tornelio.Shared;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.Res;

namespace Tornelio.Data.Adapters
{
	public class MenuListAdapter : BaseAdapter
	{
		private ListMode _Mode;
		public ListMode Mode
		{
			get { return this._Mode; }
			// Changing the sort mode invalidates both the cached count and the cached page order.
			set { this._Mode = value; this.Reset(); }
		}

		private Boolean _Ascending;
		public Boolean Ascending
		{
			get { return this._Ascending; }
			set { this._Ascending = value; this.Reset(); }
		}

		private Context _Context;
		private int _ListItemViewId;

		private List<Menu> _MenuCache = new List<Menu>();
		private int _MenuCount = 0;

		public MenuListAdapter(Context ctx, int viewId, ListMode mode, Boolean ascending) 
		{
			this._Context = ctx;
			this._ListItemViewId = viewId;
			this.Mode = mode;
			this.Ascending = ascending;
			
			// Static event: the subscription keeps this adapter reachable until Dispose removes
			// it.
			RecipeDataContext.MenusModified += MenusModified;
		}

		void MenusModified (List<DatabaseModification<Menu>> modifications)
		{
			// Reset and notify are posted together to the UI thread, so the list re-reads Count
			// and pages from scratch.
			Utility.RunOnUIThread(_Context, delegate {
				this.Reset();
				NotifyDataSetChanged();
            });
		}

		private void Reset()
		{
			this._MenuCount = 0;
			this._MenuCache.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			RecipeDataContext.MenusModified -= MenusModified;
			base.Dispose(disposing);
		}

		#region implemented abstract members of BaseAdapter
		
		public override int Count
		{
			get
			{
				// Zero doubles as "not loaded", so an empty menu table is queried again on every
				// read.
				if(this._MenuCount == 0)
					this._MenuCount = RecipeDataContext.Instance.GetMenuCount();

				return this._MenuCount;
			}
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override long GetItemId(int position)
		{
			// Relies on Count having been read first; until then _MenuCount is 0 and every id
			// comes back as 0.
			if(this._MenuCount <= 0)
				return 0;

			// Example: 30 cached and position 45. The next page is requested at offset 30 and
			// appended, repeating until the cache passes 45 or a page comes back empty.
			while(this._MenuCache.Count == 0 || this._MenuCache.Count <= position)
			{
				//Load incrementally
				Menu[] menus = null;
				if(this.Mode == ListMode.Alphabetical)
					menus = RecipeDataContext.Instance.GetMenuListByTitle(this._MenuCache.Count, this.Ascending);
				else
					menus = RecipeDataContext.Instance.GetMenuListByDate(this._MenuCache.Count, this.Ascending);

				Utility.Log("Loading {0} menus starting at {1}", menus.Length, this._MenuCache.Count);
				this._MenuCache.AddRange(menus);

				if(menus.Length == 0)
					return 0;
			}

			return this._MenuCache[position].Id;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// Returns null instead of a view when Count is zero or unread, or when the data ends
			// before the position.
			if(this._MenuCount <= 0)
				return null;
			
			Utility.Log("Loading menu list view: " + position);
			
			//Load incrementally
			while(this._MenuCache.Count <= position)
			{
				if(this._MenuCache.Count != 0 && this._MenuCache.Count > position)
					break;

				Menu[] menus = null;
				if(this.Mode == ListMode.Alphabetical)
					menus = RecipeDataContext.Instance.GetMenuListByTitle(this._MenuCache.Count, this.Ascending);
				else
					menus = RecipeDataContext.Instance.GetMenuListByDate(this._MenuCache.Count, this.Ascending);

				Utility.Log("Loading {0} menus starting at {1}", menus.Length, this._MenuCache.Count);
				this._MenuCache.AddRange(menus);

				if(menus.Length == 0)
					return null;
			}
			
			Menu r = this._MenuCache[position];

			// convertView is reused when supplied. The item layout must have a TextView as its
			// root, since the cast result is used directly.
			TextView textView = (convertView ?? LayoutInflater.FromContext(this._Context).Inflate(this._ListItemViewId, parent, false)) as TextView;
			
			//Setup the items text fields
			String title = r.Title;

			// Titles longer than 100 characters keep the first 100 and gain "...", so 130
			// characters become 103.
			if(title.Length > 100)
				title = title.Substring(0, 100) + "...";

			textView.SetText(title, Android.Widget.TextView.BufferType.Normal);

			return textView;
		}
		
		#endregion
	}
}
