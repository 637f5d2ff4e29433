/*
 * Converts between the connector's service types in OPB4 and the program's own model types, and
 * reads raw XML answers (SOAP faults, registry query results, authorization lists, document
 * downloads) into those models. Outgoing conversions build sign, verify, certificate and
 * authentication requests from container objects. Incoming conversions flatten responses into
 * arrays and strings, turning enums into their names and most timestamps into local time. Error
 * data comes from SoapException details, from faults inside raw SOAP text and from the Status
 * blocks of responses, and is mostly mapped through Error2Fehler; XElement2Fehler reads the same
 * shape with LINQ to XML. Most mappers return an empty object or array for null input rather than
 * null, and the lazily built error serializer is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

using MimeKit;

using Prilaria.Common;
using Prilaria.TI.Common;
using Prilaria.TI.Ihe;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// All members are static and stateless apart from the lazily created serializer below; every
    /// other member works only on its arguments, writing to Logger and the console as a side
    /// effect.
    /// </summary>
    public static class Konvertiere
    {
        /// <summary>
        /// A root element in any other namespace makes XmlSerializer.Deserialize throw
        /// InvalidOperationException, which XmlReader2Fehler catches and turns into an empty
        /// Fehler.
        /// </summary>
        private const string NS_GEMATIK_ERROR = "http://ws.gematik.de/tel/error/v2.0";

        /// <summary>
        /// Serializer for the error element, built once on first use and shared by all calls.
        /// </summary>
        private static readonly Lazy<XmlSerializer> ErrorSerializer = new Lazy<XmlSerializer>(() => new XmlSerializer(typeof(OPB4.Error), new XmlRootAttribute() { Namespace = NS_GEMATIK_ERROR }));

        internal static Fehler SoapException2Fehler(SoapException soapEx)
        {
            // Starts from an empty Fehler so that every path returns a non-null object. A failed
            // or skipped read shows as a Fehler with no MessageID, a null Trace and Timestamp
            // equal to DateTime.MinValue, the same shape tested at the end of this method.
            Fehler fehler = new Fehler();
            // Detail is the SOAP fault's detail node. Without a first child there is no error
            // element to deserialize, so this branch only logs and returns the empty Fehler.
            if (soapEx == null || soapEx.Detail == null || soapEx.Detail.FirstChild == null)
            {
                Logger.Write("Parameter SoapException bzw. Detail ist NULL.", LogLevel.Fehler);
                // The fault text goes to the console only when it is non-blank, and only in this
                // branch; the structured path below prints it on failure instead.
                if (soapEx != null && !string.IsNullOrWhiteSpace(soapEx.Message))
                {
                    Console.WriteLine("SoapException ohne innere Fehlermeldung: " + soapEx.Message);
                }
            }
            else
            {
                XmlNode detail = soapEx.Detail;
                XPathNavigator navigator = detail.FirstChild.CreateNavigator();
                // When the detail is pretty-printed, its first child can be the whitespace text
                // between the detail tag and the error element. In that case the next sibling is
                // taken as the error element to read.
                if (detail.FirstChild.NodeType == XmlNodeType.Whitespace)
                {
                    navigator = detail.FirstChild.NextSibling.CreateNavigator();
                }
                if (navigator != null)
                {
                    // ReadSubtree gives a reader that covers only this element and its
                    // descendants. MoveToContent places it on the element's start tag so that the
                    // serializer sees the error element as its root.
                    XmlReader reader = navigator.ReadSubtree();
                    reader.MoveToContent();
                    fehler = XmlReader2Fehler(reader);
                }
                // All three fields empty means nothing usable came out of the detail: either the
                // navigator was null or XmlReader2Fehler caught a deserialization error. The raw
                // message and the detail XML are then printed so that the unexpected payload can
                // be inspected.
                if (string.IsNullOrWhiteSpace(fehler.MessageID) && fehler.Trace == null && DateTime.MinValue == fehler.Timestamp)
                {
                    Logger.Write("Deserialisierung der inneren Fehlermeldung aus Soapexception scheitert.", LogLevel.Fehler);
                    Console.WriteLine(soapEx.Message);
                    Console.WriteLine(soapEx.Detail.InnerXml);
                }
            }
            return fehler;
        }

        private static Fehler XmlReader2Fehler(XmlReader xr)
        {
            // Both objects are created up front, so a null reader or a caught deserialization
            // error still returns an empty, non-null Fehler to the caller.
            Fehler fehler = new Fehler();
            OPB4.Error tiError = new OPB4.Error();
            // The serializer is created with an explicit root namespace, so it accepts the error
            // element under that namespace rather than the namespace the OPB4.Error type itself
            // declares. That constructor overload is not cached by XmlSerializer, so the
            // serializer is built once and reused for every call.
            XmlSerializer serializer = ErrorSerializer.Value;
            if (xr != null)
            {
                try
                {
                    // Deserialize consumes the element the reader points to. The result is written
                    // to the log as XML at warning level and then mapped by Error2Fehler, which
                    // does the field copying for this path and for the response Status blocks.
                    tiError = serializer.Deserialize(xr) as OPB4.Error;
                    Logger.Write(XmlHelper.Xml2String(tiError, tiError.GetType().FullName), LogLevel.Warnung);
                    fehler = Error2Fehler(tiError);
                }
                catch (InvalidOperationException ex)
                {
                    // XmlSerializer reports malformed or unexpected XML as
                    // InvalidOperationException, so only that type is caught here and logged; any
                    // other exception type reaches the caller.
                    Logger.Write("Fehler bei Deserialisierung des Fehlerobjekts.", ex, LogLevel.Fehler);
                    Console.WriteLine("Fehler bei Deserialisierung des Fehlerobjekts.");
                }
            }
            return fehler;
        }

        private static List<FehlerTrace> ErrorTraceArray2FehlerTraces(OPB4.ErrorTrace[] arrTraces)
        {
            // Converts traces one by one in input order, logging each at warning level; the
            // VerifyCertificate and CheckCertificateExpiration response mappers turn the returned
            // list into an array. The field mapping is the same as in the loop in Error2Fehler, so
            // a new trace field has to be added in both places.
            List<FehlerTrace> traces = new List<FehlerTrace>();
            foreach (OPB4.ErrorTrace errorTrace in arrTraces)
            {
                FehlerTrace trace = new FehlerTrace();
                trace.Code = errorTrace.Code;
                trace.CompType = errorTrace.CompType;
                // Detail is optional in a trace. Without it DetailEncoding and DetailValue keep
                // their defaults, while all other fields are still copied.
                if (errorTrace.Detail != null)
                {
                    trace.DetailEncoding = errorTrace.Detail.Encoding;
                    trace.DetailValue = errorTrace.Detail.Value;
                }
                trace.ErrorText = errorTrace.ErrorText;
                trace.ErrorType = errorTrace.ErrorType;
                trace.EventID = errorTrace.EventID;
                trace.Instance = errorTrace.Instance;
                trace.LogReference = errorTrace.LogReference;
                trace.Severity = errorTrace.Severity;
                traces.Add(trace);
                Logger.Write(trace.ToString(), LogLevel.Warnung);
            }
            return traces;
        }

        public static Fehler Error2Fehler(OPB4.Error tiError)
        {
            // A null error yields an empty Fehler, so callers such as the sign response mappers
            // can assign the result without a null check.
            Fehler fehler = new Fehler();
            if (tiError != null)
            {
                fehler.MessageID = tiError.MessageID;
                // ToLocalTime shifts a UTC value into the machine's zone and also treats a value
                // of unspecified kind as UTC. For example, a UTC 10:00 becomes 11:00 on a machine
                // running at UTC+1.
                fehler.Timestamp = tiError.Timestamp.ToLocalTime();
                // Trace stays null for a null or empty trace array; SoapException2Fehler relies on
                // this as one of its signs that nothing was read.
                if (tiError.Trace != null && 0 < tiError.Trace.Count())
                {
                    List<FehlerTrace> traces = new List<FehlerTrace>();
                    // Each connector trace becomes one FehlerTrace in input order and is logged at
                    // warning level. The mapping matches ErrorTraceArray2FehlerTraces field for
                    // field.
                    foreach (OPB4.ErrorTrace errorTrace in tiError.Trace)
                    {
                        FehlerTrace trace = new FehlerTrace();
                        trace.Code = errorTrace.Code;
                        trace.CompType = errorTrace.CompType;
                        if (errorTrace.Detail != null)
                        {
                            trace.DetailEncoding = errorTrace.Detail.Encoding;
                            trace.DetailValue = errorTrace.Detail.Value;
                        }
                        trace.ErrorText = errorTrace.ErrorText;
                        trace.ErrorType = errorTrace.ErrorType;
                        trace.EventID = errorTrace.EventID;
                        trace.Instance = errorTrace.Instance;
                        trace.LogReference = errorTrace.LogReference;
                        trace.Severity = errorTrace.Severity;
                        traces.Add(trace);
                        Logger.Write(trace.ToString(), LogLevel.Warnung);
                    }
                    fehler.Trace = traces.ToArray();
                }
            }
            return fehler;
        }

        public static List<ePaAutorisierung> XElement2AuthorizationList(XElement xmlAuthorizationList, XNamespace phrManagementServiceNameSpace)
        {
            // The list is returned empty, never null, when the element is null or holds no
            // AuthorizationEntry children.
            List<ePaAutorisierung> liste = new List<ePaAutorisierung>();
            if (xmlAuthorizationList != null)
            {
                // The caller's namespace only applies to AuthorizationEntry and ValidTo;
                // RecordIdentifier, InsurantId and HomeCommunityId are always looked up in
                // Namespaces.PHR11, so both namespaces must match the response.
                IEnumerable<XElement> entries = xmlAuthorizationList.Elements(phrManagementServiceNameSpace + "AuthorizationEntry");
                if (entries != null && 0 < entries.Count())
                {
                    foreach (XElement entry in entries)
                    {
                        ePaAutorisierung autorisierung = new ePaAutorisierung();
                        XElement recordIdentifier = entry.Element(Namespaces.PHR11 + "RecordIdentifier");
                        string gueltigBis;
                        if (recordIdentifier != null)
                        {
                            XElement insurantId = recordIdentifier.Element(Namespaces.PHR11 + "InsurantId");
                            // The KVNR is the extension attribute of InsurantId, not its text. A
                            // missing element or attribute leaves KVNR null through the ?. chain
                            // instead of throwing.
                            autorisierung.KVNR = insurantId?.Attribute("extension")?.Value;
                            autorisierung.HomeCommunityId = recordIdentifier.Element(Namespaces.PHR11 + "HomeCommunityId")?.Value;
                        }
                        gueltigBis = entry.Element(phrManagementServiceNameSpace + "ValidTo")?.Value;
                        if (!string.IsNullOrWhiteSpace(gueltigBis))
                        {
                            DateTime datum;
                            // TryParse uses the current culture. An unparsable ValidTo leaves
                            // GueltigBis at its default without an exception, and the entry is
                            // still added to the list, so one bad date does not drop the whole
                            // authorization.
                            if (DateTime.TryParse(gueltigBis, out datum))
                            {
                                autorisierung.GueltigBis = datum;
                            }
                        }
                        liste.Add(autorisierung);
                    }
                }
            }
            return liste;
        }

        public static Fehler XElement2Fehler(XElement error, XElement reason = null)
        {
            Fehler fehler = new Fehler();
            // The error element must contain MessageID and Timestamp in Namespaces.ERROR. Unlike
            // the other readers, this method reads them through .Value directly, so a missing
            // child ends in a NullReferenceException at the caller.
            string messageId = error.Element(Namespaces.ERROR + "MessageID").Value;
            fehler.MessageID = messageId;
            string timestamp = error.Element(Namespaces.ERROR + "Timestamp").Value;
            // DateTime.Parse uses the current culture and throws FormatException on unreadable
            // text. A value that carries a zone offset or a trailing Z is converted to local time
            // by Parse itself, so no ToLocalTime call follows here, unlike in Error2Fehler.
            fehler.Timestamp = DateTime.Parse(timestamp);
            IEnumerable<XElement> traceElemente = error.Elements(Namespaces.ERROR + "Trace");
            if (traceElemente != null)
            {
                List<FehlerTrace> traces = new List<FehlerTrace>();
                foreach (XElement traceElement in traceElemente)
                {
                    // Every trace child except Detail is required here and read through .Value;
                    // only Detail is read with ?. and may stay null.
                    FehlerTrace trace = new FehlerTrace()
                    {
                        EventID = traceElement.Element(Namespaces.ERROR + "EventID").Value,
                        Instance = traceElement.Element(Namespaces.ERROR + "Instance").Value,
                        LogReference = traceElement.Element(Namespaces.ERROR + "LogReference").Value,
                        CompType = traceElement.Element(Namespaces.ERROR + "CompType").Value,
                        Code = traceElement.Element(Namespaces.ERROR + "Code").Value,
                        DetailValue = traceElement.Element(Namespaces.ERROR + "Detail")?.Value,
                        Severity = traceElement.Element(Namespaces.ERROR + "Severity").Value,
                        ErrorType = traceElement.Element(Namespaces.ERROR + "ErrorType").Value,
                        ErrorText = traceElement.Element(Namespaces.ERROR + "ErrorText").Value
                    };
                    Logger.Write(trace.ToString(), LogLevel.Warnung);
                    traces.Add(trace);
                }
                // The optional reason is appended after all traces as an extra FehlerTrace with
                // only ErrorText set, so it is always the last entry of Trace.
                if (reason != null)
                {
                    FehlerTrace grund = new FehlerTrace() { ErrorText = reason.Value };
                    traces.Add(grund);
                }
                fehler.Trace = traces.ToArray();
            }
            return fehler;
        }

        internal static FehlerTrace Exception2FehlerTrace(Exception myEx)
        {
            FehlerTrace trace = new FehlerTrace();
            // ErrorType starts as Other and becomes Technical only for socket and web exceptions;
            // an InvalidOperationException gets extra console and log output but keeps Other.
            trace.ErrorType = "Other";
            // Order matters: WebException derives from InvalidOperationException, so testing
            // InvalidOperationException first would log web failures under that heading and leave
            // their ErrorType at Other.
            if (myEx is SocketException)
            {
                trace.ErrorType = "Technical";
                SocketException socketEx = myEx as SocketException;
                // ErrorCode is the native socket error number, logged as a plain integer.
                Console.WriteLine("Netzwerkproblem: " + socketEx.ErrorCode.ToString());
                Logger.Write("Netzwerkproblem: " + socketEx.ErrorCode.ToString(), LogLevel.Fehler);
            }
            else if (myEx is WebException)
            {
                trace.ErrorType = "Technical";
                WebException webEx = myEx as WebException;
                Console.WriteLine("Netzproblem: " + webEx.Status.ToString() + ", " + webEx.Message);
                Logger.Write("Netzproblem: " + webEx.Status.ToString() + ", " + webEx.Message, LogLevel.Fehler);
            }
            else if (myEx is InvalidOperationException)
            {
                InvalidOperationException invalidEx = myEx as InvalidOperationException;
                Console.WriteLine("InvalidOperationException: " + invalidEx.Message);
                Logger.Write("InvalidOperationException: " + invalidEx.Message, invalidEx, LogLevel.Fehler);
                // The stack trace goes only to the console; the Logger call above receives the
                // exception object itself.
                Console.WriteLine(invalidEx.StackTrace);
            }
            // These fields apply to every exception type: the exception message, a fixed code and
            // component text, severity Error, and the full type name as DetailValue. For example,
            // a timeout passed in as WebException gives DetailValue System.Net.WebException.
            trace.ErrorText = myEx.Message;
            trace.Code = "25980";
            trace.CompType = "nicht vergeben";
            trace.Severity = "Error";
            trace.DetailValue = myEx.GetType().ToString();
            return trace;
        }

        internal static FehlerTrace Meldung2FehlerTrace(string tcMeldung)
        {
            // Builds the same fixed-code trace as Exception2FehlerTrace for a plain message
            // without an exception: ErrorType Other, and a fixed detail text in place of an
            // exception type name.
            return new FehlerTrace()
            {
                ErrorType = "Other",
                ErrorText = tcMeldung,
                Code = "25980",
                CompType = "nicht vergeben",
                Severity = "Error",
                DetailValue = "keine Details verfügbar"
            };
        }

        internal static List<Ordner> XElement2OrdnerList(XElement adhocQueryResponse)
        {
            // The empty list returned for a null response or an empty RegistryObjectList is the
            // same object the caller gets on success, so no null check is needed.
            List<Ordner> liste = new List<Ordner>();
            if (adhocQueryResponse == null)
            {
                return liste;
            }
            // Every direct child of RegistryObjectList becomes one Ordner whatever its element
            // name; only the RegistryObjectList itself is matched with its namespace.
            XElement objektListe = adhocQueryResponse.Element(Namespaces.ns6 + "RegistryObjectList");
            if (objektListe == null || !objektListe.HasElements)
            {
                return liste;
            }
            foreach (XElement eintrag in objektListe.Elements())
            {
                Ordner ordner = new Ordner();
                // The id attribute is matched by local name after lowercasing, so id, Id and ID
                // all match; the first match wins and a missing one leaves ID null.
                ordner.ID = eintrag.Attributes()?.FirstOrDefault(x => x.Name.LocalName.ToLower() == "id")?.Value;
                // Name path: first Name child, then its first LocalizedString, then that element's
                // value attribute. All steps compare local names only, so any namespace prefix
                // works, and a missing step gives null.
                ordner.Name = eintrag.Elements()?
                    .FirstOrDefault(x => x.Name.LocalName == "Name")?.Elements()?
                    .FirstOrDefault(y => y.Name.LocalName == "LocalizedString")?.Attributes()?
                    .FirstOrDefault(z => z.Name.LocalName == "value")?.Value;
                ordner.Description = eintrag.Elements()?
                    .FirstOrDefault(x => x.Name.LocalName == "Description")?.Elements()?
                    .FirstOrDefault(y => y.Name.LocalName == "LocalizedString")?.Attributes()?
                    .FirstOrDefault(z => z.Name.LocalName == "value")?.Value;
                // Takes the first Slot whose name attribute is exactly lastUpdateTime, then the
                // first Value in its ValueList; further values are ignored.
                string lastUpdateTime = eintrag.Elements()?
                    .FirstOrDefault(x => x.Name.LocalName == "Slot" && x.Attribute("name")?.Value == "lastUpdateTime")?.Elements()?
                    .FirstOrDefault(y => y.Name.LocalName == "ValueList")?.Elements()?
                    .FirstOrDefault(z => z.Name.LocalName == "Value")?.Value;
                // VarDateTime is only built for non-blank text, so LastUpdatedTime keeps its
                // default when the slot is missing or empty.
                if (!string.IsNullOrWhiteSpace(lastUpdateTime))
                {
                    ordner.LastUpdatedTime = new VarDateTime(lastUpdateTime);
                }
                // Only the first Classification child is read, and only its nodeRepresentation
                // attribute, so a folder with several classifications keeps the first code.
                ordner.Classification = eintrag.Elements()?
                    .FirstOrDefault(x => x.Name.LocalName == "Classification")?.Attributes()?
                    .FirstOrDefault(y => y.Name.LocalName == "nodeRepresentation")?.Value;
                liste.Add(ordner);
            }
            return liste;
        }

        internal static List<ContainerEpaDokument> XElement2ObjList(XElement adhocQueryResponse)
        {
            // Returns an empty list for a null response; a response without a non-empty
            // RegistryObjectList also gives an empty list after the console message below.
            List<ContainerEpaDokument> liste = new List<ContainerEpaDokument>();
            if (adhocQueryResponse != null)
            {
                XElement objektListe = adhocQueryResponse.Element(Namespaces.ns6 + "RegistryObjectList");
                if (objektListe != null && objektListe.HasElements)
                {
                    // Only ExtrinsicObject children, matched by lowercased local name, become
                    // documents; other registry objects in the same list, such as the folders
                    // XElement2OrdnerList reads, are skipped.
                    IEnumerable<XElement> extrinsicObjects = objektListe.Elements()?.Where(x => x.Name.LocalName.ToLower() == "extrinsicobject");
                    foreach (XElement eintrag in extrinsicObjects)
                    {
                        ContainerEpaDokument dokument = new ContainerEpaDokument();
                        // Autor gets a fresh collection before any parsing because ExtrahiereSlots
                        // adds authors to it, both for the object itself and for each
                        // classification.
                        dokument.Autor = new ObservableCollection<IheAutor>();
                        // Attribute names are compared as namespace-free XName values, so only
                        // unqualified id, mimeType and home attributes match, and case counts
                        // here, unlike the id lookup in XElement2OrdnerList.
                        foreach (XAttribute attribut in eintrag.Attributes())
                        {
                            if ("id" == attribut.Name)
                            {
                                dokument.EntryUuid = attribut.Value;
                            }
                            if ("mimeType" == attribut.Name)
                            {
                                dokument.MimeType = attribut.Value;
                            }
                            if ("home" == attribut.Name)
                            {
                                dokument.HomeCommunityId = attribut.Value;
                            }
                        }
                        // A document is added only when the ExtrinsicObject has child elements; an
                        // object with attributes alone is dropped from the result.
                        if (eintrag.HasElements)
                        {
                            // Order: title first, then the object's own slots, then for each
                            // Classification its slots and its code. Because classification slots
                            // also go through ExtrahiereSlots, an author classification
                            // contributes its own IheAutor.
                            ExtrahiereTitel(eintrag, dokument);
                            ExtrahiereSlots(eintrag, dokument);
                            IEnumerable<XElement> classifications = eintrag.Elements(Namespaces.ns6 + "Classification");
                            if (classifications != null && 0 < classifications.Count())
                            {
                                foreach (XElement classification in classifications)
                                {
                                    ExtrahiereSlots(classification, dokument);
                                    ExtrahiereNamen(classification);
                                    ExtrahiereClassification(classification, dokument);
                                }
                            }
                            IEnumerable<XElement> externalIdentifiers = eintrag.Elements(Namespaces.ns6 + "ExternalIdentifier");
                            if (externalIdentifiers != null && 0 < externalIdentifiers.Count())
                            {
                                foreach (XElement externalIdentifier in externalIdentifiers)
                                {
                                    ExtrahiereNamen(externalIdentifier);
                                    // Only an ExternalIdentifier whose identificationScheme equals
                                    // the fixed identifier below sets DocumentEntryUniqueId, taken
                                    // from its value attribute; when several match, the last one
                                    // wins.
                                    string schema = externalIdentifier.Attribute("identificationScheme")?.Value;
                                    if ("urn:uuid:2e82c1f6-a085-4c72-9da3-8640a32e42ab" == schema)
                                    {
                                        dokument.DocumentEntryUniqueId = externalIdentifier.Attribute("value")?.Value;
                                    }
                                }
                            }
                            liste.Add(dokument);
                        }
                    }
                }
                else
                {
                    // Printed only when RegistryObjectList is missing or empty; the empty list is
                    // still returned.
                    Console.WriteLine("leere Suchergebnisliste");
                }
            }
            return liste;
        }

        private static void ExtrahiereTitel(XElement entry, ContainerEpaDokument suchObjekt)
        {
            // Each Name element overwrites Titel, so the last one wins. Titel is the first
            // attribute of the LocalizedString by position, whatever its name, and becomes null
            // when a Name has no LocalizedString.
            IEnumerable<XElement> namen = entry.Elements(Namespaces.ns6 + "Name");
            if (namen != null && 0 < namen.Count())
            {
                foreach (XElement name in namen)
                {
                    XElement localizedString = name.Element(Namespaces.ns6 + "LocalizedString");
                    suchObjekt.Titel = localizedString?.FirstAttribute?.Value;
                }
            }
        }

        private static void ExtrahiereClassification(XElement classification, ContainerEpaDokument suchobjekt)
        {
            // Without a nodeRepresentation code there is nothing to look up, so the classification
            // is skipped entirely.
            string wert = classification.Attribute("nodeRepresentation")?.Value;
            if (!string.IsNullOrWhiteSpace(wert))
            {
                IEnumerable<XElement> slots = classification.Elements(Namespaces.ns6 + "Slot");
                if (slots != null && 0 < slots.Count())
                {
                    foreach (XElement slot in slots)
                    {
                        // Each Value in each Slot's ValueList is compared with the fixed
                        // identifiers below; the one that matches decides which code list the
                        // nodeRepresentation code is searched in and which property receives the
                        // result.
                        IEnumerable<XElement> werte = slot.Element(Namespaces.ns6 + "ValueList")?.Elements(Namespaces.ns6 + "Value");
                        if (werte != null && 0 < werte.Count())
                        {
                            foreach (XElement value in werte)
                            {
                                try
                                {
                                    // FirstOrDefault returns null for a code missing from a list's
                                    // Alle collection, so an unknown code sets the property to
                                    // null rather than keeping an earlier value. A slot value that
                                    // matches no case changes nothing.
                                    switch (value.Value)
                                    {
                                        case "1.3.6.1.4.1.19376.3.276.1.5.8":
                                            suchobjekt.Typ = IHEXDSclassCode.Alle.Where(x => x.Code == wert).FirstOrDefault();
                                            break;
                                        case "1.3.6.1.4.1.19376.3.276.1.5.9":
                                            suchobjekt.Art = IHEXDStypeCode.Alle.Where(x => x.Code == wert).FirstOrDefault();
                                            break;
                                        case "1.3.6.1.4.1.19376.3.276.1.5.4":
                                            suchobjekt.Fachrichtung = IHEXDSpracticeSettingCode.Alle.Where(x => x.Code == wert).FirstOrDefault();
                                            break;
                                        case "1.3.6.1.4.1.19376.3.276.1.5.2":
                                            suchobjekt.Einrichtungsart = IHEXDShealthcareFacilityTypeCode.Alle.Where(x => x.Code == wert).FirstOrDefault();
                                            break;
                                        case "1.3.6.1.4.1.19376.3.276.1.5.6":
                                            suchobjekt.FormatCode = IHEXDSformatCodeDE.Alle.Where(x => x.Code == wert).FirstOrDefault();
                                            break;
                                        case "1.3.6.1.4.1.19376.3.276.1.5.15":
                                            // Ereignis is replaced by a new one-element collection
                                            // on each match, so only the last event code seen
                                            // survives, and an unknown code leaves a collection
                                            // holding a single null.
                                            suchobjekt.Ereignis = new ObservableCollection<IHEXDSeventCodeList>()
                                            {
                                                IHEXDSeventCodeList.Alle.Where(x => x.Code == wert).FirstOrDefault()
                                            };
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception is logged and the loop continues with the next
                                    // value, so one faulty entry does not stop the rest of the
                                    // classification.
                                    Logger.Write("Fehler in ExtrahiereClassification().", ex, LogLevel.Fehler);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void ExtrahiereSlots(XElement entry, ContainerEpaDokument suchObjekt)
        {
            // Called for an ExtrinsicObject and for each of its Classification elements; each call
            // works only on that element's direct Slot children.
            IEnumerable<XElement> slots = entry.Elements(Namespaces.ns6 + "Slot");
            if (slots != null && 0 < slots.Count())
            {
                // One author and one role list per call, so authorPerson and authorRole slots on
                // the same element are combined into a single IheAutor.
                IheAutor autor = new IheAutor();
                List<IHEXDSauthorRole> rollen = new List<IHEXDSauthorRole>();
                foreach (XElement slot in slots)
                {
                    // The slot name is the first attribute's value by position, not the name
                    // attribute looked up by name.
                    string slotName = slot.FirstAttribute?.Value;
                    IEnumerable<XElement> werte = slot.Element(Namespaces.ns6 + "ValueList")?.Elements(Namespaces.ns6 + "Value");
                    // Every value is processed, so for single-valued fields such as creationTime,
                    // URI or hash the last value wins.
                    if (werte != null && 0 < werte.Count())
                    {
                        foreach (XElement value in werte)
                        {
                            try
                            {
                                string lcValue = value.Value;
                                switch (slotName)
                                {
                                    case "creationTime":
                                        suchObjekt.CreationTime = new VarDateTime(lcValue);
                                        break;
                                    case "URI":
                                        suchObjekt.URI = lcValue;
                                        break;
                                    case "hash":
                                        suchObjekt.Hash = lcValue;
                                        break;
                                    case "authorRole":
                                        // The role code is the text before the first '^'; for
                                        // example 'ABC^text' gives 'ABC'. Without a '^', IndexOf
                                        // returns -1 and Substring throws
                                        // ArgumentOutOfRangeException, which the catch below logs
                                        // before moving on. An unknown code adds null to the list.
                                        rollen.Add(IHEXDSauthorRole.Alle.Where(x => x.Code == lcValue.Substring(0, lcValue.IndexOf('^'))).FirstOrDefault());
                                        break;
                                    case "authorPerson":
                                        // Parsing of the person value is left to
                                        // IheAutor.SetPersonValue; several authorPerson values on
                                        // one element all go to the same author object.
                                        autor.SetPersonValue(lcValue);
                                        break;
                                    case "serviceStartTime":
                                        suchObjekt.Start = new VarDateTime(lcValue);
                                        break;
                                    case "serviceStopTime":
                                        suchObjekt.Stop = new VarDateTime(lcValue);
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exception is logged and the next value is processed, so one
                                // unparsable time or role does not stop the other slots.
                                Logger.Write("Fehler in ExtrahiereSlots().", ex, LogLevel.Fehler);
                            }
                        }
                    }
                }
                // Rolle is set even when empty. The author is added only when the parsed person
                // has a non-blank Nachname, so an element with roles but no person adds no author.
                autor.Rolle = rollen;
                if (!string.IsNullOrWhiteSpace(autor.Nachname))
                {
                    suchObjekt.Autor.Add(autor);
                }
            }
        }

        private static void ExtrahiereNamen(XElement entry)
        {
            IEnumerable<XElement> namen = entry.Elements(Namespaces.ns6 + "Name");
            if (namen != null && 0 < namen.Count())
            {
                foreach (XElement name in namen)
                {
                    name.Element(Namespaces.ns6 + "LocalizedString");
                }
            }
        }

        internal static KartenTerminal[] ConvertTerminals(OPB4.CardTerminalInfoType[] arrTerminals)
        {
            // Keeps the input order; each terminal goes through TerminalInfoType2KartenTerminal,
            // the same mapper used for the single terminal in ResourceInformation2RessourcenInfo.
            List<KartenTerminal> terminals = new List<KartenTerminal>();
            foreach (OPB4.CardTerminalInfoType terminalInfo in arrTerminals)
            {
                KartenTerminal terminal = TerminalInfoType2KartenTerminal(terminalInfo);
                terminals.Add(terminal);
            }
            return terminals.ToArray();
        }

        private static KartenTerminal TerminalInfoType2KartenTerminal(OPB4.CardTerminalInfoType ct)
        {
            // IpAdresse receives IPAddress.Item, the chosen alternative of that element,
            // unchanged; slots and workplaceIds are assigned directly, so the terminal shares
            // those objects with the response.
            KartenTerminal terminal = new KartenTerminal()
            {
                ctId = ct.CtId,
                IpAdresse = ct.IPAddress.Item,
                IsConnected = ct.Connected,
                IsPhysical = ct.IS_PHYSICAL,
                macAddress = ct.MacAddress,
                Name = ct.Name,
                slots = ct.Slots,
                workplaceIds = ct.WorkplaceIds
            };
            // Product data goes through ConvertProductInformation, shared with
            // Services2DienstVerzeichnis.
            ProduktInformation produktInformation = ConvertProductInformation(ct.ProductInformation);
            terminal.ProduktInformation = produktInformation;
            return terminal;
        }

        internal static KartenInfo[] arrCardInfoType2arrKartenInfo(OPB4.CardInfoType[] arrCards)
        {
            // Null or empty input gives an empty array rather than null.
            List<KartenInfo> karten = new List<KartenInfo>();
            if (arrCards != null && 0 < arrCards.Count())
            {
                foreach (OPB4.CardInfoType cardInfo in arrCards)
                {
                    KartenInfo karte = CardInfoType2KartenInfo(cardInfo);
                    karten.Add(karte);
                }
            }
            return karten.ToArray();
        }

        private static KartenInfo CardInfoType2KartenInfo(OPB4.CardInfoType cit)
        {
            KartenInfo karte = new KartenInfo();
            karte.CardHandle = cit.CardHandle;
            karte.CardHolderName = cit.CardHolderName;
            // CardType is stored as the enum member's name.
            karte.CardType = cit.CardType.ToString();
            if (cit.CardVersion != null)
            {
                OPB4.CardInfoTypeCardVersion version = cit.CardVersion;
                // Each version is written as 'Major.Minor.Revision', for example 4, 3 and 0 give
                // '4.3.0'; a missing version gives an empty string. All eight keep KartenInfo's
                // defaults when CardVersion itself is absent.
                karte.ATRVersion = version.ATRVersion == null ? "" : version.ATRVersion.Major.ToString() + "." + version.ATRVersion.Minor.ToString() + "." + version.ATRVersion.Revision.ToString();
                karte.CardPTPersVersion = version.CardPTPersVersion == null ? "" : version.CardPTPersVersion.Major.ToString() + "." + version.CardPTPersVersion.Minor.ToString() + "." + version.CardPTPersVersion.Revision.ToString();
                karte.COSVersion = version.COSVersion == null ? "" : version.COSVersion.Major.ToString() + "." + version.COSVersion.Minor.ToString() + "." + version.COSVersion.Revision.ToString();
                karte.DataStructureVersion = version.DataStructureVersion == null ? "" : version.DataStructureVersion.Major.ToString() + "." + version.DataStructureVersion.Minor.ToString() + "." + version.DataStructureVersion.Revision.ToString();
                karte.GDOVersion = version.GDOVersion == null ? "" : version.GDOVersion.Major.ToString() + "." + version.GDOVersion.Minor.ToString() + "." + version.GDOVersion.Revision.ToString();
                karte.KeyInfoVersion = version.KeyInfoVersion == null ? "" : version.KeyInfoVersion.Major.ToString() + "." + version.KeyInfoVersion.Minor.ToString() + "." + version.KeyInfoVersion.Revision.ToString();
                karte.LoggingVersion = version.LoggingVersion == null ? "" : version.LoggingVersion.Major.ToString() + "." + version.LoggingVersion.Minor.ToString() + "." + version.LoggingVersion.Revision.ToString();
                karte.ObjectSystemVersion = version.ObjectSystemVersion == null ? "" : version.ObjectSystemVersion.Major.ToString() + "." + version.ObjectSystemVersion.Minor.ToString() + "." + version.ObjectSystemVersion.Revision.ToString();
            }
            karte.CertificateExpirationDate = cit.CertificateExpirationDate;
            karte.CtId = cit.CtId;
            karte.Iccsn = cit.Iccsn;
            // InsertTime is converted to local time; CertificateExpirationDate is copied without
            // conversion.
            karte.InsertTime = cit.InsertTime.ToLocalTime();
            karte.Kvnr = cit.Kvnr;
            karte.SlotId = cit.SlotId;
            return karte;
        }

        internal static VsdContainer VsdResponse2VsdContainer(OPB4.ReadVSDResponse respVsd)
        {
            VsdContainer container = new VsdContainer();
            if (respVsd != null)
            {
                // Each of the four data blocks is kept twice: as the compressed bytes from the
                // response and as text produced by GetXmlFromBase64Gzip, which decompresses and,
                // given an empty encoding name, decodes with Encoding.Default.
                container.AllgemeineVersicherungsdaten = respVsd.AllgemeineVersicherungsdaten;
                container.AllgemeineVersicherungsdatenString = GetXmlFromBase64Gzip(respVsd.AllgemeineVersicherungsdaten, "");
                container.GeschuetzteVersichertendaten = respVsd.GeschuetzteVersichertendaten;
                container.GeschuetzteVersichertendatenString = GetXmlFromBase64Gzip(respVsd.GeschuetzteVersichertendaten, "");
                container.PersoenlicheVersichertendaten = respVsd.PersoenlicheVersichertendaten;
                container.PersoenlicheVersichertendatenString = GetXmlFromBase64Gzip(respVsd.PersoenlicheVersichertendaten, "");
                container.Pruefungsnachweis = respVsd.Pruefungsnachweis;
                container.PruefungsnachweisString = GetXmlFromBase64Gzip(respVsd.Pruefungsnachweis, "");
                // The status fields are set only when VSD_Status is present; the timestamp is
                // converted to local time.
                if (respVsd.VSD_Status != null)
                {
                    container.Vsd_Status = respVsd.VSD_Status.Status;
                    container.Vsd_Timestamp = respVsd.VSD_Status.Timestamp.ToLocalTime();
                    container.Vsd_Version = respVsd.VSD_Status.Version;
                }
            }
            return container;
        }

        internal static PinErgebnis PinResultType2PinErgebnis(OPB4.PinResponseType prt)
        {
            PinErgebnis ergebnis = new PinErgebnis();
            if (prt != null)
            {
                // A null response gives a PinErgebnis with default values; PinResult is stored as
                // the enum member's name.
                ergebnis.VerbleibendeVersuche = prt.LeftTries;
                ergebnis.PinResult = prt.PinResult.ToString();
            }
            return ergebnis;
        }

        internal static PinStatus PinStatusResponse2PinStatus(OPB4.GetPinStatusResponse psr)
        {
            PinStatus status = new PinStatus();
            if (psr != null)
            {
                // A null response gives a PinStatus with default values; the status is stored as
                // the enum member's name.
                status.VerbleibendeVersuche = psr.LeftTries;
                status.PinStatusString = psr.PinStatus.ToString();
            }
            return status;
        }

        internal static ProduktInformation ConvertProductInformation(OPB4.ProductInformation pi)
        {
            // CentralVersion starts as an empty string so it is never null; it is replaced only
            // when the version item is not a local version.
            ProduktInformation info = new ProduktInformation()
            {
                CentralVersion = "",
                InformationDate = pi.InformationDate,
                ProductCode = pi.ProductIdentification.ProductCode,
                ProductName = pi.ProductMiscellaneous.ProductName,
                Typ = pi.ProductTypeInformation.ProductType,
                TypVersion = pi.ProductTypeInformation.ProductTypeVersion,
                VendorId = pi.ProductIdentification.ProductVendorID,
                VendorName = pi.ProductMiscellaneous.ProductVendorName
            };
            // ProductVersion.Item holds either a local version with hardware and firmware parts or
            // a central version; any item that is not ProductVersionLocal must be a string, or the
            // cast below throws InvalidCastException.
            if (pi.ProductIdentification.ProductVersion.Item is OPB4.ProductVersionLocal)
            {
                OPB4.ProductVersionLocal local = pi.ProductIdentification.ProductVersion.Item as OPB4.ProductVersionLocal;
                info.LocalHwVersion = local.HWVersion;
                info.LocalFwVersion = local.FWVersion;
            }
            else
            {
                info.CentralVersion = (string)pi.ProductIdentification.ProductVersion.Item;
            }
            return info;
        }

        internal static DienstVerzeichnis Services2DienstVerzeichnis(OPB4.ConnectorServices loSDS)
        {
            // A null service directory gives an empty DienstVerzeichnis.
            DienstVerzeichnis verzeichnis = new DienstVerzeichnis();
            if (loSDS != null)
            {
                verzeichnis.IsClientAutMandatory = loSDS.ClientAutMandatory;
                verzeichnis.IsTlsMandatory = loSDS.TLSMandatory;
                ProduktInformation produktInformation = ConvertProductInformation(loSDS.ProductInformation);
                verzeichnis.ProduktInformation = produktInformation;
                // arrDienste stays unset when the directory lists no services, and arrVersionen
                // stays unset for a service without versions.
                if (loSDS.ServiceInformation != null)
                {
                    List<DienstInformation> dienste = new List<DienstInformation>();
                    foreach (OPB4.ServiceType service in loSDS.ServiceInformation)
                    {
                        DienstInformation dienst = new DienstInformation();
                        dienst.Abstract = service.Abstract;
                        dienst.Name = service.Name;
                        if (service.Versions != null && 0 < service.Versions.Count())
                        {
                            List<DienstVersion> versionen = new List<DienstVersion>();
                            foreach (OPB4.VersionType versionType in service.Versions)
                            {
                                DienstVersion version = new DienstVersion();
                                version.Abstract = versionType.Abstract;
                                // Plain and TLS endpoints are read independently; a version may
                                // carry either one, both or neither.
                                if (versionType.Endpoint != null)
                                {
                                    version.Endpunkt = versionType.Endpoint.Location;
                                }
                                if (versionType.EndpointTLS != null)
                                {
                                    version.EndpunktTls = versionType.EndpointTLS.Location;
                                }
                                version.TargetNamespace = versionType.TargetNamespace;
                                version.Version = versionType.Version;
                                // WSDL becomes null when the version has no WSDL element.
                                version.WSDL = versionType.WSDL == null ? null : versionType.WSDL.Location;
                                versionen.Add(version);
                            }
                            dienst.arrVersionen = versionen.ToArray();
                        }
                        dienste.Add(dienst);
                    }
                    verzeichnis.arrDienste = dienste.ToArray();
                }
            }
            return verzeichnis;
        }

        public static string GetXmlFromBase64Gzip(byte[] gzip, string tcEncoding = "")
        {
            // Despite the method name, the input is raw gzip bytes; no Base64 step happens here. A
            // null input returns an empty string.
            string xml = string.Empty;
            if (gzip != null)
            {
                // The whole decompressed content is collected before decoding, so a multi-byte
                // character is never split between two decoding calls.
                using (MemoryStream entpackt = new MemoryStream())
                {
                    // Disposing the GZipStream also disposes the MemoryStream it wraps. Data that
                    // is not valid gzip makes CopyTo throw InvalidDataException, which reaches the
                    // caller.
                    using (GZipStream gzipStream = new GZipStream(new MemoryStream(gzip), CompressionMode.Decompress))
                    {
                        gzipStream.CopyTo(entpackt);
                    }
                    if (string.IsNullOrWhiteSpace(tcEncoding))
                    {
                        // A blank encoding name means Encoding.Default, the system's ANSI code
                        // page on .NET Framework.
                        xml = Encoding.Default.GetString(entpackt.ToArray());
                    }
                    else
                    {
                        try
                        {
                            // The encoding is looked up by name, for example 'ISO-8859-15' or
                            // 'UTF-8'. An unknown name throws ArgumentException, which falls back
                            // to Encoding.Default with a warning.
                            xml = Encoding.GetEncoding(tcEncoding).GetString(entpackt.ToArray());
                        }
                        catch (ArgumentException ex)
                        {
                            Logger.Write("Encoding " + tcEncoding + " nicht unterstützt.", ex, LogLevel.Warnung);
                            xml = Encoding.Default.GetString(entpackt.ToArray());
                        }
                    }
                }
            }
            return xml;
        }

        private static string ToIndentedString(XmlDocument doc)
        {
            StringWriter stringWriter = new StringWriter(new StringBuilder());
            XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter) { Formatting = Formatting.Indented };
            doc.Save(xmlWriter);
            return stringWriter.ToString();
        }

        internal static RessourcenInfo ResourceInformation2RessourcenInfo(OPB4.GetResourceInformationResponse griResp)
        {
            // Each part is mapped only when present, reusing the card, terminal and connector
            // mappers, so absent parts stay null in the result.
            RessourcenInfo info = new RessourcenInfo();
            if (griResp != null)
            {
                if (griResp.Card != null)
                {
                    info.Karte = CardInfoType2KartenInfo(griResp.Card);
                }
                if (griResp.CardTerminal != null)
                {
                    info.Terminal = TerminalInfoType2KartenTerminal(griResp.CardTerminal);
                }
                if (griResp.Connector != null)
                {
                    info.KonnektorInfo = Connector2KonnektorInfo(griResp.Connector);
                }
            }
            return info;
        }

        internal static KonnektorInfo Connector2KonnektorInfo(OPB4.Connector connector)
        {
            KonnektorInfo info = new KonnektorInfo();
            // Both VPN timestamps start at the current local time and are overwritten only when
            // the matching status is present, so a missing status reads as now rather than
            // DateTime.MinValue.
            info.VPNSISTimestamp = DateTime.Now;
            info.VPNTITimestamp = DateTime.Now;
            if (connector != null)
            {
                // Error states are copied only when at least one exists; otherwise arrKonZustand
                // keeps its default.
                if (connector.OperatingState != null && connector.OperatingState.ErrorState != null && 0 < connector.OperatingState.ErrorState.Count())
                {
                    List<KonZustand> zustaende = new List<KonZustand>();
                    foreach (OPB4.ErrorState errorState in connector.OperatingState.ErrorState)
                    {
                        KonZustand zustand = new KonZustand();
                        zustand.ErrorCondition = errorState.ErrorCondition;
                        // Severity and type become enum member names; ValidFrom is copied without
                        // conversion to local time.
                        zustand.ErrorStateSeverity = errorState.Severity.ToString();
                        zustand.ErrorStateType = errorState.Type.ToString();
                        zustand.ValidFrom = errorState.ValidFrom;
                        zustand.Value = errorState.Value;
                        zustaende.Add(zustand);
                    }
                    info.arrKonZustand = zustaende.ToArray();
                }
                if (connector.VPNSISStatus != null)
                {
                    // Each VPN status supplies its connection state as an enum name and its
                    // timestamp converted to local time.
                    info.VPNSISConnectionStatus = connector.VPNSISStatus.ConnectionStatus.ToString();
                    info.VPNSISTimestamp = connector.VPNSISStatus.Timestamp.ToLocalTime();
                }
                if (connector.VPNTIStatus != null)
                {
                    info.VPNTIConnectionStatus = connector.VPNTIStatus.ConnectionStatus.ToString();
                    info.VPNTITimestamp = connector.VPNTIStatus.Timestamp.ToLocalTime();
                }
            }
            return info;
        }

        internal static Subskription SubscribeResponse2Subskription(OPB4.SubscribeResponse subResp)
        {
            Subskription subskription = new Subskription();
            if (subResp != null)
            {
                subskription.SubscriptionID = subResp.SubscriptionID;
                // TerminationTime is converted to local time; a null response gives an empty
                // Subskription.
                subskription.TerminationTime = subResp.TerminationTime.ToLocalTime();
            }
            return subskription;
        }

        internal static Subskription[] SubscriptionResponse2arrSubskription(OPB4.GetSubscriptionResponse subResp)
        {
            List<Subskription> subskriptionen = new List<Subskription>();
            // Null response, null list or empty list gives an empty array; each subscription's
            // TerminationTime is converted to local time.
            if (subResp != null && subResp.Subscriptions != null && 0 < subResp.Subscriptions.Count())
            {
                foreach (OPB4.SubscriptionType subscription in subResp.Subscriptions)
                {
                    Subskription subskription = new Subskription();
                    subskription.EventTo = subscription.EventTo;
                    subskription.Filter = subscription.Filter;
                    subskription.SubscriptionID = subscription.SubscriptionID;
                    subskription.TerminationTime = subscription.TerminationTime.ToLocalTime();
                    subskription.Topic = subscription.Topic;
                    subskriptionen.Add(subskription);
                }
            }
            return subskriptionen.ToArray();
        }

        internal static Subskription[] RenewResponse2arrSubskription(OPB4.RenewSubscriptionsResponse renewResponse)
        {
            List<Subskription> subskriptionen = new List<Subskription>();
            if (renewResponse != null && renewResponse.SubscribeRenewals != null && 0 < renewResponse.SubscribeRenewals.Count())
            {
                foreach (OPB4.SubscriptionRenewal renewal in renewResponse.SubscribeRenewals)
                {
                    Subskription subskription = new Subskription();
                    subskription.SubscriptionID = renewal.SubscriptionID;
                    // Unlike the other subscription mappers, TerminationTime is copied without
                    // ToLocalTime, so it keeps the value and kind the connector sent.
                    subskription.TerminationTime = renewal.TerminationTime;
                    subskriptionen.Add(subskription);
                }
            }
            return subskriptionen.ToArray();
        }

        internal static KartenRequest RequestCardResponse2KartenRequest(OPB4.RequestCardResponse respCards)
        {
            KartenRequest request = new KartenRequest();
            if (respCards != null)
            {
                // Karte is mapped only when the response contains a card; AlreadyInserted is
                // copied either way.
                request.AlreadyInserted = respCards.AlreadyInserted;
                if (respCards.Card != null)
                {
                    request.Karte = CardInfoType2KartenInfo(respCards.Card);
                }
            }
            return request;
        }

        internal static string KVKResponse2KVKInfoMitFehler(Ergebnis resultat, string kvkResponse)
        {
            // The raw SOAP text is parsed here; XDocument.Parse throws XmlException on malformed
            // text, and a missing Body element leads to a NullReferenceException at the Fault
            // lookup.
            XNamespace soapNs = "http://schemas.xmlsoap.org/soap/envelope/";
            string kvkInfo = string.Empty;
            Fehler fehler = new Fehler();
            XElement body = XDocument.Parse(kvkResponse).Root.Element(soapNs + "Body");
            // A Fault takes precedence: its error goes into resultat.StatusError and the returned
            // string stays empty. If neither Fault nor ReadKVKResponse is present, the result is
            // an empty string and resultat is left unchanged.
            XElement fault = body.Element(soapNs + "Fault");
            if (fault != null)
            {
                // detail is looked up without a namespace, matching the unqualified detail element
                // of a SOAP 1.1 fault.
                XElement detail = fault.Element("detail");
                if (detail != null)
                {
                    XElement error = detail.Element(Namespaces.ERROR + "Error");
                    if (error != null)
                    {
                        // Reuses the serializer path of SoapException2Fehler, so the error element
                        // must be in the serializer's root namespace to yield a filled Fehler.
                        fehler = XmlReader2Fehler(error.CreateReader());
                        resultat.StatusError = fehler;
                    }
                }
            }
            else
            {
                XElement response = body.Element(Namespaces.KVK + "ReadKVKResponse");
                if (response != null)
                {
                    // The KVK element holds Base64 text. The decoded bytes are turned into a
                    // string with Encoding.Default, and StatusResult is set to OK only in this
                    // branch.
                    byte[] kvkBytes = Convert.FromBase64String(response.Element(Namespaces.KVK + "KVK").Value);
                    kvkInfo = Encoding.Default.GetString(kvkBytes);
                    resultat.StatusResult = Ergebnis.Result.OK.ToString();
                }
            }
            return kvkInfo;
        }

        internal static ContainerReadEmp readMpResponse2ReadMpContainer(OPB4.ReadMPResponse respMp)
        {
            ContainerReadEmp container = new ContainerReadEmp();
            // respMp must not be null; EGKUsage and EGKValid are copied directly.
            container.EGKUsage = respMp.EGKUsage;
            container.EGKValid = respMp.EGKValid;
            if (respMp.MPData != null)
            {
                // MPData is decoded as ISO-8859-15; without data, MpData keeps its default.
                container.MpData = Encoding.GetEncoding("ISO-8859-15").GetString(respMp.MPData);
            }
            return container;
        }

        internal static ContainerReadConsent readConsentResponse2ReadConsentContainer(OPB4.ReadConsentResponse respConsent)
        {
            ContainerReadConsent container = new ContainerReadConsent();
            if (respConsent.ConsentData != null)
            {
                // ConsentData is decoded as ISO-8859-15; respConsent must not be null.
                container.ConsentData = Encoding.GetEncoding("ISO-8859-15").GetString(respConsent.ConsentData);
            }
            container.EGKValid = respConsent.EGKValid;
            return container;
        }

        internal static OPB4.SignRequest1[] ContainerSignRequest2arrSignRequest1(ContainerSignRequest contSignRequest)
        {
            // One request per SignaturRequest, in order; a null container or an empty list gives
            // an empty array. This variant fills the DocumentType2 and OptionalInputs2 types,
            // while ContainerSignRequest2arrSignRequest builds the same content from the Type1
            // variants, so changes must be made in both.
            List<OPB4.SignRequest1> requests = new List<OPB4.SignRequest1>();
            if (contSignRequest != null && contSignRequest.arrRequests != null && 0 < contSignRequest.arrRequests.Count())
            {
                foreach (SignaturRequest signaturRequest in contSignRequest.arrRequests)
                {
                    OPB4.SignRequest1 request = new OPB4.SignRequest1();
                    if (signaturRequest.Dokument != null)
                    {
                        Dokument dokument = signaturRequest.Dokument;
                        // Document fields are copied one to one and Item is passed through
                        // unchanged; without a Dokument, request.Document stays null.
                        OPB4.DocumentType2 document = new OPB4.DocumentType2()
                        {
                            ID = dokument.ID,
                            Item = dokument.Item,
                            RefType = dokument.RefType,
                            RefURI = dokument.RefURI,
                            SchemaRefs = dokument.SchemaRefs,
                            ShortText = dokument.ShortText
                        };
                        request.Document = document;
                    }
                    request.IncludeRevocationInfo = signaturRequest.IncludeRevocationInfo;
                    // The optional inputs are always set, possibly as an empty object, since
                    // GetOptInputsFromRequest2 never returns null.
                    request.OptionalInputs = GetOptInputsFromRequest2(signaturRequest);
                    request.RequestID = signaturRequest.RequestID;
                    requests.Add(request);
                }
            }
            return requests.ToArray();
        }

        internal static OPB4.SignRequest[] ContainerSignRequest2arrSignRequest(ContainerSignRequest contSignRequest)
        {
            // Same mapping as ContainerSignRequest2arrSignRequest1, for SignRequest with
            // DocumentType1 and GetOptInputsFromRequest.
            List<OPB4.SignRequest> requests = new List<OPB4.SignRequest>();
            if (contSignRequest != null && contSignRequest.arrRequests != null && 0 < contSignRequest.arrRequests.Count())
            {
                foreach (SignaturRequest signaturRequest in contSignRequest.arrRequests)
                {
                    OPB4.SignRequest request = new OPB4.SignRequest();
                    if (signaturRequest.Dokument != null)
                    {
                        Dokument dokument = signaturRequest.Dokument;
                        OPB4.DocumentType1 document = new OPB4.DocumentType1()
                        {
                            ID = dokument.ID,
                            Item = dokument.Item,
                            RefType = dokument.RefType,
                            RefURI = dokument.RefURI,
                            SchemaRefs = dokument.SchemaRefs,
                            ShortText = dokument.ShortText
                        };
                        request.Document = document;
                    }
                    request.IncludeRevocationInfo = signaturRequest.IncludeRevocationInfo;
                    request.OptionalInputs = GetOptInputsFromRequest(signaturRequest);
                    request.RequestID = signaturRequest.RequestID;
                    requests.Add(request);
                }
            }
            return requests.ToArray();
        }

        private static OPB4.SignRequestOptionalInputs2 GetOptInputsFromRequest2(SignaturRequest req)
        {
            // Each block of optional inputs is filled only when its source holds content, so
            // unused parts stay null in the returned object, which itself is never null.
            OPB4.SignRequestOptionalInputs2 optInputs = new OPB4.SignRequestOptionalInputs2();
            if (req.OptionalInputs != null)
            {
                OptInputs inputs = req.OptionalInputs;
                // GenerateUnderSignaturePolicy is created when any of the four policy inputs is
                // set; DigestAndAlgorithm inside it only when a digest value or algorithm is
                // given. For example, a request with only SignaturePolicyIdentifier set gives a
                // policy element carrying just that identifier.
                if (inputs.DigestValue != null || !string.IsNullOrWhiteSpace(inputs.DigestMethodAlgorithm) || !string.IsNullOrWhiteSpace(inputs.SignaturePolicyIdentifier) || !string.IsNullOrWhiteSpace(inputs.SignaturePolicyLocation))
                {
                    optInputs.GenerateUnderSignaturePolicy = new OPB4.SignaturePolicyDetailsType();
                    if (!string.IsNullOrWhiteSpace(inputs.DigestMethodAlgorithm) || inputs.DigestValue != null)
                    {
                        optInputs.GenerateUnderSignaturePolicy.DigestAndAlgorithm = new OPB4.DigestAlgAndValueType();
                        // Algorithm may be null here when only DigestValue was given.
                        optInputs.GenerateUnderSignaturePolicy.DigestAndAlgorithm.DigestMethod = new OPB4.DigestMethodType() { Algorithm = inputs.DigestMethodAlgorithm };
                        optInputs.GenerateUnderSignaturePolicy.DigestAndAlgorithm.DigestValue = inputs.DigestValue;
                    }
                    if (!string.IsNullOrWhiteSpace(inputs.SignaturePolicyIdentifier))
                    {
                        optInputs.GenerateUnderSignaturePolicy.SignaturePolicyIdentifier = inputs.SignaturePolicyIdentifier;
                    }
                    if (!string.IsNullOrWhiteSpace(inputs.SignaturePolicyLocation))
                    {
                        optInputs.GenerateUnderSignaturePolicy.SignaturePolicyLocation = inputs.SignaturePolicyLocation;
                    }
                }
                // IncludeEContent and its Specified flag are copied together; under the
                // XmlSerializer convention the flag decides whether the value is written at all.
                optInputs.IncludeEContent = inputs.IncludeEContent;
                optInputs.IncludeEContentSpecified = inputs.IncludeEContentSpecified;
                if (inputs.IncludeObjects != null && 0 < inputs.IncludeObjects.Count())
                {
                    List<OPB4.IncludeObject> includeObjects = new List<OPB4.IncludeObject>();
                    foreach (InkludierObjekt objekt in inputs.IncludeObjects)
                    {
                        OPB4.IncludeObject includeObject = new OPB4.IncludeObject()
                        {
                            createReference = objekt.createReference,
                            hasObjectTagsAndAttributesSet = objekt.hasObjectTagsAndAttributesSet,
                            ObjId = objekt.ObjId,
                            WhichDocument = objekt.WhichDocument
                        };
                        includeObjects.Add(includeObject);
                    }
                    optInputs.IncludeObjects = includeObjects.ToArray();
                }
            }
            // Properties is assembled first and attached only when at least one of the two lists
            // was filled, so an empty Properties object is never attached.
            OPB4.Properties properties = new OPB4.Properties();
            if (req.SignedProperties != null && 0 < req.SignedProperties.Count())
            {
                List<OPB4.Property> signed = new List<OPB4.Property>();
                foreach (OIProperty oiProperty in req.SignedProperties)
                {
                    OPB4.Property property = new OPB4.Property();
                    property.Identifier = oiProperty.Identifier;
                    property.Value = new OPB4.AnyType();
                    // Value.Any takes the OIProperty value unchanged; no conversion happens here.
                    property.Value.Any = oiProperty.Value;
                    signed.Add(property);
                }
                properties.SignedProperties = signed.ToArray();
            }
            if (req.UnsignedProperties != null && 0 < req.UnsignedProperties.Count())
            {
                List<OPB4.Property> unsigned = new List<OPB4.Property>();
                foreach (OIProperty oiProperty in req.UnsignedProperties)
                {
                    OPB4.Property property = new OPB4.Property();
                    property.Identifier = oiProperty.Identifier;
                    property.Value = new OPB4.AnyType();
                    property.Value.Any = oiProperty.Value;
                    unsigned.Add(property);
                }
                properties.UnsignedProperties = unsigned.ToArray();
            }
            if (properties.SignedProperties != null || properties.UnsignedProperties != null)
            {
                optInputs.Properties = properties;
            }
            if (!string.IsNullOrWhiteSpace(req.ReturnUpdatedSignaturTyp))
            {
                // ReturnUpdatedSignature is created only for a non-blank type.
                optInputs.ReturnUpdatedSignature = new OPB4.ReturnUpdatedSignature() { Type = req.ReturnUpdatedSignaturTyp };
            }
            if (req.Schemas != null && 0 < req.Schemas.Count())
            {
                List<OPB4.DocumentType3> schemas = new List<OPB4.DocumentType3>();
                foreach (OptInSchema schema in req.Schemas)
                {
                    OPB4.DocumentType3 document = new OPB4.DocumentType3()
                    {
                        ID = schema.ID,
                        Item = schema.Item,
                        RefType = schema.RefType,
                        RefURI = schema.RefURI,
                        SchemaRefs = schema.SchemaRefs
                    };
                    schemas.Add(document);
                }
                optInputs.Schemas = schemas.ToArray();
            }
            // SignaturePlacement is built only with a non-blank SigPlacItem. ItemElementName is
            // set for the two known names; any other name leaves it at the enum's default.
            if (!string.IsNullOrWhiteSpace(req.SigPlacItem))
            {
                optInputs.SignaturePlacement = new OPB4.SignaturePlacement();
                optInputs.SignaturePlacement.CreateEnvelopedSignature = req.SigPlacCreateEnvelopedSignature;
                optInputs.SignaturePlacement.Item = req.SigPlacItem;
                string elementName = req.SigPlacItemElementName;
                if (!string.IsNullOrWhiteSpace(elementName))
                {
                    switch (elementName)
                    {
                        case "XPathFirstChildOf":
                            optInputs.SignaturePlacement.ItemElementName = OPB4.ItemChoiceType2.XPathFirstChildOf;
                            break;
                        case "XPathAfter":
                            optInputs.SignaturePlacement.ItemElementName = OPB4.ItemChoiceType2.XPathAfter;
                            break;
                    }
                }
                // WhichDocument is set only when non-blank; CreateEnvelopedSignature is copied
                // whenever the placement exists.
                if (!string.IsNullOrWhiteSpace(req.SigPlacWhichDocument))
                {
                    optInputs.SignaturePlacement.WhichDocument = req.SigPlacWhichDocument;
                }
            }
            if (!string.IsNullOrWhiteSpace(req.SignaturTyp))
            {
                optInputs.SignatureType = req.SignaturTyp;
            }
            if (req.ViewerInfoStyleSheets != null && 0 < req.ViewerInfoStyleSheets.Count())
            {
                List<OPB4.AttachmentType> styleSheets = new List<OPB4.AttachmentType>();
                foreach (OIAttachement attachement in req.ViewerInfoStyleSheets)
                {
                    OPB4.AttachmentType attachment = new OPB4.AttachmentType() { Data = attachement.Data, RefURI = attachement.RefURI };
                    styleSheets.Add(attachment);
                }
                // Stylesheets are wrapped in ViewerInfo2 here; GetOptInputsFromRequest uses
                // ViewerInfo, which together with the return type is what separates the two
                // methods.
                optInputs.ViewerInfo = new OPB4.ViewerInfo2() { XslStyleSheets = styleSheets.ToArray() };
            }
            return optInputs;
        }

        private static OPB4.SignRequestOptionalInputs GetOptInputsFromRequest(SignaturRequest req)
        {
            // Same rules as GetOptInputsFromRequest2, for the SignRequest types used by
            // ContainerSignRequest2arrSignRequest.
            OPB4.SignRequestOptionalInputs optInputs = new OPB4.SignRequestOptionalInputs();
            if (req.OptionalInputs != null)
            {
                OptInputs inputs = req.OptionalInputs;
                // The policy element appears when any policy input is set; the digest part only
                // with a digest value or algorithm.
                if (inputs.DigestValue != null || !string.IsNullOrWhiteSpace(inputs.DigestMethodAlgorithm) || !string.IsNullOrWhiteSpace(inputs.SignaturePolicyIdentifier) || !string.IsNullOrWhiteSpace(inputs.SignaturePolicyLocation))
                {
                    optInputs.GenerateUnderSignaturePolicy = new OPB4.SignaturePolicyDetailsType();
                    if (!string.IsNullOrWhiteSpace(inputs.DigestMethodAlgorithm) || inputs.DigestValue != null)
                    {
                        optInputs.GenerateUnderSignaturePolicy.DigestAndAlgorithm = new OPB4.DigestAlgAndValueType();
                        optInputs.GenerateUnderSignaturePolicy.DigestAndAlgorithm.DigestMethod = new OPB4.DigestMethodType() { Algorithm = inputs.DigestMethodAlgorithm };
                        optInputs.GenerateUnderSignaturePolicy.DigestAndAlgorithm.DigestValue = inputs.DigestValue;
                    }
                    if (!string.IsNullOrWhiteSpace(inputs.SignaturePolicyIdentifier))
                    {
                        optInputs.GenerateUnderSignaturePolicy.SignaturePolicyIdentifier = inputs.SignaturePolicyIdentifier;
                    }
                    if (!string.IsNullOrWhiteSpace(inputs.SignaturePolicyLocation))
                    {
                        optInputs.GenerateUnderSignaturePolicy.SignaturePolicyLocation = inputs.SignaturePolicyLocation;
                    }
                }
                optInputs.IncludeEContent = inputs.IncludeEContent;
                optInputs.IncludeEContentSpecified = inputs.IncludeEContentSpecified;
                if (inputs.IncludeObjects != null && 0 < inputs.IncludeObjects.Count())
                {
                    List<OPB4.IncludeObject> includeObjects = new List<OPB4.IncludeObject>();
                    foreach (InkludierObjekt objekt in inputs.IncludeObjects)
                    {
                        OPB4.IncludeObject includeObject = new OPB4.IncludeObject()
                        {
                            createReference = objekt.createReference,
                            hasObjectTagsAndAttributesSet = objekt.hasObjectTagsAndAttributesSet,
                            ObjId = objekt.ObjId,
                            WhichDocument = objekt.WhichDocument
                        };
                        includeObjects.Add(includeObject);
                    }
                    optInputs.IncludeObjects = includeObjects.ToArray();
                }
            }
            // Properties is attached only when signed or unsigned properties were given.
            OPB4.Properties properties = new OPB4.Properties();
            if (req.SignedProperties != null && 0 < req.SignedProperties.Count())
            {
                List<OPB4.Property> signed = new List<OPB4.Property>();
                foreach (OIProperty oiProperty in req.SignedProperties)
                {
                    OPB4.Property property = new OPB4.Property();
                    property.Identifier = oiProperty.Identifier;
                    property.Value = new OPB4.AnyType();
                    property.Value.Any = oiProperty.Value;
                    signed.Add(property);
                }
                properties.SignedProperties = signed.ToArray();
            }
            if (req.UnsignedProperties != null && 0 < req.UnsignedProperties.Count())
            {
                List<OPB4.Property> unsigned = new List<OPB4.Property>();
                foreach (OIProperty oiProperty in req.UnsignedProperties)
                {
                    OPB4.Property property = new OPB4.Property();
                    property.Identifier = oiProperty.Identifier;
                    property.Value = new OPB4.AnyType();
                    property.Value.Any = oiProperty.Value;
                    unsigned.Add(property);
                }
                properties.UnsignedProperties = unsigned.ToArray();
            }
            if (properties.SignedProperties != null || properties.UnsignedProperties != null)
            {
                optInputs.Properties = properties;
            }
            if (!string.IsNullOrWhiteSpace(req.ReturnUpdatedSignaturTyp))
            {
                optInputs.ReturnUpdatedSignature = new OPB4.ReturnUpdatedSignature() { Type = req.ReturnUpdatedSignaturTyp };
            }
            if (req.Schemas != null && 0 < req.Schemas.Count())
            {
                List<OPB4.DocumentType3> schemas = new List<OPB4.DocumentType3>();
                foreach (OptInSchema schema in req.Schemas)
                {
                    OPB4.DocumentType3 document = new OPB4.DocumentType3()
                    {
                        ID = schema.ID,
                        Item = schema.Item,
                        RefType = schema.RefType,
                        RefURI = schema.RefURI,
                        SchemaRefs = schema.SchemaRefs
                    };
                    schemas.Add(document);
                }
                optInputs.Schemas = schemas.ToArray();
            }
            // Placement needs a non-blank SigPlacItem; unknown element names leave ItemElementName
            // at its default.
            if (!string.IsNullOrWhiteSpace(req.SigPlacItem))
            {
                optInputs.SignaturePlacement = new OPB4.SignaturePlacement();
                optInputs.SignaturePlacement.CreateEnvelopedSignature = req.SigPlacCreateEnvelopedSignature;
                optInputs.SignaturePlacement.Item = req.SigPlacItem;
                string elementName = req.SigPlacItemElementName;
                if (!string.IsNullOrWhiteSpace(elementName))
                {
                    switch (elementName)
                    {
                        case "XPathFirstChildOf":
                            optInputs.SignaturePlacement.ItemElementName = OPB4.ItemChoiceType2.XPathFirstChildOf;
                            break;
                        case "XPathAfter":
                            optInputs.SignaturePlacement.ItemElementName = OPB4.ItemChoiceType2.XPathAfter;
                            break;
                    }
                }
                if (!string.IsNullOrWhiteSpace(req.SigPlacWhichDocument))
                {
                    optInputs.SignaturePlacement.WhichDocument = req.SigPlacWhichDocument;
                }
            }
            if (!string.IsNullOrWhiteSpace(req.SignaturTyp))
            {
                optInputs.SignatureType = req.SignaturTyp;
            }
            if (req.ViewerInfoStyleSheets != null && 0 < req.ViewerInfoStyleSheets.Count())
            {
                List<OPB4.AttachmentType> styleSheets = new List<OPB4.AttachmentType>();
                foreach (OIAttachement attachement in req.ViewerInfoStyleSheets)
                {
                    OPB4.AttachmentType attachment = new OPB4.AttachmentType() { Data = attachement.Data, RefURI = attachement.RefURI };
                    styleSheets.Add(attachment);
                }
                // This variant wraps the stylesheets in ViewerInfo.
                optInputs.ViewerInfo = new OPB4.ViewerInfo() { XslStyleSheets = styleSheets.ToArray() };
            }
            return optInputs;
        }

        private static OPB4.VerifyDocumentOptionalInputs GetOptInputsFromVerifyRequest(ContainerVerifyRequest req)
        {
            // With no VerifyOptionalInputs the result is an empty object, not null, so the
            // VerifyDocument request always carries optional inputs.
            OPB4.VerifyDocumentOptionalInputs optInputs = new OPB4.VerifyDocumentOptionalInputs();
            if (req.VerifyOptionalInputs != null)
            {
                VerifyDocumentOptInputs inputs = req.VerifyOptionalInputs;
                // AdditionalKeyInfo carries only the Id of a KeyInfo; no key material is copied.
                if (!string.IsNullOrWhiteSpace(inputs.AdditionalKeyInfoId))
                {
                    OPB4.AdditionalKeyInfo additionalKeyInfo = new OPB4.AdditionalKeyInfo();
                    OPB4.KeyInfoType keyInfo = new OPB4.KeyInfoType();
                    keyInfo.Id = inputs.AdditionalKeyInfoId;
                    additionalKeyInfo.KeyInfo = keyInfo;
                    optInputs.AdditionalKeyInfo = additionalKeyInfo;
                }
                // The report options are copied one to one when a report is requested; otherwise
                // ReturnVerificationReport stays null.
                if (inputs.returnVerifyReport != null)
                {
                    OPB4.ReturnVerificationReport report = new OPB4.ReturnVerificationReport();
                    report.ExpandBinaryValues = inputs.returnVerifyReport.ExpandBinaryValues;
                    report.IncludeCertificateValues = inputs.returnVerifyReport.IncludeCertificateValues;
                    report.IncludeRevocationValues = inputs.returnVerifyReport.IncludeRevocationValues;
                    report.IncludeVerifier = inputs.returnVerifyReport.IncludeVerifier;
                    report.ReportDetailLevel = inputs.returnVerifyReport.ReportDetailLevel;
                    optInputs.ReturnVerificationReport = report;
                }
                if (inputs.Schemas != null && 0 < inputs.Schemas.Count())
                {
                    List<OPB4.DocumentType3> schemas = new List<OPB4.DocumentType3>();
                    foreach (OptInSchema schema in inputs.Schemas)
                    {
                        OPB4.DocumentType3 document = new OPB4.DocumentType3()
                        {
                            ID = schema.ID,
                            Item = schema.Item,
                            RefType = schema.RefType,
                            RefURI = schema.RefURI,
                            SchemaRefs = schema.SchemaRefs
                        };
                        schemas.Add(document);
                    }
                    optInputs.Schemas = schemas.ToArray();
                }
                if (inputs.UseVerificationTimeType != null)
                {
                    OPB4.UseVerificationTimeType verificationTime = new OPB4.UseVerificationTimeType();
                    // The verification time value goes in as the Item choice unchanged.
                    verificationTime.Item = inputs.UseVerificationTimeType;
                    optInputs.UseVerificationTime = verificationTime;
                }
                if (inputs.VerifyManifests != null)
                {
                    optInputs.VerifyManifests = inputs.VerifyManifests;
                }
                if (inputs.ViewerInfoStyleSheets != null && 0 < inputs.ViewerInfoStyleSheets.Count())
                {
                    List<OPB4.AttachmentType> styleSheets = new List<OPB4.AttachmentType>();
                    foreach (OIAttachement attachement in inputs.ViewerInfoStyleSheets)
                    {
                        OPB4.AttachmentType attachment = new OPB4.AttachmentType() { Data = attachement.Data, RefURI = attachement.RefURI };
                        styleSheets.Add(attachment);
                    }
                    // This variant wraps stylesheets in ViewerInfo; GetOptInputsFromVerifyRequest1
                    // uses ViewerInfo2.
                    optInputs.ViewerInfo = new OPB4.ViewerInfo() { XslStyleSheets = styleSheets.ToArray() };
                }
            }
            return optInputs;
        }

        private static OPB4.VerifyDocumentOptionalInputs1 GetOptInputsFromVerifyRequest1(ContainerVerifyRequest req)
        {
            // Same rules as GetOptInputsFromVerifyRequest, for the VerifyDocument1 request types.
            OPB4.VerifyDocumentOptionalInputs1 optInputs = new OPB4.VerifyDocumentOptionalInputs1();
            if (req.VerifyOptionalInputs != null)
            {
                VerifyDocumentOptInputs inputs = req.VerifyOptionalInputs;
                if (!string.IsNullOrWhiteSpace(inputs.AdditionalKeyInfoId))
                {
                    OPB4.AdditionalKeyInfo additionalKeyInfo = new OPB4.AdditionalKeyInfo();
                    OPB4.KeyInfoType keyInfo = new OPB4.KeyInfoType();
                    keyInfo.Id = inputs.AdditionalKeyInfoId;
                    additionalKeyInfo.KeyInfo = keyInfo;
                    optInputs.AdditionalKeyInfo = additionalKeyInfo;
                }
                if (inputs.returnVerifyReport != null)
                {
                    OPB4.ReturnVerificationReport report = new OPB4.ReturnVerificationReport();
                    report.ExpandBinaryValues = inputs.returnVerifyReport.ExpandBinaryValues;
                    report.IncludeCertificateValues = inputs.returnVerifyReport.IncludeCertificateValues;
                    report.IncludeRevocationValues = inputs.returnVerifyReport.IncludeRevocationValues;
                    report.IncludeVerifier = inputs.returnVerifyReport.IncludeVerifier;
                    report.ReportDetailLevel = inputs.returnVerifyReport.ReportDetailLevel;
                    optInputs.ReturnVerificationReport = report;
                }
                if (inputs.Schemas != null && 0 < inputs.Schemas.Count())
                {
                    List<OPB4.DocumentType3> schemas = new List<OPB4.DocumentType3>();
                    foreach (OptInSchema schema in inputs.Schemas)
                    {
                        OPB4.DocumentType3 document = new OPB4.DocumentType3()
                        {
                            ID = schema.ID,
                            Item = schema.Item,
                            RefType = schema.RefType,
                            RefURI = schema.RefURI,
                            SchemaRefs = schema.SchemaRefs
                        };
                        schemas.Add(document);
                    }
                    optInputs.Schemas = schemas.ToArray();
                }
                if (inputs.UseVerificationTimeType != null)
                {
                    OPB4.UseVerificationTimeType verificationTime = new OPB4.UseVerificationTimeType();
                    verificationTime.Item = inputs.UseVerificationTimeType;
                    optInputs.UseVerificationTime = verificationTime;
                }
                if (inputs.VerifyManifests != null)
                {
                    optInputs.VerifyManifests = inputs.VerifyManifests;
                }
                if (inputs.ViewerInfoStyleSheets != null && 0 < inputs.ViewerInfoStyleSheets.Count())
                {
                    List<OPB4.AttachmentType> styleSheets = new List<OPB4.AttachmentType>();
                    foreach (OIAttachement attachement in inputs.ViewerInfoStyleSheets)
                    {
                        OPB4.AttachmentType attachment = new OPB4.AttachmentType() { Data = attachement.Data, RefURI = attachement.RefURI };
                        styleSheets.Add(attachment);
                    }
                    // This variant wraps stylesheets in ViewerInfo2.
                    optInputs.ViewerInfo = new OPB4.ViewerInfo2() { XslStyleSheets = styleSheets.ToArray() };
                }
            }
            return optInputs;
        }

        internal static ContainerSignResultat SignResponse2SignResult1(OPB4.SignResponse1[] lstRespCon)
        {
            // A null or empty response list leaves SignResultate unset; otherwise there is one
            // SignResultat per response, in order.
            ContainerSignResultat container = new ContainerSignResultat();
            if (lstRespCon != null && 0 < lstRespCon.Count())
            {
                List<SignResultat> resultate = new List<SignResultat>();
                foreach (OPB4.SignResponse1 response in lstRespCon)
                {
                    SignResultat resultat = new SignResultat();
                    if (response.OptionalOutputs != null)
                    {
                        if (response.OptionalOutputs.DocumentWithSignature != null)
                        {
                            OPB4.DocumentType2 document = response.OptionalOutputs.DocumentWithSignature;
                            // The signed document is copied into a Dokument with the same fields,
                            // Item included unchanged.
                            Dokument dokument = new Dokument()
                            {
                                ID = document.ID,
                                Item = document.Item,
                                RefType = document.RefType,
                                RefURI = document.RefURI,
                                SchemaRefs = document.SchemaRefs,
                                ShortText = document.ShortText
                            };
                            resultat.DokumentMitSignatur = dokument;
                        }
                        if (response.OptionalOutputs.VerificationReport != null)
                        {
                            OPB4.VerificationReportType report = response.OptionalOutputs.VerificationReport;
                            Verifikationsbericht bericht = new Verifikationsbericht();
                            // Only the verification time and the verifier identity are taken from
                            // the report.
                            if (report.VerificationTimeInfo != null)
                            {
                                bericht.Verifizierungszeit = report.VerificationTimeInfo.VerificationTime;
                            }
                            if (report.VerifierIdentity != null)
                            {
                                OPB4.IdentifierType1 identity = report.VerifierIdentity;
                                VerifizierIdentitaet identitaet = new VerifizierIdentitaet();
                                // Each identity form is copied only when present, so several can
                                // be set at once.
                                if (identity.Other != null && identity.Other.Any != null)
                                {
                                    identitaet.Andere = identity.Other.Any;
                                }
                                if (identity.SAMLv1Identifier != null)
                                {
                                    OPB4.NameIdentifierType saml1 = identity.SAMLv1Identifier;
                                    identitaet.Saml1 = new NamensIdentifiziertyp() { Format = saml1.Format, NameQualifier = saml1.NameQualifier, Value = saml1.Value };
                                }
                                if (identity.SAMLv2Identifier != null)
                                {
                                    OPB4.NameIDType saml2 = identity.SAMLv2Identifier;
                                    identitaet.Saml2 = new NamensIdentifiziertyp() { Format = saml2.Format, NameQualifier = saml2.NameQualifier, Value = saml2.Value };
                                }
                                if (identity.X509Data != null)
                                {
                                    identitaet.Objekte = identity.X509Data.Items;
                                    identitaet.Objekttypen = identity.X509Data.ItemsElementName.Select(t => t.GetType().ToString()).ToArray();
                                }
                                bericht.VerifizierIdentitaet = identitaet;
                            }
                            resultat.Verifikationsbericht = bericht;
                        }
                    }
                    // RequestID is copied for every response so that results can be matched to the
                    // requests that produced them.
                    resultat.RequestID = response.RequestID;
                    if (response.SignatureObject != null)
                    {
                        resultat.Signaturobjekt = response.SignatureObject.Item;
                        resultat.SignaturobjektSchemarefs = response.SignatureObject.SchemaRefs;
                    }
                    // A status error goes through Error2Fehler; the result enum is stored as its
                    // name.
                    if (response.Status != null)
                    {
                        if (response.Status.Error != null)
                        {
                            resultat.Fehler = Error2Fehler(response.Status.Error);
                        }
                        resultat.Status = response.Status.Result.ToString();
                    }
                    resultate.Add(resultat);
                }
                container.SignResultate = resultate.ToArray();
            }
            return container;
        }

        internal static ContainerSignResultat SignResponse2SignResult(OPB4.SignResponse[] lstRespCon)
        {
            // Same mapping as SignResponse2SignResult1, for SignResponse with DocumentType1.
            ContainerSignResultat container = new ContainerSignResultat();
            if (lstRespCon != null && 0 < lstRespCon.Count())
            {
                List<SignResultat> resultate = new List<SignResultat>();
                foreach (OPB4.SignResponse response in lstRespCon)
                {
                    SignResultat resultat = new SignResultat();
                    if (response.OptionalOutputs != null)
                    {
                        if (response.OptionalOutputs.DocumentWithSignature != null)
                        {
                            OPB4.DocumentType1 document = response.OptionalOutputs.DocumentWithSignature;
                            Dokument dokument = new Dokument()
                            {
                                ID = document.ID,
                                Item = document.Item,
                                RefType = document.RefType,
                                RefURI = document.RefURI,
                                SchemaRefs = document.SchemaRefs,
                                ShortText = document.ShortText
                            };
                            resultat.DokumentMitSignatur = dokument;
                        }
                        if (response.OptionalOutputs.VerificationReport != null)
                        {
                            OPB4.VerificationReportType report = response.OptionalOutputs.VerificationReport;
                            Verifikationsbericht bericht = new Verifikationsbericht();
                            if (report.VerificationTimeInfo != null)
                            {
                                bericht.Verifizierungszeit = report.VerificationTimeInfo.VerificationTime;
                            }
                            if (report.VerifierIdentity != null)
                            {
                                OPB4.IdentifierType1 identity = report.VerifierIdentity;
                                VerifizierIdentitaet identitaet = new VerifizierIdentitaet();
                                if (identity.Other != null && identity.Other.Any != null)
                                {
                                    identitaet.Andere = identity.Other.Any;
                                }
                                if (identity.SAMLv1Identifier != null)
                                {
                                    OPB4.NameIdentifierType saml1 = identity.SAMLv1Identifier;
                                    identitaet.Saml1 = new NamensIdentifiziertyp() { Format = saml1.Format, NameQualifier = saml1.NameQualifier, Value = saml1.Value };
                                }
                                if (identity.SAMLv2Identifier != null)
                                {
                                    OPB4.NameIDType saml2 = identity.SAMLv2Identifier;
                                    identitaet.Saml2 = new NamensIdentifiziertyp() { Format = saml2.Format, NameQualifier = saml2.NameQualifier, Value = saml2.Value };
                                }
                                if (identity.X509Data != null)
                                {
                                    identitaet.Objekte = identity.X509Data.Items;
                                    identitaet.Objekttypen = identity.X509Data.ItemsElementName.Select(t => t.GetType().ToString()).ToArray();
                                }
                                bericht.VerifizierIdentitaet = identitaet;
                            }
                            resultat.Verifikationsbericht = bericht;
                        }
                    }
                    resultat.RequestID = response.RequestID;
                    if (response.SignatureObject != null)
                    {
                        resultat.Signaturobjekt = response.SignatureObject.Item;
                        resultat.SignaturobjektSchemarefs = response.SignatureObject.SchemaRefs;
                    }
                    if (response.Status != null)
                    {
                        if (response.Status.Error != null)
                        {
                            resultat.Fehler = Error2Fehler(response.Status.Error);
                        }
                        resultat.Status = response.Status.Result.ToString();
                    }
                    resultate.Add(resultat);
                }
                container.SignResultate = resultate.ToArray();
            }
            return container;
        }

        internal static OPB4.VerifyDocument1 ContainerVerifyRequest2VerifyDocument1(ContainerVerifyRequest verifyRequest)
        {
            // verifyRequest must not be null.
            OPB4.VerifyDocument1 verifyDocument = new OPB4.VerifyDocument1();
            if (verifyRequest.Dokument != null)
            {
                Dokument dokument = verifyRequest.Dokument;
                OPB4.DocumentType2 document = new OPB4.DocumentType2()
                {
                    ID = dokument.ID,
                    RefType = dokument.RefType,
                    RefURI = dokument.RefURI,
                    SchemaRefs = dokument.SchemaRefs,
                    ShortText = dokument.ShortText
                };
                // Item is copied only when it is a byte array or Base64Data; any other type leaves
                // document.Item null.
                if (dokument.Item is byte[])
                {
                    document.Item = dokument.Item as byte[];
                }
                else if (dokument.Item is OPB4.Base64Data)
                {
                    document.Item = dokument.Item as OPB4.Base64Data;
                }
                verifyDocument.Document = document;
            }
            // Revocation info is always off and TvMode is always NONE, whatever the request holds.
            verifyDocument.IncludeRevocationInfo = false;
            verifyDocument.OptionalInputs = GetOptInputsFromVerifyRequest1(verifyRequest);
            if (verifyRequest.SignatureObject != null)
            {
                // The request's SignatureObject must be an OPB4.SignatureObject; the explicit cast
                // throws InvalidCastException otherwise.
                verifyDocument.SignatureObject = (OPB4.SignatureObject)verifyRequest.SignatureObject;
            }
            verifyDocument.TvMode = OPB4.TvMode1.NONE;
            return verifyDocument;
        }

        internal static OPB4.VerifyDocument ContainerVerifyRequest2VerifyDocument(ContainerVerifyRequest verifyRequest)
        {
            // Same rules as ContainerVerifyRequest2VerifyDocument1, for VerifyDocument with
            // DocumentType1 and TvMode.
            OPB4.VerifyDocument verifyDocument = new OPB4.VerifyDocument();
            if (verifyRequest.Dokument != null)
            {
                Dokument dokument = verifyRequest.Dokument;
                OPB4.DocumentType1 document = new OPB4.DocumentType1()
                {
                    ID = dokument.ID,
                    RefType = dokument.RefType,
                    RefURI = dokument.RefURI,
                    SchemaRefs = dokument.SchemaRefs,
                    ShortText = dokument.ShortText
                };
                if (dokument.Item is byte[])
                {
                    document.Item = dokument.Item as byte[];
                }
                else if (dokument.Item is OPB4.Base64Data)
                {
                    document.Item = dokument.Item as OPB4.Base64Data;
                }
                verifyDocument.Document = document;
            }
            verifyDocument.IncludeRevocationInfo = false;
            verifyDocument.OptionalInputs = GetOptInputsFromVerifyRequest(verifyRequest);
            if (verifyRequest.SignatureObject != null)
            {
                verifyDocument.SignatureObject = (OPB4.SignatureObject)verifyRequest.SignatureObject;
            }
            verifyDocument.TvMode = OPB4.TvMode.NONE;
            return verifyDocument;
        }

        /// <summary>
        /// Maps a verify response. PruefZertifikat is never null once optional outputs exist: it
        /// holds the certificates that the reports carry, none for a report without them.
        /// </summary>
        internal static ContainerVerifyResultat VerifyResponse2VerifyResult1(OPB4.VerifyDocumentResponse1 respCon)
        {
            // A null response gives an empty result.
            ContainerVerifyResultat resultat = new ContainerVerifyResultat();
            if (respCon != null)
            {
                if (respCon.OptionalOutputs != null)
                {
                    OPB4.VerifyDocumentResponseOptionalOutputs1 outputs = respCon.OptionalOutputs;
                    if (outputs.DocumentWithSignature != null)
                    {
                        OPB4.DocumentType2 document = outputs.DocumentWithSignature;
                        Dokument dokument = new Dokument()
                        {
                            ID = document.ID,
                            Item = document.Item,
                            RefType = document.RefType,
                            RefURI = document.RefURI,
                            SchemaRefs = document.SchemaRefs,
                            ShortText = document.ShortText
                        };
                        resultat.DokumentMitSignatur = dokument;
                    }
                    // Type is copied even when the updated signature carries no SignatureObject.
                    if (outputs.UpdatedSignature != null)
                    {
                        OPB4.UpdatedSignatureType updatedSignature = outputs.UpdatedSignature;
                        if (updatedSignature.SignatureObject != null)
                        {
                            resultat.UpdatedSignatureItem = updatedSignature.SignatureObject.Item;
                            resultat.UpdatedSignatureSchemaRefs = updatedSignature.SignatureObject.SchemaRefs;
                        }
                        resultat.UpdatedSignatureType = updatedSignature.Type;
                    }
                    resultat.PruefZertifikat = new byte[0][];
                    if (outputs.VerificationReport != null && outputs.VerificationReport.IndividualReport != null && outputs.VerificationReport.IndividualReport.Length != 0)
                    {
                        // SelectMany joins the certificates of all individual reports in report
                        // order; for example, two reports with 2 and 1 certificates give 3
                        // entries.
                        resultat.PruefZertifikat = outputs.VerificationReport.IndividualReport.SelectMany(BerichtZertifikate).ToArray();
                    }
                }
                // The verification result is read independently of OptionalOutputs; its enums are
                // stored as their names.
                if (respCon.VerificationResult != null)
                {
                    OPB4.VerificationResultType1 verificationResult = respCon.VerificationResult;
                    resultat.HigLevelResult = verificationResult.HighLevelResult.ToString();
                    resultat.VerificationResultTimestamp = verificationResult.Timestamp;
                    resultat.TimestampType = verificationResult.TimestampType.ToString();
                }
            }
            return resultat;
        }

        /// <summary>
        /// The certificates of an individual report's detail (DetailedSignatureReport, its certificate
        /// path), which the connector gives with IncludeCertificateValues and all details.
        /// </summary>
        private static IEnumerable<byte[]> BerichtZertifikate(OPB4.IndividualReportType report)
        {
            // The vr prefix is bound to the verification report namespace so that the XPath below
            // can address its elements.
            XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());
            ns.AddNamespace("vr", "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#");
            // A report without Details yields no certificates. The XPath starts with self::, so a
            // detail contributes only when it is itself a DetailedSignatureReport. Each
            // CertificateValue text is Base64 decoded lazily, when the caller enumerates, so
            // malformed text throws FormatException there.
            return (report.Details?.Any ?? new XmlElement[0])
                .SelectMany(detail => detail.SelectNodes("self::vr:DetailedSignatureReport/vr:CertificatePathValidity/vr:PathValidityDetail/vr:CertificateValidity/vr:CertificateValue", ns).Cast<XmlNode>())
                .Select(wert => Convert.FromBase64String(wert.InnerText));
        }

        internal static ContainerVerifyResultat VerifyResponse2VerifyResult(OPB4.VerifyDocumentResponse respCon)
        {
            // Same mapping as VerifyResponse2VerifyResult1, for the VerifyDocumentResponse types;
            // PruefZertifikat follows the same rule.
            ContainerVerifyResultat resultat = new ContainerVerifyResultat();
            if (respCon != null)
            {
                if (respCon.OptionalOutputs != null)
                {
                    OPB4.VerifyDocumentResponseOptionalOutputs outputs = respCon.OptionalOutputs;
                    if (outputs.DocumentWithSignature != null)
                    {
                        OPB4.DocumentType1 document = outputs.DocumentWithSignature;
                        Dokument dokument = new Dokument()
                        {
                            ID = document.ID,
                            Item = document.Item,
                            RefType = document.RefType,
                            RefURI = document.RefURI,
                            SchemaRefs = document.SchemaRefs,
                            ShortText = document.ShortText
                        };
                        resultat.DokumentMitSignatur = dokument;
                    }
                    if (outputs.UpdatedSignature != null)
                    {
                        OPB4.UpdatedSignatureType updatedSignature = outputs.UpdatedSignature;
                        if (updatedSignature.SignatureObject != null)
                        {
                            resultat.UpdatedSignatureItem = updatedSignature.SignatureObject.Item;
                            resultat.UpdatedSignatureSchemaRefs = updatedSignature.SignatureObject.SchemaRefs;
                        }
                        resultat.UpdatedSignatureType = updatedSignature.Type;
                    }
                    resultat.PruefZertifikat = new byte[0][];
                    if (outputs.VerificationReport != null && outputs.VerificationReport.IndividualReport != null && outputs.VerificationReport.IndividualReport.Length != 0)
                    {
                        resultat.PruefZertifikat = outputs.VerificationReport.IndividualReport.SelectMany(BerichtZertifikate).ToArray();
                    }
                }
                if (respCon.VerificationResult != null)
                {
                    OPB4.VerificationResultType verificationResult = respCon.VerificationResult;
                    resultat.HigLevelResult = verificationResult.HighLevelResult.ToString();
                    resultat.VerificationResultTimestamp = verificationResult.Timestamp;
                    resultat.TimestampType = verificationResult.TimestampType.ToString();
                }
            }
            return resultat;
        }

        public static OPB4.ReadCardCertificate ContainerReadCertificate2ReadCardCertificate(ContainerReadCertificate readCert)
        {
            OPB4.ReadCardCertificate request = new OPB4.ReadCardCertificate();
            if (readCert != null)
            {
                request.CardHandle = readCert.CardHandle;
                // An empty or null CertList leaves CertRefList null.
                if (readCert.CertList != null && readCert.CertList.Length != 0)
                {
                    List<OPB4.CertRefEnum> certRefs = new List<OPB4.CertRefEnum>();
                    // Known names map to enum values and unknown names are dropped without notice;
                    // for example {"C.AUT", "X"} yields one entry.
                    foreach (string certRef in readCert.CertList)
                    {
                        switch (certRef)
                        {
                            case "C.AUT":
                                certRefs.Add(OPB4.CertRefEnum.CAUT);
                                break;
                            case "C.ENC":
                                certRefs.Add(OPB4.CertRefEnum.CENC);
                                break;
                            case "C.QES":
                                certRefs.Add(OPB4.CertRefEnum.CQES);
                                break;
                            case "C.SIG":
                                certRefs.Add(OPB4.CertRefEnum.CSIG);
                                break;
                        }
                    }
                    request.CertRefList = certRefs.ToArray();
                }
                // CryptSpecified is set only for ECC or RSA; any other value leaves Crypt
                // unspecified.
                if (!string.IsNullOrWhiteSpace(readCert.CryptType))
                {
                    switch (readCert.CryptType)
                    {
                        case "ECC":
                            request.Crypt = OPB4.CryptType.ECC;
                            request.CryptSpecified = true;
                            break;
                        case "RSA":
                            request.Crypt = OPB4.CryptType.RSA;
                            request.CryptSpecified = true;
                            break;
                    }
                }
            }
            return request;
        }

        public static ContainerReadCertificateResultat ReadCardCertificateResponse2CertificateResultat(OPB4.ReadCardCertificateResponse respCon)
        {
            ContainerReadCertificateResultat resultat = new ContainerReadCertificateResultat();
            // CertDataList stays unset for a null response or an empty list.
            if (respCon != null && respCon.X509DataInfoList != null)
            {
                OPB4.X509DataInfoListTypeX509DataInfo[] infoList = respCon.X509DataInfoList;
                if (infoList != null && infoList.Length != 0)
                {
                    List<X509DataInfo> certDataList = new List<X509DataInfo>();
                    foreach (OPB4.X509DataInfoListTypeX509DataInfo info in infoList)
                    {
                        X509DataInfo dataInfo = new X509DataInfo();
                        // CertRef is stored as the enum member's name.
                        dataInfo.CertRef = info.CertRef.ToString();
                        OPB4.X509DataInfoListTypeX509DataInfoX509Data data = info.X509Data;
                        if (data != null)
                        {
                            // DataObject takes the subject name; issuer and serial number are
                            // copied only when X509IssuerSerial is present.
                            dataInfo.DataObject = data.X509SubjectName;
                            dataInfo.Zertifikat = data.X509Certificate;
                            if (data.X509IssuerSerial != null)
                            {
                                dataInfo.ZertifikatHerausgeber = data.X509IssuerSerial.X509IssuerName;
                                dataInfo.ZertifikatSeriennummer = data.X509IssuerSerial.X509SerialNumber;
                            }
                        }
                        certDataList.Add(dataInfo);
                    }
                    resultat.CertDataList = certDataList.ToArray();
                }
            }
            return resultat;
        }

        public static OPB4.VerifyCertificate ContainerVerifyCertificateRequest2VerifyCertificate(ContainerVerifyCertificate verifyCertificateRequest)
        {
            OPB4.VerifyCertificate request = new OPB4.VerifyCertificate();
            // DateTime.MinValue and DateTime.MaxValue both mean no time was chosen; only another
            // value sets VerificationTimeSpecified.
            if (DateTime.MinValue != verifyCertificateRequest.VerificationTime && DateTime.MaxValue != verifyCertificateRequest.VerificationTime)
            {
                request.VerificationTime = verifyCertificateRequest.VerificationTime;
                request.VerificationTimeSpecified = true;
            }
            request.X509Certificate = verifyCertificateRequest.Zertifikat;
            return request;
        }

        public static ContainerVerifyCertificateResultat VerifyCertificateResponse2ContainerVerifyCertificateResultat(OPB4.VerifyCertificateResponse respCon)
        {
            ContainerVerifyCertificateResultat resultat = new ContainerVerifyCertificateResultat();
            // respCon must not be null.
            resultat.RoleList = respCon.RoleList;
            OPB4.VerifyCertificateResponseVerificationStatus status = respCon.VerificationStatus;
            if (status != null)
            {
                OPB4.Error error = status.Error;
                if (error != null)
                {
                    resultat.ErrorID = error.MessageID;
                    resultat.ErrorTimestamp = error.Timestamp;
                    // Error ID, timestamp and traces are copied only when the status contains an
                    // error.
                    resultat.ErrorTraces = ErrorTraceArray2FehlerTraces(error.Trace).ToArray();
                }
                resultat.VerificationResult = status.VerificationResult.ToString();
            }
            return resultat;
        }

        /// <summary>
        /// A null request container gives an empty CheckCertificateExpiration.
        /// </summary>
        public static OPB4.CheckCertificateExpiration ContainerCheckCertificateRequest2CheckCertificate(ContainerCheckCertificateExpiration checkCertificateRequest)
        {
            OPB4.CheckCertificateExpiration request = new OPB4.CheckCertificateExpiration();
            if (checkCertificateRequest != null)
            {
                request.CardHandle = checkCertificateRequest.CardHandle;
                if (!string.IsNullOrWhiteSpace(checkCertificateRequest.CryptType))
                {
                    switch (checkCertificateRequest.CryptType)
                    {
                        case "ECC":
                            request.Crypt = OPB4.CryptType.ECC;
                            break;
                        case "RSA":
                            request.Crypt = OPB4.CryptType.RSA;
                            break;
                    }
                    // CryptSpecified follows only whether CryptType is non-blank, so a value other
                    // than ECC or RSA keeps Crypt at its enum default while the flag is still set.
                    request.CryptSpecified = true;
                }
                else
                {
                    request.CryptSpecified = false;
                }
            }
            return request;
        }

        public static ContainerCheckCertificateResultat CheckCertificateResponse2ContainerCheckCertificateResultat(OPB4.CheckCertificateExpirationResponse respCon)
        {
            ContainerCheckCertificateResultat resultat = new ContainerCheckCertificateResultat();
            // respCon must not be null; Ablaufliste stays unset for an empty list.
            OPB4.CertificateExpirationType[] expirations = respCon.CertificateExpiration;
            if (expirations != null && expirations.Length != 0)
            {
                List<Zertifikatsablauf> ablaufliste = new List<Zertifikatsablauf>();
                foreach (OPB4.CertificateExpirationType expiration in expirations)
                {
                    Zertifikatsablauf ablauf = new Zertifikatsablauf()
                    {
                        CardHandle = expiration.CardHandle,
                        CtID = expiration.CtID,
                        ICCSN = expiration.ICCSN,
                        serialNumber = expiration.serialNumber,
                        subject_commonName = expiration.subject_commonName,
                        validity = expiration.validity
                    };
                    ablaufliste.Add(ablauf);
                }
                resultat.Ablaufliste = ablaufliste.ToArray();
            }
            // Error data and the result name are copied only when a Status is present.
            OPB4.Status status = respCon.Status;
            if (status != null)
            {
                OPB4.Error error = status.Error;
                if (error != null)
                {
                    resultat.ErrorID = error.MessageID;
                    resultat.ErrorTimestamp = error.Timestamp;
                    resultat.ErrorTraces = ErrorTraceArray2FehlerTraces(error.Trace).ToArray();
                }
                resultat.CheckResult = status.Result.ToString();
            }
            return resultat;
        }

        internal static OPB4.ExternalAuthenticate ContainerAuthParameter2ExternalAuthenticate(AuthParameter authParm)
        {
            OPB4.ExternalAuthenticate request = new OPB4.ExternalAuthenticate();
            // authParm must not be null.
            request.CardHandle = authParm.KartenHandle;
            OPB4.BinaryDocumentType1 binaryDocument = new OPB4.BinaryDocumentType1();
            // The data is sent as Base64Data with the given MIME type; Base64Value is passed
            // unchanged.
            OPB4.Base64Data base64Data = new OPB4.Base64Data() { MimeType = authParm.MimeType, Value = authParm.Base64Value };
            binaryDocument.Base64Data = base64Data;
            binaryDocument.ID = authParm.Id;
            binaryDocument.RefType = authParm.RefType;
            binaryDocument.RefURI = authParm.RefUri;
            binaryDocument.SchemaRefs = authParm.SchemaRefs;
            request.BinaryString = binaryDocument;
            OPB4.ExternalAuthenticateOptionalInputs optInputs = new OPB4.ExternalAuthenticateOptionalInputs();
            optInputs.SignatureType = authParm.SignatureType;
            if (!string.IsNullOrWhiteSpace(authParm.SignatureSchemes))
            {
                switch (authParm.SignatureSchemes)
                {
                    case "RSASSA-PSS":
                        optInputs.SignatureSchemes = OPB4.SignatureSchemes.RSASSAPSS;
                        break;
                    case "RSASSA-PKCS1-v1_5":
                        optInputs.SignatureSchemes = OPB4.SignatureSchemes.RSASSAPKCS1v1_5;
                        break;
                }
                // SignatureSchemesSpecified is set for any non-blank scheme; a name other than the
                // two known ones leaves SignatureSchemes at its enum default.
                optInputs.SignatureSchemesSpecified = true;
            }
            request.OptionalInputs = optInputs;
            return request;
        }

        internal static ExternalAuthenticateResultat ExternalAuthenticateResponse2ContainerExternalAuthenticateResultat(OPB4.ExternalAuthenticateResponse respAuth)
        {
            ExternalAuthenticateResultat resultat = new ExternalAuthenticateResultat();
            if (respAuth != null)
            {
                // Only the signature object's item and schema refs are taken.
                OPB4.SignatureObject signatureObject = respAuth.SignatureObject;
                if (signatureObject != null)
                {
                    resultat.Signatorobjekt = signatureObject.Item;
                    resultat.SchemaRefs = signatureObject.SchemaRefs;
                }
            }
            return resultat;
        }

        internal static void RetrieveDocumentSetResponse2Files(Ergebnis ergebnis, XElement RetrieveDocumentSetResponse, List<MimePart> multipart)
        {
            // StatusResult gets the raw status URN, or null when the response, RegistryResponse or
            // status attribute is missing; anything other than the Success URN goes to the error
            // branch.
            string status = RetrieveDocumentSetResponse?.Element(Namespaces.RegRepRs + "RegistryResponse")?.Attribute("status")?.Value;
            ergebnis.StatusResult = status;
            if ("urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Success" == status)
            {
                // The document arrives either as Base64 text inside Document or as an XOP Include
                // whose href points to one part of the MIME multipart message.
                XElement documentResponse = RetrieveDocumentSetResponse.Element(Namespaces.ihexds + "DocumentResponse");
                ePADownload download = new ePADownload();
                download.mimeType = documentResponse?.Element(Namespaces.ihexds + "mimeType")?.Value;
                download.documentId = documentResponse?.Element(Namespaces.ihexds + "DocumentUniqueId")?.Value;
                XElement document = documentResponse?.Element(Namespaces.ihexds + "Document");
                string inhalt = document.Value;
                // Blank text inside Document means the content was moved to a MIME part, so the
                // Include reference is followed instead.
                if (string.IsNullOrWhiteSpace(inhalt))
                {
                    string referenz = document?.Element(Namespaces.xop + "Include")?.Attribute("href")?.Value;
                    Console.WriteLine("Verlinkte Id: " + referenz);
                    // The href is unescaped and its 'cid:' prefix removed; for example
                    // 'cid:abc%40host' becomes 'abc@host', the form a Content-Id takes without
                    // angle brackets.
                    referenz = Uri.UnescapeDataString(referenz);
                    Console.WriteLine("Unescaped: " + referenz);
                    if (referenz.StartsWith("cid:"))
                    {
                        referenz = referenz.Substring(4);
                    }
                    Console.WriteLine("Getrimmt, benutzt für Vergleich mit Multipart-Teilen: " + referenz);
                    if (multipart != null && 0 < multipart.Count)
                    {
                        MimePart treffer = null;
                        foreach (MimePart teil in multipart)
                        {
                            string contentId = teil.ContentId;
                            HeaderList headers = teil.Headers;
                            // MimeKit's ContentId is used first; only when it is empty is the raw
                            // Content-Id header read and stripped of its angle brackets.
                            if (headers != null && string.IsNullOrWhiteSpace(contentId))
                            {
                                Header header = headers.FirstOrDefault(hdr => "content-id".Equals(hdr.Field.ToLowerInvariant()));
                                if (header != null)
                                {
                                    contentId = header.Value;
                                    if (contentId.StartsWith("<"))
                                    {
                                        contentId = contentId.Trim('<', '>');
                                    }
                                }
                            }
                            // Ids that still contain an encoded colon are unescaped so that both
                            // sides are compared in the same form.
                            if (!string.IsNullOrWhiteSpace(contentId) && contentId.Contains("%3A"))
                            {
                                contentId = Uri.UnescapeDataString(contentId);
                                Console.WriteLine("Content-Id aus Multipart, unescaped: " + contentId);
                            }
                            Console.WriteLine("Content-Id aus Multipart: " + contentId);
                            Console.WriteLine("Entspricht Content-Id der Include-Referenz aus Document-Tag? " + referenz.Equals(contentId).ToString());
                            // The comparison is exact and case-sensitive; when several parts
                            // match, the last one wins.
                            if (!string.IsNullOrWhiteSpace(contentId) && referenz.Equals(contentId))
                            {
                                treffer = teil;
                            }
                        }
                        using (MemoryStream stream = new MemoryStream())
                        {
                            // ergebnis.Objekt is set even when no part matched, with inhaltBytes
                            // left unset; a null or empty multipart list leaves ergebnis.Objekt
                            // unset.
                            if (treffer != null)
                            {
                                // DecodeTo undoes the part's transfer encoding, such as base64,
                                // and writes the raw bytes.
                                treffer.Content.DecodeTo(stream);
                                download.inhaltBytes = stream.ToArray();
                            }
                            ergebnis.Objekt = download;
                            ergebnis.Typ = download.GetType().ToString();
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Dokumenteninhalt {0} Zeichen lang.", inhalt.Length);
                    // Inline content is Base64; invalid text makes Convert.FromBase64String throw
                    // FormatException, which reaches the caller.
                    byte[] inhaltBytes = Convert.FromBase64String(inhalt);
                    download.inhaltBytes = inhaltBytes;
                    ergebnis.Objekt = download;
                    ergebnis.Typ = download.GetType().ToString();
                }
            }
            else
            {
                // Any non-success status becomes a Fehler with one trace naming the status value;
                // a failure response's own error list is not read here.
                Fehler fehler = new Fehler();
                fehler.Trace = new FehlerTrace[] { new FehlerTrace() { ErrorText = "Unbekannter Statuswert in Konnektorantwort: " + status } };
                ergebnis.StatusError = fehler;
                Logger.Write("Statuswert im RegistryResponse kann nicht verarbeitet werden: " + status, LogLevel.Warnung);
            }
        }

        internal static Signaturmodus SignatureModeResponse2Signaturmodus(OPB4.GetSignatureModeResponse respCon)
        {
            Signaturmodus modus = new Signaturmodus();
            if (respCon != null)
            {
                // Status and mode become enum names; session values are copied only when
                // SessionInfo is present.
                modus.MaxComfort = respCon.ComfortSignatureMax;
                modus.Signaturstatus = respCon.ComfortSignatureStatus.ToString();
                modus.Timer = respCon.ComfortSignatureTimer;
                if (respCon.SessionInfo != null)
                {
                    modus.CountRemaining = respCon.SessionInfo.CountRemaining;
                    modus.Modus = respCon.SessionInfo.SignatureMode.ToString();
                    modus.TimeRemaining = respCon.SessionInfo.TimeRemaining;
                }
            }
            return modus;
        }

        internal static object XElement2AuthorizationState(XElement xmlAuthorizationState)
        {
            // Returns a List<AutorisierteApplikation> typed as object; it is empty for null input
            // or when there are no applications.
            List<AutorisierteApplikation> liste = new List<AutorisierteApplikation>();
            if (xmlAuthorizationState != null)
            {
                IEnumerable<XElement> applications = xmlAuthorizationState.Elements(Namespaces.PHRM20 + "AuthorizedApplication");
                if (applications != null && 0 < applications.Count())
                {
                    foreach (XElement application in applications)
                    {
                        AutorisierteApplikation applikation = new AutorisierteApplikation();
                        XElement applicationName = application.Element(Namespaces.PHRM20 + "ApplicationName");
                        if (applicationName != null)
                        {
                            applikation.ApplicationName = applicationName.Value;
                        }
                        string validTo = application.Element(Namespaces.PHRM20 + "ValidTo")?.Value;
                        if (!string.IsNullOrWhiteSpace(validTo))
                        {
                            DateTime datum;
                            // The same TryParse rule as in XElement2AuthorizationList applies: an
                            // unparsable ValidTo leaves the default value and the application is
                            // still listed.
                            if (DateTime.TryParse(validTo, out datum))
                            {
                                applikation.ValidTo = datum;
                            }
                        }
                        liste.Add(applikation);
                    }
                }
            }
            return liste;
        }
    }
}
