/*
 * Lists shopping items that are not yet sorted into aisles, using layout and view ids supplied by
 * the caller. A row shows an animated activity indicator while its item is waiting in
 * ShoppingAnalyzerQueue.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Tornelio.Shared;

namespace Tornelio.Data
{
	public class ShoppingListUnsortedAdapter : BaseAdapter
	{
		private Context _Context;
		private int _ListItemViewId;
		private int _TextViewId;
		private int _ActivityViewId;
		private int _ActivityIndicatorId;

		public List<ShoppingListItem> Items { get; set; }
		public ShoppingListUnsortedAdapter(Context ctx, List<ShoppingListItem> items, int viewId, int textViewId, int activityViewId, int activityResId)
		{
			_Context = ctx;
			_ListItemViewId = viewId;
			_TextViewId = textViewId;
			_ActivityViewId = activityViewId;
			_ActivityIndicatorId = activityResId;

			UpdateData(items);
		}

		public void UpdateData(List<ShoppingListItem> items)
		{
			// Only swaps the list reference; the caller has to call NotifyDataSetChanged for the
			// view to refresh.
			Items = items;
		}

		public override int Count
		{
			get { return Items.Count; }
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return position;
		}

		public override long GetItemId(int position)
		{
			return Items[position].Id;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = Items[position];
			var v = (convertView ?? LayoutInflater.FromContext(_Context)
				.Inflate(_ListItemViewId, parent, false)) as LinearLayout;
			var tv = v.FindViewById<TextView>(_TextViewId);
			var imgAct = v.FindViewById<ImageView>(_ActivityViewId);

			tv.Text = item.DisplayText;

			// Checked on each bind, so the indicator goes away when the row is rebound after the
			// item leaves the queue.
			if (ShoppingAnalyzerQueue.ContainsItem(item))
			{
				imgAct.Visibility = ViewStates.Visible;
				imgAct.SetBackgroundResource(_ActivityIndicatorId);
				var anim = imgAct.Background as AnimationDrawable;
				// Starting is posted to the view's message queue, so it runs after the current
				// bind finishes and the background drawable is set on the view.
				imgAct.Post(() =>
				{
					anim.Start();
				});
			}
			else
			{
				imgAct.Visibility = ViewStates.Gone;
			}

			return v;
		}
	}
}
