/*
 * A tablet popup that filters recipes by favorites, tags and sources. Each choice is written
 * straight into the shared TornelioApplication filter state, and FilterChanged is raised after
 * each change. The tag and source lists are built the same way: an "All" check box first, then one
 * check box per item from RecipeDataContext, each set from the application's boolean maps. The
 * "All" box is checked and not clickable while nothing is selected; it becomes clickable once an
 * item is on, and tapping it then clears that filter.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Tornelio.Data;

namespace Tornelio
{
	public class TabletFilterPopup : PopupWindow
	{
		private const int LINE_HEIGHT = 40;

		public event FilterChangedHandler FilterChanged;
		public delegate void FilterChangedHandler();

		/// <summary>
		/// buttonWidth is subtracted from width to size the tag filter title so it fills the rest
		/// of the row.
		/// </summary>
		public TabletFilterPopup(Context context, int buttonWidth, int width) : base(width, 0)
		{
			var layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			ContentView = layoutInflater.Inflate(Resource.Layout.Tablet_Filter_Popup, null);
			Focusable = true;
			OutsideTouchable = true;

			SetBackgroundDrawable(new BitmapDrawable());

			// Row height is LINE_HEIGHT in dp turned into pixels; at density 1.5, 40 dp gives 60
			// px.
			var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)Math.Round(context.Resources.DisplayMetrics.Density * LINE_HEIGHT));

			//CONFIGURE WIDTH OF FILTER TITLES TO TAKE UP REST OF WIDTH MINUS BUTTON WIDTH
			var tagFilterTitle = ContentView.FindViewById<View>(Resource.Id.TagFilterTitle);
			var tagFilterLayoutParams = tagFilterTitle.LayoutParameters;
			tagFilterLayoutParams.Width = width - buttonWidth;
			tagFilterTitle.LayoutParameters = tagFilterLayoutParams;

			//FAVORITES CHECKBOX
			var favoritesCheckbox = ContentView.FindViewById<CheckBox>(Resource.Id.FavoriteCheckBox);
			if (TornelioApplication.Instance != null)
			{
				favoritesCheckbox.Checked = TornelioApplication.Instance.FavoritesFilterOn;
			}
			favoritesCheckbox.CheckedChange += delegate(object sender, CompoundButton.CheckedChangeEventArgs e)
			{
				if (TornelioApplication.Instance != null)
				{
					TornelioApplication.Instance.FavoritesFilterOn = e.IsChecked;
					if (FilterChanged != null)
						FilterChanged();
				}
			};

			//TAG FILTERS
			var tagListContainer = ContentView.FindViewById<LinearLayout>(Resource.Id.TagListContainer);
			if (TornelioApplication.Instance != null)
			{
				// Called before the per-tag lookups below, which read FilterTagBooleans by tag id.
				TornelioApplication.Instance.PopulateTagFilter();
			}
			var allTags = new CheckBox(context);
			allTags.Text = "All categories";
			tagListContainer.AddView(allTags, layoutParams);

			var tags = RecipeDataContext.Instance.GetAllTags();
			var anyTagChecked = false;
			foreach (var tag in tags)
			{
				var tagId = tag.Id;
				var tagText = tag.Text.ToLower().Trim();
				var tagFilterBoolean = TornelioApplication.Instance.FilterTagBooleans[tagId];
				if (tagFilterBoolean)
					anyTagChecked = true;
				var tagFilterCheckBox = CreateCheckbox(context);
				// Tag text is lower-cased and trimmed, then title-cased in the current culture, so
				// " MAIN dish" shows as "Main Dish".
				tagFilterCheckBox.Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(tagText);
				tagFilterCheckBox.Checked = tagFilterBoolean;
				tagListContainer.AddView(tagFilterCheckBox, layoutParams);
				// Each handler captures its own tagId and check box. After the map is updated,
				// TagFilterCount decides the "All" state, so unchecking the last tag re-checks
				// "All categories" and makes it unclickable again.
				tagFilterCheckBox.Click += (object sender, EventArgs e) =>
				{
					TornelioApplication.Instance.FilterTagBooleans[tagId] = tagFilterCheckBox.Checked;
					var tagFilterOn = TornelioApplication.Instance.TagFilterCount > 0;
					allTags.Checked = !tagFilterOn;
					allTags.Clickable = tagFilterOn;
					if (FilterChanged != null)
						FilterChanged();
				};
			}

			allTags.Checked = !anyTagChecked;
			// The click has already toggled Checked. When it became checked, the tag filter is
			// cleared and every other check box in the container is unchecked; the box then stays
			// unclickable until a tag is picked.
			allTags.Click += (object sender, EventArgs e) =>
			{
				allTags.Clickable = !allTags.Checked;
				if (allTags.Checked)
				{
					allTags.Clickable = false;
					TornelioApplication.Instance.ClearTagFilter();
					for (var i = 0; i < tagListContainer.ChildCount; i++)
					{
						var child = tagListContainer.GetChildAt(i);
						if (child is CheckBox)
						{
							var checkBox = (CheckBox)child;
							if (checkBox != allTags)
								checkBox.Checked = false;
						}
					}
					if (FilterChanged != null)
						FilterChanged();
				}
			};
			// Matches the initial Checked state: clickable only when some tag was already on.
			allTags.Clickable = anyTagChecked;
	

			//SOURCE FILTERS
			var sourceListContainer = ContentView.FindViewById<LinearLayout>(Resource.Id.SourceListContainer);
			if (TornelioApplication.Instance != null)
			{
				TornelioApplication.Instance.PopulateSourceFilter();
			}
			var allSources = new CheckBox(context);
			allSources.Text = "All sources";
			sourceListContainer.AddView(allSources, layoutParams);

			var sources = RecipeDataContext.Instance.GetRecipeSources();
			var anySourceChecked = false;
			foreach (var source in sources)
			{
				var sourceName = source.Name;
				// Sources are keyed by name, not by an id, and the name is shown unchanged.
				var sourceFilterBoolean = TornelioApplication.Instance.FilterSourceBooleans[sourceName];
				if (sourceFilterBoolean)
					anySourceChecked = true;
				var sourceFilterCheckBox = CreateCheckbox(context);
				sourceFilterCheckBox.Text = source.Name;
				sourceFilterCheckBox.Checked = sourceFilterBoolean;
				sourceListContainer.AddView(sourceFilterCheckBox, layoutParams);
				sourceFilterCheckBox.Click += (object sender, EventArgs e) =>
				{
					TornelioApplication.Instance.FilterSourceBooleans[sourceName] = sourceFilterCheckBox.Checked;
					var sourceFilterOn = TornelioApplication.Instance.SourceFilterCount > 0;
					allSources.Checked = !sourceFilterOn;
					allSources.Clickable = sourceFilterOn;
					if (FilterChanged != null)
						FilterChanged();
				};
				if (sourceFilterBoolean)
					anySourceChecked = true;
			}

			allSources.Checked = !anySourceChecked;
			// Same logic as the "All categories" handler, applied to the source list and the
			// source filter.
			allSources.Click += (object sender, EventArgs e) =>
			{
				allSources.Clickable = !allSources.Checked;
				if (allSources.Checked)
				{
					allSources.Clickable = false;
					TornelioApplication.Instance.ClearSourceFilter();
					for (var i = 0; i < sourceListContainer.ChildCount; i++)
					{
						var child = sourceListContainer.GetChildAt(i);
						if (child is CheckBox)
						{
							var checkBox = (CheckBox)child;
							if (checkBox != allSources)
								checkBox.Checked = false;
						}
					}
					if (FilterChanged != null)
						FilterChanged();
				}
			};
			allSources.Clickable = anySourceChecked;
		}

		/// <summary>
		/// Builds a one-line check box that ends in an ellipsis when its text is too long; it is
		/// used for the tag and source rows, while the "All" boxes are plain check boxes.
		/// </summary>
		private CheckBox CreateCheckbox(Context context)
		{
			var checkBox = new CheckBox(context);
			checkBox.SetMaxLines(1);
			checkBox.SetSingleLine(true);
			checkBox.Ellipsize = TextUtils.TruncateAt.End;
			return checkBox;

		}
	}
}
