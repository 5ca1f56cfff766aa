// Stands in for Xamarin's Android Support Library v4 (Android.Support.V4.App, .View, .Widget): support fragments
// and their activity, the view pager and its fragment adapter, the navigation drawer and its toggle.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Support.V4.App
{
	public class FragmentManager : Android.App.FragmentManager
	{
		internal FragmentManager(Activity activity) : base(activity)
		{
		}
	}

	public class FragmentActivity : Activity
	{
		internal Fragment ResultFragment;

		public FragmentActivity()
		{
			SupportFragmentManager = new FragmentManager(this);
		}

		public FragmentManager SupportFragmentManager { get; private set; }

		internal override void DispatchFragments(State state)
		{
			base.DispatchFragments(state);
			SupportFragmentManager.Dispatch(state);
		}

		internal override void DeliverResult(int requestCode, Result resultCode, Intent data)
		{
			Fragment fragment = ResultFragment;
			ResultFragment = null;
			if (fragment != null)
				fragment.OnActivityResult(requestCode, (int)resultCode, data);
			else
				base.DeliverResult(requestCode, resultCode, data);
		}
	}

	public class Fragment : Android.App.Fragment
	{
		public void StartActivityForResult(Intent intent, int requestCode)
		{
			var activity = (FragmentActivity)Activity;
			activity.ResultFragment = this;
			activity.StartActivityForResult(intent, requestCode);
		}

		public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
		}
	}

	/// <summary>Pages are the adapter's fragments, added to the fragment manager with the pager as their container.</summary>
	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager _Manager;

		protected FragmentPagerAdapter(FragmentManager fm)
		{
			_Manager = fm;
		}

		public abstract Fragment GetItem(int position);

		internal override void InstantiateItem(Android.Support.V4.View.ViewPager container, int position)
		{
			_Manager.Add(GetItem(position), container.Id, "android:switcher:" + container.Id + ":" + position, container);
		}
	}

	/// <summary>The action bar's home button opens and closes the drawer.</summary>
	public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
	{
		readonly DrawerLayout _Drawer;

		public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
			_Drawer = drawerLayout;
			DrawerIndicatorEnabled = true;
		}

		public bool DrawerIndicatorEnabled { get; set; }

		public void SyncState() { }

		public bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled)
				return false;
			if (_Drawer.IsOpen)
				_Drawer.CloseDrawer(_Drawer.Drawer);
			else
				_Drawer.OpenDrawer(_Drawer.Drawer);
			return true;
		}

		public void OnDrawerClosed(Android.Views.View drawerView) { }
		public void OnDrawerOpened(Android.Views.View drawerView) { }
		public void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) { }
		public void OnDrawerStateChanged(int newState) { }
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }
		internal abstract void InstantiateItem(ViewPager container, int position);
	}

	/// <summary>Shows one page at a time; the pages next to the current one are made ahead of time (at layout, after the adapter is set).</summary>
	public class ViewPager : ViewGroup
	{
		PagerAdapter _Adapter;
		readonly HashSet<int> _Made = new HashSet<int>();
		IOnPageChangeListener _Listener;
		int _Current;

		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public PagerAdapter Adapter
		{
			get { return _Adapter; }
			set
			{
				_Adapter = value;
				_Made.Clear();
				_Current = 0;
				Post(MakePages);
			}
		}

		public int CurrentItem
		{
			get { return _Current; }
			set
			{
				if (_Adapter == null || value < 0 || value >= _Adapter.Count || value == _Current)
					return;
				_Current = value;
				MakePages();
				if (_Listener != null)
					_Listener.OnPageSelected(value);
			}
		}

		public void SetOnPageChangeListener(IOnPageChangeListener listener)
		{
			_Listener = listener;
		}

		void MakePages()
		{
			for (int i = Math.Max(0, _Current - 1); _Adapter != null && i <= Math.Min(_Adapter.Count - 1, _Current + 1); i++)
				if (_Made.Add(i))
					_Adapter.InstantiateItem(this, i);
		}

		public interface IOnPageChangeListener
		{
			void OnPageScrollStateChanged(int state);
			void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
			void OnPageSelected(int position);
		}
	}
}

namespace Android.Support.V4.Widget
{
	/// <summary>Its first child is the content, its second the drawer, which is closed at first.</summary>
	public class DrawerLayout : ViewGroup
	{
		IDrawerListener _Listener;

		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal bool IsOpen;
		internal Android.Views.View Drawer { get { return GetChildAt(1); } }

		public void SetDrawerListener(IDrawerListener listener)
		{
			_Listener = listener;
		}

		internal void OpenDrawer(Android.Views.View drawerView)
		{
			IsOpen = true;
			if (_Listener != null)
				_Listener.OnDrawerOpened(drawerView);
		}

		public void CloseDrawer(Android.Views.View drawerView)
		{
			if (!IsOpen)
				return;
			IsOpen = false;
			if (_Listener != null)
				_Listener.OnDrawerClosed(drawerView);
		}

		public interface IDrawerListener
		{
			void OnDrawerClosed(Android.Views.View drawerView);
			void OnDrawerOpened(Android.Views.View drawerView);
			void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
			void OnDrawerStateChanged(int newState);
		}
	}
}
