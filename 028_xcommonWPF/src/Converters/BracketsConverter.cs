/*
 * Wraps the bound value's text in square brackets for display, e.g. 42 gives "[42]". Null gives
 * "[]", because the null-conditional yields null and string concatenation treats it as empty. The
 * converter works one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class BracketsConverter : IValueConverter
    {
        private static BracketsConverter _instance;
        public static BracketsConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BracketsConverter();
                }
                return _instance;
            }
        }
        public object Convert(object value, Type targetType,
        object parameter, CultureInfo culture)
        {
            return "[" + (value?.ToString()) + "]";
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
