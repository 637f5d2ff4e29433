using System;
using System.Globalization;

namespace x.common.Net
{
    public class HotlineKennwort
    {
        /// <summary>
        /// Der erste Buchstabe hängt vom vorderen Array ab, der Dritte vom hinteren.
        /// Der zweite und vierte Buchstabe kommen aus dem Wochentag.
        /// </summary>
        /// <returns></returns>
        public static string GetHotlineKennwort()
        {
            // The first four-character half and the second half are indexed with the same
            // day-derived offset, so character 1 and character 3 always come from the same column
            // of this table.
            string wochentagAbhaengigerAnfang = "NEZDVFSSAN" + "UIWRIÜEICE";
            CultureInfo germanCulture = new CultureInfo("de-DE");

            // The German day name is upper-cased, so characters 2 and 4 are upper-case letters
            // taken from it.
            String wochentag = DateTime.Now.ToString("dddd", germanCulture).ToUpper();
            // Day of month modulo 10 gives 0..9. For example, on the 23rd the offset is 3, which
            // reads index 3 and index 13 of the table.
            int tagAbhaengigesEnde = DateTime.Now.Day % 10;

            char[] kennwort = new char[4];

            kennwort[0] = wochentagAbhaengigerAnfang[tagAbhaengigesEnde];
            kennwort[1] = wochentag[1];
            kennwort[2] = wochentagAbhaengigerAnfang[tagAbhaengigesEnde + 10];
            kennwort[3] = wochentag[0];

            return new string(kennwort);
        }
    }
}
