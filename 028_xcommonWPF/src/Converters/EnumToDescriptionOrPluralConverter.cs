/*
 * A multi-binding converter that picks an enum's singular or plural description from a count, with
 * values[0] the enum and values[1] the count. Only a count of exactly 1 gives the singular,
 * whether as an int, a decimal or the trimmed string "1". Anything other than two values, or a
 * non-enum first value, gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace x.common.WPF.Converters
{
    public class EnumToDescriptionOrPluralConverter : IMultiValueConverter
    {
        private static EnumToDescriptionOrPluralConverter _instance;

        public static EnumToDescriptionOrPluralConverter Instance => _instance 
                                        ?? (_instance = new EnumToDescriptionOrPluralConverter());
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 2)
            {

                if (values[0] is Enum enumValue)
                {
                    // Plural is the default, so 0, null and any unlisted type read as plural; a
                    // double 1.0 also stays plural, since double has no case below.
                    var takePlural = true;
                    switch (values[1])
                    {
                        case int intValue:
                            takePlural = intValue != 1;
                            break;
                        case decimal decimalValue:
                            takePlural = decimalValue != 1.0m;
                            break;
                        case string value:
                            takePlural = value.Trim() != "1";
                            break;
                    }
                    if (takePlural)
                    {
                        return x.common.Net.Tools.DescriptionHelper.GetDescriptionPlural(enumValue);
                    }
                    return x.common.Net.Tools.DescriptionHelper.GetDescription(enumValue);
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One DoNothing per target type leaves every source unchanged.
            return Array.ConvertAll(targetTypes, t => Binding.DoNothing);
        }
    }
}
