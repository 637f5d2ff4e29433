/*
 * Formats a VarDateTime, whose parts below the year may be absent, as text in day.month.year order
 * with an optional time ending in " Uhr". A zero year gives null, other values pass through
 * unchanged, and converting back yields null.
 */
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class VarDateTimeAnzeigeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VarDateTime varDateTime)
            {
                if(varDateTime.Jahr == 0)
                {
                    return null;
                }
                string result = varDateTime.Jahr.ToString();
                // Month and then day are prepended, each padded to two digits, and missing parts
                // are left out. For example, Tag 5 and Monat 3 give "05.03." followed by the year.
                result = (varDateTime.Monat.HasValue ? varDateTime.Monat.Value.ToString("d2") + "." : "") + result;
                result = (varDateTime.Tag.HasValue ? varDateTime.Tag.Value.ToString("d2") + "." : "") + result;
                if (!varDateTime.Stunde.HasValue)
                {
                    return result;
                }
                // The hour is not padded, while minutes and seconds are: Stunde 9 with Minute 5
                // gives " 9:05 Uhr". Seconds appear only when minutes do, and without minutes the
                // suffix follows the hour directly.
                result += " " + varDateTime.Stunde.ToString();
                if (varDateTime.Minute.HasValue)
                {
                    result += ":" + varDateTime.Minute.Value.ToString("d2");
                    result += varDateTime.Sekunde.HasValue ? ":" + varDateTime.Sekunde.Value.ToString("d2") : "";
                }
                result += " Uhr";
                return result;
            }
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
