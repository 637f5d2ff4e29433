/*
 * Reads display texts for enum values from attributes on the enum member. Each public method tries
 * the attributes in its own fallback order and ends at the member name. For example, a member that
 * has only a ShortDescriptionAttribute with the text Kurz also returns Kurz from GetDescription,
 * and a member with no attributes returns its name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using x.common.Net.Attributes;

namespace x.common.Net.Tools
{
    /// <summary>
    /// Application-weit nutzbare Extensions.
    /// </summary>
    public static class DescriptionHelper
    {
        public static string GetDescription(Enum value)
        {
            return GetDescriptionImpl(value) ?? GetShortDescriptionImpl(value) ?? value.ToString();
        }

        public static string GetShortDescription(Enum value)
        {
            return GetShortDescriptionImpl(value) ?? GetDescriptionImpl(value) ?? value.ToString();
        }

        public static string GetUltraShortDescription(Enum value)
        {
            // Falls back through the whole short-description chain, so the result ends at the
            // member name when no attribute is set.
            return GetUltraShortDescriptionImpl(value) ?? GetShortDescription(value);
        }

        /// <summary>
        /// Liefert die Plural-Form der Description zum Wert.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescriptionPlural(Enum value)
        {
            return GetDescriptionPluralImpl(value) ?? GetDescriptionImpl(value) ?? GetShortDescriptionImpl(value) ?? value.ToString();
        }

        private static string GetDescriptionImpl(Enum value)
        {
            // The member is looked up by the value's name. A value that is not a single named
            // member, such as an undefined number, finds no member, and First then throws
            // InvalidOperationException.
            return value.GetType().GetMember(value.ToString()).First().GetCustomAttribute<DescriptionAttribute>()?.Description;
        }

        private static string GetShortDescriptionImpl(Enum value)
        {
            return value.GetType().GetMember(value.ToString()).First().GetCustomAttribute<ShortDescriptionAttribute>()?.Description;
        }

        private static string GetDescriptionPluralImpl(Enum value)
        {
            return value.GetType().GetMember(value.ToString()).First().GetCustomAttribute<DescriptionPluralAttribute>()?.DescriptionPlural;
        }

        private static string GetUltraShortDescriptionImpl(Enum value)
        {
            return value.GetType().GetMember(value.ToString()).First().GetCustomAttribute<UltraShortDescriptionAttribute>()?.Description;
        }
    }
}
