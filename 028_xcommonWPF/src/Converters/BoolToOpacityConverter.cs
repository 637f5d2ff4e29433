/*
 * Turns a bool into an opacity, with the converter parameter giving the level for one of the two
 * states. A non-negative parameter is the opacity for true, and false gets 1. A negative
 * parameter, negated, is the opacity for false, and true gets 1. Non-bool values yield 0.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    /// <summary>
    /// Converts bool values to double values which
    /// can be used as opacity property
    /// </summary>
    [ValueConversion(typeof(bool), typeof(double))]
    [Localizability(LocalizationCategory.NeverLocalize)]
    public class BoolToOpacityConverter : IValueConverter
    {
        private static BoolToOpacityConverter _instance;

        public static BoolToOpacityConverter Instance => _instance 
                                                        ?? (_instance = new BoolToOpacityConverter());

        /// <summary>
        /// Reads the parameter as a double from a double, int or string. Strings have commas
        /// replaced by dots and are parsed with the invariant culture, so "0,3" and "0.3" both give
        /// 0.3. Anything else, or an unparseable string, gives 0.
        /// </summary>
        private static double ConvertToDouble(object value)
        {
            double doubleValue = 0;
            if (value is double)
            {
                doubleValue = (double)value;
            }
            else if (value is int)
            {
                doubleValue = (int)value;
            }
            else if (value is string)
            {
                double.TryParse(((string)value).Replace(',', '.').Trim(), 
                    NumberStyles.Number, CultureInfo.InvariantCulture, out doubleValue);
            }
            return doubleValue;
        }

        public object Convert(object value,
         Type targetType, object parameter,
         CultureInfo culture)
        {
            double opacity = 0;
            if (value is bool)
            {
                opacity = ConvertToDouble(parameter);
                // Example: parameter "-0.4" makes false give 0.4 and true give 1. Parameter "0.4"
                // makes true give 0.4 and false give 1. No parameter makes true give 0.
                if (opacity < 0)
                {
                    if ((bool)value)
                    {
                        opacity = 1;
                    }
                    else
                    {
                        opacity = -opacity;
                    }
                }
                else
                {
                    if (!(bool) value)
                    {
                        opacity = 1;
                    }
                }
            }
            return opacity;
        }

        public object ConvertBack(object value,
            Type targetType, object parameter,
            CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
