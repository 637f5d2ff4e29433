/*
 * Maps a bound value to FontWeights.Bold when AllToBoolConverter rates it true, and to
 * FontWeights.Normal otherwise. Null, empty strings and zero numbers therefore render in normal
 * weight.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class AllToFontWeightConverter : IValueConverter
    {
        private static AllToFontWeightConverter _instance;
        public static AllToFontWeightConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AllToFontWeightConverter();
                }
                return _instance;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fontWeight = FontWeights.Normal;
            // Delegates the true/false check; the cast to bool holds because
            // AllToBoolConverter.Convert returns a bool on every path.
            var isBold = (bool) AllToBoolConverter.Instance.Convert(
                value, typeof (bool), parameter, culture);
            if (isBold)
            {
                fontWeight = FontWeights.Bold;
            }
            return fontWeight;
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
