/*
 * Edits an existing recipe, or creates a new one, across three paged tabs: info, ingredients and
 * instructions. Their contents are read through the public fragment fields. OnCreate loads the
 * recipe selected in HomeActivity, wires the pager and tab indicator, and hooks up Save and
 * Cancel. Save writes fields, images, tags and parsed free text to the database on a background
 * task, then finishes the activity on the UI thread. Before leaving, the activity sets the
 * application's BlockResumeSync and SwitchFromActivity. OnPause and OnResume use a static flag so
 * that SwitchFromActivity is not cleared on a resume caused by a configuration change.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Android.OS;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using SQLite;
using Android.Support.V4.App;
using Android.Support.V4.View;

using Tornelio.Data;
using Tornelio.Shared;

using Microsoft.AppCenter.Analytics;

namespace Tornelio
{
	[Activity(Label="Edit Recipe"
		, WindowSoftInputMode=SoftInput.StateHidden | SoftInput.AdjustResize
		, Theme="@style/Theme.PageIndicatorDefaults"
	)]
	[IntentFilter(new[] { "android.intent.action.SEARCH" }, Categories = new[] { Intent.CategoryDefault })]
	[MetaData("android.app.searchable", Resource="@xml/searchable")]
	[MetaData("android.app.default_searchable", Value="tornelio.SearchActivity")]
	public class EditRecipeActivity : FragmentActivity
	{
		private EditRecipeAdaptor _Adapter;
		private ViewPager _Pager;
		private PageIndicator _Indicator;

		private Button _Save;
		private Button _Cancel;
		private ProgressDialog _SaveProgress;

		public EditRecipeInfoFragment InfoFragment;
		public EditRecipeIngredientsFragment IngredientsFragment;
		public EditRecipeInstructionsFragment InstructionsFragment;

		public static string[] TAB_NAMES = { "Info", "Ingredients", "Instructions" };

		// Set just before Finish on save or cancel, and reset in OnPause once the pause is not a
		// configuration change.
		private bool _ReturningToHomeActivity = false;
		// Static so the value survives the activity being recreated, carrying the
		// paused-for-configuration-change state into the next instance's OnResume.
		private static bool _ChangedConfigurationOnPause = false;

		public static EditRecipeActivity Instance { get; private set; }

		private Recipe Recipe { get; set; }

		public TornelioApplication PepperApp
		{
			get
			{
				return (TornelioApplication)Application;
			}
		}


		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			RequestWindowFeature(WindowFeatures.NoTitle);

			Instance = this;

			SetContentView(Resource.Layout.recipe_edit);
			// An id of zero or less means no recipe was selected, so Recipe stays null and Save
			// creates a new record.
			if (HomeActivity.Instance.SelectedRecipeId > 0)
			{
				Recipe = RecipeDataContext.Instance.GetRecipeById(HomeActivity.Instance.SelectedRecipeId);
			}

			// The keyboard opens only on a fresh launch for a new recipe; a restored state or an
			// existing recipe keeps the StateHidden default.
			if (bundle == null && Recipe == null)
			{
				Window.SetSoftInputMode(SoftInput.StateVisible);
			}

			_Adapter = new EditRecipeAdaptor(this.SupportFragmentManager);
			_Pager = FindViewById<ViewPager>(Resource.Id.pager);
			_Pager.Adapter = _Adapter;

			_Indicator = FindViewById<TabPageIndicator>(Resource.Id.title_indicator);
			_Indicator.SetViewPager(_Pager);

			_Save = FindViewById<Button>(Resource.Id.save_button);
			_Save.Click += (a, b) =>
			{
				if (InfoFragment != null)
				{
					var titleValue = InfoFragment.Title.Text.Trim();
					// A title that is empty after trimming makes Save do nothing: no progress
					// dialog and no database write.
					if (!string.IsNullOrEmpty(titleValue))
					{
						Utility.Log("Starting save");
						_SaveProgress = new ProgressDialog(this);
						_SaveProgress.SetProgressStyle(ProgressDialogStyle.Spinner);
						_SaveProgress.SetMessage("Saving Recipe...");
						// Non-cancelable so the user cannot act on the screen while the background
						// task still reads the fragments' fields.
						_SaveProgress.SetCancelable(false);
						_SaveProgress.Show();

						Task.Factory.StartNew(() =>
						{
							try
							{
								Recipe recipe = null;
								// The existing recipe is reloaded by Id so the fields are written
								// onto the current database row rather than the copy loaded in
								// OnCreate.
								if (Recipe != null)
								{
									recipe = RecipeDataContext.Instance.GetRecipeById(Recipe.Id);
								}
								else
								{
									//created new one
									recipe = new Recipe();
									// A new recipe is inserted first so that the later Update
									// calls, tag rows and image paths refer to the inserted
									// record.
									recipe.RemoteId = -1;
									recipe.Created = DateTime.Now.ToUniversalTime();

									lock (RecipeDataContext.Instance)
									{
										RecipeDataContext.Instance.Insert(recipe);
									}
								}

								if (recipe.Title != titleValue)
								{
									recipe.NormalizedTitle = Utility.NormalizeForDevice(titleValue);
									// Flags titles whose normalized form does not start with an
									// ASCII letter; for example "1-Pot Chili" gives true and
									// "Apple Pie" gives false.
									recipe.FirstCharNonAlphabetical = Regex.IsMatch(recipe.NormalizedTitle, @"\A[^a-zA-Z]");
									recipe.Title = titleValue;
								}
								recipe.Description = InfoFragment.Description.Text.Trim();
								recipe.Yield = InfoFragment.Yield.Text;
								recipe.ActiveTime = InfoFragment.ActiveTime.Text;
								recipe.TotalTime = InfoFragment.TotalTime.Text;
								recipe.OriginalUrl = InfoFragment.Url.Text;
								recipe.Source = InfoFragment.Source.Text;
								recipe.Favorite = InfoFragment.Favorite.Checked;
								recipe.Note = InfoFragment.Notes.Text;
								// Both bitmaps are written as JPEG at quality 90, then recycled,
								// disposed and cleared. Each write has its own empty catch, so a
								// failed image save does not stop the recipe save.
								if (InfoFragment.NewLocalImageBitmap != null)
								{
									//new images, processed in background
									Utility.Log("Has new image for saving");
									recipe.ImageModifiedLocally = true;

									//thumbnail
									var thumbPath = ImageDownloader.SaveLocalThumbnailPath(recipe.Id, recipe.ImageUrl);
									try
									{
										using (var fs = File.Create(thumbPath))
										{
											InfoFragment.NewLocalThumbnailBitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, fs);
											fs.Close();
										}
										if (!InfoFragment.NewLocalThumbnailBitmap.IsRecycled)
										{
											InfoFragment.NewLocalThumbnailBitmap.Recycle();
										}
										InfoFragment.NewLocalThumbnailBitmap.Dispose();
										InfoFragment.NewLocalThumbnailBitmap = null;
									}
									catch
									{
									}

									//source image
									var imagePath = ImageDownloader.SaveLocalImagePath(recipe.Id, recipe.ImageUrl);
									try
									{
										using (var fs = File.Create(imagePath))
										{
											InfoFragment.NewLocalImageBitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, fs);
											fs.Close();
										}
										if (!InfoFragment.NewLocalImageBitmap.IsRecycled)
										{
											InfoFragment.NewLocalImageBitmap.Recycle();
										}
										InfoFragment.NewLocalImageBitmap.Dispose();
										InfoFragment.NewLocalImageBitmap = null;
									}
									catch
									{
									}

									Utility.Log("Completed image saving");
								}
								recipe.LastModified = DateTime.Now.ToUniversalTime();
								recipe.ModifiedLocally = true;

								// The recipe row and its tag references are updated under the same
								// lock on the shared data context that guards the insert.
								lock (RecipeDataContext.Instance)
								{
									RecipeDataContext.Instance.Update(recipe);
									//update tags reference table
									RecipeDataContext.Instance.UpdateRecipeTags(recipe, InfoFragment.SelectedTags);
								}

								// Empty ingredient or instruction text leaves the recipe's
								// existing entries untouched instead of clearing them.
								if (IngredientsFragment != null && !string.IsNullOrEmpty(IngredientsFragment.Ingredients.Text))
								{
									RecipeFreeTextParser.FillRecipeIngredientsFromFreeText(recipe, IngredientsFragment.Ingredients.Text);
								}
								if (InstructionsFragment != null && !string.IsNullOrEmpty(InstructionsFragment.Instructions.Text))
								{
									RecipeFreeTextParser.FillRecipeDirectionsFromFreeText(recipe, InstructionsFragment.Instructions.Text);
								}

								// A second Update saves whatever the free-text parsers set on the
								// recipe.
								lock (RecipeDataContext.Instance)
								{
									RecipeDataContext.Instance.Update(recipe);
								}
							}
							catch (Exception ex)
							{
								Utility.Log("Error saving recipe: " + ex.Message);
								Utility.Log(ex.StackTrace);
								// On failure the progress dialog is dismissed but the activity
								// stays open, so the user's edits remain on screen.
								Utility.RunOnUIThread(this, () => _SaveProgress.Dismiss());
								return;
							}

							Utility.Log("Saved to DB");

							//switch immediatley
							Utility.RunOnUIThread(this, () =>
							{
								_SaveProgress.Dismiss();

								// Set before Finish so that the activity returned to can see the
								// resume-sync block and which activity it came from.
								PepperApp.BlockResumeSync = true;
								PepperApp.SwitchFromActivity = this.Class.Name;
								_ReturningToHomeActivity = true;

								Utility.Log("Finishing save");

								this.Finish();
							});
						});
					}
				}
			};

			_Cancel = FindViewById<Button>(Resource.Id.cancel_button);
			// Cancel does the same hand-off as a successful save but writes nothing to the
			// database.
			_Cancel.Click += (a, b) =>
			{
				PepperApp.BlockResumeSync = true;
				_ReturningToHomeActivity = true;
				PepperApp.SwitchFromActivity = this.Class.Name;
				this.Finish();
			};
		}

		#region overrides

		public override void OnBackPressed()
		{
			// Back also blocks the resume sync but, unlike Save and Cancel, does not set
			// SwitchFromActivity.
			TornelioApplication.Instance.BlockResumeSync = true;
			base.OnBackPressed();
		}

		protected override void OnPause()
		{
			if (!IsChangingConfigurations && _ReturningToHomeActivity)
			{
				_ReturningToHomeActivity = false;
			}

			// Records whether this pause is part of a configuration change; OnResume reads it and
			// then resets it.
			_ChangedConfigurationOnPause = IsChangingConfigurations;

			base.OnPause();
		}

		protected override void OnResume()
		{
			// SwitchFromActivity is cleared only when this resume does not follow a configuration
			// change, and only if it holds a value.
			if (!_ChangedConfigurationOnPause && PepperApp.SwitchFromActivity != string.Empty)
			{
				PepperApp.SwitchFromActivity = string.Empty;
			}
			_ChangedConfigurationOnPause = false;

			base.OnResume();
		}

		#endregion
	}
}
