using System;
using Android.App;
using Android.Content;
using Android.OS;
using Tornelio.Data;

namespace Tornelio {
	public class DeleteRecipeDialogFragment : DialogFragment {
		public static DeleteRecipeDialogFragment NewInstance() {
			var fragment = new DeleteRecipeDialogFragment();
			return fragment;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState) {
			// Use the builder class for convenient dialog construction
			var builder = new AlertDialog.Builder(HomeActivity.Instance);
			builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
			builder.SetTitle("Are You Sure?");
			builder.SetMessage("This will permanently delete this recipe.");

			// Set the callback methods
			builder.SetPositiveButton("No", (sender, e) => { /* nothing to do */ });
			builder.SetNegativeButton("Yes", (sender, e) => {
				Analytics.TrackEvent("recipe_delete");
				HomeActivity.Instance.DeletedSelectedRecipe();
			});

			// Create and return the resulting dialog
			return builder.Create();
		}
	}
}
