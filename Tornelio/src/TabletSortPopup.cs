/*
 * A popup with four sort buttons. Each button passes a fixed index to SelectOption, which raises
 * SelectedSort with it and closes the popup. The indexes are 0 for recent first, 1 for rating, 2
 * for A to Z and 3 for recently cooked, so listeners must map them in that order.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Tornelio
{
	public class TabletSortPopup : PopupWindow
	{
		public event SelectedSortHandler SelectedSort;
		public delegate void SelectedSortHandler(int index);

		public TabletSortPopup(Context context, int width, int height): base(width, height)
		{
			var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			ContentView = layoutInflater.Inflate(Resource.Layout.Tablet_Sort_Options, null);
			Focusable = true;
			OutsideTouchable = true;
			SetBackgroundDrawable(new BitmapDrawable());

			var recentFirstSortButton = ContentView.FindViewById<Button>(Resource.Id.RecentFirstButton);
			recentFirstSortButton.Click += (sender, e) =>
			{
				SelectOption(0);
			};

			var ratingSortButton = ContentView.FindViewById<Button>(Resource.Id.RatingButton);
			ratingSortButton.Click += (sender, e) =>
			{
				SelectOption(1);
			};

			var atozSortButton = ContentView.FindViewById<Button>(Resource.Id.AtoZButton);
			atozSortButton.Click += (sender, e) =>
			{
				SelectOption(2);
			};

			var recentlyCookedSortButton = ContentView.FindViewById<Button>(Resource.Id.RecentlyCookedButton);
			recentlyCookedSortButton.Click += (sender, e) =>
			{
				SelectOption(3);
			};
		}


		/// <summary>
		/// The event is raised before Dismiss, so the listener runs while the popup is still
		/// showing; with no listener the popup just closes.
		/// </summary>
		private void SelectOption(int index)
		{
			if (SelectedSort != null)
				SelectedSort(index);
			Dismiss();
		}
	}
}
