/*
 * Enables a link check box only when linking the row's document (values[0]) to the reference
 * document (values[1]) would create a new link. Any other shape of input leaves the box enabled.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Prilaria.Dokumentverwaltung.DataClasses;

namespace Prilaria.Dokumentverwaltung.GUI.Converter;

/// <summary>
/// Dieser Converter wird verwendet, um zu steuern,
/// wann die Link-Checkboxen aktiviert werden sollen.
/// </summary>
public class LinkCheckBoxEnabledMultiValueConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Count() == 2)
        {
            if (values[0] is Dokument dokument)
            {
                if (values[1] is Dokument referenceDokument)

                {
                    // A document cannot be linked to itself; equality here is the == operator on
                    // Dokument.
                    if (dokument == referenceDokument)
                    {
                        return false;

                    }

                    // A link that already exists in either direction disables the box: the row's
                    // ReferenceIdList holds the reference's DocumentEntryUniqueId, or the reverse
                    // is true.
                    if (dokument.ContainerEpaDokument.ReferenceIdList.Contains(referenceDokument.ContainerEpaDokument.DocumentEntryUniqueId))
                    {
                        return false;

                    }

                    if (referenceDokument.ContainerEpaDokument.ReferenceIdList.Contains(dokument.ContainerEpaDokument.DocumentEntryUniqueId))
                    {
                        return false;

                    }
                    return true;
                }   
            }
        } 
        
        return true;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
