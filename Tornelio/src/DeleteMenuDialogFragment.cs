using System;
using Android.App;
using Android.Content;
using Android.OS;
using Tornelio.Data;

namespace Tornelio {
	public class DeleteMenuDialogFragment : DialogFragment {
		public static DeleteMenuDialogFragment NewInstance() {
			var fragment = new DeleteMenuDialogFragment();
			return fragment;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState) {
			// Use the builder class for convenient dialog construction
			var builder = new AlertDialog.Builder(HomeActivity.Instance);
			builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
			builder.SetTitle("Are You Sure?");
			builder.SetMessage("This menu will be permanently deleted.");

			// Set the callback methods
			builder.SetPositiveButton("No", (sender, e) => { /* nothing to do */ });
			builder.SetNegativeButton("Yes", (sender, e) => {
				Analytics.TrackEvent("menu_deletemenu");
				HomeActivity.Instance.DeletedSelectedMenu();
			});

			// Create and return the resulting dialog
			return builder.Create();
		}
	}
}
