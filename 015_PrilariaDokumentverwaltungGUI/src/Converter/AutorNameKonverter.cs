/*
 * Builds a display name for a single IheAutor by joining its name parts with single spaces. Any
 * other value falls back to its ToString text, and converting back yields null.
 */
using Prilaria.TI.Ihe;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class AutorNameKonverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IheAutor autor)
            {
                // The parts go in this order: Namensvorsatz, Vorname, WeitereVornamen, Nachname,
                // Namenszusatz. Null or empty parts are dropped, so no double spaces appear; an
                // author with only Vorname and Nachname set gives "Vorname Nachname".
                var result = new List<string> { autor.Namensvorsatz, autor.Vorname, autor.WeitereVornamen, autor.Nachname, autor.Namenszusatz};
                return String.Join(" ", result.Where(x=>!String.IsNullOrEmpty(x)));
            }
            return value.ToString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
