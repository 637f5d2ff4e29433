/*
 * Turns a bound value of any type into a true/false flag for WPF bindings. Null, false, an empty
 * string and a zero int, double or float give false. Every other value gives true, including types
 * not tested here. A lazily created shared Instance lets other converters, such as the font-weight
 * one, reuse the same rules.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class AllToBoolConverter : IValueConverter
    {
        private static AllToBoolConverter _instance;
        public static AllToBoolConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AllToBoolConverter();
                }
                return _instance;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Starts at true so that any type not matched below, such as a decimal or an enum,
            // counts as true.
            var isVisible = true;
            if (value == null)
            {
                isVisible = false;
            } 
            else if (value is bool)
            {
                isVisible = (bool) value;
            }
            else if (value is string)
            {
                isVisible = ((string)value).Length > 0;
            }
            else if (value is int)
            {
                isVisible = (int)value != 0;
            }
            else if (value is double)
            {
                isVisible = (double)value != 0;
            }
            else if (value is float)
            {
                isVisible = ((float)value) != 0f;
            }
            return isVisible;
        }
        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            // Binding.DoNothing tells the binding engine to leave the source untouched, so the
            // converter works one way only.
            return Binding.DoNothing;
        }
    }
}
