/*
 * Validates an XDocument against an XSD chosen by the document's namespace, and serializes objects
 * to indented UTF-8 XML. ElPfad must be set before validating, because every schema path is
 * resolved under it. Validation returns an empty string on success and error text otherwise, and
 * each problem is also written to the console and the logger. Xml2ByteArray does the serialization
 * for both Xml2String and the request and response file dumps.
 */
namespace Prilaria.TI.Common {
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Linq;
    using System;
    using System.Text;
    using System.Xml.Serialization;
    using Prilaria.TI.Konnektor;

    /// <summary>
    /// Helper zum Validieren von XML-Dokumenten und zur Konvertierung von Objekten in XML 
    /// </summary>
    public static class XmlHelper {
        #region Konstante
        /// <summary>
        /// The validation handler drops this exact message, so an XOP Include element inside an XDS
        /// Document is not counted as an error. The match uses full string equality, so it applies
        /// only when the runtime reports the message in exactly this wording.
        /// </summary>
        private const string FEHLER_INCLUDE = "Das Element 'urn:ihe:iti:xds-b:2007:Document' darf kein untergeordnetes Element 'http://www.w3.org/2004/08/xop/include:Include' enthalten, da das Inhaltsmodell des übergeordneten Elements schreibgeschützt ist.";
        #endregion

        /// <summary>
		/// Pfad zu Schema-Dateien
		/// </summary>
		public static string ElPfad { get; set; }


        /// <summary>
        /// Validiert ein Dokument
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="namensRaum"></param>
        /// <returns>Leerstring bei erfolgreicher Validierung</returns>
        public static string ValidiereDokument(XDocument xdoc, XNamespace namensRaum) {
            var validierungFehler = "";
            // Without ElPfad no schema file can be found, so validation is skipped and the warning
            // text itself is returned as the non-empty error result.
            if (string.IsNullOrWhiteSpace(ElPfad))
            {
                Console.WriteLine("XML-Validierung scheitert, da mangels gesetztem EL-Pfad in Validierungsklasse Schemata nicht gefunden werden können!");
                Logger.Write("XML-Validierung scheitert, da mangels gesetztem EL-Pfad in Validierungsklasse Schemata nicht gefunden werden können!", LogLevel.Warnung);
                return "XML-Validierung scheitert, da mangels gesetztem EL-Pfad in Validierungsklasse Schemata nicht gefunden werden können!";
            }

            try {
				var nsName = namensRaum.NamespaceName;
				var relPfadSchema = "";
                var notFound = "Unbekannter Namensraum, Validierung nicht möglich: " + nsName;

                // Schema für Namensraum auswählen
                switch (nsName) {
						case "http://ws.gematik.de/conn/phrs/PHRManagementService/v1.3": relPfadSchema = "TI/Schema/conn/phrs/PHRManagementService.xsd"; break;
						case "http://ws.gematik.de/conn/phrs/PHRManagementService/v2.0": relPfadSchema = "TI/Schema/conn/phrs/PHRManagementService_V2_0.xsd"; break;
						case "urn:ihe:iti:xds-b:2007":                                  relPfadSchema = "TI/Schema/ext/IHE/XDS.b_DocumentRepository.xsd"; break;
						case "urn:oasis:names:tc:ebxml-regrep:xsd:rs:3.0":              relPfadSchema = "TI/Schema/ext/ebRS/rs.xsd"; break;
						case "http://ws.gematik.de/conn/phrs/PHRService/v1.3":          relPfadSchema = "TI/Schema/conn/phrs/PHRService.xsd"; break;
						case "http://ws.gematik.de/conn/phrs/PHRService/v2.0":          relPfadSchema = "TI/Schema/conn/phrs/PHRService_V2_0_1.xsd"; break;
						default: {
                            Console.WriteLine(notFound);
                            Logger.Write(notFound, LogLevel.Warnung);
                            validierungFehler = notFound;
                            break;
						}
				}

				var schemaPfad = Path.Combine(ElPfad, relPfadSchema);

				var fiSchema = new FileInfo(schemaPfad);

				// A missing schema file is returned as the result instead of being thrown.
				// FileInfo.Exists is false for a directory as well as for an absent file.
				if (fiSchema == null || !fiSchema.Exists) {
					var notFound2 = "XML-Validierung scheitert, da Schema " + schemaPfad + " nicht existiert!";
					Console.WriteLine(notFound2);
					Logger.Write(notFound2, LogLevel.Warnung);
					validierungFehler = notFound2;
				} else {

					var schm = new XmlSchemaSet();
					// The schema is registered under the document's namespace. A schema whose
					// target namespace differs, or one that fails to compile here or in Validate,
					// throws, and the catch below returns that exception's message.
					schm.Add(nsName,schemaPfad);
                    var validierungsFehler = "";
                    // Because a handler is passed, Validate reports each error and warning through
                    // the callback instead of throwing at the first one, so all messages are
                    // collected, one per line.
                    xdoc.Validate(schm, (o, e) => {
						if (e.Message != FEHLER_INCLUDE) {
							validierungsFehler += e.Message + Environment.NewLine;
						}
                    });

                    validierungFehler = validierungsFehler;

					// On failure the whole document is logged at Info level and the messages at
					// Warning level, so each message can be read against the XML that caused it.
					if (string.IsNullOrWhiteSpace(validierungsFehler)) {
						Console.WriteLine("XML-Dokument ist valide. Benutztes Schema: " + schemaPfad);
					} else {
						Console.WriteLine(xdoc.ToString());
						Console.WriteLine(validierungsFehler);

						Logger.Write(xdoc.ToString(), LogLevel.Info);
						Logger.Write(validierungsFehler, LogLevel.Warnung);
					}

				}
            } catch (Exception ex) {
                Console.WriteLine(ex.StackTrace);
                Logger.Write("Ausnahmefehler bei XMl-Validierung:", ex, LogLevel.Warnung);

                // Only the message reaches the caller; the stack trace goes to the console and the
                // full exception goes to the logger.
                validierungFehler = ex.Message;
            }

            return validierungFehler;
        }

        /// <summary>
        /// Serialisiert ein Objekt in einen XML-String
        /// </summary>
        /// <param name="XmlObjekt"></param>
        /// <param name="TypBezeichner"></param>
        public static string Xml2String(object XmlObjekt, string TypBezeichner) {
            var aBytes = Xml2ByteArray(XmlObjekt, TypBezeichner);
            return Encoding.UTF8.GetString(aBytes);
        }

        /// <summary>
        /// Speichert XmlObjekt in Datei (mit Präfix "Rq")
        /// </summary>
        /// <param name="XmlObjekt"></param>
        public static void SchreibeXmlRequestInDatei(object XmlObjekt) {
            SchreibeXmlInDatei(XmlObjekt, XmlObjekt.GetType().FullName, "Rq");
        }

        /// <summary>
        /// Speichert XmlObjekt in Datei (mit Präfix "Rsp")
        /// </summary>
        /// <param name="XmlObjekt"></param>
        public static void SchreibeXmlResponseInDatei(object XmlObjekt) {
            // Differs from the request dump only in the Rsp prefix, so a request and a response of
            // the same type end up in separate files.
            SchreibeXmlInDatei(XmlObjekt, XmlObjekt.GetType().FullName, "Rsp");
        }

        /// <summary>
        /// Speichert XmlObjekt in Datei (Praefix-TypeBezeichner.xml)
        /// </summary>
        /// <param name="XmlObjekt"></param>
        /// <param name="TypBezeichner"></param>
        /// <param name="Praefix"></param>
        private static void SchreibeXmlInDatei(object XmlObjekt, string TypBezeichner, string Praefix) {
            var aBytes = Xml2ByteArray(XmlObjekt, TypBezeichner);
            // Writes to the current working directory, for example
            // "Rq-Prilaria.TI.OPB4.ConnectorServices.xml". An existing file with that name is
            // overwritten.
            File.WriteAllBytes(Praefix + "-" + TypBezeichner + ".xml", aBytes);
        }

        /// <summary>
        /// Serialisiert Objekt in ByteArray
        /// </summary>
        /// <param name="XmlObjekt"></param>
        /// <param name="TypBezeichner"></param>
        private static byte[] Xml2ByteArray(object XmlObjekt, string TypBezeichner) {
            byte[] aResult;
            using (var ms = new MemoryStream()) {
                // Type.GetType with a namespace-qualified name finds only types in this assembly
                // or the core library. For any other name it returns null, and the XmlSerializer
                // constructor then throws.
                var ser = new XmlSerializer(Type.GetType(TypBezeichner));     
                // UTF8Encoding(true) writes a byte order mark at the start of the output, and
                // Indent puts each element on its own line.
                var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(true), Indent = true });
                ser.Serialize(w, XmlObjekt);

                aResult = ms.ToArray();
            }
            return aResult;
        }
    }
}
