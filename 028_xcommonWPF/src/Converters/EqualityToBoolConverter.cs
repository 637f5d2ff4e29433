/*
 * A multi-binding converter that returns true when every bound value equals the first under
 * object.Equals, and false at the first mismatch. With zero or one value the loop never runs, so
 * the result is true. Boxed values compare by value and type, so int 5 matches int 5 but not
 * double 5.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class EqualityToBoolConverter : IMultiValueConverter
    {
        private static EqualityToBoolConverter _instance;
        public static EqualityToBoolConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EqualityToBoolConverter();
                }
                return _instance;
            }
        }


        public object Convert(object[] values, Type targetType, 
            object parameter, CultureInfo culture)
        {
            for (var i = 1; i < values.Length; i++)
            {
                if (!Equals(values[0], values[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, 
            object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
