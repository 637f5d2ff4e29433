/*
 * Computes calendar quarters: the quarter number of a date, and the first and last day of a
 * quarter given by a date, by year and number, or by text. Each end day is found by taking the
 * quarter's first day, adding three months and stepping back one day.
 */
using System;

namespace Prilaria.Connect.Common.Helper
{
    public class TimeHelper
    {
        public static DateTime EMPTYDATE = new DateTime(1899, 12, 30);

        /// <summary>
        /// Integer division groups the months in threes: for August, (8 - 1) / 3 + 1 = 3.
        /// </summary>
        public static int GetQuartal(DateTime referenz) => (referenz.Month - 1) / 3 + 1;

        /// <summary>
        /// For quarter 3 the month is (3 - 1) * 3 + 1 = 7, so the result is 1 July of the same year
        /// at 00:00.
        /// </summary>
        public static DateTime GetQuartalsAnfang(DateTime referenz) => new DateTime(referenz.Year, (GetQuartal(referenz) - 1) * 3 + 1, 1);

        public static DateTime GetQuartalsEnde(DateTime referenz)
        {
            var qA = GetQuartalsAnfang(referenz);
            qA = qA.AddMonths(3);
            return qA.AddDays(-1);
        }

        public static DateTime GetQuartalsAnfang(int jahr, int quartal) => new DateTime(jahr, (quartal - 1) * 3 + 1, 1);

        public static DateTime GetQuartalsEnde(int jahr, int quartal)
        {
            var qA = GetQuartalsAnfang(jahr, quartal);
            qA = qA.AddMonths(3);
            return qA.AddDays(-1);
        }

        /// <summary>
        /// The text needs at least six characters: the year comes from the first four and the
        /// quarter from index 5, and index 4 is not checked. A quarter digit of 0 or above 4 puts
        /// the month outside 1 to 12, and the DateTime constructor throws.
        /// </summary>
        public static DateTime GetQuartalsAnfang(string quartal)
        {
            // Format "2018/1"
            var jahr = int.Parse(quartal.Substring(0, 4));
            var quart = int.Parse(quartal.Substring(5, 1));

            return new DateTime(jahr, (quart - 1) * 3 + 1, 1);
        }

        public static DateTime GetQuartalsEnde(string quartal)
        {
            var jahr = int.Parse(quartal.Substring(0, 4));
            var quart = int.Parse(quartal.Substring(5, 1));

            var qA = GetQuartalsAnfang(jahr, quart);
            qA = qA.AddMonths(3);
            return qA.AddDays(-1);
        }
    }
}
