/*
 * Asks for confirmation before clearing the shopping list. Only "Yes", wired as the negative
 * button, calls HomeActivity.Instance.ClearShoppingList. "No" sits in the positive slot and just
 * closes the dialog.
 */
using System;

using Android.OS;
using Android.App;

namespace Tornelio
{
	public class ClearShoppingDialogFragment : DialogFragment
	{
		public static ClearShoppingDialogFragment NewInstance()
		{
			var frag = new ClearShoppingDialogFragment();
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var bld = new AlertDialog.Builder(HomeActivity.Instance);
			bld.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
			bld.SetTitle("Clear Shopping List");
			bld.SetMessage("Are you sure you want to clear the shopping list?");
			bld.SetPositiveButton("No", (a, b) =>
				{

				});
			bld.SetNegativeButton("Yes", (a, b) =>
				{
					HomeActivity.Instance.ClearShoppingList();
				});

			return bld.Create();
		}
	}
}
