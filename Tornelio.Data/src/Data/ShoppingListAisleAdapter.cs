/*
 * Array adapter for picking an aisle. It shows a check image on the single row whose position
 * equals CheckedIndex.
 */
using System.Collections;

using Android.Content;
using Android.Database;
using Android.Views;
using Android.Widget;

namespace Tornelio.Data
{
	public class ShoppingListAisleAdapter : ArrayAdapter
	{
		private int _CheckViewResourceId;
		public int CheckedIndex { get; set; }

		public ShoppingListAisleAdapter(Context ctx, int resource, int textViewResourceId, int checkViewResourceId, IList objects)
			: base(ctx, resource, textViewResourceId, objects)
		{
			_CheckViewResourceId = checkViewResourceId;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var v = base.GetView(position, convertView,parent);
			var imgCheck = v.FindViewById<ImageView>(_CheckViewResourceId);
			// CheckedIndex defaults to 0, so the first row shows the check until the caller sets
			// another value; a value outside the list shows no check at all.
			if (CheckedIndex == position)
				imgCheck.Visibility = ViewStates.Visible;
			else
				imgCheck.Visibility = ViewStates.Gone;

			return v;
		}
	}
}
