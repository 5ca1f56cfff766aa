// Stands in for Mono.Android's Android.Widget text views, buttons and layouts: each holds its text, state and listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using StandIn;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Below = 3,
		AlignParentLeft = 9,
		AlignParentTop = 10,
		AlignParentRight = 11
	}

	public class TextView : View
	{
		string _Text = "";

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var a = Attributes.Of(attrs);
			_Text = a.Text("text") ?? "";
			Hint = a.Text("hint");
		}

		public TextView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs)
		{
		}

		internal string Hint;
		internal Color TextColor;
		internal float TextSizeSp;
		internal int MaxLines = int.MaxValue;

		/// <summary>The text shown; never null.</summary>
		public virtual string Text
		{
			get { return _Text; }
			set { _Text = value ?? ""; }
		}

		public ICharSequence TextFormatted
		{
			set { Text = value == null ? "" : value.ToString(); }
		}

		public float TextSize { set { TextSizeSp = value; } }
		public TextUtils.TruncateAt Ellipsize { set { } }
		public GravityFlags Gravity { get; set; }
		public InputTypes InputType { get; set; }
		public ImeAction ImeOptions { get; set; }

		public void SetText(string text, BufferType type) { Text = text; }
		public void SetText(ICharSequence text, BufferType type) { TextFormatted = text; }
		public void SetTextColor(Color color) { TextColor = color; }
		public void SetTextColor(ColorStateList colors) { TextColor = colors.Color; }
		public void SetTextSize(ComplexUnitType unit, float size) { TextSizeSp = size; }
		public void SetTypeface(Typeface tf, TypefaceStyle style) { }
		public void SetMaxLines(int maxlines) { MaxLines = maxlines; }
		public void SetSingleLine(bool singleLine) { MaxLines = singleLine ? 1 : int.MaxValue; }
		public void SetLines(int lines) { MaxLines = lines; }
		public void SetHeight(int pixels) { }

		IOnEditorActionListener _EditorActionListener;

		public void SetOnEditorActionListener(IOnEditorActionListener l)
		{
			_EditorActionListener = l;
		}

		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>The keyboard's action key (Done) pressed in this view.</summary>
		internal bool PerformEditorAction(ImeAction action)
		{
			if (EditorAction != null)
			{
				var e = new EditorActionEventArgs(action);
				EditorAction(this, e);
				return e.Handled;
			}
			return _EditorActionListener != null && _EditorActionListener.OnEditorAction(this, action, null);
		}

		public enum BufferType
		{
			Normal = 0,
			Spannable = 1,
			Editable = 2
		}

		public interface IOnEditorActionListener
		{
			bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
		}

		public class EditorActionEventArgs : EventArgs
		{
			internal EditorActionEventArgs(ImeAction actionId)
			{
				ActionId = actionId;
				Handled = true;
			}

			public ImeAction ActionId { get; private set; }
			public bool Handled { get; set; }
		}
	}

	public class EditText : TextView
	{
		IInputFilter[] _Filters = new IInputFilter[0];
		internal int Selection;

		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void SetSelection(int index) { Selection = index; }
		public void SetFilters(IInputFilter[] filters) { _Filters = filters; }

		/// <summary>Typed text goes through the input filters, each of which may replace it (null keeps it).</summary>
		internal void Type(string text)
		{
			ICharSequence typed = new Java.Lang.String(text);
			foreach (IInputFilter filter in _Filters)
				typed = filter.FilterFormatted(typed, 0, typed.ToString().Length, new Spanned(Text), 0, Text.Length) ?? typed;
			Text = typed.ToString();
			Selection = Text.Length;
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
	}

	public abstract class CompoundButton : Button
	{
		bool _Checked;

		protected CompoundButton(Context context) : base(context) { }

		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_Checked = (Attributes.Of(attrs))["checked"] == "true";
		}

		public virtual bool Checked
		{
			get { return _Checked; }
			set
			{
				if (_Checked == value)
					return;
				_Checked = value;
				if (CheckedChange != null)
					CheckedChange(this, new CheckedChangeEventArgs(value));
				Checked_(value);
			}
		}

		internal virtual void Checked_(bool value) { }

		/// <summary>A tap toggles the check, then the click listeners hear of it.</summary>
		internal void Toggle()
		{
			Checked = !Checked;
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public class CheckedChangeEventArgs : EventArgs
		{
			internal CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; private set; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override void Checked_(bool value)
		{
			var group = ParentGroup as RadioGroup;
			if (group != null && value)
				group.Check(Id);
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		public Drawable Drawable { get; private set; }
		public void SetImageResource(int resId) { Drawable = resId == 0 ? null : Resources.GetDrawable(resId); }
		public void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
		public void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }

		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = (Attributes.Of(attrs))["orientation"] == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
		}

		public Orientation Orientation { get; set; }
		public float WeightSum { get; set; }

		internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height)
		{
			return new LayoutParams(width, height);
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }

			public GravityFlags Gravity { get; set; }
			public float Weight { get; set; }
		}
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int CheckedRadioButtonId { get; private set; } = -1;

		public void Check(int id)
		{
			if (id == CheckedRadioButtonId)
				return;
			CheckedRadioButtonId = id;
			for (int i = 0; i < ChildCount; i++)
			{
				var button = GetChildAt(i) as RadioButton;
				if (button != null)
					button.Checked = button.Id == id;
			}
			if (CheckedChange != null)
				CheckedChange(this, new CheckedChangeEventArgs(id));
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public class CheckedChangeEventArgs : EventArgs
		{
			internal CheckedChangeEventArgs(int checkedId)
			{
				CheckedId = checkedId;
			}

			public int CheckedId { get; private set; }
		}

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(null) { }

		internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height)
		{
			return new LayoutParams(width, height);
		}

		public new class LayoutParams : MarginLayoutParams
		{
			internal readonly Dictionary<LayoutRules, int> Rules = new Dictionary<LayoutRules, int>();

			public LayoutParams(int w, int h) : base(w, h) { }

			public void AddRule(LayoutRules verb) { Rules[verb] = -1; }
			public void AddRule(LayoutRules verb, int anchor) { Rules[verb] = anchor; }
		}
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
		public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }

		public bool StretchAllColumns { get; set; }
		public void SetColumnShrinkable(int columnIndex, bool isShrinkable) { }

		internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height)
		{
			return new LayoutParams(width, height, 0);
		}

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams(int w, int h, float initWeight) : base(w, h) { Weight = initWeight; }
		}
	}

	public class TableRow : LinearLayout
	{
		public TableRow(Context context) : base(context) { }
		public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height)
		{
			return new LayoutParams(width, height);
		}

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams(int column) : base(MatchParent, WrapContent) { Column = column; }
			public LayoutParams(int w, int h) : base(w, h) { }

			internal int Column = -1;
			public int Span { get; set; }
		}
	}

	public class ScrollView : ViewGroup
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class HorizontalScrollView : ViewGroup
	{
		public HorizontalScrollView(Context context) : base(context) { }
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class Toast : Java.Lang.Object
	{
		readonly string _Text;

		Toast(string text)
		{
			_Text = text;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast(text);
		}

		public void Show()
		{
			Device.Log("[toast] " + _Text);
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}
}
