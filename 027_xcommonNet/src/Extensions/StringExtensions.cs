using System;
using System.Collections.Generic;
using System.Linq;

namespace x.common.Net.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Lazy sequence of match positions. Example "aaaa" with "aa": overlapping gives 0, 1, 2,
        /// otherwise 0, 2.
        /// </summary>
        public static IEnumerable<int> IndicesOf(this string source, string find, bool allowOverlapping = false, StringComparison comparison = StringComparison.CurrentCulture)
        {
            var lastIndex = source.IndexOf(find, comparison);

            while (lastIndex >= 0)
            {
                yield return lastIndex;
                if (allowOverlapping)
                {
                    lastIndex = source.IndexOf(find, lastIndex + 1, comparison);
                }
                else
                {
                    // Resumes after the whole match, so reported ranges never share characters.
                    lastIndex = source.IndexOf(find, lastIndex + find.Length, comparison);
                }
            }
        }

        public static string ConcatenateCommaSeparated(this IEnumerable<string> source, string finalSeparator = " und ")
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Materialised once, so Count, Take and Last do not enumerate the source repeatedly.
            var value = source as ICollection<string> ?? source.ToList();
            var count = value.Count;

            // Example: "a", "b", "c" gives "a, b und c"; two items give "a und b".
            return count switch
            {
                0 => string.Empty,
                1 => value.Single(),
                _ => string.Join(", ", value.Take(count - 1)) + finalSeparator + value.Last()
            };
        }

        /// <summary>
        /// Wandelt den ersten Buchstaben eines übergebenen Strings in einen Großbuchstaben um
        /// </summary>
        /// <param name="theString">String, dessen erster Buchstabe in Großbuchstaben umgewandelt wird</param>
        /// <returns>String mit in einen Großbuchstaben umgewandeltem ersten Buchstaben</returns>
        public static string ToFirstCharUpper(this string theString)
        {
            // Null and empty strings come back unchanged. char.ToUpper follows the current
            // culture.
            if (string.IsNullOrEmpty(theString))
                return theString;

            return char.ToUpper(theString[0]) + theString.Substring(1);
        }

        /// <summary>
        /// Kürzt den String, wenn er die maximal zulässige Länge überschreitet. Andernfalls wird der String unverändert zurückgegeben. 
        /// </summary>
        /// <param name="value">Zu kürzender String</param>
        /// <param name="maxLength">Maximal zulässige Länge des Strings</param>
        /// <returns>Gekürzter oder andernfalls unverändert der übergibene String</returns>
        public static string CutToLength(this string value, int maxLength) =>
            value?.Length > maxLength ? value.Substring(0, maxLength) : value ?? string.Empty;
    }
}
