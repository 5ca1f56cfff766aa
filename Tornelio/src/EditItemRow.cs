/*
 * Builds a shopping-list row in code. The quantity field sits on the left, the delete button on
 * the right, and the item text between them. For recipe items, the recipe title goes below the
 * text, and a divider can be drawn along the top. Delete only hides the row and sets IsDeleted, so
 * callers read IsDeleted and Field later to act on the item. Text and button sizes depend on
 * whether the device is a phone or a tablet.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;

using Tornelio.Data;

namespace Tornelio
{
	public class EditItemRow : RelativeLayout
	{
		private TextView _Text;
		private TextView _Recipe;
		private Button _Delete;

		/// <summary>
		/// The quantity field's height, 60 dp converted to pixels.
		/// </summary>
		public int CalculatedHeight { get; private set; }
		public ShoppingListItem ShoppingItem { get; set; }

		/// <summary>
		/// Set only by the delete button.
		/// </summary>
		public bool IsDeleted { get; set; }
		public bool ShowDivider { get; set; }
		public bool ShowDelete { get; set; }
		public EditText Field { get; private set; }

		private QuantityInputFilter Filter { get; set; }

		public EditItemRow(Context ctx, ShoppingListItem item, bool showDivider, bool showDelete)
			: base(ctx)
		{
			ShoppingItem = item;
			ShowDivider = showDivider;
			ShowDelete = showDelete;
			CalculatedHeight = this.PixelsFromDP(60);

			Filter = new QuantityInputFilter();

			Field = new EditText(this.Context);
			// The fixed ids 1 to 4 let the RelativeLayout rules refer to sibling views, so they
			// must stay distinct within the row.
			Field.Id = 1;
			Field.InputType = Android.Text.InputTypes.TextFlagNoSuggestions;
			Field.Gravity = GravityFlags.Center;
			Field.SetBackgroundColor(Color.Black);
			if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
			{
				Field.TextSize = 20.0f;
			}
			// The text is assigned before the filter is attached, so the starting quantity is not
			// checked by it; the cursor is then moved to the end.
			Field.Text = item.ScaledQuantity;
			Field.SetFilters(new Android.Text.IInputFilter[] { Filter });
			Field.SetSelection(Field.Text.Length);
			// 70 dp wide, with a 10 dp right margin, pinned to the left edge.
			var param = new RelativeLayout.LayoutParams(this.PixelsFromDP(70), CalculatedHeight);
			param.RightMargin = this.PixelsFromDP(10);
			param.AddRule(LayoutRules.AlignParentLeft);
			this.AddView(Field, param);

			_Delete = new Button(this.Context);
			_Delete.Id = 2;
			_Delete.SetText("DELETE", TextView.BufferType.Normal);
			_Delete.SetTextColor(Color.Argb(255, 26, 182, 234));
			if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Phone)
			{
				_Delete.SetTextSize(Android.Util.ComplexUnitType.Sp, 10.0f);
			}
			else if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
			{
				_Delete.SetTextSize(Android.Util.ComplexUnitType.Sp, 13.0f);
			}
			_Delete.SetBackgroundColor(Color.Transparent);
			_Delete.Gravity = GravityFlags.CenterVertical;
			// Only hides the row and sets the flag; the shopping item itself is not changed here.
			_Delete.Click += (a, b) =>
			{
				this.Visibility = ViewStates.Gone;
				IsDeleted = true;
			};
			if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Phone)
			{
				// When ShowDelete is false the button is 0 wide, so the item text runs to the
				// right edge.
				param = new RelativeLayout.LayoutParams(ShowDelete ? this.PixelsFromDP(60) : 0, LayoutParams.FillParent);
				param.AddRule(LayoutRules.AlignParentRight);
			}
			else if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
			{
				param = new RelativeLayout.LayoutParams(ShowDelete ? this.PixelsFromDP(65) : 0, LayoutParams.FillParent);
				param.AddRule(LayoutRules.AlignParentRight);
			}
			this.AddView(_Delete, param);

			_Text = new TextView(this.Context);
			_Text.Id = 3;
			// A RecipeClientId of -1 means no recipe. Such items get two lines at full height,
			// while recipe items get one wrapped line to leave room for the title below.
			_Text.SetMaxLines(item.RecipeClientId != -1 ? 1 : 2);
			_Text.SetTextColor(Color.White);
			if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Phone)
			{
				_Text.SetTextSize(Android.Util.ComplexUnitType.Sp, 15.0f);
			}
			else if (TornelioApplication.DeviceIdiom == InterfaceIdiom.Tablet)
			{
				_Text.SetTextSize(Android.Util.ComplexUnitType.Sp, 18.0f);
			}
			_Text.Gravity = GravityFlags.CenterVertical;
			_Text.Text = item.Text;
			param = new RelativeLayout.LayoutParams(LayoutParams.FillParent, item.RecipeClientId != -1 ? LayoutParams.WrapContent : LayoutParams.FillParent);
			param.AddRule(LayoutRules.RightOf, Field.Id);
			param.AddRule(LayoutRules.LeftOf, _Delete.Id);
			this.AddView(_Text, param);

			if (item.RecipeClientId != -1)
			{
				_Recipe = new TextView(this.Context);
				_Recipe.Id = 4;
				_Recipe.SetMaxLines(1);
				_Recipe.SetTextColor(Color.Argb(255, 151, 151, 151));
				_Recipe.SetTypeface(Typeface.Serif, Android.Graphics.TypefaceStyle.Italic);
				_Recipe.Text = RecipeDataContext.Instance.GetRecipeById(item.RecipeClientId).Title;
				param = new RelativeLayout.LayoutParams(LayoutParams.FillParent, LayoutParams.WrapContent);
				param.AddRule(LayoutRules.RightOf, Field.Id);
				param.AddRule(LayoutRules.LeftOf, _Delete.Id);
				param.AddRule(LayoutRules.Below, _Text.Id);
				this.AddView(_Recipe, param);
			}

			if (ShowDivider)
			{
				var divider = new View(this.Context);
				divider.SetBackgroundResource(Resource.Drawable.divider_vertical);
				// One pixel high, spanning the top of the row.
				param = new RelativeLayout.LayoutParams(LayoutParams.FillParent, 1);
				param.AddRule(LayoutRules.AlignParentTop);
				this.AddView(divider, param);
			}
		}
	}
}
