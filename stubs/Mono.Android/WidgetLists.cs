// Stands in for Mono.Android's Android.Widget adapters and adapter views: a list view's children are the rows
// its adapter gives, made again (later, on the UI thread) each time the adapter says its data changed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
		Multiple = 2
	}

	public enum TranscriptMode
	{
		Disabled = 0,
		Normal = 1,
		AlwaysScroll = 2
	}

	public interface IListAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface IExpandableListAdapter
	{
		int GroupCount { get; }
		int GetChildrenCount(int groupPosition);
		Java.Lang.Object GetGroup(int groupPosition);
		Java.Lang.Object GetChild(int groupPosition, int childPosition);
		long GetGroupId(int groupPosition);
		long GetChildId(int groupPosition, int childPosition);
		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		bool HasStableIds { get; }
		bool IsChildSelectable(int groupPosition, int childPosition);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);

		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			return GetView(position, convertView, parent);
		}

		public void NotifyDataSetChanged()
		{
			if (Changed != null)
				Changed();
		}
	}

	/// <summary>Rows of a layout whose TextView (the root, or the one of the id given) shows each item's ToString().</summary>
	public class ArrayAdapter : BaseAdapter
	{
		readonly Context _Context;
		readonly int _Resource, _TextViewResourceId;
		internal readonly IList Items;

		public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects)
		{
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
		{
			_Context = context;
			_Resource = resource;
			_TextViewResourceId = textViewResourceId;
			Items = objects;
		}

		public override int Count { get { return Items.Count; } }
		public override long GetItemId(int position) { return position; }

		public override Java.Lang.Object GetItem(int position)
		{
			object item = Items[position];
			return item as Java.Lang.Object ?? (item == null ? null : item.ToString());
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView ?? new LayoutInflater(_Context).Inflate(_Resource, parent, false);
			var text = (TextView)(_TextViewResourceId == 0 ? view : view.FindViewById(_TextViewResourceId));
			text.Text = Convert.ToString(Items[position]);
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects) { }
		public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, (IList)objects) { }

		public new T GetItem(int position)
		{
			return (T)Items[position];
		}

		public void Add(T @object)
		{
			Items.Add(@object);
			NotifyDataSetChanged();
		}

		public void Clear()
		{
			Items.Clear();
			NotifyDataSetChanged();
		}
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
	{
		internal event Action Changed;

		public abstract int GroupCount { get; }
		public abstract int GetChildrenCount(int groupPosition);
		public abstract Java.Lang.Object GetGroup(int groupPosition);
		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
		public abstract long GetGroupId(int groupPosition);
		public abstract long GetChildId(int groupPosition, int childPosition);
		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract bool HasStableIds { get; }
		public abstract bool IsChildSelectable(int groupPosition, int childPosition);

		public void NotifyDataSetChanged()
		{
			if (Changed != null)
				Changed();
		}
	}

	/// <summary>A view whose children are rows made by an adapter (followed by footers).</summary>
	public abstract class AdapterView : ViewGroup
	{
		View _EmptyView;
		bool _RefreshQueued;
		internal readonly List<View> Footers = new List<View>();

		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>The number of rows the adapter has.</summary>
		public abstract int Count { get; }
		internal abstract IEnumerable<View> MakeRows();
		internal abstract long RowId(int position);

		public View EmptyView
		{
			get { return _EmptyView; }
			set
			{
				_EmptyView = value;
				ShowEmptyView();
			}
		}

		void ShowEmptyView()
		{
			if (_EmptyView == null)
				return;
			bool empty = Count == 0;
			_EmptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
			Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
		}

		/// <summary>The adapter's data changed: the rows are made again on the UI thread.</summary>
		internal void DataChanged()
		{
			if (_RefreshQueued)
				return;
			_RefreshQueued = true;
			Looper.Main.Post(Refresh);
		}

		internal void Refresh()
		{
			_RefreshQueued = false;
			RemoveAllViews();
			foreach (View row in MakeRows().Concat(Footers))
			{
				if (row.ParentGroup != null)
					row.ParentGroup.RemoveView(row);
				AddView(row);
			}
			ShowEmptyView();
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		internal virtual bool PerformItemClick(int position)
		{
			if (ItemClick == null)
				return false;
			ItemClick(this, new ItemClickEventArgs(this, GetChildAt(position), position, RowId(position)));
			return true;
		}

		public class ItemClickEventArgs : EventArgs
		{
			internal ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		public interface IOnItemSelectedListener
		{
			void OnItemSelected(AdapterView parent, View view, int position, long id);
			void OnNothingSelected(AdapterView parent);
		}
	}

	public abstract class AbsListView : AdapterView
	{
		internal readonly HashSet<int> CheckedItems = new HashSet<int>();
		IListAdapter _Adapter;

		protected AbsListView(Context context) : base(context) { }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Color CacheColorHint { get; set; }
		public ChoiceMode ChoiceMode { get; set; }
		public TranscriptMode TranscriptMode { get; set; }

		public virtual IListAdapter Adapter
		{
			get { return _Adapter; }
			set
			{
				var old = _Adapter as BaseAdapter;
				if (old != null)
					old.Changed -= DataChanged;
				_Adapter = value;
				var adapter = value as BaseAdapter;
				if (adapter != null)
					adapter.Changed += DataChanged;
				CheckedItems.Clear();
				DataChanged();
			}
		}

		public override int Count { get { return _Adapter == null ? 0 : _Adapter.Count; } }
		internal override long RowId(int position) { return _Adapter.GetItemId(position); }

		internal override IEnumerable<View> MakeRows()
		{
			var rows = new List<View>();
			for (int i = 0; i < Count; i++)
				rows.Add(_Adapter.GetView(i, null, this) ?? new View(Context));
			return rows;
		}

		public void SetItemChecked(int position, bool value)
		{
			if (ChoiceMode == ChoiceMode.Single)
				CheckedItems.Clear();
			if (value)
				CheckedItems.Add(position);
			else
				CheckedItems.Remove(position);
		}

		public void InvalidateViews()
		{
			DataChanged();
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; }
		public bool ItemsCanFocus { get; set; }

		public void AddFooterView(View v)
		{
			Footers.Add(v);
			DataChanged();
		}

		public bool RemoveFooterView(View v)
		{
			bool removed = Footers.Remove(v);
			DataChanged();
			return removed;
		}
	}

	public class GridView : AbsListView
	{
		public GridView(Context context) : base(context) { }
		public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>Rows are the groups, each followed by its children while expanded; a tap on a group expands or collapses it.</summary>
	public class ExpandableListView : ListView
	{
		IExpandableListAdapter _Adapter;
		readonly HashSet<int> _Expanded = new HashSet<int>();
		readonly List<Tuple<int, int>> _Positions = new List<Tuple<int, int>>();

		public ExpandableListView(Context context) : base(context) { }
		public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void SetAdapter(IExpandableListAdapter adapter)
		{
			var old = _Adapter as BaseExpandableListAdapter;
			if (old != null)
				old.Changed -= DataChanged;
			_Adapter = adapter;
			var changing = adapter as BaseExpandableListAdapter;
			if (changing != null)
				changing.Changed += DataChanged;
			DataChanged();
		}

		public void SetGroupIndicator(Drawable groupIndicator) { }
		public bool IsGroupExpanded(int groupPosition) { return _Expanded.Contains(groupPosition); }

		public bool ExpandGroup(int groupPosition)
		{
			DataChanged();
			return _Expanded.Add(groupPosition);
		}

		public bool CollapseGroup(int groupPosition)
		{
			DataChanged();
			return _Expanded.Remove(groupPosition);
		}

		public override int Count { get { return _Adapter == null ? 0 : _Adapter.GroupCount; } }

		internal override long RowId(int position)
		{
			Tuple<int, int> row = _Positions[position];
			return row.Item2 < 0 ? _Adapter.GetGroupId(row.Item1) : _Adapter.GetChildId(row.Item1, row.Item2);
		}

		internal override IEnumerable<View> MakeRows()
		{
			var rows = new List<View>();
			_Positions.Clear();
			for (int g = 0; _Adapter != null && g < _Adapter.GroupCount; g++)
			{
				bool expanded = _Expanded.Contains(g);
				rows.Add(_Adapter.GetGroupView(g, expanded, null, this));
				_Positions.Add(Tuple.Create(g, -1));
				int children = expanded ? _Adapter.GetChildrenCount(g) : 0;
				for (int c = 0; c < children; c++)
				{
					rows.Add(_Adapter.GetChildView(g, c, c == children - 1, null, this));
					_Positions.Add(Tuple.Create(g, c));
				}
			}
			return rows;
		}

		internal override bool PerformItemClick(int position)
		{
			Tuple<int, int> row = _Positions[position];
			if (row.Item2 >= 0)
				return base.PerformItemClick(position);
			if (IsGroupExpanded(row.Item1))
				CollapseGroup(row.Item1);
			else
				ExpandGroup(row.Item1);
			return true;
		}
	}

	public abstract class AbsSpinner : AdapterView
	{
		protected AbsSpinner(Context context) : base(context) { }
		protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal int SelectedItemPosition = -1;

		public override int Count { get { return 0; } }
		internal override IEnumerable<View> MakeRows() { return new View[0]; }
		internal override long RowId(int position) { return position; }

		public virtual void SetSelection(int position)
		{
			SelectedItemPosition = position;
		}
	}

	public class Spinner : AbsSpinner
	{
		public Spinner(Context context) : base(context) { }
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}
