/*
 * Shows one recipe scaled by a multiplier string. The recipe id and multiplier arrive through
 * Arguments from NewInstance and survive recreation through OnSaveInstanceState. OnCreateView
 * inflates the layout and calls BindRecipe, which loads the recipe by id and builds a
 * RecipeDetailLayoutHolo that does the actual display. While resumed, the fragment listens to
 * RecipeDataContext.RecipesModified: deleting the shown recipe is handed to HomeActivity, and any
 * other change rebinds the view. OnDetach releases the layout's thumbnail.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tornelio.Shared;

namespace Tornelio {
	public class RecipeDetailFragment : BaseFragment {
		/// <summary>
		/// Starts at "1". Writes go through the Multiplier setter, which keeps this from being null
		/// or empty.
		/// </summary>
		string _Multiplier = "1";
		ScrollView _ScrollView;
		RecipeDetailLayoutHolo _Detail;

		public int RecipeId { get; private set; }
		public string Multiplier {
			get { return _Multiplier; }
			// A null or empty value, such as a missing bundle key, falls back to "1".
			private set {
				if (string.IsNullOrEmpty (value))
					_Multiplier = "1";
				else
					_Multiplier = value;
			}
		}
		bool IsInSearchMode { get; set; }
		public Tornelio.Data.Recipe Recipe { get; private set; }

		// New instance
		public static RecipeDetailFragment NewInstance(int recipeId, string multiplier) {
			var frag = new RecipeDetailFragment {
				Arguments = new Bundle()
			};
			frag.Arguments.PutInt("recipe_id", recipeId);
			frag.Arguments.PutString("multiplier", multiplier);
			return frag;
		}

		public override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);
			// A non-null bundle means the fragment is being recreated, so the values written by
			// OnSaveInstanceState take precedence over the original Arguments.
			if (bundle != null) {
				RecipeId = bundle.GetInt("recipe_id");
				Multiplier = bundle.GetString("multiplier");
			} else {
				// With no id argument, RecipeId becomes -1.
				RecipeId = Arguments.GetInt("recipe_id", -1);
				Multiplier = Arguments.GetString("multiplier", "1");
			}
			Utility.Log("recipe detail oncreate");
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			base.OnCreateView(inflater, container, savedInstanceState);
			var view = inflater.Inflate(Resource.Layout.recipe_detail_holo, container, false);
			BindRecipe(view);
			return view;
		}

		public override void OnSaveInstanceState(Bundle outState) {
			outState.PutInt("recipe_id", RecipeId);
			outState.PutString("multiplier", Multiplier);
			base.OnSaveInstanceState(outState);
		}

		public override void OnResume() {
			// The handler is attached only while the fragment is resumed and is detached in
			// OnPause, so a paused fragment gets no callbacks.
			Tornelio.Data.RecipeDataContext.RecipesModified += RecipesModified;
			if (_Detail != null)
				_Detail.AdjustBottomPadding();
			base.OnResume();
		}

		public override void OnPause() {
			Tornelio.Data.RecipeDataContext.RecipesModified -= RecipesModified;
			base.OnPause();
		}

		public override void OnDetach() {
			if (_Detail != null)
				_Detail.DisposeThumb();
			base.OnDetach();
		}

		/// <summary>
		/// Respond to database modifications
		/// </summary>
		void RecipesModified(System.Collections.Generic.List<Tornelio.Data.DatabaseModification<Tornelio.Data.Recipe>> modifications) {
			if (Recipe != null) {
				// SingleOrDefault throws if the list holds two modifications for this recipe's id.
				var mod = modifications.SingleOrDefault(m => m.Item != null && m.Item.Id == Recipe.Id);
				if (mod != null && Activity != null) {
					// Activity is checked first because a detached fragment has none to post the
					// UI work to.
					Activity.RunOnUiThread(() => {
						// Handle recipe removals in the detail view
						if (mod.Type == Tornelio.Data.DatabaseModificationType.Delete) {
							Utility.Log("Finish from recipe detail modified handler");
							HomeActivity.Instance.ActiveRecipeDeleted();
						} else {
							// Any change other than a delete reloads the recipe by the modified
							// item's id and rebuilds _Detail.
							RecipeId = mod.Item.Id;
							if (View != null)
								BindRecipe(View);
						}
					});
				}
			}
		}

		void BindRecipe(View view) {
			if (view == null)
				return;

			_ScrollView = view.FindViewById<ScrollView>(Resource.Id.RecipeDetailScroll);

			// If no recipe matches, Recipe becomes null and _Detail keeps its previous value.
			// RecipesModified then ignores every later change.
			Recipe = Tornelio.Data.RecipeDataContext.Instance.GetRecipeById(RecipeId);
			if (Recipe != null) {
				Utility.Log("Displaying recipe: {0}", Recipe.Title);
				_Detail = new RecipeDetailLayoutHolo(Activity, view, Recipe, Multiplier);
			}
		}

		public void RebindRecipe() {
			BindRecipe(View);
		}

		/// <summary>
		/// Storing the value lets it survive OnSaveInstanceState. The existing layout is refreshed
		/// in place instead of being rebuilt.
		/// </summary>
		public void ChangeMultiplier(string multiplier) {
			Multiplier = multiplier;
			if (_Detail != null)
				_Detail.RefreshMultiplier(multiplier);
		}
	}
}
