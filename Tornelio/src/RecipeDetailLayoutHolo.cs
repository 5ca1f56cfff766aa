/*
 * Fills an inflated recipe detail layout from one Recipe: thumbnail, source, title, description,
 * metadata rows, ingredient and direction tables, and note. The constructor stores the recipe and
 * multiplier and runs Bind once. Bind looks up each view by id, tolerates several optional views
 * the layout may lack, and hides every section whose data is empty. Only the yield and the
 * ingredient quantities depend on the multiplier, so RefreshMultiplier redraws just those two.
 * Scaled values are drawn in a dark red. Outside CookModeActivity, the root's bottom padding grows
 * while the app is in cook mode.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Graphics.Drawables;
using Android.Graphics;
using Tornelio.Shared;
using Tornelio.Data;

namespace Tornelio
{
	public class RecipeDetailLayoutHolo
	{
		private Context _Context;
		private ImageView _Thumbnail;
		private TextView _Title;
		private TextView _Description;
		private View _MetadataContainer;
		private TextView _Yield;
		private View _YieldContainer;
		private TextView _ActiveTime;
		private View _ActiveTimeContainer;
		private TextView _TotalTime;
		private View _TotalTimeContainer;
		private TextView _Source;
		private View _SourceContainer;
		private TextView _Tags;
		private View _TagsContainer;
		private View _Ingredients;
		private TableLayout _IngredientTable;
		private View _Directions;
		private TableLayout _DirectionTable;
		private TextView _NoteText;
		private View _NoteContainer;
		/// <summary>
		/// Header text size in sp. Bind sets it per device model, and CreateIngredients reuses it
		/// when the multiplier is refreshed.
		/// </summary>
		private float groupSize;
		private float textSize;
		private View _View;
		private LinearLayout _RootLayout;
		/// <summary>
		/// Bottom padding the root had before any cook-mode adjustment, read back from the root
		/// view's Tag.
		/// </summary>
		private int _DefaultPaddingBottom;
		private bool _IsInCookModeActivity;

		private Recipe Recipe { get; set; }
		private string Multiplier { get; set; }
		/// <summary>
		/// A null, empty or "1" multiplier counts as unscaled. The test is textual, so "2", and
		/// even "1.0", count as scaled.
		/// </summary>
		private bool IsScaled {
			get { return (string.IsNullOrEmpty(Multiplier) ? false : Multiplier != "1"); }
		}

		private Android.Graphics.Color _ScaledColor = Android.Graphics.Color.Rgb(0x99, 0x0, 0x0);

		public RecipeDetailLayoutHolo(Android.App.Activity activity, View view, Recipe rec, string multiplier)
		{
			_Context = activity;
			Recipe = rec;
			Multiplier = multiplier;
			// Inside CookModeActivity the root padding is never adjusted.
			_IsInCookModeActivity = activity is CookModeActivity;
			Bind(view);
		}

		/// <summary>
		/// Needs Bind to have run, since it uses _View and _IngredientTable set there. The yield is
		/// redrawn only when the layout has yield views and the recipe has a yield.
		/// </summary>
		public void RefreshMultiplier(string multiplier)
		{
			Multiplier = multiplier;

			if (_Yield != null && _YieldContainer != null && !string.IsNullOrEmpty(Recipe.Yield))
			{
				RefreshYield();
			}
			// CreateIngredients clears the table first, so the rows are replaced rather than
			// appended.
			if (Recipe.IngredientGroups.Count > 0)
			{
				_IngredientTable.Invalidate();
				CreateIngredients(_View);
			}
		}

		/// <summary>
		/// Detaches the bitmap from the ImageView before recycling it, so the view never draws a
		/// recycled bitmap. Does nothing when the drawable is not a BitmapDrawable.
		/// </summary>
		public void DisposeThumb()
		{
			if (_Thumbnail.Drawable is BitmapDrawable)
			{
				var drawable = (BitmapDrawable)_Thumbnail.Drawable;
				
				_Thumbnail.SetImageDrawable(null);
				drawable.Bitmap.Recycle();
				
				drawable.Dispose();
			}
		}

		public void AdjustBottomPadding()
		{
			if (_IsInCookModeActivity) { return; }

			// The extra 45 is passed to SetPadding as raw pixels. The value is based on the saved
			// default, so repeated calls do not stack. For example, a default of 20 gives 65 in
			// cook mode and 20 otherwise.
			var padding = TornelioApplication.Instance.IsInCookMode ? _DefaultPaddingBottom + 45 : _DefaultPaddingBottom;
			_RootLayout.SetPadding(_RootLayout.PaddingLeft, _RootLayout.PaddingTop, _RootLayout.PaddingRight, padding);
		}

		private void Bind(View view)
		{
			_View = view;

			_Thumbnail = view.FindViewById<ImageView>(Resource.Id.rd_thumbnail);
			if (_Thumbnail != null)
			{
				// The thumbnail shows when there is an image URL or a locally modified image, and
				// the local image takes priority.
				if (!string.IsNullOrEmpty(Recipe.ImageUrl) || Recipe.ImageModifiedLocally)
				{
					_Thumbnail.Visibility = ViewStates.Visible;
					// Clears the previous image so an old thumbnail is not shown while the new one
					// loads.
					_Thumbnail.SetImageResource(0);
					_Thumbnail.Invalidate();

					if (Recipe.ImageModifiedLocally)
					{
						var img = Drawable.CreateFromPath(ImageDownloader.GetPathToLocalThumbnail(Recipe.Id));
						
						Utility.RunOnUIThread(Utility.AppContext, delegate
						{
							_Thumbnail.SetImageDrawable(img);
							_Thumbnail.Invalidate();
						});
					}
					else if (!string.IsNullOrEmpty(Recipe.ImageUrl))
					{
						var imgUrl = Recipe.ImageUrl;
						var dipDivisor = 1.0f;
						// With dipDivisor at 1, the condition picks the "phonelg" preset, and the
						// URL read above is replaced by that preset's address.
						imgUrl = Recipe.GetAlternateImagePreset(dipDivisor < 1 ? "phonesm" : "phonelg");
						// The callback gets a file path; the drawable is built from it, then set
						// through RunOnUIThread.
						ImageDownloader.GetRecipeThumb(imgUrl, Recipe.Id, delegate(string path, int posIndex)
						{
							var img = Drawable.CreateFromPath(path);
							
							Utility.RunOnUIThread(Utility.AppContext, delegate
							{
								_Thumbnail.SetImageDrawable(img);
								_Thumbnail.Invalidate();
							});
						});
					}
				}
				else
				{
					_Thumbnail.Visibility = ViewStates.Gone;
				}
			}
			
			_Source = view.FindViewById<TextView>(Resource.Id.rd_sourcetext);
			_SourceContainer = view.FindViewById<View>(Resource.Id.rd_sourcecontainer);
			if (_Source != null)
			{
				if (!string.IsNullOrEmpty(Recipe.Source))
				{
					_Source.Text = Recipe.Source.ToUpper();
					
					// When the layout has a container, it is shown or hidden; otherwise the text
					// view itself is.
					if (_SourceContainer != null)
					{
						_SourceContainer.Visibility = ViewStates.Visible;
					}
					else
					{
						_Source.Visibility = ViewStates.Visible;
					}
				}
				else
				{
					if (_SourceContainer != null)
					{
						_SourceContainer.Visibility = ViewStates.Gone;
					}
					else
					{
						_Source.Visibility = ViewStates.Gone;
					}
				}
			}

			_Title = view.FindViewById<TextView>(Resource.Id.rd_title);
			_Title.Text = Recipe.Title;
			
			_Description = view.FindViewById<TextView>(Resource.Id.rd_description);
			if (_Description != null)
			{
				if (!string.IsNullOrEmpty(Recipe.Description))
				{
					_Description.Text = Recipe.Description;
					_Description.Visibility = ViewStates.Visible;
				}
				else
				{
					_Description.Visibility = ViewStates.Gone;
				}
			}

			_MetadataContainer = view.FindViewById<View>(Resource.Id.rd_metadatacontainer);
			// The section shows when HasMetadata is set or any tags exist. Each row inside still
			// hides itself when its own value is empty.
			if (Recipe.HasMetadata || Recipe.Tags.Count > 0)
			{
				_MetadataContainer.Visibility = ViewStates.Visible;

				_Yield = view.FindViewById<TextView>(Resource.Id.rd_yield);
				_YieldContainer = view.FindViewById<View>(Resource.Id.rd_yieldcontainer);

				if (_Yield != null && _YieldContainer != null)
				{
					if (!string.IsNullOrEmpty(Recipe.Yield))
					{
						RefreshYield();
						_YieldContainer.Visibility = ViewStates.Visible;
					}
					else
					{
						_YieldContainer.Visibility = ViewStates.Gone;
					}
				}

				_ActiveTime = view.FindViewById<TextView>(Resource.Id.rd_activetime);
				_ActiveTimeContainer = view.FindViewById<View>(Resource.Id.rd_activetimecontainer);

				if (_ActiveTime != null && _ActiveTimeContainer != null)
				{
					if (!string.IsNullOrEmpty(Recipe.ActiveTime))
					{
						_ActiveTime.Text = Recipe.ActiveTime;
						_ActiveTimeContainer.Visibility = ViewStates.Visible;
					}
					else
					{
						_ActiveTimeContainer.Visibility = ViewStates.Gone;
					}
				}

				_TotalTime = view.FindViewById<TextView>(Resource.Id.rd_totaltime);
				_TotalTimeContainer = view.FindViewById<View>(Resource.Id.rd_totaltimecontainer);
				
				if (_TotalTime != null && _TotalTimeContainer != null)
				{
					if (!string.IsNullOrEmpty(Recipe.TotalTime))
					{
						_TotalTime.Text = Recipe.TotalTime;
						_TotalTimeContainer.Visibility = ViewStates.Visible;
					}
					else
					{
						_TotalTimeContainer.Visibility = ViewStates.Gone;
					}
				}
				
				_Tags = view.FindViewById<TextView>(Resource.Id.rd_tags);
				_TagsContainer = view.FindViewById<View>(Resource.Id.rd_tagscontainer);

				if (_Tags != null && _TagsContainer != null)
				{
					if (Recipe.Tags.Count > 0)
					{
						var sb = new StringBuilder();
						var i = 0;
						// Tags are trimmed, lower-cased and joined with " • ". For example, " Easy
						// " and "Vegan" give "easy • vegan".
						foreach (var itemTag in Recipe.Tags)
						{
							if (i > 0) { sb.Append(" • "); }
							sb.Append(itemTag.Tag.Text.Trim().ToLower());
							i += 1;
						}
						_Tags.Text = sb.ToString();
						_TagsContainer.Visibility = ViewStates.Visible;
					}
					else
					{
						_TagsContainer.Visibility = ViewStates.Gone;
					}
				}
			}
			else if (_MetadataContainer != null)
			{
				_MetadataContainer.Visibility = ViewStates.Gone;
			}

			// Phone defaults; tablets use 15/18 and the other listed device models use 15/17.
			groupSize = 13f;
			textSize = 15f;

			if (TornelioApplication.DeviceModel == DeviceModel.AndroidTablet)
			{
				groupSize = 15f;
				textSize = 18f;
			}
			else if (TornelioApplication.DeviceModel == DeviceModel.AmazonKindleFire || TornelioApplication.DeviceModel == DeviceModel.NookColor || TornelioApplication.DeviceModel == DeviceModel.NookColor2)
			{
				groupSize = 15f;
				textSize = 17f;
			}

			_Ingredients = view.FindViewById<View>(Resource.Id.rd_ingredientscontainer);
			if (Recipe.IngredientGroups.Count > 0)
			{
				_IngredientTable = view.FindViewById<TableLayout>(Resource.Id.rd_ingredienttable);
				// Column 1 holds the text, so letting it shrink makes long lines wrap instead of
				// widening the table.
				_IngredientTable.SetColumnShrinkable(1, true);

				CreateIngredients(view);
				
				_Ingredients.Visibility = ViewStates.Visible;
			}
			else
			{
				_Ingredients.Visibility = ViewStates.Gone;
			}

			_Directions = view.FindViewById<View>(Resource.Id.rd_directionscontainer);
			if (Recipe.DirectionGroups.Count > 0)
			{
				_DirectionTable = view.FindViewById<TableLayout>(Resource.Id.rd_directiontable);
				_DirectionTable.SetColumnShrinkable(1, true);

				// Starts from an empty table, so only the rows built below are shown.
				_DirectionTable.RemoveAllViews();
				foreach (var directionGroup in Recipe.DirectionGroups)
				{
					if (!string.IsNullOrEmpty(directionGroup.Title))
					{
						var headerRow = new TableRow(_Context);
						var headerTextView = new TextView(_Context);

						headerTextView.SetTextColor(Color.Black);
						headerTextView.SetText(directionGroup.Title, TextView.BufferType.Normal);
						headerTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, groupSize);
						
						var headerParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
						// Span 2 lets the header cover both the number column and the text column.
						headerParams.Span = 2;

						headerRow.AddView(headerTextView, headerParams);
						_DirectionTable.AddView(headerRow);
					}

					// Numbering restarts at 1 in each group, and a 1 dp divider goes before every
					// step except a group's first.
					var directionCount = 1;
					foreach (var direction in directionGroup.Directions)
					{
						if (directionCount > 1)
						{
							var dividerRow = new TableRow(_Context);
							var divider = new View(_Context);
							
							divider.SetBackgroundColor(Color.Argb(255, 234, 234, 234));

							var dividerParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, Extensions.PixelsFromDP(_Context, 1));
							dividerParams.SetMargins(0, Extensions.PixelsFromDP(_Context, 5), 0, Extensions.PixelsFromDP(_Context, 8));
							dividerParams.Span = 2;

							dividerRow.AddView(divider, dividerParams);
							_DirectionTable.AddView(dividerRow);
						}
						var directionRow = new TableRow(_Context);

						var numberTextView = new TextView(_Context);
						numberTextView.SetTextColor(Color.Black);
						numberTextView.Gravity = GravityFlags.Right;
						numberTextView.SetPadding(0, 0, Extensions.PixelsFromDP(_Context, 10), 0);
						numberTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
						// The step number is shown bold with a trailing period, such as "3.".
						numberTextView.SetText(Android.Text.Html.FromHtml(string.Format("<b>{0}.</b>", directionCount)), TextView.BufferType.Normal);
						directionRow.AddView(numberTextView);

						var directionTextView = new TextView(_Context);
						directionTextView.SetTextColor(Color.Black);
						directionTextView.SetText(direction.Text, TextView.BufferType.Normal);
						directionTextView.SetPadding(0, 0, 0, Extensions.PixelsFromDP(_Context, 10));
						directionTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
						directionRow.AddView(directionTextView, new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));

						_DirectionTable.AddView(directionRow);

						directionCount += 1;
					}
				}

				_Directions.Visibility = ViewStates.Visible;
			}
			else
			{
				_Directions.Visibility = ViewStates.Gone;
			}

			_NoteContainer = view.FindViewById<View>(Resource.Id.rd_notecontainer);
			if (!string.IsNullOrEmpty(Recipe.Note))
			{	
				_NoteText = view.FindViewById<TextView>(Resource.Id.rd_note);
				_NoteText.Text = Recipe.Note;
				_NoteText.Visibility = ViewStates.Visible;
				_NoteContainer.Visibility = ViewStates.Visible;
			}
			else
			{
				_NoteContainer.Visibility = ViewStates.Gone;
			}

			// Only a holder outside cook mode's own activity reads the root padding or changes it.
			if (!_IsInCookModeActivity)
			{			
				_RootLayout = view.FindViewById<LinearLayout>(Resource.Id.rd_root);
				// the view keeps its padding from before the cook mode's, for a later bind on it
				if (_RootLayout.Tag == null) { _RootLayout.Tag = _RootLayout.PaddingBottom; }
				// The first bind on the root stores its padding in Tag, and later binds on the
				// same view read it back, so an already-adjusted padding is never taken as the
				// default.
				_DefaultPaddingBottom = (int)_RootLayout.Tag;
				AdjustBottomPadding();
			}
		}

		private void CreateIngredients(View view)
		{
			// Clearing first lets the method be called again from RefreshMultiplier without
			// duplicate rows.
			_IngredientTable.RemoveAllViews();
			foreach (var ingredientGroup in Recipe.IngredientGroups)
			{
				if (!string.IsNullOrEmpty(ingredientGroup.Title))
				{
					var headerRow = new TableRow(_Context);
					var headerTextView = new TextView(_Context);

					headerTextView.SetTextColor(Color.Black);
					headerTextView.SetText(ingredientGroup.Title, TextView.BufferType.Normal);
					headerTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, groupSize);
					
					var lpView = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
					lpView.Span = 2;
					
					headerRow.AddView(headerTextView, lpView);
					
					_IngredientTable.AddView(headerRow);
				}
				foreach (var ingredient in ingredientGroup.Ingredients)
				{
					var ingredientRow = new TableRow(_Context);

					var quantityTextView = new TextView(_Context);
					// Every quantity of a scaled recipe is colored, including empty ones that
					// ScaleQuantity fills in.
					if (IsScaled)
					{
						quantityTextView.SetTextColor(_ScaledColor);
					}
					else
					{
						quantityTextView.SetTextColor(Color.Black);
					}
					quantityTextView.Gravity = GravityFlags.Right;
					quantityTextView.SetPadding(0, 0, Extensions.PixelsFromDP(_Context, 10), 0);
					quantityTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
					// Scaling uses the trimmed quantity; unscaled rows show the stored text
					// unchanged.
					var displayQuantity = IsScaled ? ScaleQuantity(ingredient.Quantity.Trim()) : ingredient.Quantity;
					quantityTextView.SetText(Android.Text.Html.FromHtml(string.Format("<b>{0}</b>", displayQuantity)), TextView.BufferType.Normal);
					ingredientRow.AddView(quantityTextView);

					var ingredientTextView = new TextView(_Context);
					ingredientTextView.SetTextColor(Color.Black);
					ingredientTextView.SetText(ingredient.Text, TextView.BufferType.Normal);
					ingredientTextView.SetPadding(0, 0, 0, Extensions.PixelsFromDP(_Context, 5));
					ingredientTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, textSize);
					ingredientRow.AddView(ingredientTextView, new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));

					_IngredientTable.AddView(ingredientRow);
				}
			}
		}

		private void RefreshYield()
		{
			if (IsScaled)
			{
				// The multiplier text is parsed as a Quantity and passed to
				// YieldAnalyzer.ScaleYield, then the result is drawn in the scaled color.
				_Yield.Text = YieldAnalyzer.ScaleYield(Recipe.Yield, Quantity.Parse(Multiplier));
				_Yield.SetTextColor(_ScaledColor);
			}
			else
			{
				_Yield.Text = Recipe.Yield;
				_Yield.SetTextColor(Color.Black);
			}
		}

		/// <summary>
		/// A non-empty quantity is parsed and, when a multiplier is set, multiplied by it; the
		/// product is returned as Quantity's text. Without a multiplier the parsed quantity itself
		/// is returned. An empty quantity returns the multiplier when scaled, so with "2" it shows
		/// "2", and returns empty text when unscaled.
		/// </summary>
		private string ScaleQuantity(string quantity)
		{
			string display = quantity;

			if (!string.IsNullOrEmpty(display))
			{
				var originalQty = Quantity.Parse(display);
			
				if (!string.IsNullOrEmpty(Multiplier))
				{
					var multiplier = Quantity.Parse(Multiplier);
					return (multiplier * originalQty).ToString();
				}
				else
				{
					return originalQty;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(display) && IsScaled)
				{
					return Multiplier;
				}
				else
				{
					return string.Empty;
				}
			}
		}
	}
}
