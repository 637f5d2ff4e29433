// Part of the Konnektor stand-in (see KonnektorServer.cs): the ePA services PHRManagementService and PHRService, SOAP 1.2
// with WS-Addressing, as 004's PhrService sends them (PHRManagementService v1.3 and v2.0, PHRService ContextHeader v1.3
// and v2.0). The stand-in is one record provider (one home community): every insured person with a well-formed insurant
// id has a record there, which ActivateAccount activates (with the provider's folders, [Ordner] in KonnektorDaten.ini, into
// which each uploaded document is filed) and RequestFacilityAuthorization opens to the calling Mandant until its
// expiration date. Each record's registry (document entries, submission sets, folders, associations as ebRIM 3.0) and the
// documents' bytes are kept in memory: ITI-41 takes them as MTOM (multipart/related, XOP) or inline, ITI-18
// searches them, ITI-43 returns them as MTOM, ITI-86 (RemoveDocuments) and ITI-62 (DeleteDocumentSet) delete them.
// Error codes other than 4000 (syntax) are the stand-in's own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace KonnektorServer
{
    public sealed partial class KonnektorServer
    {
        /// <summary>The home community of the stand-in's record provider; its OID is also the repository's unique id.</summary>
        public const string EpaHomeCommunityId = "urn:oid:1.2.276.0.76.3.1.999.1";
        private const string EpaRepositoryId = "1.2.276.0.76.3.1.999.1";

        private static readonly XNamespace EpaSoap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace EpaWsa = "http://www.w3.org/2005/08/addressing";
        private static readonly XNamespace EpaConn = "http://ws.gematik.de/conn/ConnectorCommon/v5.0";
        private static readonly XNamespace EpaCctx = "http://ws.gematik.de/conn/ConnectorContext/v2.0";
        private static readonly XNamespace EpaPhr = "http://ws.gematik.de/fa/phr/v1.1";
        private static readonly XNamespace EpaGerror = "http://ws.gematik.de/tel/error/v2.0";
        private static readonly XNamespace EpaXds = "urn:ihe:iti:xds-b:2007";
        private static readonly XNamespace EpaRim = "urn:oasis:names:tc:ebxml-regrep:xsd:rim:3.0";
        private static readonly XNamespace EpaRs = "urn:oasis:names:tc:ebxml-regrep:xsd:rs:3.0";
        private static readonly XNamespace EpaQuery = "urn:oasis:names:tc:ebxml-regrep:xsd:query:3.0";
        private static readonly XNamespace EpaLcm = "urn:oasis:names:tc:ebxml-regrep:xsd:lcm:3.0";
        private static readonly XNamespace EpaRmd = "urn:ihe:iti:rmd:2017";
        private static readonly XNamespace EpaXop = "http://www.w3.org/2004/08/xop/include";

        private const string EpaErfolg = "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Success";
        private const string EpaTeilerfolg = "urn:ihe:iti:2007:ResponseStatusType:PartialSuccess";
        private const string EpaMisserfolg = "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Failure";
        private const string EpaFreigegeben = "urn:oasis:names:tc:ebxml-regrep:StatusType:Approved";
        private const string EpaHatMitglied = "urn:oasis:names:tc:ebxml-regrep:AssociationType:HasMember";
        private const string EpaOrdnerKnoten = "urn:uuid:d9d542f3-6cc4-48b6-8870-ea235fbc94c2";

        // identificationScheme of patientId and uniqueId for document entry, submission set and folder; sourceId.
        private static readonly string[] EpaSchemaPatient = { "urn:uuid:58a6f841-87b3-4a3e-92fd-a8ffeff98427", "urn:uuid:6b5aea1a-874d-4603-a4bc-96a0a7b38446", "urn:uuid:f64ffdf0-4b97-4e06-b79f-a52b38ec2f8a" };
        private static readonly string[] EpaSchemaUniqueId = { "urn:uuid:2e82c1f6-a085-4c72-9da3-8640a32e42ab", "urn:uuid:96fdda7c-d067-4183-912e-bf5ee74998a8", "urn:uuid:75df8f67-9973-4fbe-a900-df66cefecc5a" };
        private const string EpaSchemaSourceId = "urn:uuid:554ac39e-e3fe-47fe-b233-965d2a147832";

        /// <summary>Stored-query parameter (after $XDSDocumentEntry / $XDSSubmissionSet / $XDSFolder) → classification scheme.</summary>
        private static readonly Dictionary<string, string> EpaCodeSchemata = new Dictionary<string, string>
        {
            { "ClassCode", "urn:uuid:41a5887f-8865-4c09-adf7-e362475b143a" },
            { "TypeCode", "urn:uuid:f0306f51-975f-434e-a61c-c59651d33983" },
            { "PracticeSettingCode", "urn:uuid:cccf5598-8b07-4b77-a05e-ae952c785ead" },
            { "HealthcareFacilityTypeCode", "urn:uuid:f33fb8ac-18af-42cc-ae0e-ed0b0bdb91e1" },
            { "EventCodeList", "urn:uuid:2c6b8cb7-8b2a-4051-b291-b1ae6a575ef4" },
            { "ConfidentialityCode", "urn:uuid:f4f85eac-e6cb-4883-b524-f2705394840f" },
            { "FormatCode", "urn:uuid:a09d5840-386c-46f2-b5ad-9c3699a4309d" },
            { "ContentType", "urn:uuid:aa543740-bdda-424e-8c96-df4873be8500" },
            { "CodeList", "urn:uuid:1ba97051-7806-41a8-a48b-8fce7af683c5" },
        };

        /// <summary>The registry stored queries (ITI-18) by their query id.</summary>
        private static readonly Dictionary<string, string> EpaAbfragen = new Dictionary<string, string>
        {
            { "urn:uuid:14d4debf-8f97-4251-9a74-a90016b0af0d", "FindDocuments" },
            { "urn:uuid:ab474085-82b5-402d-8115-3f37cb1e2405", "FindDocuments" }, // by title
            { "urn:uuid:12941a89-e02e-4be5-967c-ce4bfc8fe492", "FindDocuments" }, // by reference id
            { "urn:uuid:f26abbcb-ac74-4422-8a30-edb644bbc1a9", "FindSubmissionSets" },
            { "urn:uuid:958f3006-baad-4929-a4de-ff1114824431", "FindFolders" },
            { "urn:uuid:10b545ea-725c-446d-9b95-8aeb444eddf3", "GetAll" },
            { "urn:uuid:5c4f972b-d56b-40ac-a5fc-c8ca9b40b9d4", "GetDocuments" },
            { "urn:uuid:5737b14c-8a1a-4539-b659-e03a34a5e1e4", "GetFolders" },
            { "urn:uuid:a7ae438b-4bc2-4642-93e9-be891f7bb155", "GetAssociations" },
            { "urn:uuid:bab9529a-4a10-40b3-a01f-f68a615d247a", "GetDocumentsAndAssociations" },
            { "urn:uuid:51224314-5390-4169-9b91-b1980040715a", "GetSubmissionSets" },
            { "urn:uuid:e8e3cb2c-e39c-46b9-99e4-c12f57260b83", "GetSubmissionSetAndContents" },
            { "urn:uuid:b909a503-523d-4517-8acf-8e5834dfc4c7", "GetFolderAndContents" },
            { "urn:uuid:10cae35a-c7f9-4cf5-b61e-fc3278ffb578", "GetFoldersForDocument" },
            { "urn:uuid:d90e5407-b356-4d91-a89f-873917b4b0e6", "GetRelatedDocuments" },
        };

        /// <summary>The wsa:Action of each PHRService request body (PHRManagementService: body namespace + "/" + operation).</summary>
        private static readonly Dictionary<XName, string> EpaAktionen = new Dictionary<XName, string>
        {
            { EpaQuery + "AdhocQueryRequest", "urn:ihe:iti:2007:RegistryStoredQuery" },
            { EpaXds + "ProvideAndRegisterDocumentSetRequest", "urn:ihe:iti:2007:ProvideAndRegisterDocumentSet-b" },
            { EpaXds + "RetrieveDocumentSetRequest", "urn:ihe:iti:2007:RetrieveDocumentSet" },
            { EpaRmd + "RemoveDocumentsRequest", "urn:ihe:iti:2017:RemoveDocuments" },
            { EpaLcm + "RemoveObjectsRequest", "urn:ihe:iti:2010:DeleteDocumentSet" },
        };

        private readonly object _epaSperre = new object();
        private readonly Dictionary<string, EpaAkte> _epaAkten = new Dictionary<string, EpaAkte>();
        private readonly List<EpaBerechtigung> _epaBerechtigungen = new List<EpaBerechtigung>();
        private readonly List<EpaOrdnerVorlage> _epaOrdner = new List<EpaOrdnerVorlage>();

        /// <summary>A folder that every record has from its activation on ([Ordner Code]): its name, the classCodes it takes.</summary>
        private sealed class EpaOrdnerVorlage
        {
            public string Code, Name;
            public string[] Klassen;
        }

        /// <summary>One insured person's record: activation, registry objects (ids urn:uuid) and document bytes by uniqueId.</summary>
        private sealed class EpaAkte
        {
            public string Kvnr;
            public bool Aktiviert;
            public readonly List<XElement> Objekte = new List<XElement>();
            public readonly Dictionary<string, byte[]> Inhalte = new Dictionary<string, byte[]>();
        }

        /// <summary>A facility's (Mandant's) access to a record, from RequestFacilityAuthorization.</summary>
        private sealed class EpaBerechtigung
        {
            public string Mandant;
            public string Kvnr;
            public DateTime GueltigBis;
        }

        private sealed class EpaAnhang
        {
            public string Cid;
            public string MimeType;
            public byte[] Daten;
        }

        /// <summary>Answered as a SOAP 1.2 Fault with a gematik Error in its Detail.</summary>
        private sealed class EpaSoapFehler : Exception
        {
            public readonly int Code;
            public readonly string ErrorType;

            public EpaSoapFehler(int code, string text, string errorType = "Technical") : base(text)
            {
                Code = code;
                ErrorType = errorType;
            }
        }

        /// <summary>Answers a request to /PHRManagementService or /PHRService; false for any other path.</summary>
        private bool BeantworteEpa(HttpListenerContext ctx, string pfad, byte[] anfrage)
        {
            bool verwaltung = string.Equals(pfad, "PHRManagementService", StringComparison.OrdinalIgnoreCase);
            if (!verwaltung && !string.Equals(pfad, "PHRService", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            string aktion, bezug = null;
            var ausgabe = new List<EpaAnhang>();
            XElement inhalt;
            bool fehler = false, mtom = false;
            try
            {
                var (umschlag, anhaenge) = EpaLeseNachricht(ctx.Request.ContentType, anfrage);
                var kopf = umschlag.Element(EpaSoap + "Header");
                bezug = kopf?.Element(EpaWsa + "MessageID")?.Value;
                var body = umschlag.Element(EpaSoap + "Body")?.Elements().FirstOrDefault()
                    ?? throw new EpaSoapFehler(4000, "Syntaxfehler: der SOAP-Body ist leer.");
                mtom = body.Name == EpaXds + "RetrieveDocumentSetRequest";
                // WS-Addressing is required: the Action names the operation, and it must be the body's.
                string erwartet = verwaltung ? body.Name.NamespaceName + "/" + body.Name.LocalName : EpaAktionen.TryGetValue(body.Name, out var a) ? a : null;
                aktion = kopf?.Element(EpaWsa + "Action")?.Value;
                if (erwartet != null && aktion != erwartet)
                {
                    throw new EpaSoapFehler(4000, "Syntaxfehler: die wsa:Action '" + aktion + "' passt nicht zu " + body.Name.LocalName + " (" + erwartet + ").");
                }
                lock (_epaSperre)
                {
                    inhalt = verwaltung ? EpaVerwaltung(body) : EpaDokumentdienst(kopf, body, anhaenge, ausgabe);
                }
                aktion += "Response";
            }
            catch (Exception e)
            {
                var f = e as EpaSoapFehler ?? new EpaSoapFehler(4000, "Syntaxfehler: " + e.Message);
                inhalt = EpaFault(f);
                aktion = "http://www.w3.org/2005/08/addressing/soap/fault";
                fehler = true;
            }

            var umschlagAntwort = new XElement(EpaSoap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", EpaSoap),
                new XAttribute(XNamespace.Xmlns + "wsa", EpaWsa),
                new XAttribute(XNamespace.Xmlns + "CONN", EpaConn),
                new XAttribute(XNamespace.Xmlns + "phrc", EpaPhr),
                new XAttribute(XNamespace.Xmlns + "GERROR", EpaGerror),
                new XAttribute(XNamespace.Xmlns + "xds", EpaXds),
                new XAttribute(XNamespace.Xmlns + "rim", EpaRim),
                new XAttribute(XNamespace.Xmlns + "rs", EpaRs),
                new XAttribute(XNamespace.Xmlns + "query", EpaQuery),
                new XAttribute(XNamespace.Xmlns + "xop", EpaXop),
                new XElement(EpaSoap + "Header",
                    new XElement(EpaWsa + "Action", aktion),
                    bezug == null ? null : new XElement(EpaWsa + "RelatesTo", bezug)),
                new XElement(EpaSoap + "Body", inhalt));
            var soap = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" + umschlagAntwort.ToString(SaveOptions.DisableFormatting));

            if (mtom && !fehler)
            {
                var (typ, daten) = EpaMtom(soap, ausgabe);
                Antworten(ctx, HttpStatusCode.OK, typ, daten);
            }
            else
            {
                Antworten(ctx, fehler ? HttpStatusCode.InternalServerError : HttpStatusCode.OK, "application/soap+xml; charset=utf-8", soap);
            }
            return true;
        }

        // ---------------------------------------------------------------- PHRManagementService

        private XElement EpaVerwaltung(XElement body)
        {
            XNamespace ns = body.Name.Namespace;
            if (!ns.NamespaceName.StartsWith("http://ws.gematik.de/conn/phrs/PHRManagementService/", StringComparison.Ordinal))
            {
                throw new EpaSoapFehler(4000, "Syntaxfehler: unbekannte Operation " + body.Name);
            }
            string mandant = body.Element(EpaCctx + "Context")?.Element(EpaConn + "MandantId")?.Value;
            var antwort = new XElement(ns + (body.Name.LocalName + "Response"), EpaStatusOk());
            EpaAkte akte;
            switch (body.Name.LocalName)
            {
                case "GetHomeCommunityID":
                    EpaAkteZu(EpaKvnr(body.Element(ns + "InsurantID")));
                    antwort.Add(new XElement(ns + "HomeCommunityID", EpaHomeCommunityId));
                    break;
                case "ActivateAccount":
                    EpaEhcHandle(body);
                    akte = EpaAkteAus(body.Element(ns + "RecordIdentifier"));
                    if (akte.Aktiviert)
                    {
                        throw new EpaSoapFehler(7210, "Das Aktenkonto von " + akte.Kvnr + " ist bereits aktiviert.", "Business");
                    }
                    akte.Aktiviert = true;
                    string patient = akte.Kvnr + "^^^&1.2.276.0.76.4.8&ISO";
                    foreach (var v in _epaOrdner)
                    {
                        string id = EpaNeueUuid();
                        XElement Bezug(string name, params object[] inhalt) => new XElement(EpaRim + name, new XAttribute("id", EpaNeueUuid()),
                            new XAttribute(name == "Classification" ? "classifiedObject" : "registryObject", id), inhalt);
                        akte.Objekte.Add(new XElement(EpaRim + "RegistryPackage", new XAttribute("id", id), new XAttribute("status", EpaFreigegeben),
                            EpaSlot("lastUpdateTime", DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)),
                            new XElement(EpaRim + "Name", new XElement(EpaRim + "LocalizedString", new XAttribute("value", v.Name))),
                            Bezug("Classification", new XAttribute("classificationScheme", EpaCodeSchemata["CodeList"]), new XAttribute("nodeRepresentation", v.Code)),
                            Bezug("Classification", new XAttribute("classificationNode", EpaOrdnerKnoten)),
                            Bezug("ExternalIdentifier", new XAttribute("identificationScheme", EpaSchemaPatient[2]), new XAttribute("value", patient)),
                            Bezug("ExternalIdentifier", new XAttribute("identificationScheme", EpaSchemaUniqueId[2]),
                                new XAttribute("value", "2.25." + new System.Numerics.BigInteger(Guid.NewGuid().ToByteArray().Concat(new byte[1]).ToArray())))));
                    }
                    break;
                case "RequestFacilityAuthorization":
                    EpaEhcHandle(body);
                    akte = EpaAkteAus(body.Element(ns + "RecordIdentifier"));
                    EpaPruefeAktiv(akte);
                    var bis = DateTime.ParseExact(body.Element(ns + "AuthorizationConfiguration")?.Element(ns + "ExpirationDate")?.Value ?? "",
                        "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    if (bis < DateTime.Today)
                    {
                        throw new EpaSoapFehler(7212, "Das Ablaufdatum der Berechtigung " + bis.ToString("yyyy-MM-dd") + " liegt in der Vergangenheit.", "Business");
                    }
                    _epaBerechtigungen.RemoveAll(b => b.Mandant == mandant && b.Kvnr == akte.Kvnr);
                    _epaBerechtigungen.Add(new EpaBerechtigung { Mandant = mandant, Kvnr = akte.Kvnr, GueltigBis = bis });
                    break;
                case "GetAuthorizationList":
                    antwort.Add(new XElement(ns + "AuthorizationList",
                        _epaBerechtigungen.Where(b => b.Mandant == mandant && b.GueltigBis >= DateTime.Today).Select(b =>
                            new XElement(ns + "AuthorizationEntry",
                                new XElement(EpaPhr + "RecordIdentifier", EpaInsurantId(b.Kvnr), new XElement(EpaPhr + "HomeCommunityId", EpaHomeCommunityId)),
                                new XElement(ns + "ValidTo", b.GueltigBis.ToString("yyyy-MM-dd"))))));
                    break;
                case "GetAuthorizationState":
                    akte = EpaAkteAus(body.Element(ns + "RecordIdentifier"));
                    antwort.Add(new XElement(ns + "AuthorizationStatusList",
                        _epaBerechtigungen.Where(b => b.Mandant == mandant && b.Kvnr == akte.Kvnr && b.GueltigBis >= DateTime.Today).Select(b =>
                            new XElement(ns + "AuthorizedApplication",
                                new XElement(ns + "ApplicationName", "ePA"),
                                new XElement(ns + "ValidTo", b.GueltigBis.ToString("yyyy-MM-dd"))))));
                    break;
                default:
                    throw new EpaSoapFehler(4000, "Syntaxfehler: unbekannte Operation " + body.Name);
            }
            return antwort;
        }

        private static XElement EpaStatusOk() => new XElement(EpaConn + "Status", new XElement(EpaConn + "Result", "OK"));

        private static XElement EpaInsurantId(string kvnr) =>
            new XElement(EpaPhr + "InsurantId", new XAttribute("root", "1.2.276.0.76.4.8"), new XAttribute("extension", kvnr));

        private static string EpaKvnr(XElement insurantId)
        {
            string kvnr = insurantId?.Attribute("extension")?.Value;
            if (kvnr == null || !Regex.IsMatch(kvnr, "^[A-Z][0-9]{9}$"))
            {
                throw new EpaSoapFehler(4000, "Syntaxfehler: ungültige Versicherten-ID '" + kvnr + "'.");
            }
            return kvnr;
        }

        private static void EpaEhcHandle(XElement body)
        {
            if (string.IsNullOrWhiteSpace(body.Element(EpaConn + "EhcHandle")?.Value))
            {
                throw new EpaSoapFehler(4000, "Syntaxfehler: EhcHandle fehlt.");
            }
        }

        private EpaAkte EpaAkteZu(string kvnr)
        {
            if (!_epaAkten.TryGetValue(kvnr, out var akte))
            {
                _epaAkten[kvnr] = akte = new EpaAkte { Kvnr = kvnr };
            }
            return akte;
        }

        /// <summary>The record named by a RecordIdentifier (phrc:InsurantId, phrc:HomeCommunityId) at this provider.</summary>
        private EpaAkte EpaAkteAus(XElement recordIdentifier)
        {
            var kvnr = EpaKvnr(recordIdentifier?.Element(EpaPhr + "InsurantId"));
            var hcid = recordIdentifier.Element(EpaPhr + "HomeCommunityId")?.Value;
            if (hcid != EpaHomeCommunityId)
            {
                throw new EpaSoapFehler(7202, "Unter der HomeCommunityId '" + hcid + "' gibt es kein Aktenkonto von " + kvnr + ".", "Business");
            }
            return EpaAkteZu(kvnr);
        }

        private static void EpaPruefeAktiv(EpaAkte akte)
        {
            if (!akte.Aktiviert)
            {
                throw new EpaSoapFehler(7211, "Das Aktenkonto von " + akte.Kvnr + " ist nicht aktiviert.", "Business");
            }
        }

        // ---------------------------------------------------------------- PHRService (IHE XDS.b)

        private XElement EpaDokumentdienst(XElement kopf, XElement body, Dictionary<string, byte[]> anhaenge, List<EpaAnhang> ausgabe)
        {
            var kontext = kopf?.Elements().FirstOrDefault(e => e.Name.LocalName == "ContextHeader"
                && e.Name.NamespaceName.StartsWith("http://ws.gematik.de/conn/phrs/PHRService/", StringComparison.Ordinal))
                ?? throw new EpaSoapFehler(4000, "Syntaxfehler: der ContextHeader fehlt.");
            string mandant = kontext.Element(EpaCctx + "Context")?.Element(EpaConn + "MandantId")?.Value;
            var akte = EpaAkteAus(kontext.Element(kontext.Name.Namespace + "RecordIdentifier"));
            EpaPruefeAktiv(akte);
            if (!_epaBerechtigungen.Any(b => b.Mandant == mandant && b.Kvnr == akte.Kvnr && b.GueltigBis >= DateTime.Today))
            {
                throw new EpaSoapFehler(7213, "Der Mandant '" + mandant + "' hat keine gültige Berechtigung für das Aktenkonto von " + akte.Kvnr + ".", "Security");
            }

            if (body.Name == EpaQuery + "AdhocQueryRequest") return EpaSuchen(akte, body);
            if (body.Name == EpaXds + "ProvideAndRegisterDocumentSetRequest") return EpaEinstellen(akte, body, anhaenge);
            if (body.Name == EpaXds + "RetrieveDocumentSetRequest") return EpaHerunterladen(akte, body, ausgabe);
            if (body.Name == EpaRmd + "RemoveDocumentsRequest") return EpaDokumenteEntfernen(akte, body);
            if (body.Name == EpaLcm + "RemoveObjectsRequest") return EpaObjekteEntfernen(akte, body);
            throw new EpaSoapFehler(4000, "Syntaxfehler: unbekannte Operation " + body.Name);
        }

        /// <summary>ITI-41: checks the submission, gives the objects urn:uuid ids, adds size, hash and repositoryUniqueId, stores.</summary>
        private XElement EpaEinstellen(EpaAkte akte, XElement body, Dictionary<string, byte[]> anhaenge)
        {
            var liste = body.Element(EpaLcm + "SubmitObjectsRequest")?.Element(EpaRim + "RegistryObjectList")
                ?? throw new EpaSoapFehler(4000, "Syntaxfehler: SubmitObjectsRequest/RegistryObjectList fehlt.");
            var objekte = liste.Elements().Where(e => e.Name.Namespace == EpaRim).Select(e => new XElement(e)).ToList();
            foreach (var klasse in objekte.Where(o => o.Name == EpaRim + "Classification").ToList())
            {
                var ziel = objekte.FirstOrDefault(o => EpaId(o) == (string)klasse.Attribute("classifiedObject"));
                if (ziel != null)
                {
                    ziel.Add(klasse);
                    objekte.Remove(klasse);
                }
            }

            var fehler = new List<XElement>();
            var inhalte = new Dictionary<XElement, byte[]>();
            string patient = akte.Kvnr + "^^^&1.2.276.0.76.4.8&ISO";
            if (!objekte.Any(o => EpaArt(o) == "SubmissionSet"))
            {
                fehler.Add(EpaRegistryError("XDSRegistryMetadataError", "Die Einreichung enthält kein SubmissionSet."));
            }
            foreach (var o in objekte.Where(o => o.Name == EpaRim + "ExtrinsicObject" || o.Name == EpaRim + "RegistryPackage"))
            {
                if (EpaWert(o, EpaSchemaPatient) != patient)
                {
                    fehler.Add(EpaRegistryError("XDSPatientIdDoesNotMatch", "Die patientId von " + EpaId(o) + " ist nicht " + patient + "."));
                }
                if (o.Name != EpaRim + "ExtrinsicObject") continue;
                string uid = EpaWert(o, EpaSchemaUniqueId);
                if (string.IsNullOrWhiteSpace(uid))
                {
                    fehler.Add(EpaRegistryError("XDSRegistryMetadataError", "Dem Dokument " + EpaId(o) + " fehlt die uniqueId."));
                }
                else if (akte.Inhalte.ContainsKey(uid) || objekte.Count(x => x.Name == o.Name && EpaWert(x, EpaSchemaUniqueId) == uid) > 1)
                {
                    fehler.Add(EpaRegistryError("XDSDuplicateUniqueIdInRegistry", "Die uniqueId " + uid + " ist schon vergeben."));
                }
                var dokument = body.Elements(EpaXds + "Document").FirstOrDefault(d => (string)d.Attribute("id") == EpaId(o));
                var bytes = dokument == null ? null : EpaDokumentInhalt(dokument, anhaenge);
                if (bytes == null)
                {
                    fehler.Add(EpaRegistryError("XDSMissingDocument", "Zum Dokument " + EpaId(o) + " fehlt der Inhalt."));
                }
                inhalte[o] = bytes;
            }
            if (fehler.Count > 0)
            {
                return EpaRegistryResponse(EpaMisserfolg, fehler);
            }

            // Symbolic ids become urn:uuid ids, and the references to them follow.
            var neu = objekte.Select(EpaId).Where(id => id != null && !EpaIstUuid(id)).Distinct().ToDictionary(id => id, id => EpaNeueUuid());
            foreach (var attribut in objekte.SelectMany(o => o.DescendantsAndSelf()).SelectMany(e => e.Attributes()).ToList())
            {
                string name = attribut.Name.LocalName;
                if (neu.TryGetValue(attribut.Value, out var uuid) && (name == "id" || name == "classifiedObject" || name == "registryObject"
                    || name == "sourceObject" || name == "targetObject"))
                {
                    attribut.Value = uuid;
                }
                else if (name == "id" && !EpaIstUuid(attribut.Value))
                {
                    attribut.Value = EpaNeueUuid();
                }
            }
            foreach (var o in objekte)
            {
                o.SetAttributeValue("status", EpaFreigegeben);
                if (!inhalte.TryGetValue(o, out var bytes)) continue;
                // The size, hash and repositoryUniqueId the source sent are dropped and recomputed
                // from the received bytes without being compared with them. An XDS.b repository
                // instead checks a supplied size or hash against the document and refuses the
                // submission when they differ.
                o.Elements(EpaRim + "Slot").Where(s => new[] { "size", "hash", "repositoryUniqueId" }.Contains((string)s.Attribute("name"))).Remove();
                string hash;
                using (var sha1 = SHA1.Create()) hash = string.Concat(sha1.ComputeHash(bytes).Select(b => b.ToString("x2")));
                o.AddFirst(EpaSlot("size", bytes.Length.ToString(CultureInfo.InvariantCulture)), EpaSlot("hash", hash), EpaSlot("repositoryUniqueId", EpaRepositoryId));
                akte.Inhalte[EpaWert(o, EpaSchemaUniqueId)] = bytes;
            }
            akte.Objekte.AddRange(objekte);
            // Each document goes into the record's folder that takes its classCode, else into the one that names none.
            foreach (var o in objekte.Where(o => EpaArt(o) == "DocumentEntry"))
            {
                var klassen = o.Elements(EpaRim + "Classification").Where(k => (string)k.Attribute("classificationScheme") == EpaCodeSchemata["ClassCode"])
                    .Select(k => (string)k.Attribute("nodeRepresentation"));
                var v = _epaOrdner.FirstOrDefault(x => x.Klassen.Intersect(klassen).Any()) ?? _epaOrdner.FirstOrDefault(x => x.Klassen.Length == 0);
                var ordner = akte.Objekte.FirstOrDefault(x => EpaArt(x) == "Folder" && x.Elements(EpaRim + "Classification")
                    .Any(k => (string)k.Attribute("nodeRepresentation") == v?.Code));
                if (ordner == null) continue;
                akte.Objekte.Add(new XElement(EpaRim + "Association", new XAttribute("id", EpaNeueUuid()), new XAttribute("associationType", EpaHatMitglied),
                    new XAttribute("sourceObject", EpaId(ordner)), new XAttribute("targetObject", EpaId(o)), new XAttribute("status", EpaFreigegeben)));
                ordner.Elements(EpaRim + "Slot").Where(s => (string)s.Attribute("name") == "lastUpdateTime").Remove();
                ordner.AddFirst(EpaSlot("lastUpdateTime", DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)));
            }
            return EpaRegistryResponse(EpaErfolg, null);
        }

        /// <summary>A Document's bytes: inline base64, or the MTOM part its xop:Include names; null if neither is there.</summary>
        private static byte[] EpaDokumentInhalt(XElement dokument, Dictionary<string, byte[]> anhaenge)
        {
            string href = dokument.Element(EpaXop + "Include")?.Attribute("href")?.Value;
            if (href == null)
            {
                return string.IsNullOrWhiteSpace(dokument.Value) ? null : Convert.FromBase64String(dokument.Value);
            }
            href = Uri.UnescapeDataString(href);
            if (href.StartsWith("cid:", StringComparison.OrdinalIgnoreCase)) href = href.Substring(4);
            return anhaenge.TryGetValue(href, out var bytes) ? bytes : null;
        }

        /// <summary>ITI-43: every requested document of this record, its bytes as MTOM attachments.</summary>
        private XElement EpaHerunterladen(EpaAkte akte, XElement body, List<EpaAnhang> ausgabe)
        {
            var fehler = new List<XElement>();
            var antworten = new List<XElement>();
            foreach (var anfrage in body.Elements(EpaXds + "DocumentRequest"))
            {
                string repository = anfrage.Element(EpaXds + "RepositoryUniqueId")?.Value;
                string uid = anfrage.Element(EpaXds + "DocumentUniqueId")?.Value;
                var eintrag = akte.Objekte.FirstOrDefault(o => o.Name == EpaRim + "ExtrinsicObject" && EpaWert(o, EpaSchemaUniqueId) == uid);
                if (repository != EpaRepositoryId)
                {
                    fehler.Add(EpaRegistryError("XDSUnknownRepositoryId", "Unbekanntes Repository '" + repository + "'."));
                }
                else if (eintrag == null || !akte.Inhalte.ContainsKey(uid))
                {
                    fehler.Add(EpaRegistryError("XDSMissingDocument", "Das Dokument '" + uid + "' gibt es in diesem Aktenkonto nicht."));
                }
                else
                {
                    var anhang = new EpaAnhang
                    {
                        Cid = "dokument" + (ausgabe.Count + 1) + "@konnektor.local",
                        MimeType = (string)eintrag.Attribute("mimeType") ?? "application/octet-stream",
                        Daten = akte.Inhalte[uid],
                    };
                    ausgabe.Add(anhang);
                    antworten.Add(new XElement(EpaXds + "DocumentResponse",
                        new XElement(EpaXds + "RepositoryUniqueId", EpaRepositoryId),
                        new XElement(EpaXds + "DocumentUniqueId", uid),
                        new XElement(EpaXds + "mimeType", anhang.MimeType),
                        new XElement(EpaXds + "Document", new XElement(EpaXop + "Include", new XAttribute("href", "cid:" + anhang.Cid)))));
                }
            }
            string status = fehler.Count == 0 && antworten.Count > 0 ? EpaErfolg : antworten.Count > 0 ? EpaTeilerfolg : EpaMisserfolg;
            if (antworten.Count == 0 && fehler.Count == 0)
            {
                fehler.Add(EpaRegistryError("XDSRegistryMetadataError", "Die Anfrage nennt kein Dokument."));
            }
            return new XElement(EpaXds + "RetrieveDocumentSetResponse", EpaRegistryResponse(status, fehler), antworten);
        }

        /// <summary>ITI-86: removes the documents named by repository and uniqueId, with their entries and associations.</summary>
        private XElement EpaDokumenteEntfernen(EpaAkte akte, XElement body)
        {
            var fehler = new List<XElement>();
            int entfernt = 0;
            foreach (var anfrage in body.Elements(EpaXds + "DocumentRequest"))
            {
                string repository = anfrage.Element(EpaXds + "RepositoryUniqueId")?.Value;
                string uid = anfrage.Element(EpaXds + "DocumentUniqueId")?.Value;
                var eintrag = akte.Objekte.FirstOrDefault(o => o.Name == EpaRim + "ExtrinsicObject" && EpaWert(o, EpaSchemaUniqueId) == uid);
                if (repository != EpaRepositoryId)
                {
                    fehler.Add(EpaRegistryError("XDSUnknownRepositoryId", "Unbekanntes Repository '" + repository + "'."));
                }
                else if (eintrag == null)
                {
                    fehler.Add(EpaRegistryError("XDSDocumentUniqueIdError", "Das Dokument '" + uid + "' gibt es in diesem Aktenkonto nicht."));
                }
                else
                {
                    EpaEntfernen(akte, new[] { eintrag });
                    entfernt++;
                }
            }
            return EpaRegistryResponse(fehler.Count == 0 ? EpaErfolg : entfernt > 0 ? EpaTeilerfolg : EpaMisserfolg, fehler);
        }

        /// <summary>ITI-62: removes the registry objects named in the ObjectRefList, all or none.</summary>
        private XElement EpaObjekteEntfernen(EpaAkte akte, XElement body)
        {
            var ids = body.Element(EpaRim + "ObjectRefList")?.Elements(EpaRim + "ObjectRef").Select(r => (string)r.Attribute("id")).ToList()
                ?? new List<string>();
            var fehlt = ids.Where(id => !akte.Objekte.Any(o => EpaId(o) == id)).ToList();
            if (ids.Count == 0 || fehlt.Count > 0)
            {
                return EpaRegistryResponse(EpaMisserfolg, new List<XElement> { EpaRegistryError("UnresolvedReferenceException",
                    ids.Count == 0 ? "Die Anfrage nennt kein Objekt." : "Unbekannte Objekte: " + string.Join(", ", fehlt)) });
            }
            EpaEntfernen(akte, akte.Objekte.Where(o => ids.Contains(EpaId(o))).ToList());
            return EpaRegistryResponse(EpaErfolg, null);
        }

        /// <summary>Removes the objects, the bytes of removed documents and every association that points at them.</summary>
        private static void EpaEntfernen(EpaAkte akte, IList<XElement> objekte)
        {
            var ids = new HashSet<string>(objekte.Select(EpaId));
            foreach (var o in objekte.Where(o => o.Name == EpaRim + "ExtrinsicObject"))
            {
                akte.Inhalte.Remove(EpaWert(o, EpaSchemaUniqueId) ?? "");
            }
            akte.Objekte.RemoveAll(o => ids.Contains(EpaId(o))
                || (o.Name == EpaRim + "Association" && (ids.Contains((string)o.Attribute("sourceObject")) || ids.Contains((string)o.Attribute("targetObject")))));
        }

        /// <summary>ITI-18: runs the stored query over this record's registry objects.</summary>
        private XElement EpaSuchen(EpaAkte akte, XElement body)
        {
            var abfrage = body.Element(EpaRim + "AdhocQuery");
            string queryId = (string)abfrage?.Attribute("id") ?? "";
            if (!EpaAbfragen.TryGetValue(queryId, out var name))
            {
                return EpaAbfrageantwort(EpaMisserfolg, new List<XElement> { EpaRegistryError("XDSUnknownStoredQuery", "Unbekannte Abfrage '" + queryId + "'.") }, null);
            }
            var p = abfrage.Elements(EpaRim + "Slot").GroupBy(s => (string)s.Attribute("name")).ToDictionary(g => g.Key,
                g => g.SelectMany(s => s.Elements(EpaRim + "ValueList").Elements(EpaRim + "Value")).SelectMany(v => EpaWerte(v.Value)).ToList());

            bool find = name.StartsWith("Find", StringComparison.Ordinal) || name == "GetAll";
            // A Find query or GetAll is refused here only when no patient id parameter is given.
            // Under the IHE stored queries, FindDocuments, FindSubmissionSets, FindFolders and
            // GetAll also require their status parameters, and a registry answers
            // XDSStoredQueryParamNumber when those are missing. Here a missing status simply means
            // no filtering by status.
            bool hatAuswahl = find ? p.Keys.Any(k => k.EndsWith("PatientId", StringComparison.OrdinalIgnoreCase))
                : p.Keys.Any(k => k == "$uuid" || k.EndsWith("EntryUUID", StringComparison.Ordinal) || k.EndsWith("UniqueId", StringComparison.Ordinal));
            if (!hatAuswahl)
            {
                return EpaAbfrageantwort(EpaMisserfolg, new List<XElement> { EpaRegistryError("XDSStoredQueryParamNumber",
                    name + ": " + (find ? "die Patienten-ID" : "die EntryUUID oder uniqueId") + " fehlt.") }, null);
            }

            List<XElement> Art(string art) => akte.Objekte.Where(o => EpaArt(o) == art && EpaPasst(o, art, p)).ToList();
            List<XElement> Verweise(IEnumerable<XElement> von, IEnumerable<XElement> nach, bool nurMitglied)
            {
                var quellen = new HashSet<string>(von.Select(EpaId));
                var ziele = new HashSet<string>(nach.Select(EpaId));
                return akte.Objekte.Where(o => o.Name == EpaRim + "Association"
                    && (nurMitglied == ((string)o.Attribute("associationType") == EpaHatMitglied))
                    && quellen.Contains((string)o.Attribute("sourceObject")) && ziele.Contains((string)o.Attribute("targetObject"))).ToList();
            }
            List<XElement> Ziele(IEnumerable<XElement> verweise, string art) =>
                akte.Objekte.Where(o => EpaArt(o) == art && verweise.Any(v => (string)v.Attribute("targetObject") == EpaId(o)) && EpaPasst(o, art, p)).ToList();

            var treffer = new List<XElement>();
            var uuids = p.TryGetValue("$uuid", out var u) ? u : new List<string>();
            switch (name)
            {
                case "FindDocuments":
                case "GetDocuments":
                    treffer.AddRange(Art("DocumentEntry"));
                    break;
                case "FindSubmissionSets":
                    treffer.AddRange(Art("SubmissionSet"));
                    break;
                case "FindFolders":
                case "GetFolders":
                    treffer.AddRange(Art("Folder"));
                    break;
                case "GetAll":
                    var alle = Art("DocumentEntry").Concat(Art("SubmissionSet")).Concat(Art("Folder")).ToList();
                    treffer.AddRange(alle);
                    treffer.AddRange(Verweise(alle, alle, true).Concat(Verweise(alle, alle, false)));
                    break;
                case "GetAssociations":
                    treffer.AddRange(akte.Objekte.Where(o => o.Name == EpaRim + "Association"
                        && (uuids.Contains((string)o.Attribute("sourceObject")) || uuids.Contains((string)o.Attribute("targetObject")))));
                    break;
                case "GetDocumentsAndAssociations":
                    var dokumente = Art("DocumentEntry");
                    treffer.AddRange(dokumente);
                    treffer.AddRange(akte.Objekte.Where(o => o.Name == EpaRim + "Association" && dokumente.Any(d => EpaId(d) == (string)o.Attribute("sourceObject")
                        || EpaId(d) == (string)o.Attribute("targetObject"))));
                    break;
                case "GetSubmissionSets":
                    var mitglieder = akte.Objekte.Where(o => uuids.Contains(EpaId(o))).ToList();
                    var sets = akte.Objekte.Where(o => EpaArt(o) == "SubmissionSet").ToList();
                    var verweise = Verweise(sets, mitglieder, true);
                    treffer.AddRange(sets.Where(s => verweise.Any(v => (string)v.Attribute("sourceObject") == EpaId(s))));
                    treffer.AddRange(verweise);
                    break;
                case "GetSubmissionSetAndContents":
                case "GetFolderAndContents":
                    var paket = Art(name == "GetFolderAndContents" ? "Folder" : "SubmissionSet");
                    var inhalt = Verweise(paket, akte.Objekte, true);
                    var enthalten = Ziele(inhalt, "DocumentEntry").Concat(Ziele(inhalt, "Folder")).ToList();
                    treffer.AddRange(paket.Concat(enthalten));
                    treffer.AddRange(Verweise(paket, enthalten, true));
                    break;
                case "GetFoldersForDocument":
                    var ordnerVerweise = Verweise(akte.Objekte.Where(o => EpaArt(o) == "Folder"), Art("DocumentEntry"), true);
                    treffer.AddRange(akte.Objekte.Where(o => EpaArt(o) == "Folder" && ordnerVerweise.Any(v => (string)v.Attribute("sourceObject") == EpaId(o))));
                    break;
                case "GetRelatedDocuments":
                    var dokument = Art("DocumentEntry");
                    var alleDokumente = akte.Objekte.Where(o => EpaArt(o) == "DocumentEntry").ToList();
                    // Every association between two documents that is not HasMember counts as a
                    // relation here, because $AssociationTypes is never read. In IHE
                    // GetRelatedDocuments that parameter is required, and only associations of the
                    // listed types are followed.
                    var beziehungen = Verweise(dokument, alleDokumente, false).Concat(Verweise(alleDokumente, dokument, false)).ToList();
                    if (beziehungen.Count > 0)
                    {
                        treffer.AddRange(alleDokumente.Where(d => beziehungen.Any(v => (string)v.Attribute("sourceObject") == EpaId(d)
                            || (string)v.Attribute("targetObject") == EpaId(d))));
                        treffer.AddRange(beziehungen);
                    }
                    break;
            }
            bool nurVerweis = (string)body.Element(EpaQuery + "ResponseOption")?.Attribute("returnType") == "ObjectRef";
            return EpaAbfrageantwort(EpaErfolg, null, treffer.Distinct().Select(o => nurVerweis ? new XElement(EpaRim + "ObjectRef", new XAttribute("id", EpaId(o))) : o));
        }

        /// <summary>
        /// Whether a registry object of this kind fits every query parameter meant for its kind ($XDSDocumentEntry…,
        /// $XDSSubmissionSet…, $XDSFolder…, $patientId). Values of one parameter are alternatives; codes come as code^^scheme,
        /// titles and authors as LIKE patterns (% and _, or a part of the value), times as From (inclusive) / To (exclusive).
        /// </summary>
        private static bool EpaPasst(XElement o, string art, Dictionary<string, List<string>> p)
        {
            foreach (var parameter in p)
            {
                string rest;
                if (parameter.Key == "$patientId") rest = "PatientId";
                else if (parameter.Key.StartsWith("$XDS" + art, StringComparison.Ordinal)) rest = parameter.Key.Substring(4 + art.Length);
                else continue;
                var werte = parameter.Value;
                bool passt;
                if (rest == "PatientId") passt = werte.Contains(EpaWert(o, EpaSchemaPatient));
                else if (rest == "Status") passt = werte.Contains((string)o.Attribute("status"));
                else if (rest == "EntryUUID") passt = werte.Contains(EpaId(o));
                else if (rest == "UniqueId" || rest == "EntryUniqueId") passt = werte.Contains(EpaWert(o, EpaSchemaUniqueId));
                else if (rest == "SourceId") passt = werte.Contains(EpaWert(o, new[] { EpaSchemaSourceId }));
                else if (rest == "Type") passt = werte.Select(w => EpaVorCode(w)).Contains((string)o.Attribute("objectType"));
                else if (rest == "Title") passt = werte.Any(w => EpaWie(o.Element(EpaRim + "Name")?.Element(EpaRim + "LocalizedString")?.Attribute("value")?.Value, w));
                else if (rest == "AuthorPerson" || rest == "AuthorInstitution")
                {
                    string slot = rest == "AuthorPerson" ? "authorPerson" : "authorInstitution";
                    var autoren = o.Elements(EpaRim + "Classification").SelectMany(k => EpaSlotwerte(k, slot)).ToList();
                    passt = werte.Any(w => autoren.Any(a => EpaWie(a, w)));
                }
                else if (EpaCodeSchemata.TryGetValue(rest, out var schema))
                {
                    var codes = o.Elements(EpaRim + "Classification").Where(k => (string)k.Attribute("classificationScheme") == schema).ToList();
                    passt = werte.Any(w =>
                    {
                        int i = w.IndexOf("^^", StringComparison.Ordinal);
                        string code = i < 0 ? w : w.Substring(0, i), system = i < 0 ? "" : w.Substring(i + 2);
                        return codes.Any(k => (string)k.Attribute("nodeRepresentation") == code
                            && (system == "" || EpaSlotwerte(k, "codingScheme").Contains(system)));
                    });
                }
                else if (rest.EndsWith("TimeFrom", StringComparison.Ordinal) || rest.EndsWith("TimeTo", StringComparison.Ordinal))
                {
                    bool von = rest.EndsWith("From", StringComparison.Ordinal);
                    string slot = char.ToLowerInvariant(rest[0]) + rest.Substring(1, rest.Length - (von ? 5 : 3));
                    string zeit = EpaSlotwerte(o, slot).FirstOrDefault();
                    passt = zeit != null && werte.All(w =>
                    {
                        int n = Math.Min(zeit.Length, w.Length);
                        int vergleich = string.CompareOrdinal(zeit.Substring(0, n), w.Substring(0, n));
                        return von ? vergleich >= 0 : vergleich < 0;
                    });
                }
                else continue;
                // Parameters that none of the branches above knows are passed over without
                // filtering. One example is $XDSDocumentEntryReferenceIdList, the parameter of the
                // by-reference-id FindDocuments query. That query therefore returns every document
                // entry that matches the other parameters, whatever its reference id, whereas a
                // registry filters on that list.
                if (!passt) return false;
            }
            return true;
        }

        /// <summary>The values of a stored-query Value: ('a','b') or 'a' give the quoted items, anything else itself.</summary>
        private static IEnumerable<string> EpaWerte(string wert)
        {
            var zitate = Regex.Matches(wert, "'((?:[^']|'')*)'");
            if (zitate.Count == 0) return new[] { wert.Trim().Trim('(', ')').Trim() };
            return zitate.Cast<Match>().Select(m => m.Groups[1].Value.Replace("''", "'"));
        }

        private static string EpaVorCode(string wert)
        {
            int i = wert.IndexOf("^^", StringComparison.Ordinal);
            return i < 0 ? wert : wert.Substring(0, i);
        }

        /// <summary>LIKE with % and _ when the pattern has them, else: the text contains the pattern. Both without case.</summary>
        private static bool EpaWie(string text, string muster)
        {
            if (text == null) return false;
            muster = EpaVorCode(muster);
            // A pattern without % or _ matches any text that contains it, ignoring case; for
            // example, "Brief" matches a title "Arztbrief 2". Under the LIKE semantics that stored
            // queries use, a pattern without wildcards matches only an equal text.
            if (muster.IndexOfAny(new[] { '%', '_' }) < 0) return text.IndexOf(muster, StringComparison.OrdinalIgnoreCase) >= 0;
            string regex = "^" + Regex.Escape(muster).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(text, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static string EpaId(XElement o) => (string)o.Attribute("id");

        private static bool EpaIstUuid(string id) => Regex.IsMatch(id ?? "", "^urn:uuid:[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}$");

        private static string EpaNeueUuid() => "urn:uuid:" + Guid.NewGuid();

        /// <summary>DocumentEntry, SubmissionSet, Folder or Association; null for anything else.</summary>
        private static string EpaArt(XElement o)
        {
            if (o.Name == EpaRim + "ExtrinsicObject") return "DocumentEntry";
            if (o.Name == EpaRim + "Association") return "Association";
            if (o.Name != EpaRim + "RegistryPackage") return null;
            return o.Elements(EpaRim + "Classification").Any(k => (string)k.Attribute("classificationNode") == EpaOrdnerKnoten) ? "Folder" : "SubmissionSet";
        }

        /// <summary>The value of the object's ExternalIdentifier with one of these identification schemes.</summary>
        private static string EpaWert(XElement o, string[] schemata) =>
            o.Elements(EpaRim + "ExternalIdentifier").FirstOrDefault(e => schemata.Contains((string)e.Attribute("identificationScheme")))?.Attribute("value")?.Value;

        private static IEnumerable<string> EpaSlotwerte(XElement o, string name) =>
            o.Elements(EpaRim + "Slot").Where(s => (string)s.Attribute("name") == name).SelectMany(s => s.Elements(EpaRim + "ValueList").Elements(EpaRim + "Value")).Select(v => v.Value);

        private static XElement EpaSlot(string name, string wert) =>
            new XElement(EpaRim + "Slot", new XAttribute("name", name), new XElement(EpaRim + "ValueList", new XElement(EpaRim + "Value", wert)));

        private static XElement EpaRegistryError(string code, string text) =>
            new XElement(EpaRs + "RegistryError", new XAttribute("errorCode", code), new XAttribute("codeContext", text),
                new XAttribute("severity", "urn:oasis:names:tc:ebxml-regrep:ErrorSeverityType:Error"));

        private static XElement EpaFehlerliste(List<XElement> fehler) => fehler == null || fehler.Count == 0 ? null
            : new XElement(EpaRs + "RegistryErrorList", new XAttribute("highestSeverity", "urn:oasis:names:tc:ebxml-regrep:ErrorSeverityType:Error"), fehler);

        private static XElement EpaRegistryResponse(string status, List<XElement> fehler) =>
            new XElement(EpaRs + "RegistryResponse", new XAttribute("status", status), EpaFehlerliste(fehler));

        private static XElement EpaAbfrageantwort(string status, List<XElement> fehler, IEnumerable<XElement> objekte)
        {
            var liste = objekte?.ToList() ?? new List<XElement>();
            return new XElement(EpaQuery + "AdhocQueryResponse", new XAttribute("status", status), new XAttribute("totalResultCount", liste.Count),
                EpaFehlerliste(fehler), new XElement(EpaRim + "RegistryObjectList", liste));
        }

        private static XElement EpaFault(EpaSoapFehler f) =>
            new XElement(EpaSoap + "Fault",
                new XElement(EpaSoap + "Code", new XElement(EpaSoap + "Value", f.Code == 4000 ? "soap:Sender" : "soap:Receiver")),
                new XElement(EpaSoap + "Reason", new XElement(EpaSoap + "Text", new XAttribute(XNamespace.Xml + "lang", "de"), f.Message)),
                new XElement(EpaSoap + "Detail",
                    new XElement(EpaGerror + "Error",
                        new XElement(EpaGerror + "MessageID", Guid.NewGuid().ToString()),
                        new XElement(EpaGerror + "Timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)),
                        new XElement(EpaGerror + "Trace",
                            new XElement(EpaGerror + "EventID", Guid.NewGuid().ToString()),
                            new XElement(EpaGerror + "Instance", "KonnektorServer"),
                            new XElement(EpaGerror + "LogReference", ""),
                            new XElement(EpaGerror + "CompType", "KON"),
                            new XElement(EpaGerror + "Code", f.Code),
                            new XElement(EpaGerror + "Severity", "Error"),
                            new XElement(EpaGerror + "ErrorType", f.ErrorType),
                            new XElement(EpaGerror + "ErrorText", f.Message)))));

        // ---------------------------------------------------------------- MTOM (multipart/related, XOP)

        /// <summary>The SOAP envelope and, for multipart/related, the other parts by Content-ID.</summary>
        private static (XElement Umschlag, Dictionary<string, byte[]> Anhaenge) EpaLeseNachricht(string typ, byte[] daten)
        {
            typ = typ ?? "";
            var anhaenge = new Dictionary<string, byte[]>();
            byte[] wurzel = daten;
            var grenze = Regex.Match(typ, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (typ.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) && grenze.Success)
            {
                var start = Regex.Match(typ, "(?<![\\w-])start=\"?<?([^\">;]+)>?\"?", RegexOptions.IgnoreCase);
                wurzel = null;
                foreach (var (kopf, inhalt) in EpaTeile(daten, grenze.Groups[1].Value))
                {
                    string cid = kopf.TryGetValue("content-id", out var c) ? c.Trim().Trim('<', '>') : null;
                    var wert = kopf.TryGetValue("content-transfer-encoding", out var cte) && cte.Trim().Equals("base64", StringComparison.OrdinalIgnoreCase)
                        ? Convert.FromBase64String(Encoding.ASCII.GetString(inhalt)) : inhalt;
                    if (wurzel == null && (!start.Success || cid == start.Groups[1].Value)) wurzel = wert;
                    else if (cid != null) anhaenge[cid] = wert;
                }
                if (wurzel == null) throw new EpaSoapFehler(4000, "Syntaxfehler: der MTOM-Wurzelteil fehlt.");
            }
            var umschlag = XDocument.Parse(Encoding.UTF8.GetString(wurzel).TrimStart('\uFEFF')).Root;
            if (umschlag.Name != EpaSoap + "Envelope") throw new EpaSoapFehler(4000, "Syntaxfehler: kein SOAP-1.2-Umschlag.");
            return (umschlag, anhaenge);
        }

        /// <summary>
        /// The parts of a multipart body: headers (lower-case names, folded lines joined) and content bytes. Lines may end in
        /// CRLF or LF alone (MimeKit writes the platform's line end).
        /// </summary>
        private static IEnumerable<(Dictionary<string, string> Kopf, byte[] Inhalt)> EpaTeile(byte[] daten, string grenze)
        {
            var trenner = Encoding.ASCII.GetBytes("--" + grenze);
            int pos = EpaSuche(daten, trenner, 0);
            while (pos >= 0)
            {
                int anfang = pos + trenner.Length;
                if (anfang + 1 < daten.Length && daten[anfang] == '-' && daten[anfang + 1] == '-') yield break;
                anfang = Array.IndexOf(daten, (byte)'\n', anfang) + 1;
                int naechster = anfang <= 0 ? -1 : EpaSuche(daten, trenner, anfang);
                if (naechster < 0) yield break;
                int ende = naechster > anfang && daten[naechster - 1] == '\n' ? naechster - 1 : naechster;
                if (ende > anfang && daten[ende - 1] == '\r') ende--;
                // The headers end at the first empty line.
                int kopfende = anfang, inhaltAnfang = anfang;
                while (kopfende < ende)
                {
                    int zeilenende = Array.IndexOf(daten, (byte)'\n', kopfende, ende - kopfende);
                    if (zeilenende < 0) { kopfende = inhaltAnfang = ende; break; }
                    bool leer = zeilenende == kopfende || (zeilenende == kopfende + 1 && daten[kopfende] == '\r');
                    if (leer) { inhaltAnfang = zeilenende + 1; break; }
                    kopfende = zeilenende + 1;
                }
                var kopf = new Dictionary<string, string>();
                string text = Regex.Replace(Encoding.ASCII.GetString(daten, anfang, kopfende - anfang).Replace("\r\n", "\n"), "\n[ \t]+", " ");
                foreach (var zeile in text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int i = zeile.IndexOf(':');
                    if (i > 0) kopf[zeile.Substring(0, i).Trim().ToLowerInvariant()] = zeile.Substring(i + 1).Trim();
                }
                var inhalt = new byte[Math.Max(0, ende - inhaltAnfang)];
                Array.Copy(daten, inhaltAnfang, inhalt, 0, inhalt.Length);
                yield return (kopf, inhalt);
                pos = naechster;
            }
        }

        private static int EpaSuche(byte[] daten, byte[] muster, int ab)
        {
            for (int i = Math.Max(0, ab); i <= daten.Length - muster.Length; i++)
            {
                int j = 0;
                while (j < muster.Length && daten[i + j] == muster[j]) j++;
                if (j == muster.Length) return i;
            }
            return -1;
        }

        /// <summary>The SOAP envelope as MTOM root part and each attachment as a binary part; returns Content-Type and body.</summary>
        private static (string Typ, byte[] Daten) EpaMtom(byte[] soap, List<EpaAnhang> anhaenge)
        {
            string grenze = "MIMEBoundary_" + Guid.NewGuid().ToString("N");
            const string wurzel = "root.message@konnektor.local";
            using (var ms = new MemoryStream())
            {
                void Schreibe(byte[] b) => ms.Write(b, 0, b.Length);
                void Text(string s) => Schreibe(Encoding.ASCII.GetBytes(s));
                Text("--" + grenze + "\r\nContent-Type: application/xop+xml; charset=UTF-8; type=\"application/soap+xml\"\r\n"
                    + "Content-Transfer-Encoding: binary\r\nContent-ID: <" + wurzel + ">\r\n\r\n");
                Schreibe(soap);
                foreach (var anhang in anhaenge)
                {
                    Text("\r\n--" + grenze + "\r\nContent-Type: " + anhang.MimeType + "\r\nContent-Transfer-Encoding: binary\r\nContent-ID: <" + anhang.Cid + ">\r\n\r\n");
                    Schreibe(anhang.Daten);
                }
                Text("\r\n--" + grenze + "--\r\n");
                return ("multipart/related; type=\"application/xop+xml\"; boundary=\"" + grenze + "\"; start=\"<" + wurzel + ">\"; start-info=\"application/soap+xml\"",
                    ms.ToArray());
            }
        }
    }
}
