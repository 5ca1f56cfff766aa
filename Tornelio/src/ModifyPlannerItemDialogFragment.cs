/*
 * Edits one planner entry, identified by its position in the current PlannerFragment. It can move
 * the entry to another date and meal and, for entries that have text, change the text. The entry
 * is fetched from HomeActivity's current fragment when the dialog is built, and the date picker
 * and meal buttons are preset from it. Save writes the changes back under the data-context lock,
 * then asks the same planner to reload.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
	public class ModifyPlannerItemDialogFragment : DialogFragment
	{
		private DatePicker _DatePicker;
		private RadioGroup _MealOptions;
		private RadioButton _Meal1;
		private RadioButton _Meal2;
		private RadioButton _Meal3;
		private EditText _EditText;

		public static ModifyPlannerItemDialogFragment NewInstance(int position)
		{
			var frag = new ModifyPlannerItemDialogFragment();
			var args = new Bundle();
			args.PutInt("position", position);
			frag.Arguments = args;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// Retrieve position of the planner item
			var position = Arguments.GetInt("position");

			var context = HomeActivity.Instance;
			var builder = new AlertDialog.Builder(context);

			// Assemble Recipe and Dialog views
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			var view = inflater.Inflate(Resource.Layout.ModifyPlannerItemDialog, null);
			_EditText = view.FindViewById<EditText>(Resource.Id.editTextBox);
			_DatePicker = view.FindViewById<DatePicker>(Resource.Id.datePicker);
			_DatePicker.CalendarView.ShowWeekNumber = false;
			_MealOptions = view.FindViewById<RadioGroup>(Resource.Id.mealOptions);
			_Meal1 = view.FindViewById<RadioButton>(Resource.Id.mealOption1);
			_Meal2 = view.FindViewById<RadioButton>(Resource.Id.mealOption2);
			_Meal3 = view.FindViewById<RadioButton>(Resource.Id.mealOption3);

			CookingSchedule cs = null;
			PlannerFragment planner = null;
			// If the current fragment is not a PlannerFragment, cs and planner stay null, nothing
			// is preset, and Save does nothing.
			if (HomeActivity.Instance.CurrentFragment is PlannerFragment)
			{
				planner = (PlannerFragment)HomeActivity.Instance.CurrentFragment;
				cs = planner.CookingScheduleAt(position);
				// The stored month is 1-based but DatePicker expects 0-based, hence -1 here and +1
				// on save. For example, a July entry sets picker month 6.
				_DatePicker.UpdateDate(cs.Date.Year, cs.Date.Month - 1, cs.Date.Day);
				// A null Text means the entry has no text of its own, so it can only be moved and
				// the text box is hidden.
				if (cs.Text == null)
				{
					_EditText.Visibility = ViewStates.Gone;
					builder.SetTitle("Move Planner Item");
				}
				else
				{
					_EditText.Text = cs.Text;
					builder.SetTitle("Edit Planner Item");
				}
				
				// Set active meal
				if (cs.Meal == MealType.Breakfast)
				{
					_MealOptions.Check(Resource.Id.mealOption1);
				}
				else if (cs.Meal == MealType.Lunch)
				{
					_MealOptions.Check(Resource.Id.mealOption2);
				}
				else if (cs.Meal == MealType.Dinner)
				{
					_MealOptions.Check(Resource.Id.mealOption3);
				}
			}

			builder.SetView(view);
			builder.SetPositiveButton("Save", (a, b) =>
			{
				if (cs != null)
				{
					Analytics.TrackEvent("planner_moveitem");
					cs.Date = new DateTime(_DatePicker.Year, _DatePicker.Month + 1, _DatePicker.DayOfMonth);
					cs.Meal = PlannerFragment.MealTypeFromRadioGroup(_MealOptions);
					// Text is written back only for entries that already had text, so moving an
					// entry without text never gives it an empty string.
					if (cs.Text != null)
					{
						cs.Text = _EditText.Text;
					}
					cs.ModifiedLocally = true;
					lock (RecipeDataContext.Instance)
					{
						RecipeDataContext.Instance.Update(cs);
					}

					// planner is the fragment captured when the dialog was built, not whatever
					// fragment is current when Save is pressed.
					planner.ReloadData(null);
				}
			});
			builder.SetNegativeButton("Cancel", (a, b) => { });
			var result = builder.Create();
			return result;
		}
	}
}
