/*
 * Shows an enum value as its description text from DescriptionHelper, with the parameter choosing
 * a variant. "Short" prefers the short description and falls back to the full one. "Capitalize"
 * upper-cases the first character, and "HyphenInsteadOfEmptyString" shows "-" when no description
 * exists. Non-enum values are shown via ToString, and null as an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using x.common.Net.Extensions;
using x.common.Net.Tools;

namespace x.common.WPF.Converters
{
    public class EnumToDescriptionConverter : IValueConverter
    {
        private static EnumToDescriptionConverter _instance;
        public static EnumToDescriptionConverter Instance => _instance 
                                                                ?? (_instance = new EnumToDescriptionConverter());

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Enum enumValue))
            {
                return value?.ToString() ?? string.Empty;
            }

            var commandText = parameter as string;
            var description = string.Empty;
            if (commandText == "Short")
            {
                description = DescriptionHelper.GetShortDescription(enumValue) ?? string.Empty;
            }
            // Runs both when the parameter is not "Short" and when the short description was
            // empty, so the full description is always the fallback.
            if (string.IsNullOrEmpty(description))
            {
                description = DescriptionHelper.GetDescription(enumValue) ?? string.Empty;
            }
            if (commandText == "Capitalize" &&
                description.Length > 0)
            {
                description = description.ToFirstCharUpper();
            }
            if (commandText == "HyphenInsteadOfEmptyString" &&
                string.IsNullOrEmpty(description))
            {
                description = "-";
            }
            return description;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
