// Stands in for Mono.Android's Android.Views (+ .Animations, .InputMethods): views that hold their state,
// children and listeners; layout and menu inflation; menus, windows and key events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views.Animations;
using StandIn;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum Keycode
	{
		Back = 4,
		Enter = 66
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		CenterHorizontal = 1,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Top = 48,
		Bottom = 80,
		Center = 17
	}

	public enum WindowFeatures
	{
		NoTitle = 1,
		ActionBar = 8
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 128
	}

	[Flags]
	public enum SoftInput
	{
		StateHidden = 2,
		StateVisible = 4,
		AdjustResize = 16
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3
	}

	[Flags]
	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2
	}

	public interface IViewParent
	{
	}

	public sealed class KeyEvent : Java.Lang.Object
	{
		internal KeyEvent(Keycode keyCode)
		{
			KeyCode = keyCode;
		}

		internal Keycode KeyCode { get; private set; }
	}

	public class View : Java.Lang.Object
	{
		internal ViewGroup ParentGroup;
		ViewStates _Visibility;
		bool _Selected;

		public View(Context context)
		{
			Context = context;
			Enabled = true;
			Focusable = true;
		}

		/// <summary>Made from a layout: takes its id, tag, visibility, size, padding and enabled state from the element.</summary>
		public View(Context context, IAttributeSet attrs) : this(context)
		{
			var a = Attributes.Of(attrs);
			Id = a.Id("id");
			Tag = a["tag"];
			_Visibility = a["visibility"] == "gone" ? ViewStates.Gone : a["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			Enabled = a["enabled"] != "false";
			_Selected = a["selected"] == "true";
			int padding = a.Size("padding", 0);
			SetPadding(a.Size("paddingLeft", padding), a.Size("paddingTop", padding), a.Size("paddingRight", padding), a.Size("paddingBottom", padding));
		}

		public View(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs)
		{
		}

		public Context Context { get; private set; }
		public Resources Resources { get { return Context.Resources; } }
		public int Id { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public bool Enabled { get; set; }
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool VerticalFadingEdgeEnabled { get; set; }
		public Color DrawingCacheBackgroundColor { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public Drawable Background { get; private set; }
		public IViewParent Parent { get { return ParentGroup; } }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		internal int ScrollX, ScrollY, MeasuredWidth, MeasuredHeight;
		internal Animation Animation;

		public virtual ViewStates Visibility
		{
			get { return _Visibility; }
			set { _Visibility = value; }
		}

		public virtual bool Selected
		{
			get { return _Selected; }
			set { _Selected = value; }
		}

		/// <summary>The width it is laid out with: its own, else its parent's, else the screen's.</summary>
		public int Width
		{
			get
			{
				if (LayoutParameters != null && LayoutParameters.Width > 0)
					return LayoutParameters.Width;
				return ParentGroup != null ? ParentGroup.Width : Resources.DisplayMetrics.WidthPixels;
			}
		}

		public IBinder WindowToken
		{
			get { return Window; }
		}

		/// <summary>The window (activity or dialog content) the view is in, or null.</summary>
		internal DecorView Window
		{
			get
			{
				View view = this;
				while (view.ParentGroup != null)
					view = view.ParentGroup;
				return view as DecorView;
			}
		}

		internal bool IsAttachedTo(View root)
		{
			for (View view = this; view != null; view = view.ParentGroup)
				if (view == root)
					return true;
			return false;
		}

		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<KeyEventArgs> KeyPress;

		internal bool PerformClick()
		{
			if (Click == null)
				return false;
			Click(this, EventArgs.Empty);
			return true;
		}

		internal bool PerformLongClick()
		{
			if (LongClick == null)
				return false;
			var e = new LongClickEventArgs();
			LongClick(this, e);
			return e.Handled;
		}

		internal virtual bool PerformKey(Keycode keyCode)
		{
			if (KeyPress == null)
				return false;
			var e = new KeyEventArgs(keyCode);
			KeyPress(this, e);
			return e.Handled;
		}

		// A view with no id (0) is found by none, as on Android.
		public virtual View FindViewById(int id)
		{
			return Id == id && id != 0 ? this : null;
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		public void SetPadding(int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}

		public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
		public void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Resources.GetDrawable(resid); }
		public void SetBackgroundDrawable(Drawable d) { Background = d; }

		public bool RequestFocus()
		{
			if (!Focusable || Visibility != ViewStates.Visible)
				return false;
			Activity activity = Context as Activity;
			if (activity != null)
				activity.Focus = this;
			return true;
		}

		public bool RequestFocusFromTouch()
		{
			return RequestFocus();
		}

		public void ClearFocus()
		{
			Activity activity = Context as Activity;
			if (activity != null && activity.Focus == this)
				activity.Focus = null;
		}

		public void Invalidate() { }
		public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
		public void StartAnimation(Animation animation) { Animation = animation; }

		public bool Post(Action action)
		{
			Looper.Main.Post(action);
			return true;
		}

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public static class MeasureSpec
		{
			public static int GetSize(int measureSpec)
			{
				return measureSpec & 0x3fffffff;
			}
		}

		public class KeyEventArgs : EventArgs
		{
			internal KeyEventArgs(Keycode keyCode)
			{
				KeyCode = keyCode;
			}

			public Keycode KeyCode { get; private set; }
			public bool Handled { get; set; }
		}

		public class LongClickEventArgs : EventArgs
		{
			public bool Handled { get; set; }
		}
	}

	public abstract class ViewGroup : View, IViewParent
	{
		readonly List<View> _Children = new List<View>();
		static int _GeneratedIds;

		protected ViewGroup(Context context) : base(context)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs)
		{
		}

		public int ChildCount { get { return _Children.Count; } }
		public View GetChildAt(int index) { return index >= 0 && index < _Children.Count ? _Children[index] : null; }
		public int IndexOfChild(View child) { return _Children.IndexOf(child); }

		/// <summary>Layout params of the kind this group lays its children out with.</summary>
		internal virtual LayoutParams GenerateLayoutParams(int width, int height)
		{
			return new MarginLayoutParams(width, height);
		}

		public void AddView(View child) { AddView(child, -1, child.LayoutParameters ?? GenerateLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)); }
		public void AddView(View child, LayoutParams @params) { AddView(child, -1, @params); }

		public void AddView(View child, int index, LayoutParams @params)
		{
			if (child.ParentGroup != null)
				throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			// A radio group gives its radio buttons that have no id one of their own, as Android's does.
			if (this is Android.Widget.RadioGroup && child is Android.Widget.RadioButton && child.Id == 0)
				child.Id = ++_GeneratedIds;
			child.LayoutParameters = @params;
			child.ParentGroup = this;
			_Children.Insert(index < 0 ? _Children.Count : index, child);
		}

		public void RemoveView(View view)
		{
			if (_Children.Remove(view))
				view.ParentGroup = null;
		}

		public void RemoveViews(int start, int count)
		{
			foreach (View view in _Children.GetRange(start, count))
				RemoveView(view);
		}

		public void RemoveAllViews()
		{
			RemoveViews(0, _Children.Count);
		}

		public override View FindViewById(int id)
		{
			if (Id == id && id != 0)
				return this;
			foreach (View child in _Children)
			{
				View found = child.FindViewById(id);
				if (found != null)
					return found;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}

	/// <summary>The root of a window's views (an activity's content, a dialog's, a popup's); also its window token.</summary>
	internal sealed class DecorView : ViewGroup, IBinder
	{
		internal DecorView(Context context) : base(context)
		{
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		readonly Context _Context;

		internal LayoutInflater(Context context)
		{
			_Context = context;
		}

		public static LayoutInflater FromContext(Context context)
		{
			return new LayoutInflater(context);
		}

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			View view = Inflater.Inflate(_Context, Res.Xml("layout", resource), root);
			if (root == null || !attachToRoot)
				return view;
			root.AddView(view);
			return root;
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context _Context;

		internal MenuInflater(Context context)
		{
			_Context = context;
		}

		public void Inflate(int menuRes, IMenu menu)
		{
			Inflater.InflateMenu(_Context, Res.Xml("menu", menuRes), (Menu)menu);
		}
	}

	public interface IMenu
	{
		IMenuItem FindItem(int id);
		IMenuItem Add(int groupId, int itemId, int order, string title);
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		int Order { get; }
		View ActionView { get; }
		IMenuItem SetVisible(bool visible);
		IMenuItem SetChecked(bool @checked);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetTitle(string title);
		void SetShowAsAction(ShowAsAction actionEnum);
	}

	/// <summary>An options or popup menu: its items in order.</summary>
	internal sealed class Menu : Java.Lang.Object, IMenu
	{
		internal readonly Context Context;
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		internal Menu(Context context)
		{
			Context = context;
		}

		public IMenuItem FindItem(int id)
		{
			return Items.FirstOrDefault(i => i.ItemId == id);
		}

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem { ItemId = itemId, Order = order, Title = title };
			Items.Add(item);
			return item;
		}
	}

	internal sealed class MenuItem : Java.Lang.Object, IMenuItem
	{
		internal string Title;
		internal bool Visible = true, Checkable, Checked;
		internal int Icon;
		internal ShowAsAction ShowAsAction;

		public int ItemId { get; internal set; }
		public int Order { get; internal set; }
		public View ActionView { get; internal set; }
		public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
		public IMenuItem SetChecked(bool @checked) { Checked = @checked; return this; }
		public IMenuItem SetIcon(int iconRes) { Icon = iconRes; return this; }
		public IMenuItem SetTitle(string title) { Title = title; return this; }
		public void SetShowAsAction(ShowAsAction actionEnum) { ShowAsAction = actionEnum; }
	}

	public sealed class Window : Java.Lang.Object
	{
		internal WindowManagerFlags Flags;
		internal SoftInput SoftInputMode;

		public void AddFlags(WindowManagerFlags flags) { Flags |= flags; }
		public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get { return new Display(); } }
	}

	public sealed class Display : Java.Lang.Object
	{
		public SurfaceOrientation Rotation { get { return SurfaceOrientation.Rotation0; } }
	}

	/// <summary>The device has no permanent menu key, so the field the app looks for is not there.</summary>
	public sealed class ViewConfiguration : Java.Lang.Object
	{
		public static ViewConfiguration Get(Context context)
		{
			return new ViewConfiguration();
		}
	}
}

namespace Android.Views.Animations
{
	public class Animation : Java.Lang.Object
	{
		internal readonly int ResourceId;

		internal Animation(int resourceId)
		{
			ResourceId = resourceId;
		}
	}

	public static class AnimationUtils
	{
		public static Animation LoadAnimation(Context context, int id)
		{
			return new Animation(id);
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		ImeNull = 0,
		Done = 6
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1
	}

	public sealed class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			return windowToken != null;
		}
	}
}
