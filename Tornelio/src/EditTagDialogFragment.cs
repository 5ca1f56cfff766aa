/*
 * Shows a dialog for choosing recipe tags from a checkable list and for adding new tags by typing.
 * The starting tag ids come from the arguments, or from saved state after recreation, and are
 * resolved to Tag rows that the list adapter holds with their checked state. Pressing Enter, or
 * pressing Done with text still in the box, either finds a tag with the same text ignoring case or
 * inserts a new lowercased one, and then puts it on the list. Done raises OnDone with the checked
 * tags plus any typed tag. Tags removed from the tag table are dropped from the list while the
 * dialog is open. The static helpers convert between tag lists and id arrays and build a display
 * string.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.App;
using Android.Content;
using Android.Preferences;

using Tornelio.Data;
using Tornelio.Shared;

namespace Tornelio
{
	/// <summary>
	/// Pop up the dialog to edit the tag list
	/// </summary>
	public class EditTagDialogFragment : DialogFragment
	{
		public delegate void DoneHandler(List<Tag> tagList);
		public event DoneHandler OnDone;

		/// <summary>
		/// The bundle key that OnSaveInstanceState writes and that OnCreateDialog reads back on
		/// recreation.
		/// </summary>
		public const String KEY_EDITED_TAGS = "EditTagDialogFragment:EditedTags";

		TextView _NewTag;

		ListView _List;
		EditTagAdapter _Adapter;
		List<Tag> SelectedTags;
		DatabaseModificationEventHandler<Tag> _TagsModified;

		public static EditTagDialogFragment NewInstance(int[] intArr)
		{
			var frag = new EditTagDialogFragment();
			
			var bundle = new Bundle ();
			bundle.PutIntArray ("tag_ids", intArr);

			frag.Arguments = bundle;
			return frag;
		}

		public static List<Tag> TagsFromInts(int[] intArr)
		{
			var list = new List<Tag> ();
			for (int i = 0; i < intArr.Length; i++) {
				// Scans all tags once for each id. The result follows the array's order, ids with
				// no matching tag are skipped, and repeated ids give repeated tags.
				foreach (Tag t in RecipeDataContext.Instance.GetAllTags()) {
					if (t.Id == intArr [i]) {
						list.Add (t);
					}
				}
			}
			return list;
		}

		public static int[] IntsFromTags(List<Tag> tagList)
		{
			var intArr = new int[tagList.Count];
			for (int i = 0; i < tagList.Count; i++) {
				intArr [i] = tagList [i].Id;
			}
			return intArr;
		}

		public static string CreateTagList(List<Tag> selectedTags)
		{
			// Joins the tags lowercased with ", ", so "Soup" and "Quick" give "soup, quick". An
			// empty list gives a single space rather than an empty string.
			if (selectedTags.Count > 0) {
				string tagList = string.Empty;
				for (int i = 0; i < selectedTags.Count; i++) {
					if (i > 0) {
						tagList += ", ";
					}
					tagList += selectedTags [i].Text.ToLower ();
				}
				return tagList;
			} else {
				return " ";
			}
		}

		public override Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			// get the context
			var context = Activity;

			// set up the layouts and such
			var builder = new AlertDialog.Builder (context);
			var inflater = (LayoutInflater)context.GetSystemService (Context.LayoutInflaterService);
			var view = inflater.Inflate (Resource.Layout.edit_tags_dialog, null);

			builder.SetTitle ("Categories");
			builder.SetView (view);

			// restore any saved instance state
			if (savedInstanceState != null) {
				// get the tags from the saved sessions
				SelectedTags = TagsFromInts (savedInstanceState.GetIntArray (KEY_EDITED_TAGS));
			} else {
				// get the tags from the arguments
				SelectedTags = TagsFromInts (Arguments.GetIntArray ("tag_ids"));

			}
	
			_NewTag = view.FindViewById<TextView> (Resource.Id.editTextEditTag);

			// enter key
			_NewTag.KeyPress += (object sender, View.KeyEventArgs e) => {
				// Only Enter is consumed here; other keys are left unhandled so the text box still
				// receives typing.
				if (e.KeyCode == Keycode.Enter) {
					// add the tag in the box if we can
					AddTagInBox();

					// clear the box
					_NewTag.Text = string.Empty;

					e.Handled = true;
				}else{
					e.Handled = false;
				}
			};

			// listview
			_Adapter = new EditTagAdapter (Activity, SelectedTags);

			_List = view.FindViewById<ListView> (Resource.Id.tagList);
			_List.Adapter = _Adapter;
			_List.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
				_Adapter.ClickItem (e.Position);
			};

			// set up the Positive button
			builder.SetPositiveButton ("Done", (a, b) => {
				// clear the focus 
				_NewTag.ClearFocus ();

				// get the list of tags from the checkboxes
				var tagList = GetSelectedTags ();

				// add the tag in the text field
				var tag = AddTagInBox ();
				// The typed tag is null when the box was empty. Otherwise it goes after the
				// checked ones, unless it is one of them; AddTagInBox has already placed it on the list.
				if (tag != null && !tagList.Any (t => t.Id == tag.Id)) {
					tagList.Add (tag);
				}

				// send the event with the list
				if (OnDone != null) { OnDone (tagList); }
			});

			// hook the event for modification of the tags table
			_TagsModified = (List<DatabaseModification<Tag>> modifications) => {
			
				// remove any removed tags
				foreach (DatabaseModification<Tag> modtag in modifications)
				{
					// Only removals are handled; added or changed tags are not pushed into the
					// list.
					if (modtag.Type == DatabaseModificationType.Delete)
					{
						var item = _Adapter.Tags.SingleOrDefault(s => s.Tag.Id == modtag.Item.Id);
						if (item != null){
							_Adapter.Tags.Remove(item);
						}
					}
				}
					
				// The refresh is skipped when the fragment has no activity. Otherwise it is posted
				// to the UI thread, which is where the adapter's list view must be updated.
				if (Activity != null) {
					// tell the Adapter that things changed
					Utility.RunOnUIThread (Activity, () => {
						if (_Adapter != null) { _Adapter.Update (); _Adapter.NotifyDataSetChanged (); }
					});
				}
			};
			RecipeDataContext.TagsModified += _TagsModified;
			return builder.Create ();
		}

		public override void OnDetach ()
		{
			RecipeDataContext.TagsModified -= _TagsModified;
			base.OnDetach ();
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			// get the list of new tags
			SelectedTags = GetSelectedTags ();

			//put them in an int array
			var intArr = new int[SelectedTags.Count];
			for (int i = 0; i < SelectedTags.Count; i++) {
				intArr [i] = SelectedTags [i].Id;
			}
			// Only the checked tags are saved, and on recreation these ids become the dialog's
			// starting tags.
			outState.PutIntArray (KEY_EDITED_TAGS, intArr);

			base.OnSaveInstanceState (outState);
		}

		public List<Tag> GetSelectedTags()
		{
			// Keeps the adapter's order and drops unchecked entries.
			var tagList = _Adapter.Tags.Where (t => t.Checked == true).Select (t => t.Tag).ToList ();
			return tagList;
		}

		// add the tag typed in the box to the list, and return it
		Tag AddTagInBox()
		{
			Tag tag = null;
			// The lookup and the possible insert below run under a lock on the data context
			// instance, so they are not interleaved with other code that locks the same object.
			// The text is compared lowercased, so "Soup" matches a stored "soup".
			var tagText = _NewTag.Text;

			// make sure its not empty
			if (!String.IsNullOrEmpty(tagText)) {

				// get the context
				lock (RecipeDataContext.Instance) {

					// see if this tag already exists
					tag = RecipeDataContext.Instance.Table<Tag> ().SingleOrDefault (t => t.Text.ToLower () == tagText.ToLower ());

					// if it doesn't, create it
					if (tag == null) {
						tag = new Tag ();
						// New tags are stored lowercased, which matches how they are compared and
						// how CreateTagList shows them.
						tag.Text = tagText.ToLower ();

						RecipeDataContext.Instance.Insert (tag);

					}

					// ignore the action if the tag is already on the list
					if (_Adapter.Tags.SingleOrDefault (t => t.Tag.Id == tag.Id) == null) {
							
						// add the tag to the adapter which notifies the listview
						_Adapter.AddItem (tag);

					}

				}
			}
			// Null only when the box was empty. A tag that was already on the list is not added
			// twice, but it is still returned.
			return tag;
		}
	}
}
