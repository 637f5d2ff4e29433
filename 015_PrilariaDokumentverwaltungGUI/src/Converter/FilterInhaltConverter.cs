/*
 * Produces the display text for one filter value by branching on its runtime type. A date range
 * becomes month-and-year text, an IheAutor its VollerName, a Dokument its container title, and a
 * List<string> a fixed label. Any other value is returned unchanged, and converting back yields
 * null.
 */
using Prilaria.TI.Ihe;
using Prilaria.Dokumentverwaltung.DataClasses;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class FilterInhaltConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is Tuple<DateTime,DateTime> date)
            {
                // Each bound is written only when it is later than DateTime.MinValue, so an unset
                // end is left out. Month names come from CultureInfo.CurrentCulture, not the
                // culture argument. For example, a von in the third month and an unset bis give
                // "Von " followed by the third month's name, the year and a trailing space.
                var (von, bis) = date;
                var result = string.Empty;
                if(von > DateTime.MinValue)
                {
                    result += "Von ";
                    if (von.Month > 0)
                    {
                        result += CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(von.Month) + " ";
                    }
                    if (von.Year > 0)
                    {
                        result += von.Year.ToString() + " ";
                    }
                }
                // When both bounds are set, the two parts run together, as in "Von <month> <year>
                // Bis <month> <year> ", still ending with a space.
                if (bis > DateTime.MinValue)
                {
                    result += "Bis ";
                    if (bis.Month > 0)
                    {
                        result += CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(bis.Month) + " ";
                    }
                    if (bis.Year > 0)
                    {
                        result += bis.Year.ToString() + " ";
                    }
                }
                return result;
            }
            if( value is IheAutor autor)
            {
                return autor.VollerName;
            }
            if( value is Dokument dok)
            {
                return dok.ContainerEpaDokument.Titel;
            }
            // Only the type is checked here; the list contents are never shown.
            if(value is List<string>)
            {
                return "Verknüpfungen";
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
