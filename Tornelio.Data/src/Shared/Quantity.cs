/*
 * Represents a recipe amount either as a mixed fraction (whole, numerator, denominator) or as a
 * double, with a second set of the same fields holding the upper end of a range. Parse reads the
 * leading amount of a string with QuantityRangeRegex, then splits each end with the fraction or
 * decimal pattern, and a decimal on either end makes the whole value decimal. The + and *
 * operators handle the lower ends and then the upper ends, using Combine or Multiply for exact
 * fractions and AsDouble whenever either side is decimal, while GreatestCommonDivisor keeps
 * fractions reduced. The conversions and ToString turn values back into numbers and text.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Tornelio.Shared
{
	/// <summary>
	/// One object holds two forms of the same amount: when IsDecimal is false the mixed-number
	/// fields carry the value and the decimal fields stay null, and when it is true the decimal
	/// fields carry it, so every reader checks IsDecimal first to pick a set.
	/// </summary>
	public class Quantity
	{
		/// <summary>
		/// Mixed-number lower end, e.g. "1 1/2" is Whole 1, Numerator 1, Denominator 2; a fraction
		/// counts only when Numerator and Denominator are both set, and either part may be missing,
		/// as with "3/4" (no Whole) or "2" (no fraction).
		/// </summary>
		public int? Whole { get; set; }
		public int? Numerator { get; set; }
		public int? Denominator { get; set; }
		/// <summary>
		/// Lower end when IsDecimal is true, e.g. 1.5 for text "1,5".
		/// </summary>
		public double? WholeDecimal { get; set; }

		/// <summary>
		/// A range is recognised only by the presence of a second value: WholeDecimal2 for
		/// decimals, otherwise Whole2 or a complete second fraction, so a lone Numerator2 without
		/// Denominator2 does not count.
		/// </summary>
		public bool IsRange
		{
			get
			{
				if (IsDecimal)
					return WholeDecimal2 != null;
				else
					return Whole2 != null || (Numerator2 != null && Denominator2 != null);
			}
		}

		/// <summary>
		/// Set only inside this type, by Parse and by the + and * operators; amounts made from a
		/// double are always fractions.
		/// </summary>
		public bool IsDecimal { get; private set; }
		/// <summary>
		/// Records that the parsed text used a comma as decimal separator so ToString writes commas
		/// back; the operators never carry it into their results.
		/// </summary>
		public bool DecimalComma { get; private set; }

		/// <summary>
		/// Upper end of a range, with the same meaning as the lower-end fields; all stay null for a
		/// single amount.
		/// </summary>
		public int? Whole2 { get; set; }
		public int? Numerator2 { get; set; }
		public int? Denominator2 { get; set; }
		public double? WholeDecimal2 { get; set; }

		/// <summary>
		/// Private, so instances come only from Parse, the conversion from double and the
		/// operators.
		/// </summary>
		private Quantity()
		{ }

		/// <summary>
		/// Adds two amounts end by end: lower ends first, then the upper end is the sum of both
		/// upper ends or, when only one operand is a range, that range's upper end plus the other's
		/// single value, so "1 to 2" + "1/2" gives "1 1/2 to 2 1/2". If either operand is decimal
		/// the sums are done in double.
		/// </summary>
		public static Quantity operator +(Quantity q1, Quantity q2)
		{
			if (q1 == null && q2 == null)
				return null;

			// One null operand returns the other operand itself, not a copy, so later changes to
			// the sum also change that operand.
			if (q1 != null && q2 == null)
				return q1;

			if (q1 == null && q2 != null)
				return q2;

			int? w;
			int? n;
			int? d;

			Quantity result = new Quantity();

			// Provides some context on the resulting value of the addition
			result.IsDecimal = q1.IsDecimal || q2.IsDecimal;

			// Add left lefthand values
			if (q1.IsDecimal && q2.IsDecimal)
				result.WholeDecimal = q1.WholeDecimal.Value + q2.WholeDecimal.Value;
			else if (q1.IsDecimal || q2.IsDecimal)
			{
				// Mixed operands: the fraction side is turned into a double with AsDouble, so
				// "1/2" + 1.25 gives WholeDecimal 1.75.
				double? lhs = null;
				double? rhs = null;

				if (q1.IsDecimal)
					lhs = q1.WholeDecimal.Value;
				else
					lhs = AsDouble(q1.Whole, q1.Numerator, q1.Denominator);

				if (q2.IsDecimal)
					rhs = q2.WholeDecimal.Value;
				else
					rhs = AsDouble(q2.Whole, q2.Numerator, q2.Denominator);

				result.WholeDecimal = lhs + rhs;
			}
			else
			{
				// Both fractional: Combine writes into fresh nulls, so parts absent on both sides
				// stay null in the result.
				w = null;
				n = null;
				d = null;

				Combine(q1.Whole, q1.Numerator, q1.Denominator,
						q2.Whole, q2.Numerator, q2.Denominator,
						ref w, ref n, ref d);

				result.Whole = w;
				result.Numerator = n;
				result.Denominator = d;
			}

			// Add right hand values
			if (q1.IsRange && q2.IsRange)
			{
				// Both ranges: the upper ends are added to each other with the same decimal, mixed
				// or fraction rule as the lower ends.
				if (q1.IsDecimal && q2.IsDecimal)
					result.WholeDecimal2 = q1.WholeDecimal2.Value + q2.WholeDecimal2.Value;
				else if (q1.IsDecimal || q2.IsDecimal)
				{
					double? lhs = null;
					double? rhs = null;

					if (q1.IsDecimal)
						lhs = q1.WholeDecimal2.Value;
					else
						lhs = AsDouble(q1.Whole2, q1.Numerator2, q1.Denominator2);

					if (q2.IsDecimal)
						rhs = q2.WholeDecimal2.Value;
					else
						rhs = AsDouble(q2.Whole2, q2.Numerator2, q2.Denominator2);

					result.WholeDecimal2 = lhs + rhs;
				}
				else
				{

					w = null;
					n = null;
					d = null;

					Combine(q1.Whole2, q1.Numerator2, q1.Denominator2,
							q2.Whole2, q2.Numerator2, q2.Denominator2,
							ref w, ref n, ref d);

					result.Whole2 = w;
					result.Numerator2 = n;
					result.Denominator2 = d;
				}
			}
			else if (q1.IsRange && !q2.IsRange)
			{
				// Only q1 is a range: q2's single value is added to q1's upper end. Here the
				// both-decimal case falls into this mixed branch, which reads each side's decimal
				// directly.
				if (q1.IsDecimal || q2.IsDecimal)
				{
					double? lhs = null;
					double? rhs = null;

					if (q1.IsDecimal)
						lhs = q1.WholeDecimal2.Value;
					else
						lhs = AsDouble(q1.Whole2, q1.Numerator2, q1.Denominator2);

					if (q2.IsDecimal)
						rhs = q2.WholeDecimal;
					else
						rhs = AsDouble(q2.Whole, q2.Numerator, q2.Denominator);

					result.WholeDecimal2 = lhs + rhs;
				}
				else
				{
					w = null;
					n = null;
					d = null;

					Combine(q1.Whole2, q1.Numerator2, q1.Denominator2,
							q2.Whole, q2.Numerator, q2.Denominator,
							ref w, ref n, ref d);

					result.Whole2 = w;
					result.Numerator2 = n;
					result.Denominator2 = d;
				}
			}
			else if (!q1.IsRange && q2.IsRange)
			{
				// Only q2 is a range: the mirror of the case above, with q1's single value added
				// to q2's upper end.
				if (q1.IsDecimal || q2.IsDecimal)
				{
					double? lhs = null;
					double? rhs = null;

					if (q1.IsDecimal)
						lhs = q1.WholeDecimal;
					else
						lhs = AsDouble(q1.Whole, q1.Numerator, q1.Denominator);

					if (q2.IsDecimal)
						rhs = q2.WholeDecimal2.Value;
					else
						rhs = AsDouble(q2.Whole2, q2.Numerator2, q2.Denominator2);

					result.WholeDecimal2 = lhs + rhs;
				}
				else
				{

					w = null;
					n = null;
					d = null;

					Combine(q1.Whole, q1.Numerator, q1.Denominator,
							q2.Whole2, q2.Numerator2, q2.Denominator2,
							ref w, ref n, ref d);

					result.Whole2 = w;
					result.Numerator2 = n;
					result.Denominator2 = d;
				}
			}

			// When neither operand is a range the upper-end fields stay null, so the sum is not a
			// range.
			return result;
		}

        /// <summary>
        /// Multiplies end by end with the same layout as +, which scales an amount: a range times a
        /// single factor multiplies both ends, so "1 to 2" * 2 gives "2 to 4".
        /// </summary>
        public static Quantity operator *(Quantity q1, Quantity q2)
        {
            // Unlike +, a single null operand gives null rather than the other value.
            if (q1 == null || q2 == null)
                return null;

            int? w;
            int? n;
            int? d;

            Quantity result = new Quantity();

            // Provides some context on the resulting value of the multiplication
            result.IsDecimal = q1.IsDecimal || q2.IsDecimal;

			// Multiply 'left hand' values
			if (q1.IsDecimal && q2.IsDecimal)
				result.WholeDecimal = q1.WholeDecimal.Value * q2.WholeDecimal.Value;
			else if (q1.IsDecimal || q2.IsDecimal)
			{
				double? lhs = null;
				double? rhs = null;

				if (q1.IsDecimal)
					lhs = q1.WholeDecimal.Value;
				else
					lhs = AsDouble(q1.Whole, q1.Numerator, q1.Denominator);

				if (q2.IsDecimal)
					rhs = q2.WholeDecimal.Value;
				else
					rhs = AsDouble(q2.Whole, q2.Numerator, q2.Denominator);

				result.WholeDecimal = lhs * rhs;
			}
			else
			{
				// Both fractional: Multiply keeps the product exact, e.g. "1 1/2" * 3 gives Whole
				// 4, Numerator 1, Denominator 2.
				w = null;
				n = null;
				d = null;

				Multiply(q1.Whole, q1.Numerator, q1.Denominator,
						q2.Whole, q2.Numerator, q2.Denominator,
						ref w, ref n, ref d);

				result.Whole = w;
				result.Numerator = n;
				result.Denominator = d;
			}

            // Multiple second value of range, if applicable
            if (q1.IsRange && q2.IsRange)
            {
				// Both ranges: upper end times upper end.
				if (q1.IsDecimal && q2.IsDecimal)
					result.WholeDecimal2 = q1.WholeDecimal2.Value * q2.WholeDecimal2.Value;
				else if (q1.IsDecimal || q2.IsDecimal)
				{
					double? lhs = null;
					double? rhs = null;

					if (q1.IsDecimal)
						lhs = q1.WholeDecimal2.Value;
					else
						lhs = AsDouble(q1.Whole2, q1.Numerator2, q1.Denominator2);

					if (q2.IsDecimal)
						rhs = q2.WholeDecimal2.Value;
					else
						rhs = AsDouble(q2.Whole2, q2.Numerator2, q2.Denominator2);

					result.WholeDecimal2 = lhs * rhs;
				}
				else
				{

					w = null;
					n = null;
					d = null;

					Multiply(q1.Whole2, q1.Numerator2, q1.Denominator2,
							q2.Whole2, q2.Numerator2, q2.Denominator2,
							ref w, ref n, ref d);

					result.Whole2 = w;
					result.Numerator2 = n;
					result.Denominator2 = d;
				}
			}
			else if (q1.IsRange && !q2.IsRange)
			{
				// q1 is a range and q2 single: q2 scales q1's upper end as well as its lower end.
				if (q1.IsDecimal && q2.IsDecimal)
					result.WholeDecimal2 = q1.WholeDecimal2.Value * q2.WholeDecimal.Value;
				else if (q1.IsDecimal || q2.IsDecimal)
				{
					double? lhs = null;
					double? rhs = null;

					if (q1.IsDecimal)
						lhs = q1.WholeDecimal2.Value;
					else
						lhs = AsDouble(q1.Whole2, q1.Numerator2, q1.Denominator2);

					if (q2.IsDecimal)
						rhs = q2.WholeDecimal.Value;
					else
						rhs = AsDouble(q2.Whole, q2.Numerator, q2.Denominator);

					result.WholeDecimal2 = lhs * rhs;
				}
				else
				{

					w = null;
					n = null;
					d = null;

					Multiply(q1.Whole2, q1.Numerator2, q1.Denominator2,
							q2.Whole, q2.Numerator, q2.Denominator,
							ref w, ref n, ref d);

					result.Whole2 = w;
					result.Numerator2 = n;
					result.Denominator2 = d;
				}
			}
			else if (!q1.IsRange && q2.IsRange)
			{
				// q2 is a range and q1 single: q1 scales q2's upper end too.
				if (q1.IsDecimal && q2.IsDecimal)
					result.WholeDecimal2 = q1.WholeDecimal.Value * q2.WholeDecimal2.Value;
				else if (q1.IsDecimal || q2.IsDecimal)
				{
					double? lhs = null;
					double? rhs = null;
				
					if (q1.IsDecimal)
						lhs = q1.WholeDecimal.Value;
					else
						lhs = AsDouble(q1.Whole, q1.Numerator, q1.Denominator);

					if (q2.IsDecimal)
						rhs = q2.WholeDecimal2.Value;
					else
						rhs = AsDouble(q2.Whole2, q2.Numerator2, q2.Denominator2);

					result.WholeDecimal2 = lhs * rhs;
				}
				else
				{
					w = null;
					n = null;
					d = null;

					Multiply(q1.Whole, q1.Numerator, q1.Denominator,
							q2.Whole2, q2.Numerator2, q2.Denominator2,
							ref w, ref n, ref d);

					result.Whole2 = w;
					result.Numerator2 = n;
					result.Denominator2 = d;
				}
			}

            return result;
        }

        /// <summary>
        /// Multiplies two mixed numbers and writes a reduced mixed number into w, n and d. Callers
        /// pass these in as null and only parts that are produced get assigned, so a whole-number
        /// product leaves n and d null.
        /// </summary>
        private static void Multiply(int? w1, int? n1, int? d1,
                                     int? w2, int? n2, int? d2,
                                     ref int? w, ref int? n, ref int? d)
        {
            // Multiply by a whole
            if (w1.HasValue && w1.Value == 1 && !n1.HasValue && !d1.HasValue)
            {
                // A plain whole 1 on either side copies the other side unchanged and skips the
                // fraction arithmetic.
                w = w2; // by 1, no effect
                n = n2;
                d = d2;
            }
            else if (w2.HasValue && w2.Value == 1 && !n2.HasValue && !d2.HasValue)
            {
                w = w1;
                n = n1;
                d = d1; // by 1, no effect
            }
            else
            {
                // Convert to a denominal units, use whole numbers for calculations
                Int32 lhsNum = 0;
                Int32 lhsDen = 0;
                // Each side becomes an improper fraction, whole times denominator plus numerator
                // over denominator, so 1 1/2 becomes 3/2 and a plain 3 becomes 3/1. A side with no
                // parts stays 0/0, which makes the product's numerator zero.
                if (n1.HasValue && d1.HasValue)
                {
                    if (w1.HasValue)
                        lhsNum += w1.Value * d1.Value;

                    lhsNum += n1.Value;
                    lhsDen = d1.Value;
                }
                else if (w1.HasValue)
                {
                    lhsNum = w1.Value;
                    lhsDen = 1;
                }

                Int32 rhsNum = 0;
                Int32 rhsDen = 0;
                if (n2.HasValue && d2.HasValue)
                {
                    if (w2.HasValue)
                        rhsNum += w2.Value * d2.Value;

                    rhsNum += n2.Value;
                    rhsDen = d2.Value;
                }
                else if (w2.HasValue)
                {
                    rhsNum = w2.Value;
                    rhsDen = 1;
                }

                // Multiply as per normal fraction multiplication (with some simplification)
                Int32 numerator = lhsNum * rhsNum;
                Int32 denominator = lhsDen * rhsDen;

                // The product is reduced by its common divisor, e.g. 3/2 * 2/3 = 6/6, divided by 6
                // gives 1/1.
                Int32 greatestCommonDivisor = GreatestCommonDivisor(numerator, denominator);

                numerator = numerator / greatestCommonDivisor;
                denominator = denominator / greatestCommonDivisor;

                // Improper results are split into whole and remainder: 9/2 gives w 4 and remainder
                // 1, so n 1 and d 2; a remainder of zero leaves n and d unassigned.
                if (numerator > denominator)
                {
                    var rem = numerator % denominator;
                    var whole = numerator / denominator;

                    numerator = rem;

                    if (whole != 0)
                        w = whole;

                    if (numerator != 0)
                    {
                        n = numerator;
                        d = denominator;
                    }
                }
                else
                {
                    // A proper result, or one equal to 1 such as 1/1, is stored as a fraction here
                    // and left to the step below.
                    n = numerator;
                    d = denominator;
                }
            }

            // Factor resulting fractions with equal numerator and denominator into a whole
            if (d.HasValue &&
                n.HasValue &&
                d.Value == n.Value &&
                d.Value != 0 &&
                n.Value != 0)
            {
                // A fraction equal to 1 becomes one more whole, so the 1/1 from 3/2 * 2/3 ends as
                // w 1 with no fraction; this also catches a fraction like 2/2 copied through by
                // the multiply-by-1 shortcut.
                w = (w == null ? 1 : w += 1);
                n = null;
                d = null;
            }
        }

        /// <summary>
        /// Converts to the largest value the amount can mean, so a range gives the larger of its
        /// ends, e.g. "1 to 2" gives 2, and null gives 0.
        /// </summary>
        public static implicit operator double(Quantity q)
        {
            if (q == null)
                return 0;

            if (q.IsDecimal)
            {
                if (!q.IsRange || q.WholeDecimal.Value > q.WholeDecimal2.Value)
                    return q.WholeDecimal.Value;

                return q.WholeDecimal2.Value;
            }
            else
            {
                // For a single amount the upper-end fields are null and AsDouble returns 0 for
                // them, so the comparison below returns the lower end for any positive amount.
                double value = AsDouble(q.Whole, q.Numerator, q.Denominator);
                double value2 = AsDouble(q.Whole2, q.Numerator2, q.Denominator2);

                if (value == value2)
                    return value;
                else if (value > value2)
                    return value;

                return value2;
            }
        }

        /// <summary>
        /// Builds an exact fraction from a double, keeping three decimal places. The result is
        /// never decimal, and a whole part of zero is left null, so 0.5 gives just 1/2.
        /// </summary>
        public static implicit operator Quantity(double val)
        {
            int w = (int)Math.Floor(val);
            var dec = Math.Round(val - w, 3);
            // The denominator is picked from the character count of the rounded fraction's text
            // with the point removed, and that count includes the leading zero: with a point as
            // separator 0.5 gives "05", length 2, so 100, and 0.25 gives "025", length 3, so 1000.
            int len = (dec.ToString()).Replace(".", "").Length;
            int decDenom = 0;

            if (dec == 0)
                return new Quantity { Whole = w };

            if (len == 1)
                decDenom = 10;
            else if (len == 2)
                decDenom = 100;
            else
                decDenom = 1000;

            // The scaled digits are reduced by their common divisor: for 2.5, dec 0.5 times 100 is
            // 50, the divisor of 50 and 100 is 50, so the result is Whole 2, Numerator 1,
            // Denominator 2. The cast truncates toward zero.
            int decNum = (int)(dec * decDenom);
            int divisor = GreatestCommonDivisor(decNum, decDenom);

            var quan = new Quantity();

            if (w > 0)
                quan.Whole = w;

            quan.Numerator = decNum / divisor;
            quan.Denominator = decDenom / divisor;

            return quan;
        }

        /// <summary>
        /// Lets a Quantity be used where text is expected; null becomes an empty string instead of
        /// throwing.
        /// </summary>
        public static implicit operator string(Quantity q)
        {
            return q != null ? q.ToString() : String.Empty;
        }

        /// <summary>
        /// Overload for callers that do not need to know how much of the text was consumed.
        /// </summary>
        public static Quantity Parse(string value)
        {
            Int32 length;

            return Parse(value, out length);
        }

        /// <summary>
        /// Reads an amount from the start of the text and reports in matchedLength how many
        /// characters it used, including a range separator and its spaces, so the caller can take
        /// the rest of the string. Each end is read as a fraction unless its text has a point or
        /// comma, and a decimal on either end makes the whole result decimal.
        /// </summary>
        public static Quantity Parse(string value, out Int32 matchedLength)
        {
            Quantity newQuantity = new Quantity();

            // The pattern is anchored at the start, so a number later in the text is not found;
            // "to" or "-" between two numbers marks a range.
            Match match = Regex.Match(value, QuantityRangeRegex);

            if (match.Success)
            {
                // For "1 1/2 to 2 cups" the match is "1 1/2 to 2", so matchedLength is 10 and
                // groups 1 and 3 hold "1 1/2" and "2".
                matchedLength = match.Length;

                GroupCollection groups = match.Groups;

                // The regex returns four groups.
                // 0 is the entire match
                // 1 is the first quantity (whole, decimal, or fraction)
                // 2 is the regrex matched the and surrounding text
                // 3 is the second quantity (whole, decimal, or fraction)

                if (!String.IsNullOrEmpty(groups[1].Value))
                {
                    // A point or comma anywhere in the first end makes it decimal; a comma is
                    // swapped for a point before Double.Parse and remembered in DecimalComma for
                    // output.
                    if (groups[1].Value.Contains(".") || groups[1].Value.Contains(","))
                    {
                        string val = groups[1].Value;

                        if (val.Contains(","))
                        {
                            val = val.Replace(",", ".");
                            newQuantity.DecimalComma = true;
                        }

                        var decimalMatch = Regex.Match(val, QuantityRegexDecimal);

                        newQuantity.IsDecimal = true;
                        newQuantity.WholeDecimal = Double.Parse(decimalMatch.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Fraction text such as "1 1/2" is split into whole, numerator and
                        // denominator groups; an empty group leaves that part null.
                        var fractionMatch = Regex.Match(groups[1].Value, QuantityRegexFraction);

                        string whole = fractionMatch.Groups[1].Value;
                        string numerator = fractionMatch.Groups[2].Value;
                        string denominator = fractionMatch.Groups[3].Value;

                        int? iWhole = null;
                        int? iNumerator = null;
                        int? iDenominator = null;

                        if (!string.IsNullOrEmpty(whole))
                        {
                            iWhole = Convert.ToInt32(whole);
                        }

                        if (!string.IsNullOrEmpty(numerator))
                        {
                            iNumerator = Convert.ToInt32(numerator);
                        }

                        if (!string.IsNullOrEmpty(denominator))
                        {
                            iDenominator = Convert.ToInt32(denominator);
                        }

                        if (iWhole != null)
                            newQuantity.Whole = iWhole;

                        if (iNumerator != null && iDenominator != null)
                        {
                            // A zero denominator folds the numerator into the whole number, so "2
                            // 3/0" reads as Whole 5, and a zero numerator such as "0/4" stores no
                            // fraction.
                            if (iDenominator == 0)
                            {
                                if (newQuantity.Whole != null)
                                {
                                    newQuantity.Whole += iNumerator;
                                }
                                else
                                {
                                    newQuantity.Whole = iNumerator;
                                }
                            }
                            else if (iNumerator != 0)
                            {
                                newQuantity.Numerator = iNumerator;
                                newQuantity.Denominator = iDenominator;
                            }
                        }
                    }
                }

                if (!String.IsNullOrEmpty(groups[3].Value))
                {
                    if (groups[3].Value.Contains(".") || groups[3].Value.Contains(","))
                    {
                        string val = groups[3].Value;

                        if (val.Contains(","))
                        {
                            val = val.Replace(",", ".");
                            newQuantity.DecimalComma = true;
                        }

                        var decimalMatch = Regex.Match(val, QuantityRegexDecimal);

                        newQuantity.IsDecimal = true;
                        newQuantity.WholeDecimal2 = Double.Parse(decimalMatch.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

                        // A decimal upper end makes the whole amount decimal, so a lower end
                        // not already decimal is turned into WholeDecimal and its fraction fields
                        // cleared: "1 to 1.5" gives 1 and 1.5, "1/2 to 1.5" 0.5 and 1.5.
                        if (newQuantity.WholeDecimal == null)
                        {
                            newQuantity.WholeDecimal = AsDouble(newQuantity.Whole,
                                                                newQuantity.Numerator,
                                                                newQuantity.Denominator);
                            newQuantity.Whole = null;
                            newQuantity.Numerator = null;
                            newQuantity.Denominator = null;
                        }
                    }
                    else
                    {
                        var fractionMatch = Regex.Match(groups[3].Value, QuantityRegexFraction);

                        string whole = fractionMatch.Groups[1].Value;
                        string numerator = fractionMatch.Groups[2].Value;
                        string denominator = fractionMatch.Groups[3].Value;

                        int? iWhole = null;
                        int? iNumerator = null;
                        int? iDenominator = null;

                        if (!string.IsNullOrEmpty(whole))
                        {
                            iWhole = Convert.ToInt32(whole);
                        }

                        if (!string.IsNullOrEmpty(numerator))
                        {
                            iNumerator = Convert.ToInt32(numerator);
                        }

                        if (!string.IsNullOrEmpty(denominator))
                        {
                            iDenominator = Convert.ToInt32(denominator);
                        }

                        if (iWhole != null)
                            newQuantity.Whole2 = iWhole;

                        if (iNumerator != null && iDenominator != null)
                        {
                            if (iDenominator == 0)
                            {
                                if (newQuantity.Whole2 != null)
                                {
                                    newQuantity.Whole2 += iNumerator;
                                }
                                else
                                {
                                    newQuantity.Whole2 = iNumerator;
                                }
                            }
                            else if (iNumerator != 0)
                            {
                                newQuantity.Numerator2 = iNumerator;
                                newQuantity.Denominator2 = iDenominator;
                            }
                        }

                        // When the lower end was decimal, a fractional upper end is converted too,
                        // so "1.5 to 2" stores WholeDecimal2 2 and keeps both ends in one form.
                        if (newQuantity.IsDecimal)
                        {
                            newQuantity.WholeDecimal2 = AsDouble(newQuantity.Whole2,
                                                                 newQuantity.Numerator2,
                                                                 newQuantity.Denominator2);
                            newQuantity.Whole2 = null;
                            newQuantity.Numerator2 = null;
                            newQuantity.Denominator2 = null;
                        }
                    }
                }

                return newQuantity;
            }

            matchedLength = 0;
            return null;
        }

        /// <summary>
        /// Matches a first amount, then optionally "to" or "-" with spaces and a second amount.
        /// Each amount is either a fraction, which needs a slash and may have a leading whole
        /// number ("3/4", "1 1/2"), or digits with points or commas each followed by a digit ("2",
        /// "1,5"); the fraction form is tried first.
        /// </summary>
        public const string QuantityRangeRegex = @"^((?:[0-9]*(?: *(?=[0-9])[0-9]*(?: *(?=/))*/(?: *(?=[0-9]))*[0-9]*))|(?:[0-9]*(?:[.,](?=[0-9])|[0-9])*))(?:( *(?:to|-) *)(?=[0-9.,])((?:[0-9]*(?: *(?=[0-9])[0-9]*(?: *(?=/))*/(?: *(?=[0-9]))*[0-9]*))|(?:[0-9]*(?:[.,](?=[0-9])|[0-9])*)))*";

        /// <summary>
        /// Group 1 is a whole number not followed by a slash, and groups 2 and 3 are the numerator
        /// and denominator; spaces around the slash are allowed.
        /// </summary>
        public const string QuantityRegexFraction = @"(\d+(?! */))? *(?:(\d+) */ *(\d+))?";

        /// <summary>
        /// Group 1 captures the digits, the point and the following digits; callers have already
        /// turned a comma into a point before matching.
        /// </summary>
        public const string QuantityRegexDecimal = @"((\d*)?((\.|\,)\d*)?)?";

        /// <summary>
        /// Writes the amount back in the form it holds: decimals with at most three places,
        /// fractions as "1 1/2" or "3/4", and ranges joined by " to " whatever separator was
        /// parsed, so "1-2" comes back as "1 to 2".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (this.IsDecimal)
            {
                string value = this.WholeDecimal.Value.ToString("0.###");
                // Comma-parsed values are written with a comma again, so 1.5 read from "1,5"
                // prints "1,5".
                if (DecimalComma)
                    value = value.Replace(".", ",");
                sb.Append(value);

                if (this.IsRange)
                {
                    sb.Append(" to ");

                    string value2 = this.WholeDecimal2.Value.ToString("0.###");
                    if (DecimalComma)
                        value2 = value2.Replace(".", ",");
                    sb.Append(value2);
                }
            }
            else
            {
                // A zero whole is treated like a missing one, so Whole 0 with 3/4 prints "3/4".
                if (Whole != null && Whole != 0 &&
                    Numerator != null && Denominator != null)
                {
                    sb.AppendFormat("{0} {1}/{2}", Whole, Numerator, Denominator);
                }
                else if ((Whole == null || (Whole != null && Whole == 0)) &&
                    Numerator != null && Denominator != null)
                {
                    sb.AppendFormat("{0}/{1}", Numerator, Denominator);
                }
                else
                {
                    // With no fraction only Whole is written; a null Whole prints as an empty
                    // string.
                    sb.Append(Whole.ToString());
                }

                if (IsRange)
                {
                    sb.Append(" to ");

                    if (Whole2 != null && Whole2 > 0 &&
                        Numerator2 != null && Denominator2 != null)
                    {
                        sb.AppendFormat("{0} {1}/{2}", Whole2, Numerator2, Denominator2);
                    }
                    else if ((Whole2 == null || (Whole2 != null && Whole2 == 0)) && Numerator2 != null && Denominator2 != null)
                    {
                        sb.AppendFormat("{0}/{1}", Numerator2, Denominator2);

                    }
                    else
                    {
                        sb.Append(Whole2.ToString());
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Euclid's algorithm on absolute values: the larger is repeatedly reduced modulo the
        /// smaller until it reaches zero, e.g. 6 and 9 give 9 mod 6 = 3, then 6 mod 3 = 0, so 3.
        /// </summary>
        private static int GreatestCommonDivisor(int left, int right)
        {
            if (left < 0) left = -left;
            if (right < 0) right = -right;
            // Any side of 0 or 1 returns 1, so callers can always divide by the result, and 0/4
            // stays 0/4.
            if (left < 2 || right < 2) return 1;
            do
            {
                if (left < right)
                {
                    int temp = left;
                    left = right;
                    right = temp;
                }
                left = left % right;
            } while (left != 0);
            return right;
        }

        /// <summary>
        /// Adds two mixed numbers into w, n and d: wholes are summed, and fractions are brought to
        /// a common denominator and carried into the whole when they reach 1 or more. When only one
        /// side has a fraction it is copied as is, and parts missing from both sides stay null.
        /// </summary>
        private static void Combine(int? w1, int? n1, int? d1,
                                    int? w2, int? n2, int? d2,
                                    ref int? w, ref int? n, ref int? d)
        {
            // Considers whole numbers in any range
            if (w1.HasValue && w2.HasValue)
                w = w1 + w2;
            else if (w1.HasValue && !w2.HasValue)
                w = w1;
            else if (!w1.HasValue && w2.HasValue)
                w = w2;

            // Consider complete fractions
            if (n1.HasValue && d1.HasValue && n2.HasValue && d2.HasValue)
            {
                // Cross-multiplication over d1 * d2 without first reducing, e.g. 1/2 + 3/4 gives
                // 4/8 + 6/8 = 10/8.
                Int32 num = n1.Value * d2.Value;
                Int32 den = d1.Value * d2.Value;

                Int32 num2 = n2.Value * d1.Value;

                Int32 numerator = num + num2;
                Int32 denominator = den;

                // A sum equal to its denominator only raises the whole and leaves n and d
                // unassigned.
                if (numerator == denominator)
                {
                    // Covers 1/4 + 3/4 = 1
                    if (w == null)
                        w = 1;
                    else
                        w += 1;
                }
                else if (numerator > denominator)
                {
                    // Carrying: 10/8 adds 1 to the whole and leaves remainder 2, and the common
                    // divisor 2 reduces that to 1/4, so 1/2 + 3/4 is 1 1/4.
                    var rem = numerator % denominator;

                    if (w == null)
                        w = (numerator / denominator);
                    else
                        w += (numerator / denominator);

                    numerator = rem;

                    var commonRoot = GreatestCommonDivisor(numerator, denominator);

                    n = (numerator / commonRoot);
                    d = (denominator / commonRoot);
                }
                else
                {
                    // A proper sum is only reduced, e.g. 1/3 + 1/6 = 9/18 becomes 1/2.
                    var commonRoot = GreatestCommonDivisor(numerator, denominator);

                    n = (numerator / commonRoot);
                    d = (denominator / commonRoot);
                }
            }
            else if (n1.HasValue && d1.HasValue && !n2.HasValue && !d2.HasValue)
            {
                n = n1;
                d = d1;
            }
            else if (!n1.HasValue && !d1.HasValue && n2.HasValue && d2.HasValue)
            {
                n = n2;
                d = d2;
            }
        }

        /// <summary>
        /// Turns an optional mixed number into a double, treating each missing part as zero, so all
        /// nulls give 0 and 1 1/2 gives 1.5; a fraction counts only when both numerator and
        /// denominator are set.
        /// </summary>
        private static double AsDouble(int? w, int? n, int? d)
        {
            double val = 0;

            if (w != null)
                val += w.Value;

            if (n != null && d != null)
                val += ((double)n.Value / (double)d.Value);

            return val;
        }
    }
}
