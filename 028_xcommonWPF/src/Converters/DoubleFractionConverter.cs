/*
 * Scales a bound number by a factor given as the converter parameter, e.g. a width of 300 with
 * parameter "0.5" gives 150. Both operands may be a double, an int or a string. If either cannot
 * be read, the original value passes through unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class DoubleFractionConverter : IValueConverter
    {
        private static DoubleFractionConverter _instance;
        public static DoubleFractionConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DoubleFractionConverter();
                }
                return _instance;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (TryToConvertToDouble(value, out double doubleValue) && 
                TryToConvertToDouble(parameter, out double fraction))
            {
                return doubleValue * fraction;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Strings are parsed with the invariant culture, so they must use a dot as the decimal
        /// separator. Other types, such as float or decimal, return false and leave doubleValue at
        /// 0.
        /// </summary>
        private static bool TryToConvertToDouble(object value, out double doubleValue)
        {
            bool returnValue = false;
            doubleValue = 0;
            if (value is double)
            {
                doubleValue = (double) value;
                returnValue = true;
            }
            else if (value is int)
            {
                doubleValue = (int) value;
                returnValue = true;
            }
            else if (value is string)
            {
                returnValue = double.TryParse((string)value, NumberStyles.Number,
                    CultureInfo.InvariantCulture, out doubleValue);
            }
            return returnValue;
        }
    }
}
