/*
 * Joins the VollerName values of a sequence of IheAutor objects into one comma-separated display
 * string. Any other input gives an empty string, and converting back yields null.
 */
using Prilaria.TI.Ihe;
using Prilaria.Dokumentverwaltung.DataClasses;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class AutorDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;
            // For example, two authors with the names A and B give "A, B", and an empty sequence
            // gives an empty string.
            if (value is IEnumerable<IheAutor> autoren)
            {
                result = string.Join(", ", autoren.Select(x => x.VollerName));
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
