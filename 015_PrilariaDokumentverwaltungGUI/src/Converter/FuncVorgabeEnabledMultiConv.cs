/*
 * Decides whether a metadata combo box is enabled from two bound values, an HinzuVmEnum mode and a
 * Vorgabe, with the converter parameter naming the field the box edits. It returns false to lock
 * the box and true otherwise; a wrong number of values or a non-string parameter leaves the box
 * enabled.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Prilaria.Dokumentverwaltung.DataClasses;

namespace Prilaria.Dokumentverwaltung.GUI.Converter;

/// <summary>
/// Dieser Converter wird verwendet, um den State von Comboboxen, auf einer Seite,
/// innerhalb der Metadaten zu steuern.
/// </summary>
public class FuncVorgabeEnabledMultiConv : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length != 2)
        {
            return true;
        }

        if (parameter is string target)
        {
            // In Replace or KorrBereits mode the listed fields are locked whatever the Vorgabe
            // holds; e.g. target "mimeType" in Replace mode returns false.
            if (values[0] is HinzuVmEnum modus && (modus == HinzuVmEnum.Replace || modus == HinzuVmEnum.KorrBereits))
            {
                if (target == "healthcareFacilityTypeCode" || target == "practiceSettingCode" ||
                    target == "classCode" || target == "formatCode" ||
                    target == "typeCode" || target == "confidentialityCode" ||
                    target == "mimeType")
                {
                    return false;
                }
            }

            // A Vorgabe locks only a field it already fills with a non-null value. Only classCode,
            // typeCode, formatCode and eventCode are checked, and eventCode is never locked by the
            // mode alone.
            if (values[1] is Vorgabe vorgabe)
            {
                if (target == "classCode" && vorgabe.ClassCode != null)
                {
                    return false;
                }

                if (target == "typeCode" && vorgabe.TypeCode != null)
                {
                    return false;
                }

                if (target == "formatCode" && vorgabe.FormatCode != null)
                {
                    return false;
                }

                if (target == "eventCode" && vorgabe.EventCode != null)
                {
                    return false;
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
