/*
 * Holds an eMP as raw XML and, whenever Xml is set, reads header values from its first three
 * elements; an empty Xml restores the default values instead. Auslastung rates the compressed size
 * against a fixed capacity, and ValidierenXml checks the XML against an XSD file and gathers the
 * messages. Lanr and NutzungsgradKarte are set from outside and do not come from the XML.
 */
using Prilaria.Amts.Helper;
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Prilaria.Amts.Bo
{
    /// <summary>
    /// Klasse für das Handeln des eMP.
    /// </summary>
    class Emp : ICloneable
    {
        /// <summary>
        /// Never null: the Xml setter turns null into an empty string, and IstLeer tests for that
        /// empty string.
        /// </summary>
        private String _xml;
        /// <summary>
        /// Reference capacity for the Auslastung thresholds.
        /// </summary>
        private const float _maxGroesse = 13560f;
        private String? _validierungsFehler;

        /// <summary>
        /// Konstruktor von Emp
        /// </summary>
        public Emp()
        {
            SetzenInitDaten();
        }

        /// <summary>
        /// Klonen
        /// </summary>
        /// <returns>geklontes Objekt</returns>
        public object Clone()
        {
            // Xml must be assigned before NutzungsgradKarte, because an empty Xml runs
            // SetzenInitDaten, which sets NutzungsgradKarte to 0. LetzteAenderung is not copied
            // and comes only from parsing the XML.
            Emp emp = new Emp
            {
                Xml = Xml,
                Lanr = Lanr,
                NutzungsgradKarte = NutzungsgradKarte
            };
            emp.ErmittelnDaten(emp.Xml);
            return emp;
        }

        /// <summary>
        /// XML-Daten
        /// </summary>
        public String Xml
        {
            get { return _xml; }
            set
            {
                if (value != null)
                {
                    _xml = value;
                }
                else
                {
                    _xml = "";
                }
                if (_xml != "")
                {
                    // Parsing only overwrites the values it finds. A new XML without a P element,
                    // for example, keeps the previous Kvnr. Malformed XML, a bad version or a bad
                    // date throws out of this setter.
                    ErmittelnDaten(_xml);
                }
                else
                {
                    // Lanr is not reset here.
                    SetzenInitDaten();
                }
            }
        }

        /// <summary>
        /// Prüft of der EMP leer ist.
        /// </summary>
        /// <returns>true, wenn leer</returns>
        public bool IstLeer
        {
            get
            {
                return _xml == "";
            }
        }

        /// <summary>
        /// Bundesmedikationsplan-Version.
        /// </summary>
        public String? BmpVersion { get; private set; }

        /// <summary>
        /// Gematik-Version
        /// </summary>
        public Version? GematikVersion { get; private set; }

        /// <summary>
        /// Id des EMp.
        /// </summary>
        public String? Id { get; private set; }

        /// <summary>
        /// Krankenversicherungsnummer
        /// </summary>
        public String? Kvnr { get; private set; }

        /// <summary>
        /// Arztnummer
        /// </summary>
        public String? Lanr { get; set; }

        /// <summary>
        /// Letze Änderung der Medikation
        /// </summary>
        public DateTime LetzteAenderung { get; set; }

        /// <summary>
        /// Nutzungsgrand vom der Karte
        /// </summary>
        public int NutzungsgradKarte { get; set; }

        /// <summary>
        /// Auslastung der EMP-Kapazität
        /// </summary>
        public EmpAuslastung Auslastung
        {
            get
            {
                // Traced with the capacity of 13560: a size below 10848 is Frei, below 13424.4 is
                // FastVoll, below 13695.6 is Voll, and anything larger is ZuGross. An empty XML or
                // a negative size from the helper gives Unbekannt.
                EmpAuslastung auslasung = EmpAuslastung.Unbekannt;

                String xml = Xml;
                if (xml.Length > 0)
                {
                    float groesse = Gzip.GibGroesseKomprimiert(xml);
                    if (groesse > -1)
                    {
                        if (groesse < 0.8 * _maxGroesse)
                        {
                            auslasung = EmpAuslastung.Frei;
                        }
                        else
                        {
                            if (groesse < 0.99 * _maxGroesse)
                            {
                                auslasung = EmpAuslastung.FastVoll;
                            }
                            else
                            {
                                if (groesse < 1.01 * _maxGroesse)
                                {
                                    auslasung = EmpAuslastung.Voll;
                                }
                                else
                                {
                                    auslasung = EmpAuslastung.ZuGross;
                                }
                            }
                        }
                    }
                }
                return auslasung;
            }
        }

        /// <summary>
        /// XML-Datei gegen das XSDSchema pürfen.
        /// </summary>
        /// <param name="xsdDatei">XSD-Datei-Name</param>
        /// <param name="nameSpace">Namespace</param>
        /// <returns>validierungsFehler (leer wenn kein Fehler)</returns>
        public String ValidierenXml(String xsdDatei, String nameSpace)
        {
            // Cleared at the start, then filled line by line by the validation callback.
            _validierungsFehler = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Schemas.Add(nameSpace, xsdDatei);
                doc.LoadXml(Xml);

                ValidationEventHandler eventHandler = new ValidationEventHandler(ValidationEventHandler);
                // Because a handler is passed, schema errors and warnings are sent to the handler
                // instead of being thrown.
                doc.Validate(eventHandler);
            }
            catch (Exception ex)
            {
                // A load failure, such as a missing schema file or malformed XML, replaces any
                // messages collected so far with the exception text.
                _validierungsFehler = ex.Message;
            }
            return _validierungsFehler;
        }

        private void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            switch (e.Severity)
            {
                case XmlSeverityType.Error:
                    _validierungsFehler += $"Error: {e.Message}" +
                                          $"\n";
                    break;

                case XmlSeverityType.Warning:
                    _validierungsFehler += $"Warning: {e.Message}" +
                                          $"\n";
                    break;
            }
        }

        /// <summary>
        /// Reads forward only and expects the root MP followed directly by P and then A. Read
        /// called while on an attribute moves on to the next node. Ignoring whitespace is needed
        /// because otherwise Read would stop on whitespace nodes and the LocalName checks would
        /// fail. An element that is not in its expected position is skipped without an error.
        /// </summary>
        private void ErmittelnDaten(String xml)
        {
            if (String.IsNullOrEmpty(xml))
            {
                return;
            }

            XmlReaderSettings settings = new XmlReaderSettings()
            {
                IgnoreWhitespace = true, // das ist wichtig 
                IgnoreComments = true
            };
            XmlReader reader = XmlReader.Create(new StringReader(xml), settings);

            reader.Read();
            if (reader.NodeType == XmlNodeType.XmlDeclaration)
            {
                reader.Read();
            }
            if (reader.LocalName == "MP")
            {
                while (reader.MoveToNextAttribute())
                {
                    switch (reader.Name)
                    {
                        case "v":
                            BmpVersion = reader.Value;
                            break;

                        case "U":
                            Id = reader.Value;
                            break;

                        case "iv":
                            // The Version constructor throws on a malformed value, and
                            // Convert.ToDateTime on an unreadable t attribute throws too. Both
                            // exceptions pass through to the Xml setter.
                            GematikVersion = new Version(reader.Value);
                            break;
                    }
                }
            }

            reader.Read();
            if (reader.LocalName == "P")
            {
                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name == "egk")
                    {
                        Kvnr = reader.Value;
                        break;
                    }
                }
            }

            reader.Read();
            if (reader.LocalName == "A")
            {
                while (reader.MoveToNextAttribute())
                {
                    if (reader.Name == "t")
                    {
                        LetzteAenderung = Convert.ToDateTime(reader.Value);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// These are the defaults for an empty eMP. Lanr is left untouched.
        /// </summary>
        private void SetzenInitDaten()
        {
            _xml = "";
            BmpVersion = "026";
            GematikVersion = new Version(1, 0, 6);
            Id = "";
            Kvnr = "";
            LetzteAenderung = DateTime.MinValue;
            NutzungsgradKarte = 0;
        }
    }
}
