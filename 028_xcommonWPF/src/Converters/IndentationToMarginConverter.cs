/*
 * Turns an integer indentation level into a left margin of level times a per-level length. That
 * length is 20 by default or comes from the parameter as an int, a double or an invariant-culture
 * string. Example: level 3 with parameter "15" gives a left margin of 45. Non-int values give a
 * zero Thickness.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace x.common.WPF.Converters
{
    public class IndentationToMarginConverter : IValueConverter
    {
        private static IndentationToMarginConverter _instance;
        public static IndentationToMarginConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IndentationToMarginConverter();
                }
                return _instance;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            double lengthInOnePart = 20;
            if (parameter is int)
            {
                lengthInOnePart = (int) parameter;
            }
            else if (parameter is double)
            {
                lengthInOnePart = (double) parameter;
            }
            else if (parameter is string)
            {
                // AllowDecimalPoint without AllowLeadingSign rejects "-5", and an unparseable
                // string keeps the default of 20. Trim removes surrounding whitespace, which these
                // styles would otherwise reject.
                if (double.TryParse(((string)parameter).Trim(), NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out var result))
                {
                    lengthInOnePart = result;
                }
            }
            if (value is int)
            {
                return new Thickness((int)value * lengthInOnePart, 0, 0, 0);
            }
            return new Thickness();
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
