/*
 * Formats a decimal as text, keeping the decimal places stored in the value itself. An optional
 * cap limits those places, and when a cap is given, trailing zeros are removed.
 */
using System;
using x.common.Net.Tools;

namespace x.common.Net.Extensions
{
    public static class DecimalExtensions
    {
        public static string ToStringWithThousandSeparator(this decimal value, bool isAllowedToRound = false)
        {
            return value.ToDisplayString(true, isAllowedToRound ? 2 : (int?)null);
        }

        public static string ToDisplayString(this decimal value, bool withThousandSeparator, int? maxNumberOfDecimalDigits)
        {
            var bits = decimal.GetBits(value);
            // Element 3 of GetBits holds the flags, and byte 2 of it is the scale, meaning how
            // many decimal digits the value carries. For example, 1.50m has scale 2 and 3m has
            // scale 0.
            int numberOfDecimalDigits = BitConverter.GetBytes(bits[3])[2];

            if (maxNumberOfDecimalDigits.HasValue && numberOfDecimalDigits > maxNumberOfDecimalDigits.Value)
            {
                numberOfDecimalDigits = maxNumberOfDecimalDigits.Value;
            }

            // "N" adds group separators and "F" does not. The digit count that follows fixes how
            // many decimal places are printed.
            var result = value.ToString($"{(withThousandSeparator?"N":"F")}{numberOfDecimalDigits}", CultureHelper.GermanCulture);

            // Trimming happens only when a cap is given and the text contains a decimal comma, so
            // integer zeros are never cut. For example, 1.50m with cap 2 gives "1,50", then "1,5".
            // 2.00m gives "2,", then "2".
            if (maxNumberOfDecimalDigits.HasValue && result.IndexOf(',') >= 0)
            {
                result = result.TrimEnd('0');
                if (result.EndsWith(","))
                {
                    result = result.Substring(0, result.Length - 1);
                }
            }

            return result;
        }
    }
}
