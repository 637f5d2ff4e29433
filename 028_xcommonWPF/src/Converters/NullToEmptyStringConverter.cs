/*
 * Replaces a null bound value with an empty string and passes every other value through unchanged
 * rather than as text, so non-null values keep their type. The converter works one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class NullToEmptyStringConverter : IValueConverter
    {
        private static NullToEmptyStringConverter _instance;
        public static NullToEmptyStringConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NullToEmptyStringConverter();
                }
                return _instance;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
