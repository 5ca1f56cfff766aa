using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Tornelio
{
	/// <summary>
	/// The strip of tabs over a ViewPager: one tab per page, titled by the pager's TitleProvider adapter.
	/// Tapping a tab shows its page; turning the page selects its tab.
	/// </summary>
	public class TabPageIndicator : HorizontalScrollView, PageIndicator
	{
		private LinearLayout _TabLayout;
		private ViewPager _ViewPager;
		private ViewPager.IOnPageChangeListener _Listener;
		private int _SelectedTabIndex;

		public TabPageIndicator(Context context) : this(context, null)
		{
		}

		public TabPageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_TabLayout = new LinearLayout(context);
			AddView(_TabLayout, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
		}

		public void SetViewPager(ViewPager view)
		{
			if (_ViewPager == view)
				return;

			if (_ViewPager != null)
				_ViewPager.SetOnPageChangeListener(null);

			_ViewPager = view;
			_ViewPager.SetOnPageChangeListener(this);
			NotifyDataSetChanged();
		}

		public void SetViewPager(ViewPager view, int initialPosition)
		{
			SetViewPager(view);
			SetCurrentItem(initialPosition);
		}

		public void SetCurrentItem(int item)
		{
			_SelectedTabIndex = item;
			_ViewPager.CurrentItem = item;

			for (int i = 0; i < _TabLayout.ChildCount; i++)
				_TabLayout.GetChildAt(i).Selected = (i == item);
		}

		public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
		{
			_Listener = listener;
		}

		public void NotifyDataSetChanged()
		{
			_TabLayout.RemoveAllViews();

			var titles = (TitleProvider)_ViewPager.Adapter;
			int count = _ViewPager.Adapter.Count;
			for (int i = 0; i < count; i++)
			{
				int index = i;
				var tab = new TextView(Context);
				tab.Text = titles.GetTitle(i);
				tab.Gravity = GravityFlags.Center;
				tab.Clickable = true;
				tab.Click += (sender, e) => SetCurrentItem(index);
				_TabLayout.AddView(tab, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 });
			}

			if (_SelectedTabIndex >= count)
				_SelectedTabIndex = count - 1;
			SetCurrentItem(_SelectedTabIndex);
		}

		#region ViewPager.IOnPageChangeListener implementation

		public void OnPageScrollStateChanged(int state)
		{
			if (_Listener != null)
				_Listener.OnPageScrollStateChanged(state);
		}

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
			if (_Listener != null)
				_Listener.OnPageScrolled(position, positionOffset, positionOffsetPixels);
		}

		public void OnPageSelected(int position)
		{
			SetCurrentItem(position);

			if (_Listener != null)
				_Listener.OnPageSelected(position);
		}

		#endregion
	}
}
