/*
 * Computes a boolean from exactly two bound values, a HinzuVmEnum step and a DokumentVM sequence.
 * The result is false in only one case, and every other input, including wrong types or a
 * different count of values, gives true.
 */
using Prilaria.Dokumentverwaltung.GUI.VM;
using System.Linq;
using System.Windows.Data;
using System;
using System.Collections.Generic;
using Prilaria.Dokumentverwaltung.DataClasses;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class DetailsEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length == 2)
            {
                if (values[0] is HinzuVmEnum hinzuVm && values[1] is IEnumerable<DokumentVM> dokList)
                {
                    // Outside the Details step, the target is enabled without looking at the
                    // documents.
                    if (hinzuVm != HinzuVmEnum.Details)
                        return true;

                    // When there is more than one document, at least one must have IsSelected set;
                    // zero or one document leaves the result true.
                    if (dokList.Count() > 1)
                    {
                        return dokList.Count(x => x.IsSelected) > 0;
                    }
                }
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
