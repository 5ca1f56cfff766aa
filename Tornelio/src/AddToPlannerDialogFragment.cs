/*
 * Schedules either a single recipe or a whole menu on the planner for a chosen date and meal. One
 * factory stores recipe_id with a multiplier, the other stores menu_id. OnCreateDialog loads
 * whichever item is present and builds a date picker with meal options. On Add the picked date and
 * meal go to CreateCookingSchedule, and only the recipe overload receives the multiplier. The
 * title and button text depend on the device idiom and the screen rotation.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Tornelio
{
	public class AddToPlannerDialogFragment : DialogFragment
	{
		private DatePicker _DatePicker;
		private RadioGroup _MealOptions;

		private Data.Recipe Recipe { get; set; }
		private Data.Menu Menu { get; set; }
		private DateTime SelectedDate { get; set; }
		private Shared.MealType SelectedMeal { get; set; }
		private string Multiplier { get; set; }

		public static AddToPlannerDialogFragment NewRecipeInstance(int recipeId, string multiplier)
		{
			var frag = new AddToPlannerDialogFragment();
			var args = new Bundle();
			args.PutInt("recipe_id", recipeId);
			args.PutString("multiplier", multiplier);
			frag.Arguments = args;
			return frag;
		}

		public static AddToPlannerDialogFragment NewMenuInstance(int menuId)
		{
			var frag = new AddToPlannerDialogFragment();
			var args = new Bundle();
			args.PutInt("menu_id", menuId);
			frag.Arguments = args;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// Retrieve recipe or menu to schedule
			var recipeId = Arguments.GetInt("recipe_id", -1);
			var menuId = Arguments.GetInt("menu_id", -1);
			// Missing keys read as -1, and recipe_id wins if both keys are set. If neither is set,
			// Recipe and Menu both stay null and Add does nothing.
			if (recipeId > -1)
			{
				Recipe = Data.RecipeDataContext.Instance.GetRecipeById(recipeId);
			}
			else if (menuId > -1)
			{
				Menu = Data.RecipeDataContext.Instance.GetMenuById(menuId);
			}

			// For menu instances the multiplier key is never stored, so this is null and is not
			// used.
			Multiplier = Arguments.GetString("multiplier");

			var builder = new AlertDialog.Builder(HomeActivity.Instance);

			// Assemble Recipe and Dialog views
			var inflater = (LayoutInflater)HomeActivity.Instance.GetSystemService(Context.LayoutInflaterService);
			var dateView = inflater.Inflate(Resource.Layout.AddToPlannerDateView, null);
			_DatePicker = dateView.FindViewById<DatePicker>(Resource.Id.datePicker);
			_DatePicker.CalendarView.ShowWeekNumber = false;

			_MealOptions = dateView.FindViewById<RadioGroup>(Resource.Id.mealOptions);

			string title = "Add Recipe to Planner";
			if (Menu != null)
			{
				title = "Add Menu to Planner";
			}

			string positiveTitle = "Add";
			var rotation = Activity.WindowManager.DefaultDisplay.Rotation;
			// Rotation 0 or 180 counts as portrait; 90 and 270 count as landscape.
			bool portrait = rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180;
			// On a phone in landscape there is no title, so the longer button text carries the
			// meaning instead.
			if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Phone && !portrait)
			{
				// Don't show title in landscape
				positiveTitle = "Add to Planner";
			}
			else
			{
				builder.SetTitle(title);
			}

			builder.SetView(dateView);
			builder.SetPositiveButton(positiveTitle, (a, b) =>
			{
				// DatePicker.Month is 0-based, so adding 1 converts it to DateTime's 1-based
				// month. For example, picking March gives Month 2, which becomes DateTime month 3.
				SelectedDate = new DateTime(_DatePicker.Year, _DatePicker.Month + 1, _DatePicker.DayOfMonth);
				SelectedMeal = PlannerFragment.MealTypeFromRadioGroup(_MealOptions);
				if (Recipe != null)
				{
					Data.RecipeDataContext.Instance.CreateCookingSchedule(Recipe, SelectedMeal, Multiplier, SelectedDate);
					Data.Analytics.TrackEvent("recipe_addtoplanner");
				}
				else if (Menu != null)
				{
					Data.RecipeDataContext.Instance.CreateCookingSchedule(Menu, SelectedMeal, SelectedDate);
					Data.Analytics.TrackEvent("menu_addtoplanner");
				}
			});
			builder.SetNegativeButton("Cancel", (a, b) => { });
			var result = builder.Create();
			return result;
		}
	}
}
