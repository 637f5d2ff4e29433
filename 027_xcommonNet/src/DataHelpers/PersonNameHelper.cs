using System.Linq;

namespace x.common.Net.DataHelpers
{
    public static class PersonNameHelper
    {
        /// <summary>
        /// Anzeigename in der Lesereihenfolge, z.B. "Dr. Max Freiherr von Mustermann"; leere Teile entfallen.
        /// </summary>
        public static string GetDisplayName(string lastName, string firstName, string academicTitle, string nameZusatz, string namePrefix)
        {
            return string.Join(" ", new[] { academicTitle, firstName, nameZusatz, namePrefix, lastName }
                .Where(p => !string.IsNullOrWhiteSpace(p))
                .Select(p => p.Trim()));
        }
    }
}
