// Stand-in for the SOAP client proxy of the HÄVG Prüfmodul (HPM), another vendor's Windows service that is not
// here; its proxy is generated from the service's WSDL. Written from its caller in 017 (FhirValidator.ValidateHpm):
// ValidiereAu posts the container as a SOAP 1.1 document call to Url (default http://localhost:22220/Service/)
// and reads the answer's status and messages.
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace Prilaria.HzV.Haevg.Hpm
{
    [WebServiceBinding(Name = "Service", Namespace = Service.Ns)]
    public class Service : SoapHttpClientProtocol
    {
        public const string Ns = "urn:hpm";

        public Service()
        {
            Url = "http://localhost:22220/Service/";
        }

        [SoapDocumentMethod(Ns + "/ValidiereAu", RequestNamespace = Ns, ResponseNamespace = Ns, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ValidiereAuResult")]
        public ValidiereAuResultat ValidiereAu(ValidiereAuContainer request)
        {
            return (ValidiereAuResultat)Invoke("ValidiereAu", new object[] { request })[0];
        }
    }

    public class ValidiereAuContainer
    {
        public string SoftwareName { get; set; }
        public string SoftwareVersion { get; set; }
        public Vertragsarzt Vertragsarzt { get; set; }

        [XmlIgnore]
        public XmlDocument FhirDokument { get; set; }

        [XmlElement("FhirDokument")]
        public XmlElement FhirDokumentElement
        {
            get => FhirDokument?.DocumentElement;
            set
            {
                FhirDokument = new XmlDocument();
                if (value != null) FhirDokument.AppendChild(FhirDokument.ImportNode(value, true));
            }
        }
    }

    public class Vertragsarzt
    {
        public string Lanr { get; set; }
        public string Bsnr { get; set; }
        public string Nachname { get; set; }
        public string Vorname { get; set; }
        public string Telefon { get; set; }
        public string HaevgMitgliedsNummer { get; set; }
    }

    public enum ResultatStatus
    {
        OK,
        Fehler
    }

    public class Meldung
    {
        public string Nachricht { get; set; }
    }

    public class ValidiereAuResultat
    {
        public ResultatStatus Status { get; set; }
        public Meldung[] Meldungen { get; set; }
    }

    public static class Utils
    {
        /// <summary>
        /// Names the calling software (the AIS) in the request, as the HPM asks of every caller.
        /// </summary>
        public static void FillAIS(ValidiereAuContainer request)
        {
            var name = Assembly.GetCallingAssembly().GetName();
            request.SoftwareName = name.Name;
            request.SoftwareVersion = name.Version.ToString();
        }
    }
}
