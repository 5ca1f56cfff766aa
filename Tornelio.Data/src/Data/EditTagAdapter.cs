/*
 * Backs a list for choosing tags. Each row is one tag from the data context, with a check image
 * shown when that tag is in the caller's selection list. The selection list passed to the
 * constructor is held by reference and edited in place by AddItem and ClickItem, so the caller
 * sees the changes. Update rebuilds the rows from the full tag set, and both editing methods
 * notify the view afterwards.
 */
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Tornelio.Data
{
	public class EditTagAdapter : BaseAdapter
	{
		/// <summary>
		/// Resource ID of list row
		/// </summary>
		private int RowResourceId { get; set; }
		
		/// <summary>
		/// Resource ID of TextView
		/// </summary>
		private int TextResourceId { get; set; }

		/// <summary>
		/// Resource ID of check box
		/// </summary>
		private int CheckedResourceId { get; set; }

		private Context _Context;
		private List<Tag> _Selected;
		public List<EditTagItem> Tags { get; set; }
		public EditTagAdapter(Context ctx, List<Tag> selected)
		{
			_Context = ctx;
			_Selected = selected;
			//setup resource IDs
			RowResourceId = ctx.Resources.GetIdentifier("edittagrow", "layout", ctx.PackageName);
			TextResourceId = ctx.Resources.GetIdentifier("editTagText", "id", ctx.PackageName);
			CheckedResourceId = ctx.Resources.GetIdentifier("editTagCheck", "id", ctx.PackageName);
			Update();
		}
		
		public void Update()
		{
			Tags = new List<EditTagItem>();
			var all = RecipeDataContext.Instance.GetAllTags();
			foreach (var tag in all)
			{
				var etag = new EditTagItem(tag);
				// SingleOrDefault throws if the selection holds two tags with the same Id, so the
				// selection must stay free of duplicate ids; ClickItem keeps it that way.
				etag.Checked = _Selected.SingleOrDefault(t => t.Id == tag.Id) != null;
				Tags.Add(etag);
			}
		}

		public override int Count
		{
			get { return Tags.Count; }
		}

		public override Java.Lang.Object GetItem(int position)
		{
			// Returns the position itself, boxed as a Java object, rather than the tag.
			return position;
		}

		public override long GetItemId(int position)
		{
			return Tags[position].Tag.Id;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A recycled row is reused as it is; only a null convertView causes a new inflation.
			// The cast assumes the row layout's root is a LinearLayout.
			var v = (convertView ?? LayoutInflater.FromContext(_Context)
				.Inflate(RowResourceId, parent, false)) as LinearLayout;

			var tv = v.FindViewById<TextView>(TextResourceId);
			tv.Text = Tags[position].Tag.Text;
			tv.SetTextColor(Color.White);
			var check = v.FindViewById<ImageView>(CheckedResourceId);
			if (Tags[position].Checked)
				check.Visibility = ViewStates.Visible;
			else
				check.Visibility = ViewStates.Gone;

			return v;
		}

		public void AddItem(Tag t)
		{
			_Selected.Add(t);
			// The new tag only gets a row if GetAllTags already returns it. Rebuilding also resets
			// every checked flag from the selection.
			Update();
			this.NotifyDataSetChanged();
		}

		public void ClickItem(int position)
		{
			Tags[position].Checked = !Tags[position].Checked;
			// Removing every entry with this id before re-adding keeps at most one selection entry
			// per tag. Example: unchecked tag 7 is clicked, becomes checked, no entries are
			// removed and one is added.
			_Selected.RemoveAll(t => t.Id == Tags[position].Tag.Id);
			if (Tags[position].Checked)
				_Selected.Add(Tags[position].Tag);
			this.NotifyDataSetChanged();
		}
	}

	public class EditTagItem
	{
		public Tag Tag { get; set; }
		public bool Checked { get; set; }

		public EditTagItem(Tag t)
		{
			Tag = t;
			Checked = false;
		}

		public override string ToString()
		{
			return Tag.Text;
		}
	}
}
