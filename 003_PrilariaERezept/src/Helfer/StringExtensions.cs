using System;
using System.Linq;

namespace Prilaria.ERezept.Helfer
{
    internal static class StringExtensions
    {

        /// <summary>
        /// Schneidet von links aus einem String die gewünschte Zeichen ab. 
        /// </summary>
        /// <param name="s">Zeichenkette in der abgeschnitten werden soll</param>
        /// <param name="length">Anzahl der gewünschten Zeichen</param>
        public static string Left(this string s, int length)
        {
            // Null and empty both give an empty string instead of throwing.
            if (String.IsNullOrEmpty(s))
                return "";

            // A length beyond the string is capped and a negative one becomes zero, so Substring
            // never throws.
            length = Math.Min(s.Length, length);
            if (length < 0)
                length = 0;

            return s.Substring(0, length);
        }
    }
}
