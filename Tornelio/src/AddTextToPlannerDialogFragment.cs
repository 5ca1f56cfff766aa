/*
 * Shows a dialog for adding a free-text entry to the planner on one date. NewInstance stores year,
 * month and day in the fragment arguments. OnCreateDialog rebuilds the date from them and inflates
 * a text box and a meal radio group. On Add it passes the trimmed text, the date and the chosen
 * meal to HomeActivity.Instance.AddTextToPlanner.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tornelio.Shared;

namespace Tornelio
{
	public class AddTextToPlannerDialogFragment : DialogFragment
	{
		private EditText _EditText;
		private RadioGroup _MealOptions;

		private MealType SelectedMeal { get; set; }

		/// <summary>
		/// The date parts go into the argument bundle rather than fields, so the framework can
		/// recreate the fragment with the same date.
		/// </summary>
		public static AddTextToPlannerDialogFragment NewInstance(int year, int month, int day)
		{
			var frag = new AddTextToPlannerDialogFragment();
			var args = new Bundle();
			args.PutInt("year", year);
			args.PutInt("month", month);
			args.PutInt("day", day);
			frag.Arguments = args;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var year = Arguments.GetInt("year");
			var month = Arguments.GetInt("month");
			var day = Arguments.GetInt("day");
			// DateTime takes a 1-based month, so callers must pass month as 1 to 12, not the
			// 0-based value a DatePicker reports.
			var date = new DateTime(year, month, day);

			var context = HomeActivity.Instance;
			var builder = new AlertDialog.Builder(context);

			// Assemble Recipe and Dialog views
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			var view = inflater.Inflate(Resource.Layout.AddTextToPlannerDialog, null);
			_EditText = view.FindViewById<EditText>(Resource.Id.editTextBox);
			_MealOptions = view.FindViewById<RadioGroup>(Resource.Id.mealOptions);

			// Populate dialog
			builder.SetTitle(date.ToLongDateString());
			builder.SetView(view);

			_EditText.RequestFocusFromTouch();
			_EditText.RequestFocus();

			// Empty or whitespace-only text adds nothing, but the dialog still closes because this
			// is a standard AlertDialog button.
			builder.SetPositiveButton("Add", (a, b) =>
			{
				var text = _EditText.Text.Trim();
				if (!String.IsNullOrEmpty(text))
				{
					var mealType = PlannerFragment.MealTypeFromRadioGroup(_MealOptions);
					HomeActivity.Instance.AddTextToPlanner(text, date, mealType);
				}
			});
			builder.SetNegativeButton("Cancel", (a, b) => { });
			var result = builder.Create();
			return result;
		}
	}
}
