/*
 * Lists every tag from the data context, one TextView per row, showing each tag's text in
 * lowercase.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Tornelio.Data
{
	public class TagAdapter : BaseAdapter
	{
		private Context _Context;
		private int _TextViewId;
		public List<Tag> Items { get; set; }
		
		public TagAdapter(Context ctx, int textViewId)
		{
			_Context = ctx;
			_TextViewId = textViewId;
			UpdateData();
		}
		
		/// <summary>
		/// Reloads the full tag set without notifying the view.
		/// </summary>
		public void UpdateData()
		{
			Items = RecipeDataContext.Instance.GetAllTags();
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
			var tag = Items[position];
			// The id given to the constructor is inflated as a layout whose root must be a
			// TextView. Recycled views are reused as they are.
			var tv = (convertView ?? LayoutInflater.FromContext(_Context)
				.Inflate(_TextViewId, parent, false)) as TextView;
			// ToLower uses the current culture's casing rules.
			tv.Text = tag.Text.ToLower();

			return tv;
		}
	}
}
