/*
 * Lets the user pick an aisle or an unassigned group as the target for one shopping list entry.
 * The entry is identified by its group and child positions, passed in the arguments. The list
 * shows aisles first, then unassigned groups, so a list index maps straight into _Items. A
 * selection is tracked by index: tapping a row updates the adapter's checked row and enables Move.
 * The index is saved across recreation, and Move raises the Move event with the chosen object.
 */
using System.Collections.Generic;

using Android.OS;
using Android.App;
using Android.Graphics;
using Android.Content;
using Android.Widget;
using Android.Views;

using Tornelio.Data;

namespace Tornelio
{
	public class MoveShoppingDialogFragment : DialogFragment, IDialogInterfaceOnShowListener
	{
		public const string KEY_GROUP_POSITION = "MoveShoppingDialogFragment:GroupPosition";
		public const string KEY_CHILD_POSITION = "MoveShoppingDialogFragment:ChildPosition";
		public const string KEY_SELECTED_POSITION = "MoveShoppingDialogFragment:SelectedPosition";

		/// <summary>
		/// selectedItem is either an aisle or a group object taken from _Items, so handlers must
		/// check which one they received.
		/// </summary>
		public delegate void MoveHandler(int groupPos, int childPos, object selectedItem);
		public event MoveHandler Move;



		private int _GroupPos;
		private int _ChildPos;
		/// <summary>
		/// -1 means nothing is selected. It is both the initial value and the value saved when the
		/// user has not tapped a row.
		/// </summary>
		private int _SelectedItemPosition = -1;

		private ListView _AisleList;

		private List<object> _Items;
		private ShoppingListAisleAdapter _AisleAdapter;
		private object _SelectedItem;

		private AlertDialog _AlertDialog;



		public static MoveShoppingDialogFragment NewInstance(int groupPos, int childPos)
		{
			var frag = new MoveShoppingDialogFragment();
			var args = new Bundle();
			args.PutInt(KEY_GROUP_POSITION, groupPos);
			args.PutInt(KEY_CHILD_POSITION, childPos);
			frag.Arguments = args;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			_GroupPos = Arguments.GetInt(KEY_GROUP_POSITION);
			_ChildPos = Arguments.GetInt(KEY_CHILD_POSITION);
			if (savedInstanceState != null && savedInstanceState.ContainsKey(KEY_SELECTED_POSITION))
			{
				// Restores the selection after recreation. The index is valid only if the aisle
				// and group lists load in the same order and count as before.
				_SelectedItemPosition = savedInstanceState.GetInt(KEY_SELECTED_POSITION);
			}

			_Items = new List<object>();

			//Get the aisles from the DB
			foreach (var aisle in RecipeDataContext.Instance.GetShoppingListAisles())
			{
				_Items.Add(aisle);
			}

			//Get groups that do not have an assigned aisle
			foreach (var group in RecipeDataContext.Instance.GetUnassignedShoppingListGroups())
			{
				_Items.Add(group);

			}

			//Setup view objects
			var ctx = HomeActivity.Instance;
			var bld = new AlertDialog.Builder(ctx);
			bld.SetTitle("Move to Aisle");

			var inflater = (LayoutInflater)ctx.GetSystemService(Context.LayoutInflaterService);
			var view = inflater.Inflate(Resource.Layout.shoppinglist_aisle_picker, null);

			_AisleAdapter = new ShoppingListAisleAdapter(ctx, Resource.Layout.shoppinglist_aisle_picker_list_item, Resource.Id.info, Resource.Id.rate_feedback_checkbox, _Items);
			// The adapter draws the checked row from this index, so a restored selection is shown
			// as checked straight away.
			_AisleAdapter.CheckedIndex = _SelectedItemPosition;
			if (_SelectedItemPosition > -1)
			{
				_SelectedItem = _Items[_SelectedItemPosition];
			}



			_AisleList = view.FindViewById<ListView>(Resource.Id.root);
			_AisleList.ItemClick += AisleList_ItemClick;
			_AisleList.Adapter = _AisleAdapter;
			_AisleList.CacheColorHint = Color.Transparent;
			_AisleList.DrawingCacheBackgroundColor = Color.Transparent;

			bld.SetView(view);



			//Setup buttons
			bld.SetPositiveButton("Move", (a, b) =>
				{
					// Nothing is raised when no row is chosen or no handler is subscribed; the
					// dialog just closes.
					if (_SelectedItem != null && Move != null)
					{
						Move(_GroupPos, _ChildPos, _SelectedItem);
					}
				});
			bld.SetNegativeButton("Cancel", (a, b) =>
				{

				});



			//Create the dialog
			_AlertDialog = bld.Create();
			// Registering as the show listener lets OnShow reach the positive button, which exists
			// only once the dialog is shown.
			_AlertDialog.SetOnShowListener(this);
			return _AlertDialog;
		}

		private void SetPositiveButtonEnabled(bool enabled)
		{
			// Guards against being called before the dialog is created or before its buttons
			// exist.
			if (_AlertDialog != null)
			{
				var buttonPositive = _AlertDialog.GetButton((int)DialogButtonType.Positive);
				if (buttonPositive != null)
				{
					buttonPositive.Enabled = enabled;
				}
			}
		}

		private void AisleList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			SetPositiveButtonEnabled(true);
			_SelectedItemPosition = e.Position;
			// The row index also indexes _Items, since the adapter was built on that same list.
			_SelectedItem = _Items[_SelectedItemPosition];
			_AisleAdapter.CheckedIndex = _SelectedItemPosition;
			_AisleAdapter.NotifyDataSetChanged();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			// Saves -1 when nothing was picked, and OnCreateDialog then restores that same
			// no-selection state.
			outState.PutInt(KEY_SELECTED_POSITION, _SelectedItemPosition);
			base.OnSaveInstanceState(outState);
		}
		#region IDialogInterfaceOnShowListener implementation

		public void OnShow(IDialogInterface dialog)
		{
			// With no selection, Move starts disabled. A restored selection leaves it enabled.
			if (_SelectedItemPosition == -1)
			{
				SetPositiveButtonEnabled(false);
			}
		}
		#endregion
	}
}
