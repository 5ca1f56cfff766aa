/*
 * Three overloads convert density-independent pixels to physical pixels, rounding to the nearest
 * whole pixel.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Util;

namespace Tornelio
{
	public static class Extensions
	{
		public static int PixelsFromDP(this View ctx, int dp)
		{
			// For example, density 2.625 with 60 dp gives 157.5; adding 0.5 gives 158.0, which
			// truncates to 158.
			return (int)((ctx.Resources.DisplayMetrics.Density * dp) + 0.5f);
		}

		public static int PixelsFromDP(this Context ctx, int dp)
		{
			return (int)((ctx.Resources.DisplayMetrics.Density * dp) + 0.5f);
		}

		public static int PixelsFromDP(this ActivityGroup ctx, int dp)
		{
			return (int)((ctx.Resources.DisplayMetrics.Density * dp) + 0.5f);
		}
	}
}
