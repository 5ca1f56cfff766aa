/*
 * Edits a menu's title, notes and tags, then saves them on a background task while a spinner
 * blocks the screen. The chosen tags live in _SelectedTags. That list starts from the menu, is
 * replaced when the nested EditTagDialogFragment raises OnDone, and is written to saved state as
 * an int array. A recreated dialog therefore restores the unsaved tag choices instead of the
 * stored ones. Saving updates the menu and its tags under a lock on RecipeDataContext.Instance,
 * then dismisses the spinner and the dialog on the UI thread.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
	public class EditMenuDialogFragment : DialogFragment
	{
		private EditText _TitleEdit;
		private Button _Categories;
		private EditText _Notes;

		private List<Tag> _SelectedTags;
		private ProgressDialog _SaveProgress;

		public static EditMenuDialogFragment NewInstance(int menuId)
		{
			var frag = new EditMenuDialogFragment();
			var args = new Bundle();
			args.PutInt("menu_id", menuId);
			frag.Arguments = args;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// Retrieve menu for editing
			var menuId = Arguments.GetInt("menu_id");
			var menu = RecipeDataContext.Instance.GetMenuById(menuId);

			// Retrieve any saved tags
			List<Tag> savedTags = null;
			// Tags from a saved bundle take priority over the menu's stored tags, so a recreation
			// mid-edit keeps the tag changes.
			if (savedInstanceState != null)
			{
				if (savedInstanceState.ContainsKey("EditTagDialogFragment:EditedTags"))
				{
					var ints = savedInstanceState.GetIntArray("EditTagDialogFragment:EditedTags");
					savedTags = EditTagDialogFragment.TagsFromInts(ints);
				}
			}

			var context = Activity;
			var builder = new AlertDialog.Builder(context);

			// Assemble Recipe and Dialog views
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			var view = inflater.Inflate(Resource.Layout.MenuEditView, null);
			_TitleEdit = view.FindViewById<EditText>(Resource.Id.menuTitle);
			_TitleEdit.Text = menu.Title;
			// Places the cursor after the last character of the existing title.
			_TitleEdit.SetSelection(menu.Title.Length);
			if (savedTags != null)
				_SelectedTags = savedTags;
			else
				_SelectedTags = menu.Tags.Select(t => t.Tag).ToList();
			_Categories = view.FindViewById<Button>(Resource.Id.menuTags);
			_Categories.Text = EditTagDialogFragment.CreateTagList(_SelectedTags);
			// Each click opens a fresh tag editor seeded with the current selection. Its OnDone
			// calls EditTagDone, which replaces the list and refreshes this button's text.
			_Categories.Click += (a, b) =>
			{
				_Categories.RequestFocusFromTouch();
				var ints = EditTagDialogFragment.IntsFromTags(_SelectedTags);
				var etdf = EditTagDialogFragment.NewInstance(ints);
				etdf.OnDone += EditTagDone;
				etdf.Show(Activity.FragmentManager, "edit_tag_dialog");
			};
			_Notes = view.FindViewById<EditText>(Resource.Id.menuNotes);
			_Notes.Text = menu.Note;

			builder.SetTitle("Edit Menu");
			builder.SetView(view);
			builder.SetPositiveButton("Save", (a, b) =>
			{
				var titleValue = _TitleEdit.Text.Trim();
				// An empty or whitespace-only title saves nothing, and the dialog just closes.
				if (!String.IsNullOrEmpty(titleValue))
				{
					_SaveProgress = new ProgressDialog(Activity);
					_SaveProgress.SetProgressStyle(ProgressDialogStyle.Spinner);
					_SaveProgress.SetMessage("Saving Menu...");
					// The spinner is not cancelable, so the user cannot dismiss it before the
					// background save reaches the dismissal below.
					_SaveProgress.SetCancelable(false);
					_SaveProgress.Show();

					Task.Factory.StartNew(() =>
					{
						// Save changes
						try
						{
							// The normalized title and FirstCharNonAlphabetical are recomputed
							// only when the title changes. The flag is true when the normalized
							// title starts with anything but an ASCII letter, e.g. "7 Day Plan".
							if (menu.Title != titleValue)
							{
								menu.NormalizedTitle = Utility.NormalizeForDevice(titleValue);
								menu.FirstCharNonAlphabetical = Regex.IsMatch(menu.NormalizedTitle, @"\A[^a-zA-Z]");
								menu.Title = titleValue;
							}
							menu.Note = _Notes.Text;
							// The modification time is stored in UTC.
							menu.LastModified = DateTime.Now.ToUniversalTime();
							menu.ModifiedLocally = true;
							// Locking the shared context keeps the menu update and the tag update
							// from interleaving with other code that locks the same instance, such
							// as MenuDetailFragment's recipe removal.
							lock (RecipeDataContext.Instance)
							{
								RecipeDataContext.Instance.Update(menu);
								RecipeDataContext.Instance.UpdateMenuTags(menu, _SelectedTags);
							}
						}
						catch (Exception e)
						{
							// Errors are only logged; the spinner and the dialog are still
							// dismissed below.
							Utility.Log("Error saving menu: " + e.Message);
							Utility.Log(e.StackTrace);
						}

						// Dismiss dialog on UI thread
						Utility.RunOnUIThread(Activity, () =>
						{
							_SaveProgress.Dismiss();
							Dismiss();
						});
					});
				}
			});
			builder.SetNegativeButton("Cancel", (a, b) => { });
			var result = builder.Create();
			return result;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			// Save any adjusted tags
			var tagInts = EditTagDialogFragment.IntsFromTags(_SelectedTags);
			// This key must match the one read in OnCreateDialog.
			outState.PutIntArray("EditTagDialogFragment:EditedTags", tagInts);

			base.OnSaveInstanceState(outState);
		}

		private void EditTagDone(List<Tag> tagList)
		{
			_SelectedTags = tagList;
			_Categories.Text = EditTagDialogFragment.CreateTagList(_SelectedTags);
		}
	}
}
