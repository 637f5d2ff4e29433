/*
 * Shows the link column only when at least one document refers to more than one id and the filter
 * in values[1] is not set. With the two expected values it otherwise collapses the column, while
 * unexpected input shows it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DTO;

namespace Prilaria.Dokumentverwaltung.GUI.Converter;

public class LinkColumnVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length != 2)
        {
            return Visibility.Visible;
        }

        var dokumentList = values[0];
        var mdFilter = values[1];
        if (dokumentList is IEnumerable<Dokument> docList
            && mdFilter is Filter<List<string>> filter)
        {
            // A document whose ReferenceIdList has two entries is enough to qualify.
            if (docList.Count(x => x.ContainerEpaDokument.ReferenceIdList.Count() > 1) > 0 && !filter.Gesetzt)
            {
                return Visibility.Visible;

            }

            return Visibility.Collapsed;
        }

        return Visibility.Visible;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
