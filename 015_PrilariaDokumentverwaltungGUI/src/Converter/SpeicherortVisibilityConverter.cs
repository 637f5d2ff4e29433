/*
 * Decides the visibility of upload or download controls from where a document is stored. With the
 * parameter "Upload", the control collapses when the locations contain SpeicherortTyp.Epa; with
 * "Download", it collapses when they contain SpeicherortTyp.Lokal. The locations come either
 * directly from a List<SpeicherortTyp> or from a Dokument's Speicherort. Every other case,
 * including a null or different parameter, returns Visible.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.GUI.VM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class SpeicherortVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is List<SpeicherortTyp> liste)
            {
                if (parameter is string para)
                {
                    // For example, a list holding both Epa and Lokal collapses the control for
                    // both parameters, while an empty list leaves it visible.
                    if (para == "Upload" && liste.Contains(SpeicherortTyp.Epa))
                    {
                        return Visibility.Collapsed;
                    }
                    if (para == "Download" && liste.Contains(SpeicherortTyp.Lokal))
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            // This applies the same rule to a whole Dokument, reading its Speicherort collection.
            if (value is Dokument dok)
            {
                if (parameter is string para)
                {
                    if (para == "Upload" && dok.Speicherort.Contains(SpeicherortTyp.Epa))
                    {
                        return Visibility.Collapsed;
                    }
                    if (para == "Download" && dok.Speicherort.Contains(SpeicherortTyp.Lokal))
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
