/*
 * Shows one menu's title and the titles of its recipes, and lets the user remove a recipe through
 * a popup on each row. OnCreate takes the menu id from the saved-state bundle or the arguments and
 * loads Menu from it. Bind fills the views and updates HomeActivity's cook-now menu item. While
 * resumed, the fragment listens to RecipeDataContext.MenusModified: it reloads Menu and rebinds
 * when its menu changes, and tells HomeActivity when the menu is deleted.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
	public class MenuDetailFragment : BaseFragment
	{
		private TextView _Title;
		private ArrayAdapter<string> _RecipeAdapter;
		private ListView _Recipes;
		private TextView _NoRecipes;
		private EventHandler<AdapterView.ItemClickEventArgs> _RecipeClick;

		public Data.Menu Menu { get; private set; }
		public int MenuId { get; private set; }

		public static MenuDetailFragment NewInstance(int menuId)
		{
			var frag = new MenuDetailFragment { Arguments = new Bundle() };
			frag.Arguments.PutInt("menu_id", menuId);
			return frag;
		}

		/// <summary>
		/// Cook Now is enabled only when the menu has at least one recipe. Invalidating the options
		/// menu makes the activity rebuild it with the new flag.
		/// </summary>
		private void UpdateCookNowMenuOption()
		{
			HomeActivity.Instance.MenuCookNowMenuItemEnabled = _RecipeAdapter.Count > 0;
			HomeActivity.Instance.InvalidateOptionsMenu();
		}

		public override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Load previous state, if any
			if (bundle != null)
			{
				MenuId = bundle.GetInt("menu_id");
			}
			else
			{
				MenuId = Arguments.GetInt("menu_id", -1);
			}

			// Menu is loaded only for a non-negative id.
			if (MenuId > -1)
			{
				Menu = RecipeDataContext.Instance.GetMenuById(MenuId);
			}

			Utility.Log("menu detail oncreate");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = inflater.Inflate(Resource.Layout.MenuDetail, container, false);
			Bind(view);

			return view;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutInt("menu_id", MenuId);

			base.OnSaveInstanceState(outState);
		}

		public override void OnResume()
		{
			// The handler is added in OnResume and removed in OnPause, so it runs only while the
			// fragment is resumed and the static event does not hold a paused fragment.
			RecipeDataContext.MenusModified += MenusModified;
			base.OnResume();
		}

		public override void OnPause()
		{
			RecipeDataContext.MenusModified -= MenusModified;
			base.OnPause();
		}

		private void Bind(View view)
		{
			_Title = view.FindViewById<TextView>(Resource.Id.title);
			_Recipes = view.FindViewById<ListView>(Resource.Id.recipes);

			// Set content
			_Title.Text = Menu.Title;

			var recipeTitles = from r in Menu.Recipes
							   select r.Title;
			_RecipeAdapter = new ArrayAdapter<string>(Activity, Resource.Layout.RecipeItem, recipeTitles.ToArray());
			_Recipes.Adapter = _RecipeAdapter;
			// Removing the previous handler first stops repeated Bind calls from stacking click
			// handlers on the ListView.
			_Recipes.ItemClick -= _RecipeClick;
			_Recipes.ItemClick += _RecipeClick = (sender, e) =>
			{
				var popup = new PopupMenu(Activity, e.View);
				popup.MenuInflater.Inflate(Resource.Menu.MenuRecipeItemPopup, popup.Menu);
				popup.MenuItemClick += (sender2, e2) =>
				{
					lock (RecipeDataContext.Instance)
					{
						// The clicked row is mapped back to a recipe by position, which relies on
						// the adapter listing titles in the same order as Menu.Recipes. The first
						// MenuRecipe with that recipe id is then removed.
						var menuRecipe = this.Menu.MenuRecipes.First(mr => mr.RecipeId == Menu.Recipes[e.Position].Id);
						Menu.MenuRecipes.Remove(menuRecipe);
						RecipeDataContext.Instance.Delete(menuRecipe);

						Menu.ModifiedLocally = true;
						Menu.LastModified = DateTime.Now.ToUniversalTime();
						RecipeDataContext.Instance.Update(Menu);
					}
				};
				popup.Show();
			};

			_NoRecipes = view.FindViewById<TextView>(Resource.Id.noRecipes);
			_Recipes.EmptyView = _NoRecipes;

			var recipeHint = view.FindViewById<TextView>(Resource.Id.recipeHint);
			// The hint is shown only when the list has recipes.
			recipeHint.Visibility = _RecipeAdapter.Count > 0 ? ViewStates.Visible : ViewStates.Gone;

			UpdateCookNowMenuOption();
		}

		private void MenusModified(List<DatabaseModification<Data.Menu>> modifications)
		{
			try
			{
				// Any exception here, including SingleOrDefault finding more than one change for
				// this menu, is swallowed by the catch below, and the batch is then ignored.
				var mod = modifications.SingleOrDefault(m => m.Item.Id == Menu.Id);
				if (mod != null && Activity != null)
				{
					Activity.RunOnUiThread(() =>
					{
						if (mod.Type == DatabaseModificationType.Delete)
						{
							Utility.Log("Finish from recipe menu modified handler");
							HomeActivity.Instance.ActiveMenuDeleted();
						}
						else
						{
							Menu = RecipeDataContext.Instance.GetMenuById(MenuId);
							// After the fragment's view is destroyed, only Menu is refreshed and
							// nothing is rebound.
							if (View != null)
							{
								Bind(this.View);
							}
						}
					});
				}
			}
			catch
			{
			}
		}
	}
}
