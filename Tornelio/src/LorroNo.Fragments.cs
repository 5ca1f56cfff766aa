/*
 * Provides the Android screens and widgets for editing a recipe, editing shopping-list quantities,
 * navigating with a spinner and confirming a cook-panel reset. The three recipe-edit fragments
 * each register themselves on EditRecipeActivity.Instance and load the recipe named by
 * HomeActivity.Instance.SelectedRecipeId, so the activity can read their public views later. The
 * quantity dialog resolves its item from ShoppingFragment.Instance by group and child position,
 * writes changes through RecipeDataContext.Instance and then reruns the shopping data worker. The
 * aisle popup maps menu order back to aisle or group objects, and the confirmation dialog sends
 * the user back to cook mode with a recipe, a menu or a set of schedule ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Tornelio.Data;
using Tornelio.Shared;
using System.Linq;
using Android.App;
using Android.Content;
using System.ComponentModel;
using Java.IO;
using Android.Provider;
using Android.Net;
using SQLite;
using Android.Runtime;
namespace Tornelio
{
    #region EditRecipe
    /// <summary>
    /// Info tab of the recipe editor, exposing its views as public properties so EditRecipeActivity
    /// can read them after OnCreateView has run; the picked image is kept as two decoded bitmaps
    /// until the activity consumes them.
    /// </summary>
    public class EditRecipeInfoFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Stays null when no recipe is selected, which this fragment treats as creating a new
        /// recipe.
        /// </summary>
        Recipe _Recipe = null;
        public EditText Title { get; private set; }
        public EditText Description { get; private set; }
        public EditText Yield { get; private set; }
        public EditText ActiveTime { get; private set; }
        public EditText TotalTime { get; private set; }
        TextView ImageText { get; set; }
        public ImageButton ImageButton { get; private set; }
        public CheckBox Favorite { get; private set; }
        public EditText Source { get; private set; }
        public EditText Url { get; private set; }
        public EditText Notes { get; private set; }
        public Button Categories { get; private set; }
        /// <summary>
        /// Current tag selection, kept apart from the button text so it can be handed to the tag
        /// dialog as ids and saved across recreation.
        /// </summary>
        public List<Tag> SelectedTags { get; private set; }
        /// <summary>
        /// Set only by DecodeUri after the user picks an image; sampled to fit about 1024x768 and
        /// already rotated upright, and null until a pick happens.
        /// </summary>
        public Bitmap NewLocalImageBitmap { get; set; }
        /// <summary>
        /// Thumbnail-sized counterpart of NewLocalImageBitmap, sampled for about 200x165.
        /// </summary>
        public Bitmap NewLocalThumbnailBitmap { get; set; }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Must run before the activity reads InfoFragment, otherwise it would see null or a
            // previous instance's views.
            EditRecipeActivity.Instance.InfoFragment = this;

            View v = inflater.Inflate(Resource.Layout.edit_recipe_info, container, false);

            this.Title = v.FindViewById<EditText>(Resource.Id.txtRecipeTitle);
            this.Description = v.FindViewById<EditText>(Resource.Id.txtRecipeDescription);
            this.Yield = v.FindViewById<EditText>(Resource.Id.txtRecipeYield);
            this.ActiveTime = v.FindViewById<EditText>(Resource.Id.txtActiveTime);
            this.TotalTime = v.FindViewById<EditText>(Resource.Id.txtTotalTime);
            ImageText = v.FindViewById<TextView>(Resource.Id.txtRecipeImageText);
            this.ImageButton = v.FindViewById<ImageButton>(Resource.Id.btnImage);
            this.Categories = v.FindViewById<Button>(Resource.Id.btnCategorize);
            this.Favorite = v.FindViewById<CheckBox>(Resource.Id.chkRecipeFavorite);
            this.Source = v.FindViewById<EditText>(Resource.Id.txtRecipeSource);
            this.Url = v.FindViewById<EditText>(Resource.Id.txtRecipeUrl);
            this.Notes = v.FindViewById<EditText>(Resource.Id.txtRecipeNote);

            // A positive id means an existing recipe is being edited; otherwise every field starts
            // empty.
            if (HomeActivity.Instance.SelectedRecipeId > 0)
                _Recipe = RecipeDataContext.Instance.GetRecipeById(HomeActivity.Instance.SelectedRecipeId);

            SelectedTags = new List<Tag>();

            // A null bundle means first creation, so fields are filled from the database; on
            // recreation only tags and the image are rebuilt and the text fields are not rebound
            // here.
            if (savedInstanceState == null)
            {
                if (_Recipe == null)
                    this.Title.RequestFocus();
                else
                {
                    // Flattens the recipe's tag links into plain Tag objects; must precede
                    // BindRecipeInfo, which writes the button text from SelectedTags.
                    SelectedTags = (from t in _Recipe.Tags
                                    select t.Tag).ToList();

                    BindRecipeInfo(_Recipe);
                }
            }
            else if (savedInstanceState.ContainsKey("EditTagDialogFragment:EditedTags"))
            {
                var tagIds = savedInstanceState.GetIntArray("EditTagDialogFragment:EditedTags");
                SelectedTags = EditTagDialogFragment.TagsFromInts(tagIds);
                this.Categories.Text = EditTagDialogFragment.CreateTagList(SelectedTags);

                if (_Recipe != null)
                {
                    Recipe r = _Recipe;

                    // A locally changed image wins over the remote one, read from the thumbnail
                    // file stored for this recipe id.
                    if (r.ImageModifiedLocally)
                    {
                        Drawable img = Drawable.CreateFromPath(ImageDownloader.GetPathToLocalThumbnail(r.Id));
                        Utility.RunOnUIThread(Utility.AppContext, () =>
                        {
                            this.ImageButton.SetImageDrawable(img);
                            this.ImageButton.Invalidate();
                            this.ImageText.Visibility = ViewStates.Gone;
                        });
                    }
                    else if (!string.IsNullOrEmpty(r.ImageUrl))
                    {
                        // The callback hands back a file path once the thumbnail is available;
                        // posIndex is not used here, and view updates are posted to the UI thread.
                        ImageDownloader.GetRecipeThumb(r.ImageUrl, r.Id, (path, posIndex) =>
                        {
                            Drawable img = Drawable.CreateFromPath(path);
                            Utility.RunOnUIThread(Utility.AppContext, () =>
                            {
                                this.ImageButton.SetImageDrawable(img);
                                this.ImageButton.Invalidate();
                                this.ImageText.Visibility = ViewStates.Gone;
                            });
                        });
                    }
                }
            }

            // Passes the current selection as ids to the tag dialog; OnDone replaces both
            // SelectedTags and the button caption, so the two always change together.
            this.Categories.Click += (a, b) =>
            {
                this.Categories.RequestFocusFromTouch();
                int[] tagIds = EditTagDialogFragment.IntsFromTags(SelectedTags);
                var f = EditTagDialogFragment.NewInstance(tagIds);

                f.OnDone += (tagList) =>
                {
                    SelectedTags = tagList;
                    this.Categories.Text = EditTagDialogFragment.CreateTagList(tagList);
                };

                f.Show(this.Activity.FragmentManager, "edit_tag_dialog");
            };

            this.ImageButton.Focusable = true;
            // Opens any image source through ActionGetContent; request code 1400 is the value
            // OnActivityResult checks for.
            this.ImageButton.Click += (a, b) =>
            {
                this.ImageButton.RequestFocusFromTouch();
                Intent i = new Intent(Intent.ActionGetContent);
                i.SetType("image/*");
                StartActivityForResult(i, 1400);
            };

            return v;
        }

        public override void OnActivityResult(int requestCode, int resultCode,
            Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Cancelled or foreign results are ignored; on success data.Data is the picked image's
            // Uri, and the button shows the thumbnail-sized bitmap DecodeUri returns.
            if (requestCode == 1400 && resultCode == (int)Android.App.Result.Ok)
            {
                Utility.Log("selected image path: " + data.Data.Path);
                Bitmap image = DecodeUri(data.Data);
                this.ImageButton.SetImageBitmap(image);
                this.ImageButton.Invalidate();
                this.ImageText.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Decodes the picked image in four passes, each on a freshly opened stream because a
        /// decode consumes its stream: bounds only, full size, thumbnail, and a separate display
        /// bitmap. Each non-zero rotation is applied with a Matrix and the unrotated bitmap is
        /// recycled because it is no longer referenced.
        /// </summary>
        private Bitmap DecodeUri(Android.Net.Uri selectedImage)
        {
            //orientation stuff
            int rotation = GetRotation(selectedImage);

            //working fullsize image stuff...
            BitmapFactory.Options o = new BitmapFactory.Options();
            // Fills OutWidth and OutHeight without allocating pixels, so both sample sizes can be
            // computed from the real dimensions.
            o.InJustDecodeBounds = true;
            Stream inputStream = base.Activity.ContentResolver.OpenInputStream(selectedImage);
            BitmapFactory.DecodeStream(inputStream, null, o);
            inputStream.Close();

            //some math to figure out which way to scale the width and height of the image
            int size = EditRecipeInfoFragment.CalculateInSampleSize(o, 1024, 768);
            // Same photo for 200x165: width 4000/200 = 20 beats height 3000/165 rounding to 18,
            // and 12,000,000/400 = 30,000 is under the 66,000 cap, so the thumbnail is decoded at
            // sample size 20.
            int thumbSize = EditRecipeInfoFragment.CalculateInSampleSize(o, 200, 165);
            //scale down the image
            o.InSampleSize = size;
            o.InJustDecodeBounds = false;
            o.InPurgeable = true;
            o.InInputShareable = true;
            inputStream = base.Activity.ContentResolver.OpenInputStream(selectedImage);
            Bitmap tmp = BitmapFactory.DecodeStream(inputStream, null, o);
            inputStream.Close();
            // With no rotation the decoded bitmap is stored as is; otherwise CreateBitmap returns
            // a new rotated copy and the source is recycled.
            if (rotation == 0)
                NewLocalImageBitmap = tmp;
            else
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(rotation);
                Bitmap rotatedBitmap = Bitmap.CreateBitmap(tmp, 0, 0, tmp.Width,
                tmp.Height, matrix, false);
                NewLocalImageBitmap = rotatedBitmap;
                tmp.Recycle();
            }

            //now thumbnail size
            o = new BitmapFactory.Options();
            o.InSampleSize = thumbSize;
            o.InJustDecodeBounds = false;
            o.InPurgeable = true;
            o.InInputShareable = true;
            inputStream = base.Activity.ContentResolver.OpenInputStream(selectedImage);
            Bitmap tmp2 = BitmapFactory.DecodeStream(inputStream, null, o);
            inputStream.Close();
            if (rotation == 0)
                NewLocalThumbnailBitmap = tmp2;
            else
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(rotation);

                //rotate the bitmap... 
                Bitmap rotatedBitmap = Bitmap.CreateBitmap(tmp2, 0, 0, tmp2.Width,
                tmp2.Height, matrix, false);
                NewLocalThumbnailBitmap = rotatedBitmap;

                //clear out the original bitmap from memory
                tmp2.Recycle();
            }
            //return thumb as main display image
            inputStream = base.Activity.ContentResolver.OpenInputStream(selectedImage);
            Bitmap b = BitmapFactory.DecodeStream(inputStream, null, o);
            inputStream.Close();
            if (rotation == 0)
                return b;
            else
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(rotation);

                //rotate the bitmap... 
                Bitmap rotatedBitmap = Bitmap.CreateBitmap(b, 0, 0, b.Width,
                b.Height, matrix, false);
                b.Recycle();
                return rotatedBitmap;
            }
        }
        /// <summary>
        /// Returns the integer divisor for BitmapFactory: 1 when the image fits both limits,
        /// otherwise the larger of the rounded height and width ratios. It then grows while the
        /// sampled pixel count exceeds twice the requested area. Options must already hold OutWidth
        /// and OutHeight from a bounds pass, and zero dimensions return 1.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;
            if (height > reqHeight || width > reqWidth)
            {
                int heightRatio = (int)System.Math.Round((float)height / (float)reqHeight);
                int widthRatio = (int)System.Math.Round((float)width / (float)reqWidth);

                // Taking the larger ratio makes the tighter dimension decide; for an 8000x1000
                // panorama against 1024x768 the ratios are 8 and 1, so 8 is used.
                inSampleSize = heightRatio < widthRatio ? widthRatio : heightRatio;

                // This offers some additional logic in case the image has a strange 
                // aspect ratio. For example, a panorama may have a much larger 
                // width than height. In these cases the total pixels might still
                // end up being too large to fit comfortably in memory, so we should 
                // be more aggressive with sample down the image (=larger inSampleSize).

                float totalPixels = width * height;

                // Anything more than 2x the requested pixels we'll sample down further
                float totalReqPixelsCap = reqWidth * reqHeight * 2;

                // Example where rounding undershoots: a 3000x3000 image for 1024x768 gives ratios
                // 4 and 3, so 4, and 9,000,000/16 = 562,500 is under the cap, leaving 4; the loop
                // only steps when the rounded ratio still leaves more than double the wanted
                // pixels.
                while (totalPixels / (inSampleSize * inSampleSize) > totalReqPixelsCap)
                {
                    inSampleSize++;
                }
            }
            return inSampleSize;
        }
        /// <summary>
        /// Returns a clockwise rotation in degrees, trying EXIF first and falling back to the
        /// MediaStore orientation column. Any EXIF failure, such as a Uri path that is not a
        /// readable file, is swallowed, and a normal orientation also falls through to the query; 0
        /// is returned when neither source gives a value.
        /// </summary>
        private int GetRotation(Android.Net.Uri selectedImage)
        {
            //check exif data first...
            try
            {
                Android.Media.ExifInterface exif = new Android.Media.ExifInterface(selectedImage.Path);
                int orientation = exif.GetAttributeInt(Android.Media.ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

                if (orientation == ((int)Android.Media.Orientation.Rotate90))
                    return 90;
                else if (orientation == ((int)Android.Media.Orientation.Rotate180))
                    return 180;
                else if (orientation == ((int)Android.Media.Orientation.Rotate270))
                    return 270;
            }
            catch
            { }

            //if no exif data exists...check MediaStore for the selected image's orientation...
            int result = 0;

            // Asks the content resolver only for the orientation column of the picked image.
            Android.Database.ICursor mediaCursor = base.Activity.ContentResolver.Query(selectedImage,
                new string[] { MediaStore.Images.Media.InterfaceConsts.Orientation }, null, null, null);

            if (mediaCursor != null && mediaCursor.Count != 0)
            {
                // Only the first row is read; the loop exits after one value.
                while (mediaCursor.MoveToNext())
                {
                    result = mediaCursor.GetInt(0);
                    break;
                }
            }

            if (mediaCursor != null)
                mediaCursor.Close();
            return result;
        }
        /// <summary>
        /// Copies a stored recipe into the views; optional text fields are only written when
        /// non-empty, so empty values leave the field's existing text in place, while Title is
        /// always set.
        /// </summary>
        private void BindRecipeInfo(Recipe r)
        {
            this.Title.Text = r.Title;
            if (!string.IsNullOrEmpty(r.Description))
                this.Description.Text = r.Description;
            if (!string.IsNullOrEmpty(r.Yield))
                this.Yield.Text = r.Yield;
            if (!string.IsNullOrEmpty(r.ActiveTime))
                this.ActiveTime.Text = r.ActiveTime;
            if (!string.IsNullOrEmpty(r.TotalTime))
                this.TotalTime.Text = r.TotalTime;
            // The image button is only touched when there is either a remote URL or a local image
            // to show.
            if (!string.IsNullOrEmpty(r.ImageUrl) || r.ImageModifiedLocally)
            {
                //reset the image before setting it, this solves the issue where
                //when the app is brought to the foreground it starts searching for an image
                //then loads the wrong image sometimes
                //this is a crude solution as it will cause a short delay waiting for the image
                ImageButton.SetImageResource(0); //reset any low memory image icon
                // Clearing the button first keeps a stale image from showing while the correct
                // thumbnail is being fetched.
                ImageButton.Invalidate(); //force redraw


                if (r.ImageModifiedLocally)
                {
                    Drawable img = Drawable.CreateFromPath(ImageDownloader.GetPathToLocalThumbnail(r.Id));
                    Utility.RunOnUIThread(Utility.AppContext, () =>
                    {
                        this.ImageButton.SetImageDrawable(img);
                        this.ImageButton.Invalidate();
                        this.ImageText.Visibility = ViewStates.Gone;
                    });
                }
                else if (!string.IsNullOrEmpty(r.ImageUrl))
                {
                    ImageDownloader.GetRecipeThumb(r.ImageUrl, r.Id, (path, posIndex) =>
                    {
                        Drawable img = Drawable.CreateFromPath(path);
                        Utility.RunOnUIThread(Utility.AppContext, () =>
                        {
                            this.ImageButton.SetImageDrawable(img);
                            this.ImageButton.Invalidate();
                            this.ImageText.Visibility = ViewStates.Gone;
                        });
                    });
                }
            }
            // Relies on SelectedTags having been filled before this call, as OnCreateView does.
            this.Categories.Text = EditTagDialogFragment.CreateTagList(SelectedTags);
            this.Favorite.Checked = r.Favorite;
            if (!string.IsNullOrEmpty(r.Source))
                this.Source.Text = r.Source;
            if (!string.IsNullOrEmpty(r.OriginalUrl))
                this.Url.Text = r.OriginalUrl;
            if (!string.IsNullOrEmpty(r.Note))
                this.Notes.Text = r.Note;
        }
        /// <summary>
        /// Only the tag ids are saved; OnCreateView reads them back under the same key on
        /// recreation.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            int[] tags = EditTagDialogFragment.IntsFromTags(SelectedTags);
            outState.PutIntArray("EditTagDialogFragment:EditedTags", tags);
            base.OnSaveInstanceState(outState);
        }
    }
    /// <summary>
    /// Ingredients tab: the free text is generated from the recipe's ingredients only on first
    /// creation, and the EditText is exposed for the activity to read.
    /// </summary>
    public class EditRecipeIngredientsFragment : Android.Support.V4.App.Fragment
    {
        Recipe _Recipe = null;
        public EditText Ingredients { get; private set; }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Registered before inflation so EditRecipeActivity can reach this fragment's field.
            EditRecipeActivity.Instance.IngredientsFragment = this;

            View v = inflater.Inflate(Resource.Layout.edit_recipe_ingredients, container, false);

            this.Ingredients = v.FindViewById<EditText>(Resource.Id.txtIngredients);

            if (HomeActivity.Instance.SelectedRecipeId > 0)
                _Recipe = RecipeDataContext.Instance.GetRecipeById(HomeActivity.Instance.SelectedRecipeId);

            if (savedInstanceState == null)
            {
                if (_Recipe != null)
                    BindRecipeIngredients(_Recipe);
            }

            return v;
        }
        private void BindRecipeIngredients(Recipe r)
        {
            this.Ingredients.Text = RecipeFreeTextParser.GenerateFreeTextFromIngredients(r);
        }
    }
    /// <summary>
    /// Instructions tab: unlike the ingredients tab, the directions text is regenerated from the
    /// stored recipe on every OnCreateView, restores included.
    /// </summary>
    public class EditRecipeInstructionsFragment : Android.Support.V4.App.Fragment
    {
        Recipe _Recipe = null;
        public EditText Instructions { get; private set; }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            EditRecipeActivity.Instance.InstructionsFragment = this;

            View v = inflater.Inflate(Resource.Layout.edit_recipe_instructions, container, false);

            this.Instructions = v.FindViewById<EditText>(Resource.Id.txtDirections);

            if (HomeActivity.Instance.SelectedRecipeId > 0)
                _Recipe = RecipeDataContext.Instance.GetRecipeById(HomeActivity.Instance.SelectedRecipeId);

            if (_Recipe != null)
                BindRecipeInstructions(_Recipe);

            return v;
        }
        private void BindRecipeInstructions(Recipe r)
        {
            this.Instructions.Text = RecipeFreeTextParser.GenerateFreeTextFromDirections(r);
        }
    }
    #endregion

    #region Shopping List
    /// <summary>
    /// Popup listing all shopping-list aisles followed by unassigned groups; Items holds the
    /// objects in the same order as the menu titles, so a menu item's Order is its index into
    /// Items.
    /// </summary>
    public class AislesPopupMenu : PopupMenu
    {
        public List<Object> Items { get; private set; }
        public AislesPopupMenu(Context ctx, View anchor)
            : base(ctx, anchor)
        {
            List<ShoppingListAisle> aisles = RecipeDataContext.Instance.GetShoppingListAisles();
            List<ShoppingListGroup> groups = RecipeDataContext.Instance.GetUnassignedShoppingListGroups();
            this.Items = new List<Object>();

            foreach (ShoppingListAisle a in aisles)
                this.Items.Add(a);
            foreach (ShoppingListGroup g in groups)
                this.Items.Add(g);

            var titles = aisles.Select(a => a.Title).ToList();
            titles.AddRange(groups.Select(g => g.Title).ToList());

            for (int i = 0; i < titles.Count; i++)
            {
                // Every entry uses item id 0; only the Order argument i identifies the entry when
                // clicked.
                this.Menu.Add(0, 0, i, titles[i]);
            }

            this.MenuItemClick += (sender, e) =>
            {
                if (Selected != null)
                {
                    var item = e.Item;
                    // Example: with two aisles and one group, clicking the third entry has Order 2
                    // and delivers the group; subscribers receive either a ShoppingListAisle or a
                    // ShoppingListGroup and must check the type.
                    Selected(Items[item.Order]);
                }
            };
        }
        public event SelectedHandler Selected;
        public delegate void SelectedHandler(Object item);
    }
    /// <summary>
    /// Dialog for editing one shopping-list item or every item inside a merged entry. Group and
    /// child positions travel in the arguments, so the item is looked up again from
    /// ShoppingFragment.Instance each time the dialog is built.
    /// </summary>
    public class EditQuantityDialogFragment : Android.App.DialogFragment
    {
        public const string KEY_GROUP_POSITION = "EditQuantityDialogFragment:GroupPosition";
        public const string KEY_CHILD_POSITION = "EditQuantityDialogFragment:ChildPosition";

        int _GroupPos = 0;
        int _ChildPos = 0;
        ScrollView _Scroll = null;
        LinearLayout _Container = null;
        EditItemRow _FirstRow = null;

        public ShoppingListItem Item { get; private set; }
        public MergedShoppingListItem MergedItem { get; private set; }
        /// <summary>
        /// Maps each underlying item to its editor row; DoSave walks this map to decide what to
        /// write.
        /// </summary>
        Dictionary<ShoppingListItem, EditItemRow> Fields { get; set; }

        public static EditQuantityDialogFragment NewInstance(int groupPos, int childPos)
        {
            var f = new EditQuantityDialogFragment();
            var bundle = new Bundle();
            bundle.PutInt(EditQuantityDialogFragment.KEY_GROUP_POSITION, groupPos);
            bundle.PutInt(EditQuantityDialogFragment.KEY_CHILD_POSITION, childPos);
            f.Arguments = bundle;

            return f;
        }
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            _GroupPos = Arguments.GetInt(KEY_GROUP_POSITION);
            _ChildPos = Arguments.GetInt(KEY_CHILD_POSITION);

            //New logic sets either Item or MergedItem, depending on what the user selected
            var ob = ShoppingFragment.Instance.GetAdapterItem(_GroupPos, _ChildPos);
            if (ob != null)
            {
                if (ob is ShoppingListItem)
                    Item = (ShoppingListItem)ob;
                else if (ob is MergedShoppingListItem)
                    MergedItem = (MergedShoppingListItem)ob;
            }

            Context ctx = HomeActivity.Instance;
            AlertDialog.Builder aBuilder = new AlertDialog.Builder(ctx);
            aBuilder.SetTitle("Edit Quantity");
            LayoutInflater inflater = (LayoutInflater)ctx.GetSystemService(Context.LayoutInflaterService);
            View view = inflater.Inflate(Resource.Layout.edit_quantity_dialog_layout, null);

            _Scroll = view.FindViewById<ScrollView>(Resource.Id.scrollView);
            _Scroll.VerticalFadingEdgeEnabled = false;

            _Container = new LinearLayout(ctx);
            _Container.Orientation = Orientation.Vertical;
            _Container.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent,
                LinearLayout.LayoutParams.WrapContent);
            _Scroll.AddView(_Container);

            Fields = new Dictionary<ShoppingListItem, EditItemRow>();
            var ingredientsList = new List<ShoppingListItem>();

            // A single item yields one row; a merged entry yields one row per constituent item, in
            // the merged list's order.
            if (Item != null)
                ingredientsList.Add(Item);
            else ingredientsList.AddRange(MergedItem.Items);


            int lineHeight = 0;
            for(int i = 0; i < ingredientsList.Count; i ++)
            {
                var item = ingredientsList[i];
                var row = new EditItemRow(ctx, item, i > 0, ingredientsList.Count > 1);
                // Each row is added with its own calculated height as the layout height.
                lineHeight = row.CalculatedHeight;
                Fields.Add(item, row);
                _Container.AddView(row, new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, lineHeight));
                if (i == 0)
                    _FirstRow = row;
            }

            int totalHeight;
            if (ingredientsList.Count >= 3)
                totalHeight = lineHeight * 3;
            else
                totalHeight = lineHeight * ingredientsList.Count;

            aBuilder.SetView(view);
            // Cancel performs no writes; the dialog closes on its own.
            aBuilder.SetNegativeButton("Cancel", delegate
            {
                return;
            });
            // Save records the analytics event, writes changes, then clears focus from every row
            // field.
            aBuilder.SetPositiveButton("Save", delegate
            {
                Analytics.TrackEvent("shopping_edititem");
                DoSave();
                BeforeHidePopup();
            });

            // Puts the cursor in the first row so the user can type straight away.
            if (_FirstRow != null)
            {
                _FirstRow.Field.RequestFocus();
            }

            return aBuilder.Create();
        }

        /// <summary>
        /// Writes each row back to its item: a row marked deleted flags the item as deleted and
        /// modified locally, and any other row is written only when its trimmed text differs from
        /// ScaledQuantity. Each database update is locked on the shared RecipeDataContext instance
        /// so it is serialized with other code locking the same object.
        /// </summary>
        private void DoSave()
        {
            foreach (ShoppingListItem item in this.Fields.Keys)
            {
                var row = this.Fields[item];

                if (row.IsDeleted)
                {
                    item.DeletedLocally = true;
                    item.ModifiedLocally = true;
                    lock (RecipeDataContext.Instance)
                    {
                        RecipeDataContext.Instance.Update(item);
                    }
                    continue;
                }

                if(item.ScaledQuantity != row.Field.Text.Trim())
                {
                    // The typed text becomes the base Quantity and Multiplier is cleared, so the
                    // stored value is the one the user typed.
                    item.Quantity = row.Field.Text.Trim();
                    item.Multiplier = String.Empty;
                    item.ModifiedLocally = true;
                    lock (RecipeDataContext.Instance)
                    {
                        RecipeDataContext.Instance.Update(item);
                    }
                }
            }

            // The merged entry caches data about its items, which has to be dropped after they
            // change.
            if (MergedItem != null)
                MergedItem.ResetCache(); 
            // the shopping tab ignores ShoppingListItemsModified, so the list is rebuilt here
            TornelioApplication.Instance.RunShoppingDataWorker();
        }
        /// <summary>
        /// Clears focus from every row field before the dialog goes away.
        /// </summary>
        private void BeforeHidePopup()
        {
            foreach (var row in Fields.Values)
                row.Field.ClearFocus();
        }
    }
    #endregion

    /// <summary>
    /// Spinner adapter pairing each label with an icon resource id; the ids are stored as Java
    /// strings and parsed back in BindView. Count follows the labels, so the icon array must hold
    /// at least as many entries as there are strings.
    /// </summary>
    public class NavigationSpinnerAdapter : BaseAdapter
    {
        List<Java.Lang.Object> _spinnerItems;
        List<Java.Lang.Object> _spinnerIcons;
        LayoutInflater _layoutInflater;

        public NavigationSpinnerAdapter(Context context, string[] strings, int[] icons)
        {
            _spinnerItems = new List<Java.Lang.Object>();
            _spinnerIcons = new List<Java.Lang.Object>();

            foreach (string item in strings)
                _spinnerItems.Add(new Java.Lang.String(item));

            foreach (int item in icons)
                _spinnerIcons.Add(new Java.Lang.String(item.ToString()));

            _layoutInflater = LayoutInflater.FromContext(context);
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return _spinnerItems[position];
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            View viewToUse = convertView;
            if (viewToUse == null)
            {
                viewToUse = _layoutInflater.Inflate(Resource.Layout.navigation_spinner_dropdown_item, parent, false);
            }
            BindView(viewToUse, position);
            return viewToUse;
        }
        /// <summary>
        /// Reuses a recycled view only when its Tag marks it as inflated from the closed-spinner
        /// layout, so dropdown rows of a different layout are not reused here; new views get that
        /// tag.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View viewToUse = null;
            if (convertView != null && (int)convertView.Tag == Resource.Layout.navigation_spinner_item)
            {
                viewToUse = convertView;
            }
            if (viewToUse == null)
            {
                viewToUse = _layoutInflater.Inflate(Resource.Layout.navigation_spinner_item, parent, false);
                viewToUse.Tag = Resource.Layout.navigation_spinner_item;
            }
            BindView(viewToUse, position);
            return viewToUse;
        }
        public override int Count
        {
            get
            {
                return _spinnerItems.Count;
            }
        }
        /// <summary>
        /// Fills the label and the icon for one position; shared by the closed and dropdown views.
        /// </summary>
        void BindView(View v, int position)
        {
            TextView textView = v.FindViewById<TextView>(Resource.Id.navigation_spinner_text);
            textView.Text = _spinnerItems[position].ToString();

            ImageView imageView = v.FindViewById<ImageView>(Resource.Id.navigation_spinner_icon);
            int resource = System.Convert.ToInt32(_spinnerIcons[position].ToString());
            imageView.SetImageResource(resource);
        }
    }
    /// <summary>
    /// Spinner that also notifies a second listener on every SetSelection, including when the
    /// position has not changed, which the standard selection listener does not report.
    /// </summary>
    public class NavigationSpinner : Spinner
    {
        Android.Widget.AdapterView.IOnItemSelectedListener listener;
        public NavigationSpinner(Context ctx)
            : base(ctx)
        { }
        public NavigationSpinner(Context ctx, Android.Util.IAttributeSet attr)
            : base(ctx, attr)
        { }
        public void SetOnItemSelectedEvenIfUnchangedListener(Android.Widget.AdapterView.IOnItemSelectedListener listener)
        {
            this.listener = listener;
        }
        public override void SetSelection(int position)
        {
            base.SetSelection(position);      //calls onItemSelected if selection is changed.

            if (listener != null)
            {
                // The extra listener gets null for the parent and view and 0 for the id, so it may
                // rely only on the position.
                listener.OnItemSelected(null, null, position, 0);     //calls, if listener is set and selection is the same.
            }
        }
    }

    /// <summary>
    /// Confirmation shown before the Cook Panel is replaced. Each factory stores one kind of
    /// target, and OnCreateDialog reads all keys with -1 defaults. On Yes it picks a recipe id
    /// above 0 first, then a menu id above 0, and otherwise passes the schedule ids array.
    /// </summary>
    public class ChangeCookingDialogFragment : Android.App.DialogFragment
    {
        public static ChangeCookingDialogFragment NewInstance(int recipeId, string multiplier)
        {
            var f = new ChangeCookingDialogFragment();
            var bundle = new Bundle();
            bundle.PutInt("recipe_id", recipeId);
            bundle.PutString("multiplier", multiplier);
            f.Arguments = bundle;

            return f;
        }

        public static ChangeCookingDialogFragment NewInstance(int menuId)
        {
            var f = new ChangeCookingDialogFragment();
            var bundle = new Bundle();
            bundle.PutInt("menu_id", menuId);
            f.Arguments = bundle;

            return f;
        }

        public static ChangeCookingDialogFragment NewInstance(int[] ids)
        {
            var f = new ChangeCookingDialogFragment();
            var bundle = new Bundle();
            bundle.PutIntArray("schedule_ids", ids);
            f.Arguments = bundle;

            return f;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            int recipeId = this.Arguments.GetInt("recipe_id", -1);
            string multiplier = this.Arguments.GetString("multiplier");
            int menuId = this.Arguments.GetInt("menu_id", -1);
            int[] schedule_ids = this.Arguments.GetIntArray("schedule_ids");

            var alert = new Android.App.AlertDialog.Builder(HomeActivity.Instance);
            alert.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
            alert.SetTitle("Clear Cook Panel?");
            alert.SetMessage("There are active items in the Cook Panel.");
            alert.SetPositiveButton("No", delegate
            {
                return;
            });
            // Yes is wired to the negative button and performs the switch; No, on the positive
            // button, only closes the dialog.
            alert.SetNegativeButton("Yes", delegate
            {
                if (recipeId > 0)
                    HomeActivity.Instance.BackToCookModeNewRecipe(recipeId, multiplier);
                else if (menuId > 0)
                    HomeActivity.Instance.BackToCookModeNewMenu(menuId);
                else
                    HomeActivity.Instance.BackToCookModeNewSchedule(schedule_ids);
            });

            return alert.Create();
        }
    }
}
