using System;
using System.Globalization;
using System.Linq;
using x.common.Net.Extensions;

namespace x.common.Net.Tools
{
    public static class UserFriendlyNumberHelper
    {
        /// <summary>
        /// These are exact powers of ten held as long, so that decimal comparisons and divisions
        /// stay exact.
        /// </summary>
        private static readonly long _quadrillion = (long)Math.Pow(10, 15);
        private static readonly long _trillion = (long)Math.Pow(10, 12);
        private static readonly long _billion = (long)Math.Pow(10, 9);
        private static readonly long _million = (long)Math.Pow(10, 6);

        private static readonly string _quadrillionStringSingular = "Billiarde";
        private static readonly string _quadrillionStringPlural = "Billiarden";

        private static readonly string _trillionStringSingular = "Billion";
        private static readonly string _trillionStringPlural = "Billionen";

        private static readonly string _billionString = "Mrd.";

        private static readonly string _millionString = "Mio.";

        /// <summary>
        /// Separators for parsing number-and-unit-strings.
        /// </summary>
        public static char[] ValueAndUnitSeparators { get; } =
            {
            ' ', // regular space
            '\u202F', // NARROW NO-BREAK SPACE
            '\u00A0', // NO-BREAK SPACE
            '\u2009', // THIN SPACE
            };

        /// <summary>
        /// All words that appear in "large" numbers, e.g. "Mio.", "Mrd.", "Billiarden" ...
        /// </summary>
        public static string[] LargeStringWords { get; } = {
                _quadrillionStringSingular,
                _quadrillionStringPlural,
                _trillionStringSingular,
                _trillionStringPlural,
                _billionString,
                _millionString
        };

        /// <summary>
        /// Converts an integer number to user-friendly words (e.g. 2 -> Zwei)
        /// </summary>
        /// <param name="number"></param>
        /// <returns>
        /// User-friendly word.
        /// </returns>
        public static string GetNumberStringForPartialAmount(int number)
        {
            // Only 1..5 have word forms. Zero, negative and larger numbers come back as digits.
            switch (number)
            {
                case 1:
                    return "Eines";
                case 2:
                    return "Zwei";
                case 3:
                    return "Drei";
                case 4:
                    return "Vier";
                case 5:
                    return "Fünf";
                default:
                    return number.ToString();
            }
        }

        /// <summary>
        /// Tries to parse a string into a value and a string.
        /// The value can be prefixed, like "10 Mio." or "438,92 Dollar"
        /// </summary>
        /// <param name="text">The string, for example: 156 Dollar, Mio. Euro</param>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        public static void ParseValueAndUnit(string text, out decimal? value, out string unit)
        {
            // If nothing can be split off, the whole text stays as the unit and the value stays
            // null. For null text, both outputs are null.
            unit = text;
            value = null;

            if (unit != null)
            {
                // gibt es ein Leerzeichen, bzw. den Wert trennendes Zeichen
                int possibleSeparatorIndex = unit.IndexOfAny(ValueAndUnitSeparators);

                // Only the first separator splits. For example, "10 Mio. Euro" gives the value 10
                // and the unit "Mio. Euro".
                if (possibleSeparatorIndex >= 0)
                {
                    var possiblePartionalAmount = unit.Substring(0, possibleSeparatorIndex);
                    // German culture reads the comma as the decimal mark and the dot as the
                    // thousands separator. For example, "438,92" parses to 438.92.
                    if (decimal.TryParse(possiblePartionalAmount, NumberStyles.Any, CultureHelper.GermanCulture, out decimal partialAmount))
                    {
                        unit = unit.Substring(possibleSeparatorIndex + 1);
                        value = partialAmount;
                    }
                }
            }
        }
        /// <summary>
        /// Gibt den String für einen Euro-Wert zurück, der ggf. abgekürzt ist.
        /// </summary>
        /// <param name="value">Der Wert in Euro, der als String formatiert werden soll</param>
        /// <param name="hasToShortenHugeNumbers">Enthält den Wert für die Option "auch große Zahlen abkürzen".</param>        
        /// <returns></returns>
        public static string GetNumberString(decimal? value, bool hasToShortenHugeNumbers, bool isAllowedToRound = false)
        {
            string numberString;

            // A null value gives an empty string, not "0".
            if (!value.HasValue)
            {
                numberString = string.Empty;
            }
            else if (hasToShortenHugeNumbers && value.Value >= _million)
            {
                if (value.Value >= _quadrillion)
                {
                    // beispielsweise: 3,48 Billiarden
                    numberString = GetShortenedNumberString(value.Value, _quadrillion, _quadrillionStringPlural, _quadrillionStringSingular);
                }
                else if (value.Value >= _trillion)
                {
                    numberString = GetShortenedNumberString(value.Value, _trillion, _trillionStringPlural, _trillionStringSingular);
                }
                else if (value.Value >= _billion)
                {
                    // beispielsweise: 3,48 Mrd
                    numberString = GetShortenedNumberString(value.Value, _billion, _billionString);
                }
                else if (value.Value >= _million)
                {
                    // beispielsweise: 3,48 Mio
                    numberString = GetShortenedNumberString(value.Value, _million, _millionString);
                }
                else
                {
                    // das sollte nie eintreten
                    numberString = value.Value.ToStringWithThousandSeparator();
                }
            }
            else
            {
                // This branch also takes all values below one million and all negative values,
                // because shortening only applies from one million upward.
                numberString = value.Value.ToStringWithThousandSeparator(isAllowedToRound);
            }
            return numberString;
        }

        /// <summary>
        /// Shortening only happens when the value is a whole multiple of a thousandth of the unit,
        /// so at most three decimals show. For example, 3,480,000 gives "3,48 Mio.", while
        /// 3,480,001 is printed in full.
        /// </summary>
        private static string GetShortenedNumberString(decimal value, long dividend, string suffixIfShortened, string suffixIfShortenedSingular = null)
        {
            // ist die gekürzte Zahl glatt?
            // ist der dividierte Wert nett? (ähnlich wie "Glatte Milliarde")
            if (value % (dividend / 1000) == 0)
            {
                decimal shortenedValue = value / dividend;
                // The number and the suffix are joined with a narrow no-break space, so they do
                // not wrap apart and can be parsed back.
                return $"{shortenedValue.ToStringWithThousandSeparator()}\x202F{GetCorrectSuffix(suffixIfShortened, suffixIfShortenedSingular, shortenedValue)}";
            }
            else
            {
                return value.ToStringWithThousandSeparator();
            }
        }

        /// <summary>
        /// Analysiert die übergebene Nutzerfreundliche Zahl bezüglich '10 Mio.' und gibt die entsprechende Zahl als decimal zurück,
        /// bzw. gibt false zurück, falls es sich nicht um eine nutzerfreundliche Zahl handelt.
        /// </summary>
        /// <param name="numberString">z.B. '2,1 Mio.'</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool TryParseNumberString(string numberString, out decimal value)
        {
            bool canParsed;
            // The suffix must equal a unit word exactly. "10 Mio. Euro" therefore does not count
            // as a large number and fails.
            ParseValueAndUnit(numberString, out decimal? val, out string suffix);

            if (val.HasValue)
            {
                if (suffix == _millionString)
                {
                    canParsed = true;
                    value = val.Value * _million;
                }
                else if (suffix == _billionString)
                {
                    canParsed = true;
                    value = val.Value * _billion;
                }
                else if (suffix == _trillionStringPlural || suffix == _trillionStringSingular)
                {
                    canParsed = true;
                    value = val.Value * _trillion;
                }
                else if (suffix == _quadrillionStringPlural || suffix == _quadrillionStringSingular)
                {
                    canParsed = true;
                    value = val.Value * _quadrillion;
                }
                else
                {
                    canParsed = false;
                    value = 0;
                }

                // Multiplying keeps the decimal scale, so 2,1 times 10^6 gives 2100000.0. Truncate
                // drops the trailing scale when the result is whole.
                if (canParsed && value - Math.Truncate(value) == 0)
                {
                    value = Math.Truncate(value);
                }
            }
            else
            {
                // Without a separable prefix value, the whole string is parsed as a plain German
                // number.
                canParsed = decimal.TryParse(numberString, NumberStyles.Any, CultureHelper.GermanCulture, out value);
            }
            return canParsed;
        }
        private static string GetCorrectSuffix(string suffixIfShortened, string suffixIfShortenedSingular, decimal shortenedNumber)
        {
            // The singular form applies only to exactly 1, and only for units that have one. Mio.
            // and Mrd. have no singular.
            return suffixIfShortenedSingular != null && shortenedNumber == 1 ? suffixIfShortenedSingular : suffixIfShortened;
        }
    }
}
