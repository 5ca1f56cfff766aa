/*
 * Builds a dialog that edits the recipe list's sort order and filters, which are kept on
 * TornelioApplication.Instance. The dialog holds a sort radio group, a favorites checkbox, and tag
 * and source checkbox lists, each list headed by an "All" box. Each change is written to the
 * application state at once and followed by HomeActivity.Instance.SortFilterDialogChanged, so the
 * Done button only closes the dialog. Each "All" box is checked exactly when none of its specific
 * boxes is selected, and it is clickable only while unchecked.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio {
	public class SortFilterDialogFragment : DialogFragment {
		public static SortFilterDialogFragment NewInstance() {
			var fragment = new SortFilterDialogFragment();
			return fragment;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState) {
			var activity = HomeActivity.Instance;

			// Create and set the dialog layout
			var inflator = (LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService);
			var contentView = inflator.Inflate(Resource.Layout.sort_filter_dialog, null);

			// Use the builder class for convenient dialog construction
			var builder = new AlertDialog.Builder(activity);
			// Converts 38 dp to pixels for each row. At density 2.0 this is 76 px, and at density
			// 1.5, 38 × 1.5 = 57 px.
			LinearLayout.LayoutParams layoutParams = new RadioGroup.LayoutParams(RadioGroup.LayoutParams.WrapContent, (int)Math.Round(Resources.DisplayMetrics.Density * 38f));

			// Sort order radio buttons
			var sortListContainer = contentView.FindViewById<LinearLayout>(Resource.Id.SortFilterDialogListContainer);
			var sortRadioGroup = new RadioGroup(Activity);
			var sortChoices = Resources.GetStringArray(Resource.Array.sort_choices);
			RadioButton checkedRadioButton = null;
			for (var i = 0; i < sortChoices.Length; i++) {
				// Create the radio button and add to the layout
				var sortRadioButton = new RadioButton(activity) {
					Text = sortChoices[i]
				};
				// Set the checked button in the group
				if (TornelioApplication.Instance != null && i == TornelioApplication.Instance.SortIndex)
					checkedRadioButton = sortRadioButton;
				// Each button is inserted at index i, so a child's position matches its index in
				// sort_choices, which the CheckedChange handler relies on.
				sortRadioGroup.AddView(sortRadioButton, i, layoutParams);
			}
			// Set initial status
			if (checkedRadioButton != null)
				checkedRadioButton.Checked = true;
			// Add the radio buttons to the dialog
			sortListContainer.AddView(sortRadioGroup);
			// The handler is attached after the initial check is set, so restoring the saved state
			// does not fire SortFilterDialogChanged.
			sortRadioGroup.CheckedChange += (sender, e) => {
				if (TornelioApplication.Instance != null) {
					// The checked button's id is mapped back to its position, so picking the third
					// choice stores SortIndex 2.
					var index = sortRadioGroup.IndexOfChild(sortRadioGroup.FindViewById(e.CheckedId));
					TornelioApplication.Instance.SortIndex = index;
					HomeActivity.Instance.SortFilterDialogChanged();
				}
			};
			// Favorites filter checkbox
			var favoritesCheckBox = contentView.FindViewById<CheckBox>(Resource.Id.SortFilterDialogFavoritesCheckBox);
			if (TornelioApplication.Instance != null)
				favoritesCheckBox.Checked = TornelioApplication.Instance.FavoritesFilterOn;
			// As with the sort group, the initial Checked value is set before this handler is
			// attached.
			favoritesCheckBox.CheckedChange += (sender, e) => {
				if (TornelioApplication.Instance != null) {
					TornelioApplication.Instance.FavoritesFilterOn = e.IsChecked;
					HomeActivity.Instance.SortFilterDialogChanged();
				}
			};
			// Tag filter view
			var tagListContainer = contentView.FindViewById<LinearLayout>(Resource.Id.SortFilterDialogTagsContainer);
			// Add tag filter checkboxes to the list
			if (TornelioApplication.Instance != null)
				TornelioApplication.Instance.PopulateTagFilter();
			// "All categories" is added first so it sits at the top, and the clear loop below
			// skips it by reference.
			var allTags = new CheckBox(activity) {
				Text = "All categories"
			};
			tagListContainer.AddView(allTags, layoutParams);
			var tags = RecipeDataContext.Instance.GetAllTags();
			var atLeastOneTagIsSelected = false;
			foreach (var tag in tags) {
				var key = tag.Id;
				// The text is lowercased before title casing, so " SOUP stock" is shown as "Soup
				// Stock".
				var tagName = tag.Text.ToLower().Trim();
				// Expects PopulateTagFilter to have made an entry for every tag Id.
				var checkValue = TornelioApplication.Instance.FilterTagBooleans[key];
				if (checkValue)
					atLeastOneTagIsSelected = true;
				var tagFilterCheckBox = new CheckBox(activity) {
					Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(tagName),
					Checked = checkValue
				};
				tagListContainer.AddView(tagFilterCheckBox, layoutParams);
				tagFilterCheckBox.Click += delegate {
					TornelioApplication.Instance.FilterTagBooleans[key] = tagFilterCheckBox.Checked;
					// The count comes from the application state, not the checkboxes. Unchecking
					// the last selected tag makes the count 0, which checks "All categories" and
					// makes it unclickable.
					var atLeastOneTagChecked = TornelioApplication.Instance.TagFilterCount > 0;
					allTags.Checked = !atLeastOneTagChecked;
					allTags.Clickable = atLeastOneTagChecked;
					HomeActivity.Instance.SortFilterDialogChanged();
				};
			}
			// "All categories" starts checked only when no tag is selected.
			allTags.Checked = !atLeastOneTagIsSelected;
			// "All" can only be clicked while unchecked, so a click normally turns it on. The
			// click clears the stored tag filter and unchecks every other box. Setting Checked
			// from code raises no Click, so the per-tag handlers do not run.
			allTags.Click += delegate {
				allTags.Clickable = !allTags.Checked;
				if (allTags.Checked) {
					allTags.Clickable = false;
					TornelioApplication.Instance.ClearTagFilter();
					// loop through the child views to clear Checked
					for (var i = 0; i < tagListContainer.ChildCount; i++) {
						var view = tagListContainer.GetChildAt(i);
						if (view is CheckBox) {
							var checkBox = (CheckBox)view;
							if (checkBox != allTags)
								checkBox.Checked = false;
						}
					}
					HomeActivity.Instance.SortFilterDialogChanged();
				}
			};
			// Making "All" unclickable while it is checked keeps the user from unchecking it and
			// leaving nothing selected.
			allTags.Clickable = atLeastOneTagIsSelected;
			// Add sources to the sort filter
			var sourceListContainer = contentView.FindViewById<LinearLayout>(Resource.Id.SortFilterDialogSourcesContainer);
			// Add source filter checkboxes to the list
			var atLeastOneSourceIsSelected = false;
			if (TornelioApplication.Instance != null)
				TornelioApplication.Instance.PopulateSourceFilter();
			var allSources = new CheckBox(activity) {
				Text = "All sources",
			};
			sourceListContainer.AddView(allSources, layoutParams);
			// Sources are keyed by Name, so two sources with the same name share one filter entry
			// and toggle it together.
			var sources = RecipeDataContext.Instance.GetRecipeSources();
			foreach (var source in sources) {
				var key = source.Name;
				// Expects PopulateSourceFilter to have made an entry for every source name.
				var checkValue = TornelioApplication.Instance.FilterSourceBooleans[key];
				if (checkValue)
					atLeastOneSourceIsSelected = true;
				var sourceFilterCheckBox = new CheckBox(activity) {
					Text = source.Name,
					Checked = checkValue
				};
				sourceListContainer.AddView(sourceFilterCheckBox, layoutParams);
				sourceFilterCheckBox.Click += delegate {
					TornelioApplication.Instance.FilterSourceBooleans[key] = sourceFilterCheckBox.Checked;
					// As with tags, a count of 0 checks "All sources" again and makes it
					// unclickable.
					var atLeastOneSourceChecked = TornelioApplication.Instance.SourceFilterCount > 0;
					allSources.Checked = !atLeastOneSourceChecked;
					allSources.Clickable = atLeastOneSourceChecked;
					HomeActivity.Instance.SortFilterDialogChanged();
				};
				// Update the value for filtering
				if (checkValue)
					atLeastOneSourceIsSelected = true;
			}
			allSources.Checked = !atLeastOneSourceIsSelected;
			// Follows the same pattern as "All categories": it clears the stored source filter and
			// unchecks every other source box without raising their Click handlers.
			allSources.Click += delegate {
				allSources.Clickable = !allSources.Checked;
				if (allSources.Checked) {
					allSources.Clickable = false;
					TornelioApplication.Instance.ClearSourceFilter();
					for (var i = 0; i < sourceListContainer.ChildCount; i++) {
						var view = sourceListContainer.GetChildAt(i);
						if (view is CheckBox) {
							var checkBox = (CheckBox)view;
							if (checkBox != allSources)
								checkBox.Checked = false;
						}
					}
					HomeActivity.Instance.SortFilterDialogChanged();
				}
			};
			// Clickable only while some source is selected, which matches the rule set above for
			// tags.
			allSources.Clickable = atLeastOneSourceIsSelected;
			// Set the view for the dialog using the custom layout
			builder.SetView(contentView);

			// Set the callback methods
			builder.SetPositiveButton("Done", (sender, args) => { /* ok to close */ });

			// Create and return the resulting dialog
			return builder.Create();
		}
	}
}
