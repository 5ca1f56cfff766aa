/*
 * Sizes an image view so its height follows the drawable's aspect ratio at the width offered by
 * the parent, and falls back to normal measuring when there is no drawable or its intrinsic width
 * is not positive.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Tornelio
{
	public class AspectRatioImageView : ImageView
	{
		public AspectRatioImageView(Context ctx) : base(ctx) { }
		public AspectRatioImageView(Context ctx, IAttributeSet attr) : base(ctx, attr) { }
		public AspectRatioImageView(Context ctx, IAttributeSet attr, int defStyle) : base(ctx, attr, defStyle) { }

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			if (Drawable != null)
			{
				var width = MeasureSpec.GetSize(widthMeasureSpec);
				var diw = Drawable.IntrinsicWidth;
				if (diw > 0)
				{
					// Multiplying before dividing keeps integer precision: a 400 px width with a
					// 200x100 drawable gives 400*100/200 = 200 px high.
					var height = width * Drawable.IntrinsicHeight / diw;
					SetMeasuredDimension(width, height);
					return;
				}
			}
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}
	}
}
