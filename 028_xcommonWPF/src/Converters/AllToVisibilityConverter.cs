/*
 * Maps a bound value to a Visibility: Visible when the value is present, and Collapsed otherwise,
 * or Hidden when the converter parameter reads "Hidden". Null, bool, string, int, double and float
 * follow the same rules as AllToBoolConverter. DateTime.MinValue also counts as empty, and every
 * other type is shown.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class AllToVisibilityConverter : IValueConverter
    {
        private static AllToVisibilityConverter _instance;
        public static AllToVisibilityConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AllToVisibilityConverter();
                }
                return _instance;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed is the default, so each branch only has to switch to Visible when its
            // value counts as present.
            var visibility = Visibility.Collapsed;
            if (value == null)
            {
                // empty
            }
            else if (value is bool)
            {
                if ((bool)value)
                {
                    visibility = Visibility.Visible;
                }
            }
            else if (value is string)
            {
                if (((string)value).Length != 0)
                {
                    visibility = Visibility.Visible;
                }
            }
            else if (value is int)
            {
                if ((int)value != 0)
                {
                    visibility = Visibility.Visible;
                }
            }
            else if (value is double)
            {
                if ((double)value != 0)
                {
                    visibility = Visibility.Visible;
                }
            }
            else if (value is float)
            {
                if (((float)value) != 0f)
                {
                    visibility = Visibility.Visible;
                }
            }
            else if (value is DateTime)
            {
                // A default DateTime equals MinValue, so an unset date hides the element.
                if (((DateTime)value) != DateTime.MinValue)
                {
                    visibility = Visibility.Visible;
                }
            }
            else
            {
                // Any other non-null object, such as a collection or an enum, is shown whatever
                // its content.
                visibility = Visibility.Visible;
            }

            // Hidden keeps the element's layout space, while Collapsed removes it. The parameter
            // only changes how an invisible result is expressed and never hides a visible one.
            // Example: parameter "Hidden" with value 0 gives Hidden; with value 5 it gives
            // Visible.
            if (visibility == Visibility.Collapsed && 
                parameter?.ToString() == "Hidden")
            {
                visibility = Visibility.Hidden;
            }
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
