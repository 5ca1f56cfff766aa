/*
 * Contract for a ViewPager page indicator that hears page changes and may forward them;
 * TitleProvider supplies each page's title.
 */
using Android.Support.V4.View;

namespace Tornelio
{
	public interface PageIndicator : ViewPager.IOnPageChangeListener
	{
		void SetViewPager (ViewPager view);
		void SetViewPager (ViewPager view, int initialPosition);
		void SetCurrentItem (int item);
		void SetOnPageChangeListener (ViewPager.IOnPageChangeListener listener);
		void NotifyDataSetChanged ();
	}

	public interface TitleProvider
	{
		string GetTitle (int position);
	}
}
