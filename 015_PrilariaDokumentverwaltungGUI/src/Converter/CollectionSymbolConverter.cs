using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Prilaria.Dokumentverwaltung.DataClasses.Enum;

namespace Prilaria.Dokumentverwaltung.GUI.Converter;

/// <summary>
/// Dieser Converter konvertiert ein <see cref="CollectionSymbol"/> in eine <see cref="PathGeometry"/>
/// (das entsprechende SVG-Symbol).
/// Man verwendet ihn, um ein bestimmtes Icon abhängig vom Collection-Typ (Anonym, Lokal, Azure) zu laden.
/// </summary>
public class CollectionSymbolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Fallback geometry, returned when the value is not a CollectionSymbol or the resource
        // lookup throws.
        var geometry = Geometry.Parse(
            "M7.5160018,7.0210069L32,7.0210069 26.112001,21.280001 2.2460016,21.280001z M0,0L9.2969996,0 11.158,4.0930236 26.091997,4.0930236 26.087999,5.3469933 6.3500015,5.3469933 0.46300124,21.280001 0,21.280001z");
        CollectionSymbol kind;
        if (value is CollectionSymbol symbol)
        {
            kind = symbol;
        }
        else
        {
            return geometry; // Fallback, hoffentlich wird nie verwendet
        }

        // A new ResourceDictionary is loaded from the style file on every call; the key is the
        // enum member name, so renaming a member needs a matching resource key.
        var rd = new ResourceDictionary();
        rd.Source = new Uri("/Prilaria.Dokumentverwaltung.GUI;component/Style/DokumentverwaltungStyle.xaml",
            UriKind.RelativeOrAbsolute);
        try
        {
            // A missing key yields null through "as", not the fallback; only an exception while
            // loading reaches the catch.
            return rd[kind.ToString()] as PathGeometry;
        }
        catch (Exception)
        {
            Console.WriteLine("Hm..");
        }

        return geometry; // Fallback, hoffentlich wird nie verwendet
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
