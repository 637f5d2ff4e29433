/*
 * Computes calendar quarters and their first and last days. The input can be a date, a year with a
 * quarter number, or a year-and-quarter string.
 */
using System;

namespace Prilaria.Eau.Helper
{
    public class TimeHelper
    {
        /// <summary>
        /// Equals DateTime.FromOADate(0), the zero point of OLE Automation dates.
        /// </summary>
        public static DateTime EMPTYDATE = new DateTime(1899, 12, 30);

        public static int GetQuartal(DateTime referenz)
        {
            // Integer division groups the months in threes. For example, month 8 gives (7/3)+1 =
            // 3.
            return ((referenz.Month - 1) / 3) + 1;
        }

        public static DateTime GetQuartalsAnfang(DateTime referenz)
        {
            return new DateTime(referenz.Year, ((GetQuartal(referenz) - 1) * 3) + 1, 1);
        }

        public static DateTime GetQuartalsEnde(DateTime referenz)
        {
            // End is start plus three months minus one day. For quarter 3 that is July 1, then
            // October 1, then September 30.
            DateTime temp = GetQuartalsAnfang(referenz);
            temp = temp.AddMonths(3);
            return temp.AddDays(-1);
        }

        public static DateTime GetQuartalsAnfang(int jahr, int quartal)
        {
           
            // A quarter outside 1 to 4 gives a month outside 1 to 12, and the DateTime constructor
            // throws ArgumentOutOfRangeException.
            return new DateTime(jahr, ((quartal - 1) * 3) + 1, 1);
        }

        public static DateTime GetQuartalsEnde(int jahr, int quartal)
        {
            DateTime temp = GetQuartalsAnfang(jahr, quartal);
            temp = temp.AddMonths(3);
            return temp.AddDays(-1);
        }

        public static DateTime GetQuartalsAnfang(string quartal)
        {
            // Expects four year digits, one character at index 4 that is skipped, and the quarter
            // digit at index 5. Shorter strings throw, and non-digits make int.Parse throw.
            var jahr = int.Parse(quartal.Substring(0, 4));
            var q = int.Parse(quartal.Substring(5, 1));

            return new DateTime(jahr, ((q - 1) * 3) + 1, 1);
        }

        public static DateTime GetQuartalsEnde(string quartal)
        {
            var jahr = int.Parse(quartal.Substring(0, 4));
            var q = int.Parse(quartal.Substring(5, 1));

            DateTime temp = GetQuartalsAnfang(jahr, q);
            temp = temp.AddMonths(3);
            return temp.AddDays(-1);
        }

    }
}
