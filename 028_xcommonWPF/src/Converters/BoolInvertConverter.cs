/*
 * Negates a bound bool, returns false for null and true for any other non-bool value. ConvertBack
 * runs the same negation, so a two-way binding writes the inverted value back, e.g. a target value
 * of true stores false in the source.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class BoolInvertConverter : IValueConverter
    {
        private static BoolInvertConverter _instance;
        public static BoolInvertConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BoolInvertConverter();
                }
                return _instance;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are neither null nor bool fall through and keep this true.
            var retValue = true;
            if (value == null)
            {
                retValue = false;
            }
            else if (value is bool)
            {
                retValue = !(bool)value;
            }
            return retValue;
        }
        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
