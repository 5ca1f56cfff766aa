/*
 * Shows one planned meal of one day as a dialog that lists its cooking schedules and lets the user
 * add free-text entries or start cook mode. The dialog's date and meal are decoded from a tag
 * string passed in through NewInstance, and that pair selects which schedules PlannerFragment
 * returns. Added entries are saved through RecipeDataContext and pushed into the adapter. Schedule
 * changes reported by RecipeDataContext, and the dialog being shown, both update whether the Cook
 * Now button is enabled.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
    /// <summary>
    /// Registers itself as the show listener, because the dialog's buttons are only available to
    /// GetButton after it is shown.
    /// </summary>
    public class PlannerDayMealDetailDialogFragment : DialogFragment, IDialogInterfaceOnShowListener
    {
        /// <summary>
        /// Raised when either Close or Cook Now is pressed, before any cook-mode handoff.
        /// </summary>
        public delegate void DismissedHandler();
        public event DismissedHandler Dismissed;

        private EditText _AddItem;
        private Button _AddItemButton;
        private ListView _Items;
        private PlannerDayMealDetailAdapter _Adapter;
        private TextView _NoItems;
        public DateTime Date { get; private set; }
        public MealType Meal { get; private set; }
        private List<CookingSchedule> Items { get; set; }

        private AlertDialog _AlertDialog;
        private string DayMealTag;

        /// <summary>
        /// The tag is stored in the fragment arguments rather than a field, and is read back when
        /// the dialog is created.
        /// </summary>
        public static PlannerDayMealDetailDialogFragment NewInstance(string buttonTag)
        {
            var dialog = new PlannerDayMealDetailDialogFragment();
            var args = new Bundle();
            args.PutString("button_tag", buttonTag);
            dialog.Arguments = args;
            return dialog;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DayMealTag = this.Arguments.GetString("button_tag");
            // The tag must be "date|meal": the first part is a long from DateTime.ToBinary, the
            // second the integer value of a MealType; a tag with fewer parts throws here.
            var tagElements = DayMealTag.Split(new char[] { '|' });
            Date = DateTime.FromBinary(long.Parse(tagElements[0]));
            Meal = (MealType)Convert.ToInt32(tagElements[1]);

            var context = HomeActivity.Instance;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            var view = inflater.Inflate(Resource.Layout.Dialog_PlannerDayMealDetail, null);

            _AddItem = view.FindViewById<EditText>(Resource.Id.PlannerDayMealDetail_AddEditText);
            _AddItem.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
            // Any editor action, not only Done, tries to add the typed text.
            _AddItem.EditorAction += (sender, e) =>
            {
                AddTextItem();
            };

            _AddItemButton = view.FindViewById<Button>(Resource.Id.PlannerDayMealDetail_AddButton);
            _AddItemButton.Click += (a, b) =>
            {
                AddTextItem();
            };

            _Items = view.FindViewById<ListView>(Resource.Id.PlannerDayMealDetail_Items);
            NewAdapter();

            _NoItems = view.FindViewById<TextView>(Resource.Id.PlannerDayMealDetail_NoItems);
            _Items.EmptyView = _NoItems;

            // Every meal other than Lunch or Dinner gets the "Morning" title.
            var detailTitle = "Morning";

            if (Meal == MealType.Lunch)
            {
                detailTitle = "Mid-Day";
            }
            else if (Meal == MealType.Dinner)
            {
                detailTitle = "Evening";
            }

            var dialogBuilder = new AlertDialog.Builder(HomeActivity.Instance);
            dialogBuilder.SetTitle(string.Format("{0} - {1}", Date.ToShortDateString(), detailTitle));
            dialogBuilder.SetView(view);
            dialogBuilder.SetPositiveButton("Close", (a, b) =>
            {
                if (Dismissed != null)
                {
                    Dismissed();
                }
            });

            // The Cook Now button exists only when cook mode is available; otherwise
            // UpdateCookNowEnabled finds no negative button and does nothing.
            if (TornelioApplication.Instance.IsCookModeAvailable)
            {
                dialogBuilder.SetNegativeButton("Cook Now", (a, b) =>
                {
                    if (Dismissed != null)
                    {
                        Dismissed();
                    }
                    // With no schedules the dialog still closes, but cook mode is not started.
                    if (Items.Count > 0)
                    {
                        HomeActivity.Instance.SelectedCookNow(Items);
                    }
                });
            }

            _AlertDialog = dialogBuilder.Create();
            _AlertDialog.SetOnShowListener(this);
            // Subscribing to a static event means this handler can run after the fragment has left
            // its activity, hence the Activity check in the handler.
            RecipeDataContext.CookingSchedulesModified += CookingSchedulesModified;

            return _AlertDialog;
        }

        /// <summary>
        /// Fetches the current schedules for this date and meal and replaces the list adapter, so
        /// the list reflects stored data.
        /// </summary>
        private void NewAdapter()
        {
            Items = PlannerFragment.Instance.GetSchedulesForDayAndMeal(Date, Meal);
            _Adapter = new PlannerDayMealDetailAdapter(base.Activity, Items);
            _Adapter.ItemDeleted += (a, b) =>
            {
                Analytics.TrackEvent("planner_deleteitem");
            };
            _Items.Adapter = _Adapter;
        }

        private void CookingSchedulesModified(List<DatabaseModification<CookingSchedule>> modifications)
        {
            if (this.Activity != null)
            {
                // Runs on the UI thread because the adapter and the button are views.
                this.Activity.RunOnUiThread(() =>
                {
                    //re-build adapter if all items have been deleted
                    if (Items.Count == 0)
                    {
                        NewAdapter();
                    }

                    UpdateCookNowEnabled();
                });
            }
        }

        public override void OnPause()
        {
            _AddItem.ClearFocus();
            base.OnPause();
        }

        /// <summary>
        /// Whitespace-only text is ignored; the text box is cleared only when the schedule is
        /// created, so a failed create leaves the text for another try.
        /// </summary>
        private bool AddTextItem()
        {
            bool didAdd = false;
            var text = _AddItem.Text.Trim();
            if (!string.IsNullOrEmpty(text))
            {
                CookingSchedule schedule;
                if (RecipeDataContext.Instance.CreateCookingSchedule(text, Meal, Date, out schedule))
                {
                    Analytics.TrackEvent("planner_addtextitem");

                    _AddItem.Text = string.Empty;

                    _Adapter.AddItem(schedule);

                    didAdd = true;

                    UpdateCookNowEnabled();
                }
            }
            return didAdd;
        }

        private void UpdateCookNowEnabled()
        {
            if (_AlertDialog != null)
            {
                var negativeButton = _AlertDialog.GetButton((int)DialogButtonType.Negative);
                if (negativeButton != null)
                {
                    // For example, with zero schedules the button is disabled, and it becomes
                    // enabled once the list has at least one entry.
                    negativeButton.Enabled = Items.Count > 0;
                }
            }
        }

        public void OnShow(IDialogInterface dialog)
        {
            UpdateCookNowEnabled();
        }
    }
}
