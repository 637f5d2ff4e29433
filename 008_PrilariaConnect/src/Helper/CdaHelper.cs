/*
 * Builds the XML header of an electronic doctor's letter as an HL7 CDA document, reads the patient
 * back out of a received CDA, and checks whether a stream holds a CDA at all. GetCda assembles one
 * XDocument from Patient, Arzt and MandantInfo with the private Name, Adresse and Organisation
 * builders, then serializes it into a rewound MemoryStream. GetPatient walks
 * recordTarget/patientRole in the same shape GetCda writes, leaving fields null or falling back to
 * defaults when elements are absent. IstCda looks only at the root element. Every element lives in
 * the shared V3 namespace, so writing and reading must keep using it.
 */
using Prilaria.Connect.Common.Helper;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Interfaces;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Prilaria.Connect.Helper
{
    /// <summary>
    /// Das XML des eArztbriefs (HL7 CDA R2 nach VHitG-Arztbrief): Patient, Autor (Arzt mit LANR) und Praxis (BSNR);
    /// der Brief selbst reist als PDF-Anhang. Liest den Patienten aus einem empfangenen CDA zurück.
    /// </summary>
    public static class CdaHelper
    {
        /// <summary>
        /// Namespace applied to every element written and looked up; an element without it would
        /// not be found by GetPatient or accepted by IstCda.
        /// </summary>
        private static readonly XNamespace V3 = "urn:hl7-org:v3";

        /// <summary>
        /// Das CDA-Dokument als Stream, auf Position 0. <paramref name="titel"/> ist der Dokumenttitel (Vorgabe "Arztbrief").
        /// </summary>
        public static Stream GetCda(IKontext kontext, Patient patient, Arzt arzt, MandantInfo mandant, string titel)
        {
            // Computed once so that effectiveTime and author/time carry exactly the same instant;
            // local time, 14 digits for year, month, day, hour, minute and second, with invariant
            // culture so the digits never depend on the machine's locale.
            var jetzt = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            // Null children are skipped by LINQ to XML, so the insurance-number id and the title
            // prefix vanish entirely when empty instead of appearing blank. Null strings are
            // replaced by "" because an XAttribute cannot take a null value. Each call gets a
            // fresh Guid as document id. Gender U is written as "UN" and any other value as its
            // enum name. The birth date keeps only year, month and day. patient, arzt and mandant
            // are dereferenced and must not be null.
            var doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement(V3 + "ClinicalDocument",
                    new XElement(V3 + "realmCode", new XAttribute("code", "DE")),
                    new XElement(V3 + "typeId", new XAttribute("root", "2.16.840.1.113883.1.3"), new XAttribute("extension", "POCD_HD000040")),
                    new XElement(V3 + "id", new XAttribute("root", OidHelper.PRILARIA), new XAttribute("extension", Guid.NewGuid().ToString())),
                    new XElement(V3 + "code", new XAttribute("code", "11490-0"), new XAttribute("codeSystem", OidHelper.LOINC), new XAttribute("displayName", "Physician Discharge summary")),
                    new XElement(V3 + "title", titel ?? "Arztbrief"),
                    new XElement(V3 + "effectiveTime", new XAttribute("value", jetzt)),
                    new XElement(V3 + "confidentialityCode", new XAttribute("code", "N"), new XAttribute("codeSystem", "2.16.840.1.113883.5.25")),
                    new XElement(V3 + "languageCode", new XAttribute("code", "de-DE")),
                    new XElement(V3 + "recordTarget",
                        new XElement(V3 + "patientRole",
                            new XElement(V3 + "id", new XAttribute("root", OidHelper.PRILARIA + ".1"), new XAttribute("extension", patient.PatNr ?? "")),
                            string.IsNullOrEmpty(patient.VersNr) ? null : new XElement(V3 + "id", new XAttribute("root", OidHelper.VSNR), new XAttribute("extension", patient.VersNr)),
                            Adresse(patient.Strasse, patient.Plz, patient.Ort),
                            new XElement(V3 + "patient",
                                Name(patient.Titel, patient.Vorname, patient.Nachname),
                                new XElement(V3 + "administrativeGenderCode", new XAttribute("code", patient.Geschlecht == PatientGeschlecht.U ? "UN" : patient.Geschlecht.ToString()), new XAttribute("codeSystem", "2.16.840.1.113883.5.1")),
                                new XElement(V3 + "birthTime", new XAttribute("value", patient.GebDatum.ToString("yyyyMMdd", CultureInfo.InvariantCulture)))))),
                    new XElement(V3 + "author",
                        new XElement(V3 + "time", new XAttribute("value", jetzt)),
                        new XElement(V3 + "assignedAuthor",
                            new XElement(V3 + "id", new XAttribute("root", OidHelper.LANR), new XAttribute("extension", arzt.Lanr ?? "")),
                            new XElement(V3 + "assignedPerson", Name(arzt.Titel, arzt.Vorname, arzt.Nachname)),
                            Organisation(mandant))),
                    new XElement(V3 + "custodian",
                        new XElement(V3 + "assignedCustodian",
                            new XElement(V3 + "representedCustodianOrganization",
                                new XElement(V3 + "id", new XAttribute("root", OidHelper.BSNR), new XAttribute("extension", mandant.Bsnr ?? "")),
                                new XElement(V3 + "name", mandant.Praxis ?? "")))),
                    new XElement(V3 + "component",
                        new XElement(V3 + "structuredBody",
                            new XElement(V3 + "component",
                                new XElement(V3 + "section",
                                    new XElement(V3 + "title", "Arztbrief"),
                                    new XElement(V3 + "text", "Der Arztbrief liegt als PDF-Dokument bei.")))))));

            var stream = new MemoryStream();
            // CloseOutput = false keeps the MemoryStream usable after the using block disposes the
            // writer.
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                // Disposing the writer at the end of the using block flushes the buffered XML into
                // the stream.
                doc.Save(writer);
            }

            // Rewound so the caller reads from the start; the caller owns and disposes the stream.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Der Patient aus recordTarget/patientRole eines CDA-Dokuments; PatNr bleibt leer, sie gehört zum Absender.
        /// </summary>
        public static Patient GetPatient(XDocument cda)
        {
            // Descendants searches the whole tree, so only the first patientRole under any
            // recordTarget is used.
            var rolle = cda.Descendants(V3 + "recordTarget").Elements(V3 + "patientRole").FirstOrDefault();
            if (rolle == null)
            {
                // Callers must handle null for a document without a patient role.
                return null;
            }

            var patient = rolle.Element(V3 + "patient");
            var name = patient?.Element(V3 + "name");
            var adresse = rolle.Element(V3 + "addr");
            // Raw strings; parsing and fallbacks happen in the initializer below.
            var geschlecht = patient?.Element(V3 + "administrativeGenderCode")?.Attribute("code")?.Value;
            var geburt = patient?.Element(V3 + "birthTime")?.Attribute("value")?.Value;
            // Several given elements are joined with one space. A missing name gives an empty
            // Vorname but a null Nachname. VersNr is the id whose root matches the one GetCda
            // writes. A gender code that does not parse, such as "UN", becomes U. The birth time
            // is cut to its first eight characters, so a value with a time part still parses; a
            // shorter or invalid value yields DateTime.MinValue.
            return new Patient
            {
                Vorname = string.Join(" ", name?.Elements(V3 + "given").Select(g => g.Value) ?? Enumerable.Empty<string>()),
                Nachname = name?.Element(V3 + "family")?.Value,
                Titel = name?.Element(V3 + "prefix")?.Value,
                Strasse = adresse?.Element(V3 + "streetAddressLine")?.Value,
                Plz = adresse?.Element(V3 + "postalCode")?.Value,
                Ort = adresse?.Element(V3 + "city")?.Value,
                VersNr = rolle.Elements(V3 + "id").FirstOrDefault(i => (string)i.Attribute("root") == OidHelper.VSNR)?.Attribute("extension")?.Value,
                Geschlecht = Enum.TryParse(geschlecht, out PatientGeschlecht g2) ? g2 : PatientGeschlecht.U,
                GebDatum = geburt != null && geburt.Length >= 8 && DateTime.TryParseExact(geburt.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var datum) ? datum : DateTime.MinValue
            };
        }

        /// <summary>
        /// Ob der Stream ein CDA-Dokument ist (Wurzelelement ClinicalDocument im HL7-v3-Namensraum).
        /// </summary>
        public static bool IstCda(Stream stream)
        {
            try
            {
                // CloseInput = false leaves the stream open; a DOCTYPE raises an XmlException
                // because DTDs are prohibited. The reader reads ahead from the current position,
                // so a caller reusing the stream must reset it.
                using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false, DtdProcessing = DtdProcessing.Prohibit }))
                {
                    // MoveToContent skips the declaration, comments and whitespace to reach the
                    // root element.
                    return reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "ClinicalDocument" && reader.NamespaceURI == V3.NamespaceName;
                }
            }
            catch (XmlException)
            {
                // Only malformed XML counts as "not a CDA"; other exceptions propagate.
                return false;
            }
        }

        private static XElement Name(string titel, string vorname, string nachname)
        {
            // The prefix appears only with a title and is marked with qualifier AC; given and
            // family are always written, empty when null, which GetPatient reads back as empty
            // strings.
            return new XElement(V3 + "name",
                string.IsNullOrEmpty(titel) ? null : new XElement(V3 + "prefix", new XAttribute("qualifier", "AC"), titel),
                new XElement(V3 + "given", vorname ?? ""),
                new XElement(V3 + "family", nachname ?? ""));
        }

        private static XElement Adresse(string strasse, string plz, string ort)
        {
            // All three parts are always present, blank when null; shared by the patient and the
            // practice address.
            return new XElement(V3 + "addr",
                new XElement(V3 + "streetAddressLine", strasse ?? ""),
                new XElement(V3 + "postalCode", plz ?? ""),
                new XElement(V3 + "city", ort ?? ""));
        }

        private static XElement Organisation(MandantInfo mandant)
        {
            // Repeats the BSNR and practice name also written under custodian; the telephone
            // becomes a "tel:" URI and is omitted when empty.
            return new XElement(V3 + "representedOrganization",
                new XElement(V3 + "id", new XAttribute("root", OidHelper.BSNR), new XAttribute("extension", mandant.Bsnr ?? "")),
                new XElement(V3 + "name", mandant.Praxis ?? ""),
                string.IsNullOrEmpty(mandant.Telefon) ? null : new XElement(V3 + "telecom", new XAttribute("value", "tel:" + mandant.Telefon)),
                Adresse(mandant.Strasse, mandant.Plz, mandant.Ort));
        }
    }
}
