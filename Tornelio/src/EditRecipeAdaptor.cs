/*
 * Supplies the edit screen's pager with its three tabs and their titles. It creates a new fragment
 * for each position, and takes the page count from EditRecipeActivity.TAB_NAMES, so both stay in
 * step.
 */
using System;

using Android.OS;
using Android.Support.V4.App;

namespace Tornelio
{
	public class EditRecipeAdaptor : FragmentPagerAdapter, TitleProvider
	{
		public EditRecipeAdaptor(FragmentManager fm) : base(fm)
		{

		}


		public override Android.Support.V4.App.Fragment GetItem(int position)
		{
			// Position 1 gives ingredients and 2 gives instructions. Any other position, including
			// 0, gives the info fragment.
			if (position == 1)
			{
				return new EditRecipeIngredientsFragment();
			}
			else if (position == 2)
			{
				return new EditRecipeInstructionsFragment();
			}
			else
			{
				return new EditRecipeInfoFragment();
			}
		}

		public override int Count
		{
			get { return EditRecipeActivity.TAB_NAMES.Length; }
		}

		#region TitleProvider implementation

		public string GetTitle(int position)
		{
			// The modulo keeps any position in range. For example, position 4 gives 4 % 3 = 1,
			// which is "INGREDIENTS".
			return EditRecipeActivity.TAB_NAMES[position % EditRecipeActivity.TAB_NAMES.Length].ToUpper();
		}

		#endregion
	}
}
