/*
 * Shows a one-button alert with a caller-supplied message under an "Add to Shopping List" title.
 * The message is stored in the fragment's argument bundle under the "message" key and read back
 * when the dialog is built.
 */
using Android.OS;
using Android.App;

namespace Tornelio
{
	public class AddedToShoppingDialogFragment : DialogFragment
	{
		public static AddedToShoppingDialogFragment NewInstance(string message)
		{
			var frag = new AddedToShoppingDialogFragment();
			var args = new Bundle();
			args.PutString("message", message);
			frag.Arguments = args;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var message = Arguments.GetString("message");

			var bld = new AlertDialog.Builder(HomeActivity.Instance);
			bld.SetTitle("Add to Shopping List");
			bld.SetMessage(message);
			// The handler is empty, so OK only closes the dialog.
			bld.SetPositiveButton("OK", (a, b) =>
				{

				});

			return bld.Create();
		}
	}
}
