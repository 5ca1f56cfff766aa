/*
 * Lets the user pick an existing menu to add a recipe to. NewInstance stores the recipe id and a
 * multiplier string. OnCreateDialog loads the recipe and fills a ListView through a
 * MenuListAdapter that follows the application's menu list mode and sort order. Tapping a row adds
 * the recipe to that menu with the multiplier, records an analytics event and closes the dialog.
 * The adapter created here is disposed in OnDetach.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tornelio.Data;
using Tornelio.Data.Adapters;

namespace Tornelio
{
	public class AddToMenuDialogFragment : DialogFragment
	{
		private MenuListAdapter _MenuAdapter;
		private ListView _MenuList;
		private TextView _NoItems;

		public static AddToMenuDialogFragment NewInstance(int recipeId, string multiplier)
		{
			var frag = new AddToMenuDialogFragment();
			var args = new Bundle();
			args.PutInt("recipe_id", recipeId);
			args.PutString("multiplier", multiplier);
			frag.Arguments = args;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var recipeId = Arguments.GetInt("recipe_id");
			// The recipe is looked up once, when the dialog is built, and the item click handler
			// below uses this instance.
			var recipe = RecipeDataContext.Instance.GetRecipeById(recipeId);
			var multiplier = Arguments.GetString("multiplier");

			var context = Activity;
			var builder = new AlertDialog.Builder(context);

			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			var view = inflater.Inflate(Resource.Layout.AddToMenuDialog, null);

			_MenuAdapter = new MenuListAdapter(Activity, Resource.Layout.MenuItem, TornelioApplication.Instance.MenusListMode, TornelioApplication.Instance.MenusAscending);
			_MenuList = view.FindViewById<ListView>(Resource.Id.menus);
			_MenuList.Adapter = _MenuAdapter;

			_MenuList.Divider = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Argb(255, 50, 50, 50));
			_MenuList.DividerHeight = 1;
			_MenuList.ItemClick += (sender, e) =>
			{
				// The adapter's row id is used directly as the menu id, so MenuListAdapter must
				// report menu ids as item ids.
				var menuId = (int)e.Id;
				var menu = RecipeDataContext.Instance.GetMenuById(menuId);
				RecipeDataContext.Instance.AddRecipeToMenu(recipe, menu, multiplier);
				Analytics.TrackEvent("recipe_addtomenu");
				Dismiss();
			};

			_NoItems = view.FindViewById<TextView>(Resource.Id.noItems);
			// The empty-list label is optional in the layout; without it the list simply shows
			// nothing when there are no menus.
			if (_NoItems != null)
			{
				_MenuList.EmptyView = _NoItems;
			}

			builder.SetTitle("Add to Menu");
			builder.SetView(view);
			string cancelTitle = "Cancel";
			// Menus are chosen by tapping a row, so this button only closes the dialog; with no
			// menus it reads OK rather than Cancel.
			if (RecipeDataContext.Instance.GetAllMenus().Count == 0)
			{
				cancelTitle = "OK";
			}
			builder.SetPositiveButton(cancelTitle, (a, b) => { });

			var result = builder.Create();
			return result;
		}

		public override void OnDetach()
		{
			// OnDetach assumes OnCreateDialog has already run, since _MenuAdapter is assigned only
			// there.
			_MenuAdapter.Dispose();
			base.OnDetach();
		}
	}
}
