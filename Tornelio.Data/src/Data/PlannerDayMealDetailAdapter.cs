/*
 * Shows a day's meal schedule entries as rows with a title and a delete button. Deleting removes
 * the entry from the list held by reference from the caller, deletes it through the data context,
 * refreshes the view and then raises ItemDeleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;

using Tornelio.Shared;

namespace Tornelio.Data
{
	public class PlannerDayMealDetailAdapter : BaseAdapter
	{
		private Context _Context;
		private List<CookingSchedule> Items { get; set; }
		private int _ItemViewId;
		private int _TextViewId;
		private int _ButtonViewId;
		public event EventHandler ItemDeleted;
		public PlannerDayMealDetailAdapter(Context ctx, List<CookingSchedule> items)
		{
			_Context = ctx;
			Items = items;
			_ItemViewId = _Context.Resources.GetIdentifier("plannerdaymealdetailitem", "layout", _Context.PackageName);
			_TextViewId = _Context.Resources.GetIdentifier("plannerdaymealdetailitem_text", "id", _Context.PackageName);
			_ButtonViewId = _Context.Resources.GetIdentifier("plannerdaymealdetailitem_delete", "id", _Context.PackageName);
		}

		public void AddItem(CookingSchedule item)
		{
			Items.Add(item);
			NotifyDataSetChanged();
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
				.Inflate(_ItemViewId, parent, false)) as LinearLayout;
			var txt = v.FindViewById<TextView>(_TextViewId);
			if (txt != null)
				txt.Text = item.DisplayTitle;

			// The button's Tag is rewritten on every call because a recycled row may now stand for
			// another position. The click handler is attached only when the row is newly inflated,
			// so reuse never adds a second handler.
			var btn = v.FindViewById<Button>(_ButtonViewId);
			btn.Enabled = true;
			btn.Tag = position;
			if (convertView == null)
				btn.Click += btn_Click;

			return v;
		}

		void btn_Click(object sender, EventArgs e)
		{
			var btn = (Button)sender;
			// Disabling the button blocks a second click on the same row before the list
			// refreshes; GetView enables it again when the row is rebound.
			btn.Enabled = false;
			// The position comes from the tag set in GetView, so it matches the row as last bound.
			// Example: deleting position 2 of 4 leaves 3 entries, and the later row moves to
			// position 2.
			var pos = Convert.ToInt32(btn.Tag);
			var item = Items[pos];
			Utility.Log("items: {0}, pos: {1}", Items.Count, pos);
			Items.Remove(item);
			RecipeDataContext.Instance.DeleteCookingSchedule(item);
			NotifyDataSetChanged();
			if (ItemDeleted != null)
				ItemDeleted(this, EventArgs.Empty);
		}
	}
}
