/*
 * Runs the shopping list screen: an expandable list of items grouped by aisle or by recipe, a flat
 * list of unsorted or non-recipe items above it, and a text box for adding new items. NewAdaptors
 * builds both adapters from PepperApp.ShoppingData when the view is created and on each OnNewData
 * call. ChangeSort rebuilds only the flat-list adapter and switches the main adapter's mode. Typed
 * items are inserted through RecipeDataContext and queued on ShoppingAnalyzerQueue. While the
 * fragment is resumed, analysis results move matched items from the flat list into the sorted
 * sections, and ExpandSorted and LayoutTables then bring group expansion and the flat list's size
 * back in line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
	public class ShoppingFragment : BaseFragment, TextView.IOnEditorActionListener
	{
		/// <summary>
		/// Set in OnCreate and cleared in OnDetach only when it still refers to this fragment, so a
		/// newer fragment created before an older one detaches stays registered.
		/// </summary>
		public static ShoppingFragment Instance { get; private set; }
		
		EditText _DummyFocus;
		EditText _NewItem;
		TextView _UnsortedLabel;
		ShoppingListUnsortedAdapter _UnsortedAdapter;
		ListView _UnsortedList;
		Android.Views.View _UnsortedListEmpty;
		ShoppingListAdapter _Adapter;
		ExpandableListView _List;
		TextView _NoItems;
		List<ShoppingListItem> _UnsortedItems; // recipe items
		/// <summary>
		/// The flat list shows _UnsortedItems in ByAisle mode and _NonRecipeItems in any other
		/// mode. Both are re-read from ShoppingData in NewUnsortedAdapter, and typed items are
		/// added to both so they appear in either mode.
		/// </summary>
		List<ShoppingListItem> _NonRecipeItems;

		TextView PaddingFooter;

		/// <summary>
		/// Counts whichever list the flat adapter was last given, which depends on the mode at that
		/// time.
		/// </summary>
		bool HasUnsortedItems { get { return _UnsortedAdapter != null && _UnsortedAdapter.Items.Count > 0; } }
		
		public static ShoppingFragment NewInstance()
		{
			return new ShoppingFragment();
		}
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			
			ShoppingFragment.Instance = this;
		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			
			// Inflated without attaching to the container; the returned view is attached by the
			// fragment framework.
			var view = inflater.Inflate(Resource.Layout.shopping_layout, container, false);
			
			_DummyFocus = view.FindViewById<EditText>(Resource.Id.shopping_dummy_focus);
			
			_NewItem = view.FindViewById<EditText>(Resource.Id.shopping_new_item);
			_NewItem.SetOnEditorActionListener(this);
			// Setting Done makes the keyboard's action key call OnEditorAction, which adds the
			// typed item.
			_NewItem.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
			
			_UnsortedLabel = view.FindViewById<TextView>(Resource.Id.shopping_list_label);
			UpdateUnsortedLabel();
			_UnsortedList = view.FindViewById<ListView>(Resource.Id.shopping_unsorted_list);
			_UnsortedList.DrawingCacheBackgroundColor = _UnsortedList.CacheColorHint;
			_UnsortedList.ItemClick += UnsortedList_ItemClick;
			_UnsortedListEmpty = view.FindViewById<Android.Views.View>(Resource.Id.shopping_unsorted_list_empty);
			// The empty view is only wired when the layout contains it.
			if(_UnsortedListEmpty != null)
				_UnsortedList.EmptyView = _UnsortedListEmpty;
			
			_NoItems = view.FindViewById<TextView>(Resource.Id.shopping_no_items);
			_List = view.FindViewById<ExpandableListView>(Resource.Id.shopping_list);
			// Clearing the default indicator leaves expansion to the adapter's GroupItemClicked
			// event and to ExpandSorted.
			_List.SetGroupIndicator(null);
			_List.DrawingCacheBackgroundColor = Color.White;
			_List.CacheColorHint = Color.White;
			_List.ItemsCanFocus = true;
			_List.TranscriptMode = TranscriptMode.Disabled;

			// In cook mode a blank footer is added under the list; AdjustBottomPadding adds or
			// removes it again on each resume.
			if (PepperApp.IsInCookMode) {
				AddPaddingFooter ();
			}
			
			// Moves focus to the hidden dummy field so the new-item box does not start out
			// focused.
			ClearAddFocus(view);
			
			// If data is not loaded yet, no adapters exist until a later OnNewData call finds
			// data.
			if(PepperApp.ShoppingData != null) {
				NewAdaptors();
			}
			
			return view;
		}

		/// <summary>
		/// The label matches the list NewUnsortedAdapter binds: unsorted items for ByAisle,
		/// non-recipe items for the other mode.
		/// </summary>
		void UpdateUnsortedLabel()
		{
			if (_UnsortedLabel != null) {
				if (PepperApp.ShoppingListMode == ShoppingListMode.ByAisle) {
					_UnsortedLabel.Text = "UNSORTED ITEMS";
				} else {
					_UnsortedLabel.Text = "NON-RECIPE ITEMS";
				}
			}
		}
		
		/// <summary>
		/// With no data, the loader worker is started and the following OnNewData returns without
		/// building anything. With data, the saved expansion is reapplied before the adapters are
		/// rebuilt.
		/// </summary>
		public override void OnStart()
		{
			Utility.Log("shopping onstart()");

			if(PepperApp.ShoppingData == null) {
				PepperApp.InitShoppingDataWorker();
			}
			else {
				ExpandSorted();
			}

			OnNewData();
			
			base.OnStart();
		}
		
		public override void OnResume()
		{
			// Subscribed here and removed in OnPause, so analysis results are applied to the lists
			// only while the fragment is resumed.
			ShoppingAnalyzerQueue.IngredientComplete += IngredientComplete;
			ShoppingAnalyzerQueue.ShoppingItemComplete += ItemAnalyzed;

			AdjustBottomPadding ();
			
			base.OnResume();
		}
		
		public override void OnPause()
		{
			ShoppingAnalyzerQueue.IngredientComplete -= IngredientComplete;
			ShoppingAnalyzerQueue.ShoppingItemComplete -= ItemAnalyzed;
			
			ClearAddFocus(View);
			
			base.OnPause();
		}

		public override void OnDetach()
		{
			if (ShoppingFragment.Instance == this) {
				ShoppingFragment.Instance = null;
			}
			base.OnDetach();
		}
		
		/// <summary>
		/// Anchors the popup to the activity's sort button and shows nothing if that button is
		/// absent. The checked entry reflects the adapter's mode, and choosing the mode already in
		/// use does nothing.
		/// </summary>
		public void ShowSortMenu()
		{
			var menuButton = Activity.FindViewById(Resource.Id.item_home_sort);
			
			if(menuButton != null)
			{
				PopupMenu popup = new PopupMenu(Activity, menuButton);
				popup.MenuInflater.Inflate(Resource.Menu.shopping_sort_popup, popup.Menu);

				if (_Adapter.Mode == ShoppingListMode.ByAisle) 
				{
					var mergedMode = popup.Menu.FindItem(Resource.Id.action_sort_merged);
					mergedMode.SetChecked (true);
				} 
				else if (_Adapter.Mode == ShoppingListMode.ByRecipe) 
				{
					var byRecipeMode = popup.Menu.FindItem(Resource.Id.action_sort_by_recipe);
					byRecipeMode.SetChecked (true);
				}

				popup.MenuItemClick += (sender, e) => 
				{
					var item = e.Item;
					
					if(item.ItemId == Resource.Id.action_sort_merged && PepperApp.ShoppingListMode != ShoppingListMode.ByAisle) 
					{
						ChangeSort(ShoppingListMode.ByAisle);
					}
					else if(item.ItemId == Resource.Id.action_sort_by_recipe && PepperApp.ShoppingListMode != ShoppingListMode.ByRecipe) 
					{
						ChangeSort(ShoppingListMode.ByRecipe);
					}
				};
				
				popup.Show();
			}
		}

		/// <summary>
		/// The mode is stored first because UpdateUnsortedLabel and NewUnsortedAdapter read
		/// PepperApp.ShoppingListMode. The main adapter is kept and only switched, and ExpandSorted
		/// runs last because the group count differs between modes.
		/// </summary>
		void ChangeSort(ShoppingListMode sortMode)
		{
			PepperApp.ShoppingListMode = sortMode;
			UpdateUnsortedLabel ();
			NewUnsortedAdapter ();
			_Adapter.Mode = PepperApp.ShoppingListMode;
			_Adapter.NotifyDataSetChanged();
			ExpandSorted();
		}
		
		/// <summary>
		/// Only drops the references; the list views keep whatever adapters they were last given.
		/// </summary>
		public void ClearAdaptors()
		{
			_Adapter = null;
			_UnsortedAdapter = null;
		}
		
		public void OnNewData()
		{
			Utility.Log("onnewdata()");
			NewAdaptors();
		}
		
		/// <summary>
		/// Returns without change unless the data and both groupings exist; otherwise it replaces
		/// both adapters and reapplies expansion and layout.
		/// </summary>
		void NewAdaptors()
		{
			if(PepperApp.ShoppingData == null) {
				return;
			}
			
			if(PepperApp.ShoppingData.ItemsByAisle == null || PepperApp.ShoppingData.ItemsByRecipeIds == null) {
				return;
			}
			
			_Adapter = new ShoppingListAdapter(Activity, PepperApp.ShoppingData.ItemsByAisle, PepperApp.ShoppingData.ItemsByRecipeIds);
			_Adapter.Mode = PepperApp.ShoppingListMode;
			// The tapped button's parent is cast to RelativeLayout and highlighted until the popup
			// is dismissed. The menu with the send option is used in every mode except ByRecipe,
			// because MoveItem indexes ItemsByAisle.
			_Adapter.ItemEdit += (groupPos, childPos, button) => 
				{
					var container = (RelativeLayout)button.Parent;
					
					container.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.bg_item_selected));
					PopupMenu popup = new PopupMenu(Activity, button);
					
					if(PepperApp.ShoppingListMode == ShoppingListMode.ByRecipe) {
						popup.MenuInflater.Inflate(Resource.Menu.shopping_option_popup, popup.Menu);
					}
					else {
						popup.MenuInflater.Inflate(Resource.Menu.shopping_option_popup_with_send, popup.Menu);
					}
					
					popup.MenuItemClick += (s1, arg1) => 
					{
						int id = arg1.Item.ItemId;
						
						switch (id) {
							case Resource.Id.action_edit_shopping_item:
								EditQuantityDialogFragment editDialog = EditQuantityDialogFragment.NewInstance(groupPos, childPos);
								editDialog.Show(Activity.FragmentManager, "edit_shopping_dialog");
								break;
							case Resource.Id.action_send_shopping_item:
								MoveShoppingDialogFragment frag = MoveShoppingDialogFragment.NewInstance(groupPos, childPos);
								frag.Move += MoveItem;
								frag.Show(Activity.FragmentManager, "move_shopping_dialog");
								break;
							case Resource.Id.action_delete_shopping_item:
								Analytics.TrackEvent("shopping_deleteitem");
					
								// Each branch removes the deleted item from the list the flat
								// adapter is not showing in this mode, so that list is already
								// correct after a mode switch. Position errors are swallowed and
								// the delete still goes ahead.
								if (_Adapter.Mode == ShoppingListMode.ByRecipe) 
								{
									// remove from unsorted if needed
									try 
									{
										ShoppingListItem removeItem = _Adapter.ItemsByRecipeId[_Adapter.RecipeIds[groupPos]][childPos];
										if(_UnsortedItems.Contains(removeItem)) {
											_UnsortedItems.Remove(removeItem);
										}
									}
									catch 
									{
									}

								}
								else 
								{
									try 
									{
										MergedShoppingListItem removeMergedItem = _Adapter.ItemsByAisle[groupPos].Items[childPos];

										foreach(ShoppingListItem item in removeMergedItem.Items)
										{
											if(_NonRecipeItems.Contains(item)) {
												_NonRecipeItems.Remove(item);
											}
										}
									}
									catch 
									{
									}
								}

								// The flat adapter is rebound to the mode's list before
								// DeleteItem, whose positions refer to the adapter's state before
								// the deletion.
								_UnsortedAdapter.UpdateData(_Adapter.Mode == ShoppingListMode.ByAisle ? _UnsortedItems : _NonRecipeItems);
								_UnsortedAdapter.NotifyDataSetChanged();

								_Adapter.DeleteItem(groupPos, childPos);
								break;
						}
					};
					
					popup.DismissEvent += (a, b) => 
					{
						container.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.bg_item));
					};
					
					popup.Show();
				};
			
			// The adapter reports the state it wants for a group, and the list is changed only
			// when its current state differs.
			_Adapter.GroupItemClicked += (groupPos, expanded) => 
			{
				if(expanded) {
					if(!_List.IsGroupExpanded(groupPos)) {
						_List.ExpandGroup(groupPos);
					}
				}
				else {
					if(_List.IsGroupExpanded(groupPos)) {
						_List.CollapseGroup(groupPos);
					}
				}
			};
			
			_List.SetAdapter(_Adapter);
			_List.InvalidateViews();

			NewUnsortedAdapter();

			// The time stamp is used to log how long expansion and layout take.
			DateTime begin = DateTime.Now;
			Console.WriteLine("pre reload data");
			ExpandSorted();

			_Adapter.NotifyDataSetChanged();
			Console.WriteLine("shopping reload data: " + (DateTime.Now - begin).TotalMilliseconds);

			LayoutTables();
			Console.WriteLine("shopping UI: " + (DateTime.Now - begin).TotalMilliseconds);
		}

		/// <summary>
		/// Re-reads both lists from ShoppingData on every call, so the fields refer to the shared
		/// lists rather than copies.
		/// </summary>
		void NewUnsortedAdapter()
		{

			_UnsortedItems = PepperApp.ShoppingData.UnsortedItems;
			_NonRecipeItems = PepperApp.ShoppingData.NonRecipeItems;
			_UnsortedAdapter = new Tornelio.Data.ShoppingListUnsortedAdapter(Activity, PepperApp.ShoppingListMode == ShoppingListMode.ByAisle ? _UnsortedItems : _NonRecipeItems, Resource.Layout.shopping_item_unsorted, Resource.Id.shopping_item_text, Resource.Id.shopping_item_quantity, Resource.Drawable.bg_item);
			_UnsortedList.Adapter = _UnsortedAdapter;
			_UnsortedAdapter.NotifyDataSetChanged();
			_UnsortedList.InvalidateViews();
		}

		/// <summary>
		/// Marshals onto the UI thread before touching adapters, and swallows any exception. For
		/// example, if ingredient 7 matches and two flat-list items have IngredientClientId 7, each
		/// gets its parser values filled and is offered to AddManualItemToMergedList, and the ones
		/// accepted are removed afterwards.
		/// </summary>
		void IngredientComplete(Ingredient ing, bool matched)
		{
			Activity.RunOnUiThread(() => {
				try {
					if (matched && _UnsortedAdapter.Items.Where(i => i.IngredientClientId == ing.Id).Count() > 0) 
					{
						var removeItems = new List<ShoppingListItem>();

						bool modifiedListData = false;
						var updatedItems = new List<int>();
						foreach(var unsortedItem in _UnsortedAdapter.Items.Where(i => i.IngredientClientId == ing.Id))
						{
							// calling fill parser values because unsorted items don't have parsed values filled in
							Tornelio.Data.RecipeDataContext.Instance.FillParserValues(unsortedItem);
							//Try adding this item to its respective recipe section
							bool itemInRefreshedSection = _Adapter.AddManualItemToMergedList(unsortedItem);
							if (itemInRefreshedSection) {
								//Remove item from unsorted list
								removeItems.Add(unsortedItem);
								modifiedListData = true;
							}
						}
						// Removal waits until after the loop because changing a List while a Where
						// query enumerates it throws.
						if (removeItems.Count > 0) 
						{
							foreach (var removeItem in removeItems) {
								_UnsortedAdapter.Items.Remove (removeItem);
							}
							_UnsortedAdapter.NotifyDataSetChanged ();
						}

						if (modifiedListData) 
						{
							ExpandSorted ();
							_Adapter.NotifyDataSetChanged ();
						}
					}
					else {
						// When there is no match, the flat list is still redrawn so the item's
						// displayed state can refresh.
						_UnsortedAdapter.NotifyDataSetChanged ();
					}
				}
				catch 
				{
				}

			});
		}

		/// <summary>
		/// Handles a single typed item once analysis finishes. It also calls LayoutTables, because
		/// moving the item out can shrink or hide the flat list.
		/// </summary>
		void ItemAnalyzed(ShoppingListItem item, bool matchedIngredient)
		{
			System.Console.WriteLine ("item analyzed!");
			Activity.RunOnUiThread (() => {
				if (matchedIngredient && _UnsortedAdapter.Items.Contains (item)) 
				{
					//Try adding this item to its respective recipe section
					bool itemInRefreshedSection = _Adapter.AddManualItemToMergedList (item);
					if (itemInRefreshedSection) {
						//Remove item from unsorted list
						_UnsortedAdapter.Items.Remove (item);
						_UnsortedAdapter.NotifyDataSetChanged ();
						ExpandSorted ();
						_Adapter.NotifyDataSetChanged ();
						LayoutTables ();
					}
				} 
				else {
					_UnsortedAdapter.NotifyDataSetChanged ();
				}
			});
		}
		
		/// <summary>
		/// The item is captured when the row is clicked, and the menu variant depends on the mode.
		/// </summary>
		void UnsortedList_ItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			var item = _UnsortedAdapter.Items[e.Position];

			PopupMenu popup = new PopupMenu(Activity, e.View);

			if (PepperApp.ShoppingListMode == ShoppingListMode.ByRecipe) 
			{
				popup.MenuInflater.Inflate (Resource.Menu.shopping_unsorted_option_popup_sayword, popup.Menu);
			} 
			else 
			{
				popup.MenuInflater.Inflate (Resource.Menu.shopping_unsorted_option_popup, popup.Menu);
			}

			popup.MenuItemClick += (s1, arg1) => 
			{
				int id = arg1.Item.ItemId;

				switch (id) 
				{
					case Resource.Id.action_delete_unsorted_item:
					{
						Analytics.TrackEvent("shopping_deleteitem");
						// Deletion is stored as a local flag through an update under the shared
						// data-context lock, rather than as a database delete.
						lock(RecipeDataContext.Instance) 
						{
							item.DeletedLocally = true;
							RecipeDataContext.Instance.Update(item);
						}

						_UnsortedAdapter.Items.Remove(item);

						if(_NonRecipeItems.Contains(item)) {
							_NonRecipeItems.Remove(item);
						}
						
						_UnsortedAdapter.NotifyDataSetChanged ();
						LayoutTables ();
						break;
					}
					case Resource.Id.action_move_unsorted_item:
					{
						Analytics.TrackEvent("shopping_movetoaisle");

						// The aisle picker returns either an aisle, which sets AisleClientId, or a
						// group, which sets both group ids. The item is saved first and then
						// offered to the sorted list, leaving the flat list only if it was
						// accepted.
						var popup2 = new AislesPopupMenu(Activity, e.View);
						popup2.Selected += obj => {
							if(obj is ShoppingListAisle) {
								item.AisleClientId = ((ShoppingListAisle)obj).Id;
							}
							else {
								item.GroupId = ((ShoppingListGroup)obj).Id;
								item.ShoppingListGroupId = item.GroupId;
							}

							item.ModifiedLocally = true;
							
							lock(RecipeDataContext.Instance) {
								RecipeDataContext.Instance.Update(item);
							}

							//Try adding this item to its respective recipe section
							bool itemInRefreshedSection = _Adapter.AddManualItemToMergedList(item);
							if (itemInRefreshedSection) {
								//Remove item from unsorted list
								_UnsortedAdapter.Items.Remove (item);
								_UnsortedAdapter.NotifyDataSetChanged ();
								ExpandSorted ();
								LayoutTables ();
								_Adapter.NotifyDataSetChanged ();
							}
						};
						
						popup2.Show();
					}
						break;
				}
			};
			
			popup.Show();
		}
		
		/// <summary>
		/// Focuses the hidden dummy field so the new-item box loses focus.
		/// </summary>
		void ClearAddFocus(View view)
		{
			View focus = view.FindViewById<View>(Resource.Id.shopping_dummy_focus);
			focus.RequestFocus();
		}
		
		/// <summary>
		/// Called from the move dialog with positions into ItemsByAisle. It does nothing when the
		/// selection is null or is the same object as the item's current aisle or group.
		/// </summary>
		void MoveItem(int groupPos, int childPos, object selectedItem)
		{
			Analytics.TrackEvent("shopping_movetoaisle");

			if(selectedItem != null)
			{
				var oldSection = _Adapter.ItemsByAisle[groupPos];
				var moveItem = _Adapter.ItemsByAisle[groupPos].Items[childPos];
				
				object groupContainer = null;
				
				if(oldSection.Aisle != null) {
					groupContainer = oldSection.Aisle;
				}
				else {
					groupContainer = oldSection.Group;
				}
				
				// This compares references, so a distinct object with the same Id passes the check
				// and the Id search below re-adds the item to its own section.
				if(selectedItem != groupContainer)
				{
					oldSection.RemoveItem(moveItem);
					
					MergedShoppingListGroup newSection = null;
					foreach(MergedShoppingListGroup mergedGroup in _Adapter.ItemsByAisle)
					{
						if(selectedItem is ShoppingListAisle && mergedGroup.Aisle != null && ((ShoppingListAisle)selectedItem).Id == mergedGroup.Aisle.Id) {
							newSection = mergedGroup;
							mergedGroup.Items.Add(moveItem);
							break;
						}
						else if(selectedItem is ShoppingListGroup && mergedGroup.Group != null && ((ShoppingListGroup)selectedItem).Id == mergedGroup.Group.Id) {
							newSection = mergedGroup;
							mergedGroup.Items.Add(moveItem);
							break;
						}
					}
					
					// With no matching section, a new one is made. A group is mapped to its aisle
					// when RecipeDataContext has one.
					if(newSection == null) {

						if (selectedItem is ShoppingListGroup) {
							var aisle = RecipeDataContext.Instance.GetShoppingListAisleForGroup((ShoppingListGroup)selectedItem);

							if (aisle == null) {
								newSection = new MergedShoppingListGroup ((ShoppingListGroup)selectedItem);
							} else {
								newSection = new MergedShoppingListGroup (aisle);
							}

						}
						else if(selectedItem is ShoppingListAisle) {
							newSection = new MergedShoppingListGroup ((ShoppingListAisle)selectedItem);
						}

						newSection.Items.Add(moveItem);
						
						_Adapter.ItemsByAisle.Add(newSection);
						_Adapter.GenerateHeaders();

						// Sections with aisles come first by DisplayOrder, then group-only
						// sections by Title. For example, aisles with order 2 and 5 come before
						// groups "Bakery" and "Dairy".
						_Adapter.ItemsByAisle.Sort((x, y) => 
						                           {
							if(x.Aisle != null && y.Aisle != null) {
								return x.Aisle.DisplayOrder.CompareTo(y.Aisle.DisplayOrder);
							}
							else if(x.Aisle != null && y.Aisle == null) {
								return -1;
							}
							else if(x.Aisle == null && y.Aisle != null) {
								return 1;
							}
							else if(x.Aisle == null && y.Aisle == null && x.Group != null && y.Group != null) {
								return x.Group.Title.CompareTo(y.Group.Title);
							}
							return 0;
						});
					}

					// A section left empty by the move is dropped.
					if(oldSection.Items.Count == 0) {
						_Adapter.ItemsByAisle.Remove(oldSection);
					}
					
					lock(RecipeDataContext.Instance)
					{
						RecipeDataContext.Instance.BeginTransaction();
						moveItem.UpdateGroup(newSection);
						var itemsList = newSection.Items;
						// Renumbers the target section in its current order inside one
						// transaction. With three items they get 0, 1 and 2, so the appended item
						// ends up last, and the following sort keeps that order.
						for (var i = 0; i < itemsList.Count; i++)
						{
							itemsList[i].DisplayOrder = i;
						}
						RecipeDataContext.Instance.Commit();
						itemsList.Sort((x, y) => 
						               {
							return x.DisplayOrder.CompareTo(y.DisplayOrder);
						});
					}
					
					_Adapter.GenerateHeaders();
					_Adapter.ExpandAndCollapseAll();
					_Adapter.NotifyDataSetChanged();
					ExpandSorted();
				}
			}
		}
		
		/// <summary>
		/// Empty text only clears the box. Otherwise the text is split into quantity and text by
		/// IngredientAnalyzer, inserted, and added to both lists. It is then queued for analysis,
		/// and ItemAnalyzed may later move it into a section.
		/// </summary>
		void AddShoppingItem()
		{
			var text = _NewItem.Text;
			
			if(!string.IsNullOrEmpty(text))
			{
				bool wasEmpty = !HasUnsortedItems;
				
				var item = new ShoppingListItem();
				item.DisplayOrder = -1;
				item.MergedDisplayOrder = -1;
				item.ModifiedLocally = true;
				item.ShoppingListClientId = RecipeDataContext.Instance.CurrentShoppingList().Id;
				
				string quantity = string.Empty;
				string ingText = string.Empty;
				IngredientAnalyzer.ParseQuantityAndText(text, out quantity, out ingText);
				
				item.Quantity = quantity;
				item.Text = ingText;
				
				lock(RecipeDataContext.Instance) {
					RecipeDataContext.Instance.Insert(item);
				}
				
				_UnsortedItems.Add(item);
				_NonRecipeItems.Add (item);
				_UnsortedAdapter.UpdateData(_Adapter.Mode == ShoppingListMode.ByAisle ? _UnsortedItems : _NonRecipeItems);
				_UnsortedAdapter.NotifyDataSetChanged();

				ShoppingAnalyzerQueue.AnalyzeItem (item);

				LayoutTables();
				Analytics.TrackEvent("shopping_additem");
			}
			
			_NewItem.Text = string.Empty;
		}
		
		/// <summary>
		/// Each row gets 40 dp. At density 2 that is 80 px, so five items are capped at 240 px and
		/// two items get 160 px. A "noresize" tag keeps the layout's own height, and the main list
		/// shows its empty view only while the flat list is hidden.
		/// </summary>
		void LayoutTables()
		{
			if(_UnsortedAdapter != null && _UnsortedAdapter.Items.Count > 0) 
			{
				int paddingPx = (int)Math.Round(Resources.DisplayMetrics.Density * 40);

				_UnsortedList.Visibility = Android.Views.ViewStates.Visible;
				
				if(Convert.ToString(_UnsortedList.Tag) != "noresize") {
					if(_UnsortedAdapter.Items.Count > 3) {
						_UnsortedList.LayoutParameters.Height = paddingPx * 3;
					}
					else {			// dynamically set the height of the list wrapper if there are under 3 items
						_UnsortedList.LayoutParameters.Height = paddingPx * _UnsortedAdapter.Items.Count;
					}
				}

				_List.EmptyView = null;
			}
			else {
				_UnsortedList.Visibility = Android.Views.ViewStates.Gone;
			
				if(_NoItems != null)
					_List.EmptyView = _NoItems;
			}
		}
		
		/// <summary>
		/// The group count comes from the grouping the mode uses, and each group is set to the
		/// adapter's remembered expansion state.
		/// </summary>
		void ExpandSorted()
		{
			int size = _Adapter.Mode == ShoppingListMode.ByAisle ? _Adapter.ItemsByAisle.Count : _Adapter.RecipeIds.Count;
			
			for(var i=0; i<size; i++)
			{
				bool isExpanded = _Adapter.IsExpanded(i);
				
				if(isExpanded)
					_List.ExpandGroup(i);
				else
					_List.CollapseGroup(i);
			}
		}
		
		void AddPaddingFooter()
		{
			PaddingFooter = new TextView (Activity);
			// SetHeight is in pixels, so the footer does not scale with screen density.
			PaddingFooter.SetHeight (48);
			_List.AddFooterView (PaddingFooter);
		}

		void AdjustBottomPadding()
		{
			if (PepperApp.IsInCookMode) {
				if(PaddingFooter == null) {
					AddPaddingFooter ();
				}
			} else {
				if(PaddingFooter != null) {
					_List.RemoveFooterView (PaddingFooter);
					PaddingFooter = null;
				} 
			}
		}

		#region IOnEditorActionListener implementation
		
		/// <summary>
		/// Every editor action, whatever its actionId, adds the item, and returning true marks the
		/// action as handled.
		/// </summary>
		public bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
		{
			AddShoppingItem();
			
			return true;
		}

		#endregion
		/// <summary>
		/// Returns a MergedShoppingListItem in ByAisle mode and a ShoppingListItem otherwise, using
		/// the same indexing as the delete path.
		/// </summary>
		public object GetAdapterItem(int groupPos, int childPos) {
			object ret;

			if (_Adapter.Mode == ShoppingListMode.ByAisle) {
				ret = _Adapter.ItemsByAisle[groupPos].Items[childPos];
			} else {
				ret = _Adapter.ItemsByRecipeId[_Adapter.RecipeIds[groupPos]][childPos];
			}

			return ret;
		}
	}
}
