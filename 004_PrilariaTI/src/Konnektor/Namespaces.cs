/*
 * Collects the XML namespace URIs used to build and read SOAP messages with LINQ to XML. Each
 * field becomes an XNamespace through the implicit string conversion. Adding a local name with +
 * gives the XName used to create elements and to find them with Element or Descendants.
 */
using System.Xml.Linq;

namespace Prilaria.TI.Konnektor
{
    public static class Namespaces
    {
        /// <summary>
        /// SOAP 1.2 envelope namespace; envelopes using the SOAP 1.1 envelope URI would not match
        /// elements qualified with it.
        /// </summary>
        public static XNamespace SOAPENV = "http://www.w3.org/2003/05/soap-envelope";
        public static XNamespace SOAPADR = "http://www.w3.org/2005/08/addressing";
        public static XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        public static XNamespace xsd = "http://www.w3.org/2001/XMLSchema";
        public static XNamespace EVT = "http://ws.gematik.de/conn/EventService/v7.2";
        public static XNamespace CONN = "http://ws.gematik.de/conn/ConnectorCommon/v5.0";
        public static XNamespace CCTX = "http://ws.gematik.de/conn/ConnectorContext/v2.0";
        public static XNamespace CARD = "http://ws.gematik.de/conn/CardService/v8.1";
        public static XNamespace CT = "http://ws.gematik.de/conn/CardTerminalService/v1.1";
        public static XNamespace CARDCMN = "http://ws.gematik.de/conn/CardServiceCommon/v2.0";
        public static XNamespace VSD = "http://ws.gematik.de/conn/vsds/VSDService/v5.2";
        public static XNamespace KVK = "http://ws.gematik.de/conn/vsds/KvkService/v4.0";
        /// <summary>
        /// Versions 1.3 and 2.0 of the same service have separate entries because the version is
        /// part of the URI, and an element in one is a different XName from the same local name in
        /// the other.
        /// </summary>
        public static XNamespace PHRM13 = "http://ws.gematik.de/conn/phrs/PHRManagementService/v1.3";
        public static XNamespace PHRM20 = "http://ws.gematik.de/conn/phrs/PHRManagementService/v2.0";
        public static XNamespace PHR11 = "http://ws.gematik.de/fa/phr/v1.1";
        public static XNamespace PHRS13 = "http://ws.gematik.de/conn/phrs/PHRService/v1.3";
        public static XNamespace PHRS20 = "http://ws.gematik.de/conn/phrs/PHRService/v2.0";
        public static XNamespace SIG = "http://ws.gematik.de/conn/SignatureService/v7.4";
        public static XNamespace SI = "http://ws.gematik.de/conn/ServiceInformation/v2.0";
        public static XNamespace SD = "http://ws.gematik.de/conn/ServiceDirectory/v3.1";
        public static XNamespace PI = "http://ws.gematik.de/int/version/ProductInformation/v1.1";
        public static XNamespace dss = "urn:oasis:names:tc:dss:1.0:core:schema";
        /// <summary>
        /// The trailing hash belongs to the URI and must stay, since namespace comparison uses the
        /// exact string.
        /// </summary>
        public static XNamespace sp = "urn:oasis:names:tc:dss-x:1.0:profiles:SignaturePolicy:schema#";
        public static XNamespace NFD = "http://ws.gematik.de/conn/nfds/NFDService/v1.0";
        public static XNamespace vr = "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#";
        public static XNamespace ihexds = "urn:ihe:iti:xds-b:2007";
        /// <summary>
        /// The four ebXML registry namespaces separate the information model, registry responses,
        /// queries and lifecycle requests such as removals used in XDS transactions.
        /// </summary>
        public static XNamespace ns6 = "urn:oasis:names:tc:ebxml-regrep:xsd:rim:3.0";
        public static XNamespace RegRepRs = "urn:oasis:names:tc:ebxml-regrep:xsd:rs:3.0";
        public static XNamespace ns8 = "urn:oasis:names:tc:ebxml-regrep:xsd:query:3.0";
        public static XNamespace ns10 = "urn:oasis:names:tc:ebxml-regrep:xsd:lcm:3.0";
        public static XNamespace xop = "http://www.w3.org/2004/08/xop/include";
        public static XNamespace ns18 = "urn:ihe:iti:rmd:2017";
        public static XNamespace xdr = "urn:ihe:iti:xdr:2014";

        /// <summary>
        /// Konnektor-Fehlercodes
        /// </summary>
        public static XNamespace ERROR = "http://ws.gematik.de/tel/error/v2.0";
    }
}
