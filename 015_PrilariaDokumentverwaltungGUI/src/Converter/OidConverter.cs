/*
 * Maps root OID strings to readable names for display. Convert looks the value up in
 * OidDisplayValues and returns the name, or returns the value unchanged when it is not a string or
 * not in the table. ShortListMultiConverter uses this converter to label its CodeSystem groups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter;

/// <summary>
/// Der OidConvertor übersetzt einen übergebenen Root-OID in einen sprechenden Bezeichner.
/// </summary>
public class OidConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The lookup is an exact match with the dictionary's default string comparer. For example,
        // "1.2.276.0.76.5.491" becomes "ePA Vertraulichkeit", while the same OID with a trailing
        // space passes through unchanged.
        if (value is string oid && OidDisplayValues.TryGetValue(oid, out var newValue))
        {
            return newValue;
        }

        // Unknown values, including null and non-string values, are returned as given, so the
        // binding shows the raw OID.
        return value;
    }

    /// <summary>
    /// The conversion is one-way; any attempt to write back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Das wird verwendet, um einen Root-OID gegen einen sprechenden bezeichner zu tauschen.
    /// Die Liste muss manuell ergänzt werden.
    /// </summary>
    public Dictionary<string, string> OidDisplayValues
    {
        // The getter builds a new dictionary on every access, so each Convert call allocates the
        // whole table. New OIDs are added by extending the initializer. Because the initializer
        // uses Add, a duplicate key would throw ArgumentException on the first access.
        get
        {
            return new Dictionary<string, string>
            {
                {"1.3.6.1.4.1.19376.3.276.1.5.9", "Dokumententypen"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.4", "Ärztliche Fachrichtungen"},
                {"1.2.276.0.76.5.494", "Zahnärztliche Fachrichtungen"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.5", "Nicht-ärztliche Fachrichtungen"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.2", "Einrichtungsarten der patientenbezogenen Gesundheitsversorgung"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.3", "Einrichtungsarten ausserhalb der patientenbezogenen Gesundheitsversorgung"}, 
                {"1.3.6.1.4.1.19376.1.2.3", "Medical Summaries (XDS-MS)"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.6", "XDS FormatCode"}, 
                {"1.2.840.10008.2.6.1", "DICOM UID"}, 
                {"1.2.276.0.76.5.518", "Internationale statistische Klassifikation der Krankheiten und verwandter Gesundheitsprobleme (ICD), 10. Revision, German Modification ICD-10-GM Version 2022 BfArM, BMG"}, 
                {"1.2.276.0.76.5.519", "Operationen- und Prozedurenschlüssel nach §301 SGB V - OPS Internationale Klassifikation der Prozeduren in der Medizin Version 2022; BfArM, BMG"}, 
                {"1.2.276.0.76.5.533", "Klinische Dokumentenklassen-Liste"}, 
                {"1.2.840.10008.6.1.2", "DICOM Anatomic Region"}, 
                {"2.16.840.1.113883.4.642.4.64", "Signature Type Codes"}, 
                {"1.2.840.10008.2.16.4", "Acquisition Modality Codes"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.16", "Fallkontext bei Dokumentenerstellung"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.15", "Dokumenten-Warnhinweise"}, 
                {"1.2.276.0.76.5.223", "DMP"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.12", "Grund der Übermittlung"}, 
                {"1.2.276.0.76.5.491", "ePA Vertraulichkeit"}, 
                {"2.16.840.1.113883.5.25", "Confidentiality"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.10", "Betroffeneneinschätzung der Vertraulichkeitsstufe"}, 
                {"2.16.840.1.113883.6.1", "Logical Observation Identifier Names and Codes"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.8", "Dokumentenklassen"}, 
                {"1.2.276.0.76.5.114", "Weiterbildungsordnung Bundesarztregister"}, 
                {"1.2.276.0.76.5.514", "Facharzttitel der Ärztekammern"}, 
                {"1.2.276.0.76.5.492", "Qualifikationen zahnärztlicher Autoren"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.11", "Qualifikationen nicht ärztlicher Autoren"}, 
                {"1.2.276.0.76.5.493", "Ärztliche Berufsvarianten"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.13", "Prozessrollen für Autoren"}, 
                {"1.3.6.1.4.1.19376.3.276.1.5.14", "Patientenbeziehungsrollen für Autoren"},
                }; 
        }
    }
}
