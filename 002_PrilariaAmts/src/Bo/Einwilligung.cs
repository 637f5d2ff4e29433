/*
 * Represents a patient consent record, made up of a name, an address, a date and a version, and
 * converts it to and from XML through XmlSerializer under the fixed namespace on the class. Each
 * text setter passes the value through the Left helper with a limit for that field, and
 * LaenderCode maps "de" to "D". Datum is kept out of the XML and is written as the
 * Einwilligungsdatum string instead, while the version travels as the Version string. GibXml and
 * LesenXml catch exceptions and return them as an IFehlerItem, with null meaning success.
 */
using Prilaria.Amts.Helper;
using Prilaria.Amts.Interface.Fehler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Prilaria.Amts.Bo
{
    /// <summary>
    /// Klasse für das Handeln der Einwilligung.
    /// </summary>
    [XmlRoot("Einwilligung", Namespace = "http://ws.gematik.de/fa/amtss/AMTS_Einwilligung_Document/v1.0")]
    public class Einwilligung : ICloneable
    {
        /// <summary>
        /// Starts at 1.0.1 and is replaced only by a non-empty string assigned to Version.
        /// </summary>
        private Version _version;
        private String _vorname;
        private String _nachname;
        private String _plz;
        private String _ort;
        private String _strasse;
        private String _nummer;
        private String _zusatz;
        private String _code;

        /// <summary>
        /// Konstruktor von Einwilligung
        /// </summary>
        public Einwilligung()
        {
            _version = new Version(1, 0, 1);
            // MinValue stands for "no date": Einwilligungsdatum renders both MinValue and null as
            // an empty string.
            Datum = DateTime.MinValue;
            _vorname = "";
            _nachname = "";
            _plz = "";
            _ort = "";
            _strasse = "";
            _nummer = "";
            _zusatz = "";
            _code = "";
        }

        /// <summary>
        /// Klonen
        /// </summary>
        /// <returns>geklontes Objekt</returns>
        public object Clone()
        {
            // The clone leaves Version at its default 1.0.1 and does not take the source version.
            // Since Equals ignores the version, the clone still compares as equal.
            return new Einwilligung
            {
                Datum = Datum,
                Nachname = Nachname,
                Vorname = Vorname,
                Plz = Plz,
                Ort = Ort,
                Strasse = Strasse,
                Hausnummer = Hausnummer,
                Anschriftenzusatz = Anschriftenzusatz,
                LaenderCode = LaenderCode,
            };

        }

        /// <summary>
        /// Vergleich auf Gleichheit
        /// </summary>
        /// <param name="obj">Vergleichsobjekt</param>
        /// <returns>true = gleich</returns>
        public override bool Equals(object? obj)
        {
            // Equality compares all fields except the version, matching the fields of the hash.
            return obj is Einwilligung einwilligung && Nachname == einwilligung.Nachname &&
                   Vorname == einwilligung.Vorname && Datum == einwilligung.Datum &&
                   Plz == einwilligung.Plz && Ort == einwilligung.Ort && Strasse == einwilligung.Strasse &&
                   Hausnummer == einwilligung.Hausnummer && Anschriftenzusatz == einwilligung.Anschriftenzusatz &&
                   LaenderCode == einwilligung.LaenderCode;
        }

        /// <summary>
        /// Hashcode für die Gleichheit vom Einwilligungen
        /// </summary>
        /// <returns>Hashcode</returns>
        public override int GetHashCode()
        {
            // XORs the hashes of the same fields that Equals compares, so equal objects get equal
            // hashes. A null Datum contributes 0.
            return Nachname.GetHashCode() ^ Vorname.GetHashCode() ^ Datum.GetHashCode() ^
                   Plz.GetHashCode() ^ Ort.GetHashCode() ^ Strasse.GetHashCode() ^
                   Hausnummer.GetHashCode() ^ Anschriftenzusatz.GetHashCode() ^ LaenderCode.GetHashCode();
        }

        /// <summary>
        /// Version der Einwilligung.
        /// </summary>
        [XmlIgnore]
        public Version EinwilligungVersion
        {
            get 
            { 
                return _version; 
            }
        }

        /// <summary>
        /// Versionsnummer der Einwilligung.
        /// </summary>
        public String Version
        {
            get
            {
                return _version.ToString();
            }
            set
            {
                // A null or empty value keeps the current version. A string the Version
                // constructor cannot parse throws, and inside LesenXml that exception is caught
                // there.
                if (!String.IsNullOrEmpty(value))
                {
                    _version = new Version(value);
                }
            }
        }

        /// <summary>
        /// Datum der Einwilligung (Sicht des Terminals).
        /// </summary>
        [XmlIgnore]
        public DateTime? Datum { get; set; }

        /// <summary>
        /// Datum der Einwilligung (Sicht des Kardendienstes).
        /// </summary>
        public String Einwilligungsdatum
        {
            get
            {
                String datum = "";

                // Both a null Datum and MinValue give an empty string.
                if (Datum.HasValue)
                {
                    if (Datum.Value != DateTime.MinValue)
                    {
                        // Converts to local time first, then writes only the date part in a fixed
                        // year-month-day pattern, independent of culture.
                        datum = Datum.Value.ToLocalTime().ToString("yyyy-MM-dd");
                    }
                }

                return datum;
            }
            set
            {
                // An empty input resets the date to MinValue. An input TryParse cannot read, which
                // uses the current culture, leaves Datum unchanged.
                if (String.IsNullOrEmpty(value))
                {
                    Datum = DateTime.MinValue;
                }
                else
                {
                    DateTime tmpDatum = DateTime.MinValue;
                    if (DateTime.TryParse(value, out tmpDatum))
                    {
                        Datum = tmpDatum;
                    }
                }
            }
        }

        /// <summary>
        /// Nachname
        /// </summary>
        public string Nachname
        {
            get { return _nachname; }
            set
            {
                // Every text setter calls Left on the value with a limit for that field: 45 for
                // names, 10 for Plz, 40 for Ort and Anschriftenzusatz, 46 for Strasse, 9 for
                // Hausnummer and 3 for LaenderCode.
                _nachname = value.Left(45);
            }
        }

        /// <summary>
        /// Vorname
        /// </summary>
        public string Vorname
        {
            get { return _vorname; }
            set
            {
                _vorname = value.Left(45);
            }
        }

        /// <summary>
        /// Postleitzahl
        /// </summary>
        [XmlElement("Postleitzahl")]
        public string Plz
        {
            get { return _plz; }
            set
            {
                _plz = value.Left(10);
            }
        }

        /// <summary>
        /// Ort
        /// </summary>
        public string Ort
        {
            get { return _ort; }
            set
            {
                _ort = value.Left(40);
            }
        }

        /// <summary>
        /// Strasse
        /// </summary>
        public string Strasse
        {
            get { return _strasse; }
            set
            {
                _strasse = value.Left(46);
            }
        }

        /// <summary>
        /// Hausnummer
        /// </summary>
        public string Hausnummer
        {
            get { return _nummer; }
            set
            {
                _nummer = value.Left(9);
            }
        }

        /// <summary>
        /// Anschriftenzusatz
        /// </summary>
        public string Anschriftenzusatz
        {
            get { return _zusatz; }
            set
            {
                _zusatz = value.Left(40);
            }
        }

        /// <summary>
        /// Ländercode (Deutschland, Österreich, ...)
        /// </summary>
        [XmlElement("Wohnsitzlaendercode")]
        public string LaenderCode
        {
            get { return _code; }
            set
            {
                value = value.Left(3);
                // After the Left call the test ignores case. For example, "DE" and "de" both
                // become "D", while "deu" is stored as given.
                if (value.ToLower() == "de")
                {
                    value = "D";
                }
                _code = value;
            }
        }

        /// <summary>
        /// true = leer
        /// </summary>
        public bool IstLeer
        {
            get
            {
                // Datum and the version are not considered, so a record counts as empty as soon as
                // all eight text fields are empty.
                Boolean ret = true;
                ret &= Nachname == "";
                ret &= Vorname == "";
                ret &= Plz == "";
                ret &= Ort == "";
                ret &= Strasse == "";
                ret &= Hausnummer == "";
                ret &= Anschriftenzusatz == "";
                ret &= LaenderCode == "";
                return ret;
            }
        }

        /// <summary>
        /// prüft ob die Einwiliigung vollständig gefüllt ist
        /// </summary>
        /// <returns>Text mit fehlenden Angaben</returns>
        public String CheckEinwilligung()
        {
            // Anschriftenzusatz and LaenderCode are optional and are never reported. An empty
            // result means the record is complete.
            String fehlend = "";
            List<String> fehlendListe = new List<String>();

            if (Vorname == "")
            {
                fehlendListe.Add("Vorname");
            }

            if (Nachname == "")
            {
                fehlendListe.Add("Nachname");
            }

            if (Ort == "")
            {
                fehlendListe.Add("Ort");
            }

            if (Plz == "")
            {
                fehlendListe.Add("Plz");
            }

            if (Strasse == "")
            {
                fehlendListe.Add("Straße");
            }

            if (Hausnummer == "")
            {
                fehlendListe.Add("Hausnummer");
            }

            if (fehlendListe.Count > 0)
            {
                fehlend = "Die Daten für die Einwilligung sind nicht vollständig, es fehlen die Angaben für ";
                if (fehlendListe.Count == 1)
                {
                    fehlend += fehlendListe[0];
                }
                else
                {
                    // Worked example: with Vorname, Ort and Plz missing, the loop builds "Vorname,
                    // Ort, ", the trailing separator is removed, and " und Plz." is appended,
                    // giving "... Vorname, Ort und Plz.".
                    for (int index = 0; index < fehlendListe.Count - 1; index++)
                    {
                        fehlend += fehlendListe[index] + ", ";
                    }
                    fehlend = fehlend.Substring(0, fehlend.Length - 2);
                    fehlend += " und " + fehlendListe[fehlendListe.Count - 1];
                }
                fehlend += ".";
            }

            return fehlend;
        }

        /// <summary>
        /// Einwilligung in XML-Format wandeln.
        /// </summary>
        /// <param name="xml">XML-String</param>
        /// <returns>Fehler (null wenn kein Fehler)</returns>
        public IFehlerItem? GibXml(out String xml)
        {
            IFehlerItem? fehler = null;
            xml = "";
            try
            {
                StringBuilder sb = new StringBuilder();
                // The text goes into the StringBuilder through the helper writer type. Only the
                // resulting string is returned, and no bytes are produced here.
                StringWriterIso885915 sw = new StringWriterIso885915(sb);
                XmlSerializer formatter = new XmlSerializer(typeof(Einwilligung));
                // Writes the public read-write properties Version, Einwilligungsdatum, the names
                // and the address fields, with Plz as Postleitzahl and LaenderCode as
                // Wohnsitzlaendercode. Datum and EinwilligungVersion are skipped through
                // XmlIgnore, and the get-only IstLeer is skipped as well.
                formatter.Serialize(sw, this);
                sw.Flush();

                xml = sb.ToString();
            }
            catch (Exception ex)
            {
                // On failure the error is returned and xml stays an empty string.
                fehler = new FehlerItem(FehlerItemTyp.Fehler, ex.Message, $"{nameof(Einwilligung)}-{nameof(this.GibXml)}");
            }

            return fehler;
        }

        /// <summary>
        /// XML-String in den Objektzustand setzen.
        /// </summary>
        /// <param name="xml">XML-String</param>
        /// <returns>Fehler (null wenn kein Fehler)</returns>
        public IFehlerItem? LesenXml(String xml)
        {
            IFehlerItem? fehler = null;
            try
            {
                // An empty or null input changes nothing and returns null, just like a success.
                if (!String.IsNullOrEmpty(xml))
                {
                    Einwilligung? tmpEinwilligung = null;

                    XmlSerializer formatter = new XmlSerializer(typeof(Einwilligung));
                    StringReader sw = new StringReader(xml);
                    // The temporary object is filled through the same setters, so the length
                    // limits and the country mapping already apply to it.
                    tmpEinwilligung = (Einwilligung)formatter.Deserialize(sw);

                    if (tmpEinwilligung != null)
                    {
                        // Copies each value into this instance, so existing references to the
                        // object see the new data. If deserialisation throws, nothing is copied
                        // and this object keeps its earlier state.
                        Version = tmpEinwilligung.Version;
                        Datum = tmpEinwilligung.Datum;
                        Nachname = tmpEinwilligung.Nachname;
                        Vorname = tmpEinwilligung.Vorname;
                        Plz = tmpEinwilligung.Plz;
                        Ort = tmpEinwilligung.Ort;
                        Strasse = tmpEinwilligung.Strasse;
                        Hausnummer = tmpEinwilligung.Hausnummer;
                        Anschriftenzusatz = tmpEinwilligung.Anschriftenzusatz;
                        LaenderCode = tmpEinwilligung.LaenderCode;
                    }
                }
            }
            catch (Exception ex)
            {
                fehler = new FehlerItem(FehlerItemTyp.Fehler, ex.Message, $"{nameof(Einwilligung)}-{nameof(this.LesenXml)}");
            }

            return fehler;
        }
    }
}
