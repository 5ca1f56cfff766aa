/*
 * An input filter that accepts an inserted chunk only if every character is a digit, space, period
 * or slash, so "1 1/2" or "0.5" pass. Any other chunk is dropped whole.
 */
using System;

using Android.Text;

using Java.Lang;

namespace Tornelio
{
	public class QuantityInputFilter : Java.Lang.Object, IInputFilter
	{
		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			var sourcestr = string.Empty;
			// Only the inserted range from start to end is checked, not the text already in dest.
			for (var i = start; i < end; i++)
			{
				sourcestr += source.CharAt(i).ToString();
			}

			if (System.Text.RegularExpressions.Regex.IsMatch(sourcestr, @"^([0-9]| |\.|/)*$"))
				return source;

			return new Java.Lang.String(string.Empty);
		}
	}
}
