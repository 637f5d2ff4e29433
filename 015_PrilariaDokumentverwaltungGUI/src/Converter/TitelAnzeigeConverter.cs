/*
 * Returns the title text for a Dokument, or for its selected older version when one is set. For
 * Videobild entries, the title is loaded as a property set and expanded into an info line plus one
 * line per picture. Null or non-Dokument values give an empty string, and converting back yields
 * null.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class TitelAnzeigeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (value is Dokument dok1)
                {
                    // SelectedAlteVersion takes precedence, so the shown title follows the chosen
                    // older version.
                    Dokument dokument = dok1.SelectedAlteVersion == null ? dok1 : dok1.SelectedAlteVersion;
                    if (dokument.DokBed == EintragTyp.Videobild)
                    {
                        Prilaria.Common.SlProperties slProp = new Prilaria.Common.SlProperties();
                        slProp.Load(dokument.ContainerEpaDokument.Titel);

                        // If the "Bilder" property is missing or not an integer, the raw title is
                        // returned unchanged.
                        if (Int32.TryParse(slProp.GetProperty("Bilder"), out int NrOfPictures))
                        {
                            string result = slProp.GetProperty("Info");
                            // For example, Info "X" and Bilder 2 with Bild1 "a" and Bild2 "b" give
                            // "X\r\nBild 1: a\r\nBild 2: b\r\n". A missing Bild entry is skipped
                            // without leaving a blank line, and a missing Info adds no leading
                            // line.
                            result = result != null ? result + "\r\n" : string.Empty;
                            for (int i = 1; i <= NrOfPictures; i++)
                            {
                                string bild = slProp.GetProperty("Bild" + i);
                                if (bild != null)
                                {
                                    result += bild != null ? "Bild " + i + ": " + bild + "\r\n" : string.Empty;
                                }
                            }
                            return result;
                        }
                        return dokument.ContainerEpaDokument.Titel;
                    }
                    return dokument.ContainerEpaDokument.Titel;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
