// Part of the Konnektor stand-in (see KonnektorServer.cs): the service directory (GET /connector.sds) and the SOAP 1.1
// services at /{ServiceName}. A request's Body element names the operation; the reply is <Op>Response in the
// operation's namespace, an error a SOAP fault carrying a gematik Error (tel/error v2.0). The fault codes are those
// that 022 and 019 read (4018, 4102, 4203, 4257), the others the stand-in's own.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace KonnektorServer
{
    static class Ns
    {
        public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/",
            Conn = "http://ws.gematik.de/conn/ConnectorCommon/v5.0",
            Cctx = "http://ws.gematik.de/conn/ConnectorContext/v2.0",
            Err = "http://ws.gematik.de/tel/error/v2.0",
            Pi = "http://ws.gematik.de/int/version/ProductInformation/v1.1",
            Sd = "http://ws.gematik.de/conn/ServiceDirectory/v3.1",
            Si = "http://ws.gematik.de/conn/ServiceInformation/v2.0",
            Evt = "http://ws.gematik.de/conn/EventService/v7.2",
            Card = "http://ws.gematik.de/conn/CardService/v8.1",
            CardCmn = "http://ws.gematik.de/conn/CardServiceCommon/v2.0",
            Cti = "http://ws.gematik.de/conn/CardTerminalInfo/v8.0",
            Ct = "http://ws.gematik.de/conn/CardTerminalService/v1.1",
            Vsd = "http://ws.gematik.de/conn/vsds/VSDService/v5.2",
            Kvk = "http://ws.gematik.de/conn/vsds/KvkService/v4.0",
            Nfd = "http://ws.gematik.de/conn/nfds/NFDService/v1.0",
            Dpe = "http://ws.gematik.de/conn/nfds/DPEService/v1.0",
            Amts = "http://ws.gematik.de/conn/amts/AMTSService/v1.0",
            Sig74 = "http://ws.gematik.de/conn/SignatureService/v7.4",
            Sig75 = "http://ws.gematik.de/conn/SignatureService/v7.5",
            Cert = "http://ws.gematik.de/conn/CertificateService/v6.0",
            CertCmn = "http://ws.gematik.de/conn/CertificateServiceCommon/v2.0",
            Dss = "urn:oasis:names:tc:dss:1.0:core:schema",
            Vr = "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#",
            Ds = "http://www.w3.org/2000/09/xmldsig#";
    }

    public sealed partial class KonnektorServer
    {
        // Name, version and target namespace of each service in connector.sds (PHR* are answered in EpaDienste.cs).
        private static readonly string[][] Dienste =
        {
            new[] { "EventService", "7.2.0", "http://ws.gematik.de/conn/EventService/v7.2" },
            new[] { "CardService", "8.1.2", "http://ws.gematik.de/conn/CardService/v8.1" },
            new[] { "CardTerminalService", "1.1.0", "http://ws.gematik.de/conn/CardTerminalService/v1.1" },
            new[] { "CertificateService", "6.0.1", "http://ws.gematik.de/conn/CertificateService/v6.0" },
            new[] { "SignatureService", "7.4.1", "http://ws.gematik.de/conn/SignatureService/v7.4" },
            new[] { "SignatureService", "7.5.5", "http://ws.gematik.de/conn/SignatureService/v7.5" },
            new[] { "AuthSignatureService", "7.4.1", "http://ws.gematik.de/conn/SignatureService/v7.4" },
            new[] { "VSDService", "5.2.0", "http://ws.gematik.de/conn/vsds/VSDService/v5.2" },
            new[] { "KVKService", "4.0.0", "http://ws.gematik.de/conn/vsds/KvkService/v4.0" },
            new[] { "AMTSService", "1.0.0", "http://ws.gematik.de/conn/amts/AMTSService/v1.0" },
            new[] { "NFDService", "1.0.0", "http://ws.gematik.de/conn/nfds/NFDService/v1.0" },
            new[] { "DPEService", "1.0.0", "http://ws.gematik.de/conn/nfds/DPEService/v1.0" },
            new[] { "PHRManagementService", "1.3.0", "http://ws.gematik.de/conn/phrs/PHRManagementService/v1.3" },
            new[] { "PHRManagementService", "2.0.1", "http://ws.gematik.de/conn/phrs/PHRManagementService/v2.0" },
            new[] { "PHRService", "1.3.0", "http://ws.gematik.de/conn/phrs/PHRService/v1.3" },
            new[] { "PHRService", "2.0.1", "http://ws.gematik.de/conn/phrs/PHRService/v2.0" },
        };

        /// <summary>Answers connector.sds and the SOAP services of this file's partners; false for any other path.</summary>
        private bool Beantworte(HttpListenerContext ctx, string pfad, byte[] anfrage)
        {
            if (pfad == "connector.sds")
            {
                Antworten(ctx, HttpStatusCode.OK, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Dienstverzeichnis().ToString(SaveOptions.DisableFormatting)));
                return true;
            }
            if (!Dienste.Any(d => d[0] == pfad) || pfad.StartsWith("PHR")) return false;

            var op = XDocument.Parse(Encoding.UTF8.GetString(anfrage)).Root.Element(Ns.Soap + "Body").Elements().First();
            XElement antwort;
            var status = HttpStatusCode.OK;
            try
            {
                lock (_sperre) antwort = Ausfuehren(pfad, op);
            }
            catch (KonnektorFehler f)
            {
                status = HttpStatusCode.InternalServerError;
                antwort = new XElement(Ns.Soap + "Fault",
                    new XElement("faultcode", "soap:Server"), new XElement("faultstring", f.Message),
                    new XElement("detail", Fehler(f.Code, f.Message)));
            }
            var umschlag = new XElement(Ns.Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Ns.Soap), new XElement(Ns.Soap + "Body", antwort));
            Antworten(ctx, status, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(umschlag.ToString(SaveOptions.DisableFormatting)));
            return true;
        }

        private XElement Ausfuehren(string dienst, XElement op)
        {
            // Dispatch goes by the element's local name only, so the request's namespace is never
            // checked, and SignatureService v7.4 and v7.5 share one set of handlers.
            switch (dienst + "/" + op.Name.LocalName)
            {
                case "EventService/GetCardTerminals": return GetCardTerminals(op);
                case "EventService/GetCards": return GetCards(op);
                case "EventService/GetResourceInformation": return GetResourceInformation(op);
                case "EventService/Subscribe": return Subscribe(op);
                case "EventService/Unsubscribe": return Unsubscribe(op);
                case "EventService/GetSubscription": return GetSubscription(op);
                case "EventService/RenewSubscriptions": return RenewSubscriptions(op);
                case "CardTerminalService/RequestCard": return RequestCard(op);
                case "CardTerminalService/EjectCard": return EjectCard(op);
                case "CardService/GetPinStatus": return GetPinStatus(op);
                case "CardService/VerifyPin":
                case "CardService/ChangePin":
                case "CardService/UnblockPin":
                case "CardService/EnablePin":
                case "CardService/DisablePin": return PinOperation(op);
                case "VSDService/ReadVSD": return ReadVSD(op);
                case "KVKService/ReadKVK": return ReadKVK(op);
                case "NFDService/ReadNFD":
                case "NFDService/WriteNFD":
                case "NFDService/EraseNFD":
                case "DPEService/ReadDPE":
                case "DPEService/WriteDPE":
                case "DPEService/EraseDPE": return NotfallDaten(op);
                case "AMTSService/ReadMP":
                case "AMTSService/WriteMP": return Medikationsplan(op);
                case "AMTSService/ReadConsent":
                case "AMTSService/WriteConsent":
                case "AMTSService/DeleteConsent": return Einwilligung(op);
                case "SignatureService/SignDocument": return SignDocument(op);
                case "SignatureService/VerifyDocument": return VerifyDocument(op);
                case "SignatureService/GetJobNumber": return GetJobNumber(op);
                case "SignatureService/ActivateComfortSignature": return ActivateComfortSignature(op);
                case "SignatureService/DeactivateComfortSignature": return DeactivateComfortSignature(op);
                case "SignatureService/GetSignatureMode": return GetSignatureMode(op);
                case "AuthSignatureService/ExternalAuthenticate": return ExternalAuthenticate(op);
                case "CertificateService/ReadCardCertificate": return ReadCardCertificate(op);
                case "CertificateService/VerifyCertificate": return VerifyCertificate(op);
                case "CertificateService/CheckCertificateExpiration": return CheckCertificateExpiration(op);
                default: throw new KonnektorFehler(4000, dienst + " kennt die Operation " + op.Name + " nicht");
            }
        }

        /// <summary>&lt;Op&gt;Response in the operation's namespace, with CONN:Status OK first where the schema has it.</summary>
        private static XElement Antwort(XElement op, bool mitStatus, params object[] inhalt) =>
            new XElement(op.Name + "Response", mitStatus ? Status() : null, inhalt);

        private static XElement Status(XNamespace ns = null) =>
            new XElement((ns ?? Ns.Conn) + "Status", new XElement((ns ?? Ns.Conn) + "Result", "OK"));

        private static XElement Fehler(int code, string text) =>
            new XElement(Ns.Err + "Error",
                new XElement(Ns.Err + "MessageID", Guid.NewGuid()),
                new XElement(Ns.Err + "Timestamp", DateTime.UtcNow),
                new XElement(Ns.Err + "Trace",
                    new XElement(Ns.Err + "EventID", Guid.NewGuid()),
                    new XElement(Ns.Err + "Instance", "Konnektor-Stand-in"),
                    new XElement(Ns.Err + "LogReference", ""),
                    new XElement(Ns.Err + "CompType", "KON"),
                    new XElement(Ns.Err + "Code", code),
                    new XElement(Ns.Err + "Severity", "Error"),
                    new XElement(Ns.Err + "ErrorType", "Technical"),
                    new XElement(Ns.Err + "ErrorText", text)));

        private static string Text(XElement e, XName name) => e.Descendants(name).FirstOrDefault()?.Value;

        private static string B64(byte[] daten) => Convert.ToBase64String(daten);

        private static byte[] Bytes(XElement e) => e == null ? null : Convert.FromBase64String(e.Value);

        private static XElement Produktinformation(System.Collections.Generic.IDictionary<string, string> p, string typ) =>
            new XElement(Ns.Pi + "ProductInformation",
                new XElement(Ns.Pi + "InformationDate", DateTime.UtcNow),
                new XElement(Ns.Pi + "ProductTypeInformation",
                    new XElement(Ns.Pi + "ProductType", typ),
                    new XElement(Ns.Pi + "ProductTypeVersion", p.TryGetValue("ProduktTypVersion", out var v) ? v : "1.0.0")),
                new XElement(Ns.Pi + "ProductIdentification",
                    new XElement(Ns.Pi + "ProductVendorID", p["HerstellerId"]),
                    new XElement(Ns.Pi + "ProductCode", p["ProduktCode"]),
                    new XElement(Ns.Pi + "ProductVersion", new XElement(Ns.Pi + "Local",
                        new XElement(Ns.Pi + "HWVersion", p["Hardware"]), new XElement(Ns.Pi + "FWVersion", p["Firmware"])))),
                new XElement(Ns.Pi + "ProductMiscellaneous",
                    new XElement(Ns.Pi + "ProductVendorName", p["Hersteller"]), new XElement(Ns.Pi + "ProductName", p["Produkt"])));

        private XElement Dienstverzeichnis()
        {
            lock (_sperre)
                return new XElement(Ns.Sd + "ConnectorServices",
                    Produktinformation(_konnektor, "Konnektor"),
                    new XElement(Ns.Sd + "TLSMandatory", false),
                    new XElement(Ns.Sd + "ClientAutMandatory", false),
                    new XElement(Ns.Si + "ServiceInformation", Dienste.GroupBy(d => d[0]).Select(g =>
                        new XElement(Ns.Si + "Service", new XAttribute("Name", g.Key),
                            new XElement(Ns.Si + "Abstract", g.Key),
                            new XElement(Ns.Si + "Versions", g.Select(d =>
                                new XElement(Ns.Si + "Version", new XAttribute("TargetNamespace", d[2]), new XAttribute("Version", d[1]),
                                    new XElement(Ns.Si + "Abstract", g.Key + " " + d[1]),
                                    // Plain http only (TLSMandatory false); EndpointTLS, which the schema requires, names the same address.
                                    new XElement(Ns.Si + "Endpoint", new XAttribute("Location", Adresse(g.Key))),
                                    new XElement(Ns.Si + "EndpointTLS", new XAttribute("Location", Adresse(g.Key))))))))));
        }

        /// <summary>
        /// This is always the loopback address with the listener's port, so the endpoints in
        /// connector.sds only reach clients on the same machine.
        /// </summary>
        private string Adresse(string dienst) => "http://127.0.0.1:" + Port + "/" + dienst;
    }
}
