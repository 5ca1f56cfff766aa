/*
 * Builds a confirmation dialog for ending cooking. The negative "Yes" button calls FinishCooking
 * on the static CookModeActivity instance, which is also used as the dialog's context, while the
 * positive "No" button only closes the dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Object = Java.Lang.Object;

namespace Tornelio
{
	public class FinishCookingDialogFragment : DialogFragment
	{
		public static FinishCookingDialogFragment NewInstance()
		{
			var fragment = new FinishCookingDialogFragment();
			return fragment;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var context = CookModeActivity.Instance;

			var builder = new AlertDialog.Builder(context);
			builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
			builder.SetTitle("Are you sure?");
			builder.SetMessage("This will clear the cook panel and your timers.");
			builder.SetPositiveButton("No", (a, b) => { });
			builder.SetNegativeButton("Yes", (a, b) =>
			{
				CookModeActivity.Instance.FinishCooking();
			});
			return builder.Create();
		}
	}
}
