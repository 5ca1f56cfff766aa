/*
 * Shows the list of saved menus with a text field for adding new ones. When the inflated layout
 * also holds a recipe list, it works as a two-pane view that shows the chosen menu's recipes
 * beside the list. The selected menu id lives in HomeActivity.Instance.SelectedMenuId, and the
 * list's checked row is re-derived from it after each change. While resumed it listens to
 * RecipeDataContext.MenusModified to refresh or clear the detail pane. BindMenu and ClearSelection
 * use views found in OnCreateView, so that method must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tornelio.Data;
using Tornelio.Data.Adapters;
using Tornelio.Shared;
using SQLite;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views.InputMethods;

namespace Tornelio
{
	public class MenusFragment : BaseFragment, TextView.IOnEditorActionListener
	{
		/// <summary>
		/// Static, so all instances share it; raised once per handled modification of the shown
		/// menu.
		/// </summary>
		private static int ModCount = 0;
		private ListView _MenuList;
		private TextView _NoItems;
		private EditText _AddItem;
		private string _NewMenuName;
		private TextView _Title;
		private ListView _Recipes;
		private TextView _NoRecipes;
		private ArrayAdapter<string> _RecipeAdapter;
		/// <summary>
		/// Static and set by whichever fragment last ran OnCreateView; true only when the layout
		/// has the recipe list.
		/// </summary>
		public static bool SplitView { get; private set; }
		public MenuListAdapter MenuListAdapter { get; private set; }
		public Menu Menu { get; private set; }
		public static MenusFragment NewInstance ()
		{
			var f = new MenusFragment ();
			return f;
		}
		private void UpdateCookNowMenuOption ()
		{
			// Cook-now is enabled only when the bound menu has at least one recipe; invalidating
			// makes the activity rebuild its options menu with the new flag.
			HomeActivity.Instance.MenuCookNowMenuItemEnabled = _RecipeAdapter.Count > 0;
			HomeActivity.Instance.InvalidateOptionsMenu ();
		}
		public override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			// Restores text typed into the add field but not yet submitted, saved by
			// OnSaveInstanceState.
			if (bundle != null)
				_NewMenuName = bundle.GetString ("new_menu_name");
		}
		private void UncheckAllMenus ()
		{
			for (int i=0; i<_MenuList.Count; i++) {
				_MenuList.SetItemChecked (i, false);
			}
		}
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Android.OS.Bundle bundle)
		{
			base.OnCreateView (inflater, container, bundle);
			var v = inflater.Inflate (Resource.Layout.list_menus, container, false);

			_Recipes = v.FindViewById<ListView> (Resource.Id.listRecipes);
			SplitView = _Recipes != null;

			MenuListAdapter = new MenuListAdapter (PepperApp.ApplicationContext, Resource.Layout.menu_list_item, PepperApp.MenusListMode, PepperApp.MenusAscending);

			_MenuList = v.FindViewById<ListView> (Resource.Id.listMenus);
			_MenuList.ChoiceMode = ChoiceMode.Single;
			_MenuList.Adapter = MenuListAdapter;
			_MenuList.Divider = new ColorDrawable (Color.Argb (255, 230, 230, 230));
			_MenuList.DividerHeight = 1;
			_MenuList.ItemClick += (sender, e) => 
			{
				// The adapter's item id is used as the menu id.
				var menuId = (int) e.Id;
				Analytics.TrackEvent("menu_opendetail");
				// In two-pane mode the selection is shown in place; otherwise the activity opens a
				// separate detail screen.
				if (SplitView) {
					HomeActivity.Instance.SelectedMenuId = menuId;
					HomeActivity.Instance.InvalidateOptionsMenu ();
					BindMenu (menuId, null);
				} else {
					HomeActivity.Instance.ShowMenuDetail (menuId);
				}
			};

			_NoItems = v.FindViewById<TextView> (Resource.Id.noItems);
			if (_NoItems != null) _MenuList.EmptyView = _NoItems;

			if (SplitView) {
				_Title = v.FindViewById<TextView> (Resource.Id.txtTitle);
				_NoRecipes = v.FindViewById<TextView> (Resource.Id.noRecipes);
				_Recipes.ItemClick += (sender, e) => 
				{
					// The popup's only handled action removes the tapped recipe from the bound
					// menu.
					var menu = new PopupMenu (Activity, e.View);
					menu.MenuInflater.Inflate (Resource.Menu.popupmenu_recipe_to_menu, menu.Menu);
					menu.MenuItemClick+= (sender2, e2) => 
					{
						// Locking the shared data context serializes this write with other code
						// that locks the same instance, such as AddNewMenu.
						lock (RecipeDataContext.Instance) {
							// e.Position indexes Menu.Recipes directly, which works because
							// BindMenu builds the adapter from Menu.Recipes in the same order.
							var mr = Menu.MenuRecipes.First (m => m.RecipeId == Menu.Recipes [e.Position].Id);
							Menu.MenuRecipes.Remove (mr);
							RecipeDataContext.Instance.Delete (mr);
							// The menu is flagged as locally modified with a UTC timestamp, and
							// the join row is deleted.
							Menu.ModifiedLocally = true;
							Menu.LastModified = DateTime.Now.ToUniversalTime ();
							RecipeDataContext.Instance.Update (Menu);
						}
					};
					menu.Show ();
				};

				// Passes v because the fragment's View property is not set until this method
				// returns.
				if (HomeActivity.Instance.SelectedMenuId > 0)
					BindMenu (HomeActivity.Instance.SelectedMenuId, v);
			}

			_AddItem = v.FindViewById<EditText> (Resource.Id.txtAdd);
			if (_NewMenuName != string.Empty) _AddItem.Text = _NewMenuName;
			_AddItem.SetOnEditorActionListener (this);
			_AddItem.ImeOptions = ImeAction.Done;

			return v;

		}

		private void MenusModified (List<DatabaseModification<Tornelio.Data.Menu>> modifications)
		{
			try {
				// Only a change to the shown menu matters; any exception here, including
				// SingleOrDefault finding two entries, is swallowed by the empty catch.
				var mod = modifications.SingleOrDefault (m => m.Item.Id == Menu.Id);
				if (mod != null && Activity != null) {

					// A null Activity means the fragment is detached, so the change is ignored;
					// otherwise UI work is moved to the UI thread.
					Activity.RunOnUiThread (() =>
					{
						ModCount++;
						if (SplitView) {

							// A deleted menu empties the detail pane and tells the activity, then
							// stops.
							if (mod.Type == DatabaseModificationType.Delete) {
								Utility.Log ("Finish from recipe menu modified handler");
								HomeActivity.Instance.ActiveMenuDeleted ();
								ClearSelection ();
								UpdateMenuListChecked ();
								return;
							}

							if (HomeActivity.Instance.SelectedMenuId > 0 && View != null) {
								// Rebinds from the database to pick up the changed title and
								// recipes.
								BindMenu (HomeActivity.Instance.SelectedMenuId, View);
								UpdateMenuListChecked ();
							} else {
								ClearSelection ();
							}
						}
					});
				}
			} catch {}
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			outState.PutString ("new_menu_name", _AddItem.Text);

			base.OnSaveInstanceState (outState);
		}

		public override void OnResume ()
		{
			// Subscribing here and unsubscribing in OnPause keeps the handler active only while
			// the fragment is resumed.
			RecipeDataContext.MenusModified += MenusModified;
			if (SplitView) UpdateMenuListChecked ();
			base.OnResume ();
		}
		public override void OnPause ()
		{
			_AddItem.ClearFocus ();
			RecipeDataContext.MenusModified -= MenusModified;
			if (SplitView) {
				// Row checks are cleared on pause; OnResume re-checks the row from SelectedMenuId.
				for (int i=0; i<MenuListAdapter.Count; i++) {
					_MenuList.SetItemChecked (i, false);
				}
			}
			base.OnPause ();
		}

		public override void OnDetach ()
		{
			MenuListAdapter.Dispose ();
			base.OnDetach ();
		}

		private void BindMenu (int menuId, View view)
		{
			// A null view falls back to the fragment's View, which callers use once creation has
			// finished.
			if (view == null)
				view = View;

			Menu = RecipeDataContext.Instance.GetMenuById (menuId);

			_Title.Text = Menu.Title;

			var titles = from r in Menu.Recipes select r.Title;

			_Recipes = view.FindViewById<ListView> (Resource.Id.listRecipes);
			// A fresh adapter of recipe titles is built on every bind rather than updating the old
			// one.
			_RecipeAdapter = new ArrayAdapter<string>(Activity, Resource.Layout.recipe_list_item, titles.ToArray());

			_Recipes.Adapter = _RecipeAdapter;

			if (_NoRecipes != null) _Recipes.EmptyView = _NoRecipes;

			UpdateCookNowMenuOption ();

		}
		private void AddNewMenu ()
		{
			string title = _AddItem.Text;
			// Blank input adds nothing, but the focus and keyboard are still cleared below.
			if (!string.IsNullOrEmpty (title)) {
				Analytics.TrackEvent( "menu_addmenu");
				var m = new Menu ();
				m.Title = title;
				m.NormalizedTitle = Utility.NormalizeForDevice (title);
				m.ModifiedLocally = true;
				m.Created = DateTime.Now.ToUniversalTime ();
				m.LastModified = DateTime.Now.ToUniversalTime ();
				lock (RecipeDataContext.Instance) {
					RecipeDataContext.Instance.Insert (m);
				}
				_AddItem.Text = string.Empty;
				if (SplitView) {
					ClearSelection ();
					// m.Id is read after Insert and relies on the insert having assigned it.
					HomeActivity.Instance.SelectedMenuId = m.Id;
					HomeActivity.Instance.InvalidateOptionsMenu ();
					UpdateMenuListChecked ();
					BindMenu (m.Id, null);
				}
			}

			_AddItem.ClearFocus ();
			var imm = Activity.GetSystemService (Android.Content.Context.InputMethodService) as InputMethodManager;
			// Hides the soft keyboard whether or not a menu was added.
			imm.HideSoftInputFromWindow (_AddItem.WindowToken, HideSoftInputFlags.None);

		}
		private void UpdateMenuListChecked ()
		{
			if (!SplitView)
				return;

			// Linear scan for the adapter position of the selected id; for example, id 7 at
			// position 3 checks row 3. Nothing changes if the id is 0 or not found, and other rows
			// are not unchecked here.
			int i = -1;
			if(HomeActivity.Instance.SelectedMenuId > 0)
			{
				for (int x=0;x<MenuListAdapter.Count; x++) {
					if ((int) MenuListAdapter.GetItemId (x) == HomeActivity.Instance.SelectedMenuId) {
						i = x;
						break;
					}
				}
				if (i > -1) {
					_MenuList.SetItemChecked(i, true);
				}
			}
		}
		private void ClearSelection ()
		{
			Menu = null;
			_Title.Text = "";
			UncheckAllMenus ();
			var items = new List<string> ();
			_RecipeAdapter = new ArrayAdapter<string>(Activity, Resource.Layout.recipe_list_item, items.ToArray());
			_Recipes.Adapter = _RecipeAdapter;
			// Hides the empty-list label so a pane with no selection does not read as a menu
			// without recipes.
			_NoRecipes.Visibility = ViewStates.Gone;
		}
		public void ShowSortMenu ()
		{
			var view = Activity.FindViewById (Resource.Id.item_home_sort);

			// With no sort item in the action bar, no popup is shown.
			if (view != null) {
				var menu = new PopupMenu (Activity, view);
				menu.MenuInflater.Inflate (Resource.Menu.popupmenu_sort, menu.Menu);

				if (PepperApp.MenusListMode == ListMode.Alphabetical) {
					var item = menu.Menu.FindItem (Resource.Id.mnuAtoZ);
					item.SetChecked (true);
				} else if (PepperApp.MenusListMode == ListMode.LastModified) {
					var item = menu.Menu.FindItem (Resource.Id.mnuRecent);
					item.SetChecked (true);
				}

				menu.MenuItemClick += (sender, e) => 
				{
					var item = e.Item;
					if (item.ItemId == Resource.Id.mnuAtoZ) {
						// A to Z sorts ascending and Recent sorts descending; each choice updates
						// both the adapter and the stored app setting, then re-checks the selected
						// row because its position may have moved.
						MenuListAdapter.Mode = PepperApp.MenusListMode = ListMode.Alphabetical;
						MenuListAdapter.Ascending = PepperApp.MenusAscending = true;
						MenuListAdapter.NotifyDataSetChanged ();
						UpdateMenuListChecked ();
					} else if (item.ItemId == Resource.Id.mnuRecent) {
						MenuListAdapter.Mode = PepperApp.MenusListMode = ListMode.LastModified;
						MenuListAdapter.Ascending = PepperApp.MenusAscending = false;
						MenuListAdapter.NotifyDataSetChanged ();
						UpdateMenuListChecked ();
					}
				};

				menu.Show ();
			}
		}

		public bool OnEditorAction (TextView v, ImeAction actionId, KeyEvent e)
		{
			if (actionId == ImeAction.Done) {
				AddNewMenu ();
				// Done adds the menu and returns false, so the event is not marked handled; every
				// other action returns true.
				return false;
			}
			return true;
		}
	}
}
