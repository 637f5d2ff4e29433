/*
 * Converts between LanguageCode enum names such as deDE and the hyphenated form de-DE, in both
 * directions.
 */
using System;


namespace Prilaria.TI.Ihe
{
    public static class LanguageCodeExtensions
    {
        public static string ToCodeString(this LanguageCode code)
        {
            // Inserts a hyphen after the first two characters of the enum name, so deDE becomes
            // "de-DE".
            return code.ToString().Substring(0, 2) + "-" + code.ToString().Substring(2);
        }

        public static bool ToLanguageCode(this string codeString, out LanguageCode code)
        {
            // Any string that is not five characters long with a hyphen at index 2 returns false
            // with deDE as the out value. The input must not be null, because Length is read
            // first.
            if (codeString.Length != 5 || codeString[2] != '-')
            {
                code = LanguageCode.deDE;
                return false;
            }
            LanguageCode res;
            // Case is normalised before parsing, so "DE-de" becomes "deDE". A well-formed string
            // that names no enum member also yields false and deDE.
            string simplecode = codeString.Substring(0, 2).ToLower() + codeString.Substring(3, 2).ToUpper();
            if (Enum.TryParse<LanguageCode>(simplecode, out res))
            {
                code = res;
                return true;
            }
            else
            {
                code = LanguageCode.deDE;
                return false;
            }
        }
    }
}
