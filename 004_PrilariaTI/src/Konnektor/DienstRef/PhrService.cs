namespace Prilaria.TI.Konnektor.DienstRef
{
    using MimeKit;
    using Prilaria.TI.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Xml.Linq;

    /// <summary>
    /// Konnektorservice für den Zugriff auf den Konnektor während der ePA-Kommunikation
    /// </summary>
    public class PhrService : KonnektorService
    {

        /// <summary>
        /// These EventService actions are declared here but not used by the methods in this class.
        /// </summary>
        private const string SubscribeAction = "http://ws.gematik.de/conn/EventService/v7.2#Subscribe";
        private const string UnsubscribeAction = "http://ws.gematik.de/conn/EventService/v7.2#Unsubscribe";
        private const string GetSubscriptionAction = "http://ws.gematik.de/conn/EventService/v7.2#GetSubscription";
        private const string GetResourceInformationAction = "http://ws.gematik.de/conn/EventService/v7.2#GetResourceInformation";
        private const string GetCardTerminalsAction = "http://ws.gematik.de/conn/EventService/v7.2#GetCardTerminals";
        private const string GetCardsAction = "http://ws.gematik.de/conn/EventService/v7.2#GetCards";
        private const string RenewSubscriptionsAction = "http://ws.gematik.de/conn/EventService/v7.2#RenewSubscriptions";

        /// <summary>
        /// v1.3.0
        /// Kapselt die Operation GetHomeCommunityID der Schnittstelle PHRManagementServicePortKT.
        /// </summary>
        private const string GetHomeCommunityAction = "http://ws.gematik.de/conn/phrs/PHRManagementService/v1.3/GetHomeCommunityID";

        /// <summary>
        /// v2.0.0
        /// Kapselt die Operation GetHomeCommunityID der Schnittstelle PHRManagementServicePortKT.
        /// </summary>
        private const string GetHomeCommunityAction2 = "http://ws.gematik.de/conn/phrs/PHRManagementService/v2.0/GetHomeCommunityID";

        /// <summary>
        /// v1.3.0
        /// Die Operation ActivateAccount wird vom Fachmodul ePA aufgerufen, um für einen spezifischen Versicherten ein Aktenkonto aktivieren zu lassen und Einträge im zentralen Aktenkontoverzeichnis anzulegen. Für jeden Versicherten darf nur ein Aktenkonto existieren.
        /// Das Aktenkonto entspricht einer Registry in einem XDS.b-Szenario.
        /// </summary>
        private const string ActivateAccountAction = "http://ws.gematik.de/conn/phrs/PHRManagementService/v1.3/ActivateAccount";

        /// <summary>
        /// v2.0.0
        /// Die Operation ActivateAccount wird vom Fachmodul ePA aufgerufen, um für einen spezifischen Versicherten ein Aktenkonto aktivieren zu lassen und Einträge im zentralen Aktenkontoverzeichnis anzulegen. Für jeden Versicherten darf nur ein Aktenkonto existieren.
        /// Das Aktenkonto entspricht einer Registry in einem XDS.b-Szenario.
        /// </summary>
        private const string ActivateAccountAction2 = "http://ws.gematik.de/conn/phrs/PHRManagementService/v2.0/ActivateAccount";

        /// <summary>
        /// v1.3.0
        /// Erfragen der Zugriffsberechtigung für Versicherte in abgeleiteten Rollen.
        /// 
        /// Hierzu wird innerhalb der Konnektorfunktionalität von jedem Kostenträgerdienst, bei dem der Versicherte in einem Behandlungskontext
        /// beim Leistungserbringer eindeutig als Versicherter identifiziert werden konnte, die Antwort auf die Anfrage „getCardLinkages“
        /// eingeholt und somit die abgeleitete Rolle abgerufen.
        /// Für jede abgeleitete Rolle wird die Funktion „requestFacilityAuthorization“ über jeweils eine Instanz des PHRMS-Dienstes durch das
        /// VZD-FHIR-Directory aufgerufen.
        /// </summary>
        private const string RequestFacilityAuthorizationAction = "http://ws.gematik.de/conn/phrs/PHRManagementService/v1.3/RequestFacilityAuthorization";

        private const string RequestFacilityAuthorizationAction2 = "http://ws.gematik.de/conn/phrs/PHRManagementService/v2.0/RequestFacilityAuthorization";
        private const string GetAuthorizationListAction = "http://ws.gematik.de/conn/phrs/PHRManagementService/v1.3/GetAuthorizationList";
        private const string GetAuthorizationListAction2 = "http://ws.gematik.de/conn/phrs/PHRManagementService/v2.0/GetAuthorizationList";

        private const string GetAuthorizationStateAction = "http://ws.gematik.de/conn/phrs/PHRManagementService/v2.0/GetAuthorizationState";
        private const string RegistryStoredQueryAction = "urn:ihe:iti:2007:RegistryStoredQuery";
        private const string ProvideAndRegisterDocumentSetbAction = "urn:ihe:iti:2007:ProvideAndRegisterDocumentSet-b";
        private const string RetrieveDocumentSetAction = "urn:ihe:iti:2007:RetrieveDocumentSet";
        /// <summary>
        /// RemoveDocuments is sent when ServiceVersion does not start with "2".
        /// </summary>
        private const string RemoveDocumentsAction = "urn:ihe:iti:2017:RemoveDocuments"; //Gematik Focus-Dokument, nicht aber der Konnektor seit 11.2022
        /// <summary>
        /// DeleteDocumentSet is sent when ServiceVersion starts with "2".
        /// </summary>
        private const string DeleteDocumentSet = "urn:ihe:iti:2010:DeleteDocumentSet"; //laut Konnektorhandbuch 11.2022 für die epa-Version 3.0 zu nutzen

        private HttpClient _httpClient;

        /// <summary>
        /// The HttpClient is supplied from outside and kept for every call. All requests block
        /// synchronously on it.
        /// </summary>
        public PhrService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// v1.3.0
        /// Die Operation GetHomeCommunityID wird vom Fachmodul ePA aufgerufen, um für einen spezifischen Versicherten die HomeCommunityID des Aktenkontos ermitteln zu lassen.
        /// Die dazugehörige WSDL ist unter dem Namen PHRManagementService bekannt.
        /// </summary>
        /// <param name="meinKontext">Der benötigte Konnektorkontext</param>
        /// <param name="KVNR">Die Krankenversichernungsnummer des zu prüfenden Patienten</param>
        /// <returns>Ein Ergenisobjekt, welches die Homecumminityid als Inhalt hat</returns>
        public Ergebnis ErmittleAktenanbieter(KonnektorKontext meinKontext, string KVNR)
        {
            var result = new Ergebnis();

            // Without a context nothing is sent, and an empty Ergebnis is returned.
            if (meinKontext != null)
            {
                string tcFehler;
                StringContent contentString = ErstelleRequestGetHomeCommunity(meinKontext, KVNR, out tcFehler);

                // Endpoint is set on the shared service before every post, so the last context
                // used decides the stored address.
                Endpoint = meinKontext.Konnektoradresse;
                var httpResponse = this._httpClient.PostAsync(Endpoint, contentString).GetAwaiter().GetResult();

                ProcessGetHomeCommunityIdResponse(result, httpResponse, meinKontext.ServiceVersion);
            }

            return result;
        }

        /// <summary>
        /// v1.3.0.3
        /// Erstellt den Request für den Dienst PHRManagementService -> GetHomeCommunityID
        /// nach Bundle_1.3.0.3.
        /// 
        /// Mit dieser Operation wird durch das Fachmodul ePA die zu einem Versicherten zugehörige HomecommunityID abgefragt.
        /// Folgende Restriktionen sind zu beachten:
        /// Es muss ein SOAP Header mit der ContextType -Struktur angelegt werden. Auf die entsprechenden eHealth-TI Vorgaben wird verwiesen.
        ///  - Eine UserID muss vorhanden sein.
        ///  - Es muss eine Versicherten-ID im eindeutigen IHE-Format angegeben werden.
        /// </summary>
        /// <param name="meinKontext">Der benötigte Konnektorkontext</param>
        /// <param name="KVNR">Die Krankenkassennummer des zu prüfenden Patienten</param>
        /// <param name="tcFehler">Stringvariable zur Rückgabe von Validierungsfehlern beim Erstellen des Requests</param>
        /// <returns>Ein Requestobjekt welches die HomecommunityID als Inhalt hat.</returns>
        public StringContent ErstelleRequestGetHomeCommunity(KonnektorKontext meinKontext, string KVNR, out string tcFehler)
        {
            XNamespace xmlNamepsace = Namespaces.PHRM13;
            string aktion = GetHomeCommunityAction;
            // A ServiceVersion starting with "2" selects the PHRM 2.0 namespace and action. Any
            // other value stays on 1.3. A null ServiceVersion throws here, while the other
            // builders check for null first.
            if (meinKontext.ServiceVersion.StartsWith("2"))
            {
                xmlNamepsace = Namespaces.PHRM20;
                aktion = GetHomeCommunityAction2;
            }
            XElement requestXML = new XElement(xmlNamepsace + "GetHomeCommunityID",
                    meinKontext.ToXmlElement(),
                    string.IsNullOrWhiteSpace(KVNR) ? null : new XElement(xmlNamepsace + "InsurantID", new XAttribute("root", "1.2.276.0.76.4.8"), new XAttribute("extension", KVNR))
            );


             XDocument xmlRequest =  CreateSoapRequest(requestXML, aktion, meinKontext.Konnektoradresse);
             // Validation errors are only returned through tcFehler. The request is built and sent
             // either way.
             tcFehler = XmlHelper.ValidiereDokument(xmlRequest, xmlNamepsace);
             StringContent strContent = new StringContent(xmlRequest.ToString(), Encoding.UTF8, "application/soap+xml");
             // Only this request adds a SOAPAction content header. The others rely on the action
             // given to CreateSoapRequest.
             strContent.Headers.Add("SOAPAction", aktion);

            return strContent;

        }


        /// <summary>
        /// v1.2.0.3
        /// Verarbeitet die Response der GetHomeCommunityId-Operation nach Bundle_1.2.0.3
        /// 
        /// Im GetHomeCommunityIDResponse-Element sind die data-Elemente vorhanden:
        ///   Types/Status/Result: Details zum Verarbeitungsstatus, besonders relevant ist StatusResult = OK/Warning/Error.
        ///   Types/Status/Error: Detaillierte Beschreibung des Fehlers im Falle von StatusResult = Warning, Error.
        ///   Types/HomeCommunityID: Die gefunde gültige HomeCommunityID des Aktenkontos
        /// </summary>
        /// <param name="ergebnis">Das Ergebnisobjekt, in welchem die Antwortdaten geschrieben werden.</param>
        /// <param name="result">das zu verarbeitende Antwortobjekt.</param>
        /// <param name="serviceversion">Die Version des virtuellen Anwenderparameters ServiceVersion.</param>
        /// <returns></returns>
        public static string ProcessGetHomeCommunityIdResponse(Ergebnis ergebnis, HttpResponseMessage result, string serviceversion)
        {

            string tcFehler = "";

            // ServiceVersion must not be null. The namespace has to match the one used for the
            // request, or the response element is not found.
            XNamespace xmlNamespace = serviceversion.StartsWith("2") ? Namespaces.PHRM20 : Namespaces.PHRM13;

            // A null response or content gives null here, and XDocument.Parse then throws.
            String content1 = result?.Content?.ReadAsStringAsync()?.GetAwaiter().GetResult();
            Logger.Write("Response GetHomeCommunityId: " + content1, LogLevel.Debug);

            XDocument responseXml = XDocument.Parse(content1);
            tcFehler = XmlHelper.ValidiereDokument(responseXml, xmlNamespace);
            XElement head = responseXml.Root.Element(Namespaces.SOAPENV + "Body");
            XElement getHomeCommunityResponse = head.Element(xmlNamespace + "GetHomeCommunityIDResponse");
            // An HTTP error status is treated as a SOAP fault. A success status with the main
            // element missing is reported through StatusError and tcFehler.
            if (result.IsSuccessStatusCode)
            {
                if (getHomeCommunityResponse != null)
                {
                    XElement element = getHomeCommunityResponse.Element(Namespaces.CONN + "Status");
                    Console.WriteLine("Wert des Elements Status: " + element.Value);
                    ergebnis.StatusResult = element.Value;

                    XElement homecommunitiyIdElement = getHomeCommunityResponse.Element(xmlNamespace + "HomeCommunityID");
                    Console.WriteLine("Wert des Elements HomeCommunityID: " + homecommunitiyIdElement.Value);
                    ergebnis.Objekt = homecommunitiyIdElement.Value;
                    // Typ holds the runtime type name of the value, here System.String.
                    ergebnis.Typ = homecommunitiyIdElement.Value.GetType().ToString();
                }
                else
                {
                    tcFehler += "In der Konnektorantwort fehlt das Hauptelement <GetHomeCommunityIDResponse />.";
                    Console.WriteLine(tcFehler);
                    ergebnis.StatusError = new Fehler() { Trace = new[] { new FehlerTrace { ErrorText = tcFehler } } };
                }
            }
            else
            {
                processSoapFault(ergebnis, head);
            }

            return tcFehler;
        }

        /// <summary>
        /// v1.3.0.3
        /// Die Operation ActivateAccount wird vom Fachmodul ePA aufgerufen, um für
        /// einen spezifischen Versicherten ein Aktenkonto aktivieren zu lassen und
        /// Einträge im Aktenkontoverzeichnis  anzulegen. Für jeden Versicherten dürfen nur ein Aktenkonto existieren.
        /// </summary>
        /// <param name="meinKontext"></param>
        /// <param name="ehcHandle"></param>
        /// <param name="HomeCommunityID"></param>
        /// <param name="KVNR"></param>
        /// <returns></returns>
        public Ergebnis AktiviereAktenkonto(KonnektorKontext meinKontext, string ehcHandle, String HomeCommunityID, string KVNR)
        {
            var result = new Ergebnis();
            string tcFehler;
            
            StringContent contentString = ErstelleRequestActivateAccount(meinKontext, ehcHandle, HomeCommunityID, KVNR, out tcFehler);
            Endpoint = meinKontext.Konnektoradresse;

            var httpResponse = this._httpClient.PostAsync(Endpoint, contentString).GetAwaiter().GetResult();

            ProcessActivateAccountResponse(result, httpResponse, meinKontext.ServiceVersion);

            return result;
        }

        public StringContent ErstelleRequestActivateAccount(KonnektorKontext meinKontext, string ehcHandle, String HomeCommunityID, string KVNR, out string tcFehler)
        {
            XNamespace xmlnamespace;
            string aktion;

            // A null or blank ServiceVersion falls back to version 1.3.
            if (!string.IsNullOrWhiteSpace(meinKontext.ServiceVersion) && meinKontext.ServiceVersion.StartsWith("2"))
            {
                xmlnamespace = Namespaces.PHRM20;
                aktion = ActivateAccountAction2;
            }
            else
            {
                xmlnamespace = Namespaces.PHRM13;
                aktion = ActivateAccountAction;
            }

            XElement requestXML = new XElement(xmlnamespace + "ActivateAccount",
                    meinKontext.ToXmlElement(),
                    new XElement(Namespaces.CONN + "EhcHandle", ehcHandle),
                    new XElement(xmlnamespace + "RecordIdentifier",
                        new XElement(Namespaces.PHR11 + "InsurantId",
                            new XAttribute("root", "1.2.276.0.76.4.8"),
                            new XAttribute("extension", KVNR)
                            ),
                        new XElement(Namespaces.PHR11 + "HomeCommunityId", HomeCommunityID)
                        )
                    );
            XDocument xmlRequest = CreateSoapRequest(requestXML, aktion, meinKontext.Konnektoradresse);
            tcFehler = XmlHelper.ValidiereDokument(xmlRequest, xmlnamespace);
            StringContent strContent = new StringContent(xmlRequest.ToString(), Encoding.UTF8, "application/soap+xml");

            return strContent;
        }

        public static string ProcessActivateAccountResponse(Ergebnis ergebnis, HttpResponseMessage result, string serviceversion)
        {


            string tcFehler = "";

            XNamespace xmlNamespace = !string.IsNullOrWhiteSpace(serviceversion) && serviceversion.StartsWith("2") ? Namespaces.PHRM20 : Namespaces.PHRM13;

            String content1 = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            Logger.Write("Response ActivateAccount: " + content1, LogLevel.Debug);

            XDocument responseXml = XDocument.Parse(content1);
            tcFehler = XmlHelper.ValidiereDokument(responseXml, xmlNamespace);
            XElement head = responseXml.Root.Element(Namespaces.SOAPENV + "Body");
            XElement activateAccountResponse = head.Element(xmlNamespace + "ActivateAccountResponse");
            if (result.IsSuccessStatusCode)
            {
                // This throws when a success status comes without an ActivateAccountResponse
                // element.
                XElement statusElement = activateAccountResponse.Element(Namespaces.CONN + "Status");
                if (statusElement != null)
                {
                    XElement resultElement = statusElement.Element(Namespaces.CONN + "Result");
                    // Only a Warning result is stored as the Result text together with its Error
                    // detail. In every other case StatusResult gets the whole text of the Status
                    // element.
                    if (resultElement != null && "Warning" == resultElement.Value)
                    {
                        ergebnis.StatusResult = resultElement.Value;

                        XElement errorElement = statusElement.Element(Namespaces.ERROR + "Error");

                        if (errorElement != null)
                        {
                            Fehler fehler = Konvertiere.XElement2Fehler(errorElement, null);
                            ergebnis.StatusError = fehler;
                        }
                    }
                    else
                    {
                        ergebnis.StatusResult = statusElement.Value;
                    }
                }
            }
            else
            {
                processSoapFault(ergebnis, head);
            }

            return tcFehler;
        }


        /// <summary>
        /// v1.3.0
        /// Erfragen der Zugriffsberechtigung für Versicherte in abgeleiteten Rollen.
        /// </summary>
        /// <param name="meinKontext"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public Ergebnis ErfrageBerechtigung(KonnektorKontext meinKontext, ContainerErfrageBerechtigung container)
        {
            Ergebnis ergebnis = new Ergebnis();

            string tcFehler;

            StringContent contentString = ErstelleRequestFacilityAuthorization(meinKontext, container, out tcFehler);
            Endpoint = meinKontext.Konnektoradresse;
            var httpResponse = this._httpClient.PostAsync(Endpoint, contentString).GetAwaiter().GetResult();


            ProcessRequestFacilityAuthorizationResponse(ergebnis, httpResponse, meinKontext.ServiceVersion);


            return ergebnis;
        }


        public StringContent ErstelleRequestFacilityAuthorization(KonnektorKontext meinKontext, ContainerErfrageBerechtigung container, out string tcFehler)
        {
            string aktion;
            XNamespace xmlnamespace;
            if (!string.IsNullOrWhiteSpace(meinKontext.ServiceVersion) && meinKontext.ServiceVersion.StartsWith("2"))
            {
                aktion = RequestFacilityAuthorizationAction2;
                xmlnamespace = Namespaces.PHRM20;
            }
            else
            {
                aktion = RequestFacilityAuthorizationAction;
                xmlnamespace = Namespaces.PHRM13;
            }
            // The container builds the full body, including the context. The version only decides
            // the action and the validation namespace.
            XElement requestXML = container.ToXmlElement(meinKontext);

            XDocument xmlRequest = CreateSoapRequest(requestXML, aktion, meinKontext.Konnektoradresse);
            tcFehler = XmlHelper.ValidiereDokument(xmlRequest, xmlnamespace);
            StringContent strContent = new StringContent(xmlRequest.ToString(), Encoding.UTF8, "application/soap+xml");

            return strContent;

        }

        public static string ProcessRequestFacilityAuthorizationResponse(Ergebnis ergebnis, HttpResponseMessage result, string serviceversion)
        {
            string tcFehler = "";

            XNamespace xmlNamespace = !string.IsNullOrWhiteSpace(serviceversion) && serviceversion.StartsWith("2") ? Namespaces.PHRM20 : Namespaces.PHRM13;

            String content1 = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            Logger.Write("Response RequestFacilityAuthorization: " + content1, LogLevel.Debug);

            XDocument responseXml = XDocument.Parse(content1);
            tcFehler = XmlHelper.ValidiereDokument(responseXml, xmlNamespace);
            XElement head = responseXml.Root.Element(Namespaces.SOAPENV + "Body");
            XElement requestFacilityAuthorizationResponse = head.Element(xmlNamespace + "RequestFacilityAuthorizationResponse");
            if (result.IsSuccessStatusCode)
            {
                XElement element = requestFacilityAuthorizationResponse.Element(Namespaces.CONN + "Status");
                Console.WriteLine("Wert des Elements Status: " + element.Value);
                ergebnis.StatusResult = element.Value;
            }
            else
            {
                processSoapFault(ergebnis, head);
            }

            return tcFehler;
        }

        private static void processSoapFault(Ergebnis ergebnis, XElement soapBody)
        {
            // Only a SOAP 1.2 Fault with a Detail/Error element sets StatusError. A fault that has
            // only a Reason is written to the console and nothing more.
            XElement fault = soapBody.Element(Namespaces.SOAPENV + "Fault");
            if (fault != null)
            {
                XElement reasonElement = fault.Element(Namespaces.SOAPENV + "Reason");
                if (reasonElement != null)
                {
                    Console.WriteLine("Soap-Fault erhalten mit Reason: " + reasonElement.Value);
                }

                XElement detailElement = fault.Element(Namespaces.SOAPENV + "Detail");
                if (detailElement != null)
                {
                    XElement errorElement = detailElement.Element(Namespaces.ERROR + "Error");
                    if (errorElement != null)
                    {
                        // The Reason element is passed along so the converter can use it with the
                        // error detail. It may be null.
                        Fehler fehler = Konvertiere.XElement2Fehler(errorElement, reasonElement);
                        ergebnis.StatusError = fehler;
                    }
                }
            }

        }

        /// <summary>
        /// Bereitet einen SOAP-Request auf, der dann im Multipart-Format verschickt wird
        /// </summary>
        /// <param name="soapRequest">Envelope</param>
        /// <param name="lstDokumente">optionale Dokumente als Anhänge</param>
        /// <param name="tcDateiname">optional zur Logausgabe</param>
        /// <returns>Byte-Array mit dem Request</returns>
        private static ByteArrayContent BaueMultipartNachricht(XDocument soapRequest, List<ContainerEpaDokument> lstDokumente, string tcDateiname = "")
        {

            // The outer entity is multipart/related with start-info naming SOAP 1.2. The charset
            // is set on both the outer entity and the root part.
            var content = new MultipartRelated();
            content.ContentType.Parameters.Add("start-info", "application/soap+xml");
            content.ContentType.Charset = "UTF-8";

            // The root part is application/xop+xml with a type parameter of application/soap+xml.
            // This is the MTOM/XOP form of a SOAP 1.2 envelope.
            var soapContent = new MimePart("application/xop+xml");
            soapContent.ContentType.Parameters.Add("type", "application/soap+xml");
            soapContent.ContentType.Charset = "UTF-8";

            // The XML declaration is put back by hand because XDocument.ToString() leaves it out.
            // If the request has no declaration, Declaration is null and this line throws.
            String xmldeclaration = soapRequest.Declaration.ToString();
            string strRequest = xmldeclaration + "\r\n" + soapRequest.ToString();

            //SOAP-Part hinzufügen
            byte[] byteArraySoap = Encoding.UTF8.GetBytes(strRequest);
            // The SOAP text is already UTF-8 bytes. Binary transfer encoding sends them unchanged,
            // so no base64 or quoted-printable step gets between the XML and the receiver.
            soapContent.Content = new MimeContent(new MemoryStream(byteArraySoap), ContentEncoding.Default);
            soapContent.ContentTransferEncoding = ContentEncoding.Binary;
            // This Content-ID is the one that the start parameter of the HTTP Content-Type points
            // to.
            soapContent.ContentId = "root@el.local";


            content.Root = soapContent;

            if (lstDokumente != null && 0 < lstDokumente.Count)
            {

                 var inttracker = 1;
                // Attachments hinzufügen
                foreach (ContainerEpaDokument doc in lstDokumente.ToList())
                {

                    var objectContent = new MimePart("application/octet-stream");
                    // ByteInhalt is wrapped without copying. A null ByteInhalt makes the
                    // MemoryStream constructor throw.
                    objectContent.Content = new MimeContent(new MemoryStream(doc.ByteInhalt), ContentEncoding.Default);
                    objectContent.ContentTransferEncoding = ContentEncoding.Binary;
                    objectContent.ContentId = "dokument" + inttracker + "@el.local";

                    content.Add(objectContent);

                    inttracker++;
                }
            }

            ByteArrayContent httpContent;
            using (var stream = new MemoryStream())
            {
                // Writing with headersOnly set to true leaves out the outer MultipartRelated
                // headers. The body then starts at the first boundary, and the outer headers are
                // rebuilt below as HTTP content headers instead.
                content.WriteTo(stream, true);
                stream.Position = 0;
                httpContent = new ByteArrayContent(stream.ToArray());
            }
            // A fresh Content-Type replaces whatever ByteArrayContent has by default. Its type,
            // start and start-info parameters tell the receiver this is an XOP package whose root
            // part is SOAP 1.2.
            var httpContentType = new MediaTypeHeaderValue("multipart/related");
            httpContentType.CharSet = "UTF-8";
            httpContent.Headers.ContentType = httpContentType;
            httpContent.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("type", "\"application/xop+xml\""));
            // The boundary is copied from the MimeKit entity after it has been written, so the
            // HTTP header uses the same separator as the serialized body. The value is quoted
            // because a boundary may contain characters that are not allowed in an unquoted header
            // parameter.
            var sBoundary = "\"" + content.Boundary + "\"";
            httpContent.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("boundary", sBoundary));
            // The start parameter must name the Content-ID given to the SOAP part above, wrapped
            // in angle brackets, so the receiver can find the root part of the multipart body. If
            // either value changes, the other must change to match.
            httpContent.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("start", "\"<root@el.local>\""));
            httpContent.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("start-info", "\"application/soap+xml\""));
            return httpContent;
        }


        public Ergebnis DokumentHerunterladen(KonnektorKontext meinKontext, ContainerEpaDokumentHerunterladen container)
        {
            var result = new Ergebnis();
            string tcFehler;

            //Dieser Request muss als multipart-Request verschickt werden, weshalb ein bytearray verwendet wird
            ByteArrayContent contentString = ErstelleRequestRetrieveDocumentSet(meinKontext, container, out tcFehler);
            
            Endpoint = meinKontext.Konnektoradresse;
            var httpResponse = this._httpClient.PostAsync(Endpoint, contentString).GetAwaiter().GetResult();

            ProcessRetrieveDocumentSetResponse(result, httpResponse);

            return result;
        }

        public ByteArrayContent ErstelleRequestRetrieveDocumentSet(KonnektorKontext meinKontext, ContainerEpaDokumentHerunterladen container, out string tcFehler)
        {
            XElement requestXML = container.ToXmlElement(meinKontext);
            // Operations on the document registry send the insurant and HomeCommunityId in a
            // separate SOAP context header built from the container. The PHRManagementService
            // calls put the context into the body instead.
            XElement header = CreateContextHeader(meinKontext, container.KVNR, container.HomeCommunityId);

            XDocument xmlRequest = CreateSoapRequest(requestXML, RetrieveDocumentSetAction, meinKontext.Konnektoradresse, header);
            tcFehler = XmlHelper.ValidiereDokument(xmlRequest, Namespaces.ihexds);
            // The retrieve request carries no attachments. It still goes out as multipart/related
            // with only the SOAP root part.
            return  BaueMultipartNachricht(xmlRequest, null, "RetrieveDocumentSet");
        }

        /// <summary>
        /// Verarbeitet die Response vom Dienst RND Document, Operation RetrieveDocumentSet nach Version 1.1.0
        /// </summary>
        /// <param name="ergebnis">das Ergebnisobjekt</param>
        /// <param name="result">Die Antwort vom Konnektor</param>
        /// <returns></returns>
        public static string ProcessRetrieveDocumentSetResponse(Ergebnis ergebnis, HttpResponseMessage result)
        {
            List<MimePart> multiparts = null;
            // The MIME parts are extracted only for an MTOM response. Null multiparts tell
            // GetSoapResponse to read the body as plain text and tell the converter that there are
            // no attachments.
            if (istMtom(result))
            {
                multiparts = ExtrahiereMimeparts(result, "RetrieveDocumentSet");
            }

            string content1 = GetSoapResponse(result, multiparts);

            Logger.Write("Response RetrieveDocumentSet: " + content1, LogLevel.Debug);

            XDocument responseXml = XDocument.Parse(content1);
            string tcFehler = XmlHelper.ValidiereDokument(responseXml, Namespaces.ihexds);
            XElement head = responseXml.Root.Element(Namespaces.SOAPENV + "Body");
            XElement retrieveDocumentResponse = head.Element(Namespaces.ihexds + "RetrieveDocumentSetResponse");
            if (result.IsSuccessStatusCode)
            {
                // The multiparts are passed along because in an MTOM answer the document bytes are
                // held in the attachment parts and not inline in the XML.
                Konvertiere.RetrieveDocumentSetResponse2Files(ergebnis, retrieveDocumentResponse, multiparts);
            }
            else
            {
                processSoapFault(ergebnis, head);
            }

            return tcFehler;
        }

        private static bool istMtom(HttpResponseMessage httpMsg)
        {
            bool mtomcompatible = false; //bool value indicating whether the response is prepared MTOM-conform

            // Returns false when the response has no Content-Type or no parameters. The caller
            // then takes the plain-text path.
            var contentHeaders = httpMsg.Content.Headers;
            if (contentHeaders != null && contentHeaders.ContentType != null && contentHeaders.ContentType.Parameters != null)
            {
                foreach (var mypair in contentHeaders.ContentType.Parameters) //type="application/xop+xml"
                {
                    Console.WriteLine("Header " + mypair.Name + ": " + mypair.Value);
                    // Detection matches only the exact quoted value "application/xop+xml" after
                    // lower-casing. An unquoted or differently spaced type parameter does not
                    // count, and the response is then read as plain SOAP text.
                    if ("type" == mypair.Name.ToLower() && "\"application/xop+xml\"" == mypair.Value.ToLower())
                    {
                        mtomcompatible = true;
                        break;
                    }
                }
            }
            return mtomcompatible;
        }


        ///<summary>
        ///Extrahiert den MTOM-Teil (die Sendedocuments)
        ///</summary>
        private static List<MimePart> ExtrahiereMimeparts(HttpResponseMessage httpMsg, string Dateiname = "")
        {

            //Parse als Stream (binary-Abstraktion) für MimeKit
            var content = httpMsg.Content;
            // The HTTP Content-Type, including its boundary, is handed to MimeKit because the body
            // bytes start straight at the first boundary and carry no MIME headers of their own.
            var httpResponseContent = MimeKit.ContentType.Parse(content.Headers.ContentType.ToString());
            byte[] byteArrayResponse = content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            var stream = new MemoryStream(byteArrayResponse);
            // The as cast gives null when the body is not multipart/related. The list below is
            // then null as well, and GetSoapResponse falls back to reading the raw body.
            var mimeMessage = MimeEntity.Load(httpResponseContent, stream) as MultipartRelated;

            // Only leaf MimeParts are kept, in document order. GetSoapResponse relies on the first
            // one being the SOAP envelope, and the converter receives the full list including the
            // attachments.
            var multiparts = mimeMessage?.OfType<MimePart>()?.ToList();

            return multiparts;
        }

        private static string GetSoapResponse(HttpResponseMessage httpMsg, List<MimePart> multiparts)
        {
            string content1 = "";
            HttpContent content = httpMsg.Content;

            if (multiparts != null && 0 < multiparts.Count)
            {
                Console.WriteLine("Parse Antwort im MTOM-Stil...");
                // The first part is taken as the SOAP envelope. This matches the usual MTOM order,
                // where the root part comes first.
                var rawmime = multiparts.First();
                using (var outstream = new MemoryStream())
                {
                    // DecodeTo undoes the part's Content-Transfer-Encoding. Reading the raw stream
                    // instead would hand base64 or quoted-printable text to XDocument.Parse.
                    rawmime.Content.DecodeTo(outstream); //extracted versions of the MIME parts (here very important)
                    // The decoded bytes are read as UTF-8 whatever charset the part declares.
                    content1 = Encoding.UTF8.GetString(outstream.ToArray());
                }
            }
            else
            {
                // When there are no multiparts, the whole HTTP body is treated as the SOAP
                // envelope.
                content1 = content.ReadAsStringAsync().GetAwaiter().GetResult();
                Console.WriteLine("Parse Antwort normal (ohne MTOM)");
            }
            return content1;
        }


        public Ergebnis DokumenteEinstellen(KonnektorKontext meinKontext, ContainerSubmissionSet container)
        {
            Console.WriteLine("PhrService.DokumenteEinstellen()");
            var result = new Ergebnis();
            string tcFehler;

            //Dieser Request muss als multipart-Request verschickt werden, weshalb ein byte-Array verwendet wird
            ByteArrayContent contentString = ErstelleRequestProvideAndRegisterDocumentSetb(meinKontext, container, out tcFehler);
            Endpoint = meinKontext.Konnektoradresse;
            var httpResponse = this._httpClient.PostAsync(Endpoint, contentString).GetAwaiter().GetResult();
            ProcessProvideAndRegisterDocumentSetbResponse(result, httpResponse);
            return result;
        }

        public ByteArrayContent ErstelleRequestProvideAndRegisterDocumentSetb(KonnektorKontext meinKontext, ContainerSubmissionSet container, out string tcFehler)
        {
            // The homeCommunityBlock is passed to CreateSoapRequest as one more SOAP header, next
            // to the context header.
            XElement HomeCommunityId = new XElement(Namespaces.xdr + "homeCommunityBlock",
                    new XElement(Namespaces.xdr + "homeCommunityId", container.HomeCommunityId)
                    );
            XElement requestXML = container.ToXmlElement(meinKontext);
            XElement header = CreateContextHeader(meinKontext, container.KVNR, container.HomeCommunityId);

            XDocument xmlRequest = CreateSoapRequest(requestXML, ProvideAndRegisterDocumentSetbAction, meinKontext.Konnektoradresse, header, HomeCommunityId);
            tcFehler = XmlHelper.ValidiereDokument(xmlRequest, Namespaces.ihexds);
            // The documents are added as attachments in the order of container.EpaDokumente. That
            // order fixes their Content-IDs, dokument1, dokument2 and so on.
            return BaueMultipartNachricht(xmlRequest, container.EpaDokumente, "ProvideAndRegisterDocumentSetb");
        }


        /// <summary>
        /// v1.1.0
        /// Verarbeitet die Response der ProvideAndRegisterDocumentSetB-Operation nach Bundle_1.1.0
        /// </summary>
        /// <param name="ergebnis">Das Ergebnisobject, in welchem die Antwortdaten geschrieben werden.</param>
        /// <param name="result">das zu verarbeitende Antwortobject.</param>
        /// <returns></returns>
        public static string ProcessProvideAndRegisterDocumentSetbResponse(Ergebnis ergebnis, HttpResponseMessage result)
        {

            List<MimePart> multiparts = null;
            

            if (istMtom(result))
            {
                multiparts = ExtrahiereMimeparts(result, "ProvideAndRegisterDocumentSetb");
            }

            string content1 = GetSoapResponse(result, multiparts);

            Logger.Write("Response ProvideAndRegisterDocumentSetB: " + content1, LogLevel.Debug);

            Console.WriteLine(content1);

            XDocument responseXml = XDocument.Parse(content1);
            // Validation uses the RegRepRs namespace because the body of this answer is a
            // RegistryResponse and not an ihexds element.
            string tcFehler = XmlHelper.ValidiereDokument(responseXml, Namespaces.RegRepRs);
            // The null-conditional chain lets a response without a Body reach the status handling
            // without throwing here.
            XElement head = responseXml?.Root?.Element(Namespaces.SOAPENV + "Body");
            XElement provideAndRegisterDocumentSetbResponse = head?.Element(Namespaces.RegRepRs + "RegistryResponse");
            if (result.IsSuccessStatusCode)
            {
                XAttribute attributStatus = provideAndRegisterDocumentSetbResponse?.Attribute("status");
                Console.WriteLine("Wert des Elements Status: " + attributStatus?.Value);
                // Any status other than the exact Success URN, including a missing attribute, is
                // handled by reading the RegistryErrorList.
                if (attributStatus != null && "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Success".Equals(attributStatus.Value))
                {
                    Console.WriteLine("Status erfolgreich: " + attributStatus.Value);
                }
                else
                {
                    processRegistryErrorList(ergebnis, provideAndRegisterDocumentSetbResponse);
                }

                // StatusResult is set in both branches and is null when the status attribute is
                // missing.
                ergebnis.StatusResult = attributStatus?.Value;
            }
            else
            {
                processSoapFault(ergebnis, head);
            }

            return tcFehler;
        }

        public Ergebnis DokumentLoeschen(KonnektorKontext meinKontext, ContainerEpaLoeschen container)
        {
            var result = new Ergebnis();
            StringContent contentString;

            XElement requestXML = container.ToXmlElement(meinKontext);
            XElement header = CreateContextHeader(meinKontext, container.KVNR, container.HomeCommunityId);
            // ServiceVersion "2…" selects DeleteDocumentSet. Any other value selects
            // RemoveDocuments. Both are sent with the same body and the same context header.
            string aktion = meinKontext.ServiceVersion.StartsWith("2") ? DeleteDocumentSet : RemoveDocumentsAction;
            contentString = new StringContent(CreateSoapRequest(requestXML, aktion, meinKontext.Konnektoradresse, header).ToString(), Encoding.UTF8, "application/soap+xml");

            Endpoint = meinKontext.Konnektoradresse;
            var httpResponse = this._httpClient.PostAsync(Endpoint, contentString).GetAwaiter().GetResult();

            //Testausgabe der Response
            String content11 = httpResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            Logger.Write("Response DeleteDocumentSet: " + content11, LogLevel.Debug);

            Console.WriteLine("----Antwort--------");
            Console.WriteLine(content11);
            XDocument responseXml = XDocument.Parse(content11);
            // A Body without a RegistryResponse gives null here. A response that has no Body at
            // all throws.
            XElement response = responseXml.Root.Element(Namespaces.SOAPENV + "Body").Element(Namespaces.RegRepRs + "RegistryResponse");
            // A non-success HTTP status is not turned into StatusError here. The caller gets an
            // Ergebnis with no status set.
            if (httpResponse.IsSuccessStatusCode)
            {
                if (response != null)
                {
                    string status = response.Attribute("status")?.Value;
                    result.StatusResult = status;
                    if ("urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Success" == status)
                    {
                        Console.WriteLine("Löschen erfolgreich!");
                    }
                }
            }


            return result;
        }

        public Ergebnis GibOrdner(KonnektorKontext kontext, ContainerEpaSuchparameter container)
        {
            return GibOrdnerInfos(false, kontext, container);
        }

        public Ergebnis GibOrdnerInhalt(KonnektorKontext kontext, ContainerEpaSuchparameter container)
        {
            return GibOrdnerInfos(true, kontext, container);
        }

        /// <summary>
        /// Setzt die Dokumentrequest zusammen für die Operation FindFolders
        /// mit Aufbereitung des Requests
        /// </summary>
        /// <param name="inhalt">Bei true wird Ordner und Inhalt geliefert, bei false nur die Ordner selbst.</param>
        /// <param name="kontext">Der Konnektorkontext</param>
        /// <param name="container">die Suchkriterien</param>
        /// <returns></returns>
        private Ergebnis GibOrdnerInfos(bool inhalt, KonnektorKontext kontext, ContainerEpaSuchparameter container)
        {
            var result = new Ergebnis();
            // The query name is written into the caller's container, so the container keeps
            // "GetFolderAndContents" or "FindFolders" after the call.
            container.QueryName = inhalt ? "GetFolderAndContents" : "FindFolders";
            // The folder status is given as a parenthesized, single-quoted value list, written out
            // literally into the stored-query parameter.
            container.FolderStatus = "('urn:oasis:names:tc:ebxml-regrep:StatusType:Approved')";


            StringContent strContent;

            XElement requestXML = container.ToXmlElement(kontext);
            XElement header = CreateContextHeader(kontext, container.KVNR, container.HomeCommunityId);
            XDocument xmlRequest = CreateSoapRequest(requestXML, RegistryStoredQueryAction, kontext.Konnektoradresse, header);
            XmlHelper.ValidiereDokument(xmlRequest, Namespaces.ihexds);
            strContent = new StringContent(xmlRequest.ToString(), Encoding.UTF8, "application/soap+xml");

            Endpoint = kontext.Konnektoradresse;
            var httpResponse = this._httpClient.PostAsync(Endpoint, strContent).GetAwaiter().GetResult();
            // The inhalt flag chooses both the stored query and how the answer is converted: a
            // folder list for FindFolders, an object list for GetFolderAndContents.
            ProcessAdhocqueryResponse(result, httpResponse, inhalt ? ResponseType.FolderContent : ResponseType.Folder);
            return result;
        }


        /// <summary>
        /// v1.1.0 getestet
        /// Operation RegistryStoredQuery (in Port XDSDocRegistrySW)
        /// Zum Suchen von Dokumenten
        /// 
        /// Für die Abbildung komplettierender XDS-Anfragetypen sind definierte Anfragetypen im Use-Case 
        /// „Registry Stored Query“ zu implementieren. Der jeweilige Anfragetyp wird spezifiziert durch das 
        /// Query-Attribut id (Instance ID des Query Objekts) im Element lcm:SubmitObjectsRequest.
        /// Es muss immer der Name „$XDSDocumentEntryPatientId“ mit der im jeweils gültigen OID-Format 
        /// vorliegenden Versicherten-ID im Query-Parameter angegeben werden.
        /// 
        /// Als letztes (fünftes) Element im Query muss der Kès mit CDATA verschlüsselt werden. kes oder kesb
        /// 
        /// Die Abbildung der codierten Anfragen auf die einzelnen Anfragetypen erfolgt in den folgenden Abschnitten. 
        /// Falls sich der VAU-Anwendungsfall ePA „Zugriff auf Aktenkonto eines Versicherten durch Arzt 
        /// im Behandlungskontext“ bereits mit der Versichertenkennung des Vertreters durchführen lässt, greifen der VAU-Anwendungsfall ePA „Zugriff 
        /// auf Aktenkonto eines Versicherten durch Vertreter“ und der folgende VAU-Anwendungsfall ePA „Vertreterlogik“ nicht.
        /// 
        /// Der Body und alle Teilelemente im Body müssen dem Namespace 
        /// urn:oasis:names:tc:ebxml-regrep:xsd:query:3.0 angehören.
        /// </summary>
        /// <param name="meinKontext"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public Ergebnis DokumentSuchen(KonnektorKontext meinKontext, ContainerEpaSuchparameter container)
        {
            var result = new Ergebnis();
            StringContent strContent;

            XElement requestXML = container.ToXmlElement(meinKontext);
            XElement header = CreateContextHeader(meinKontext, container.KVNR, container.HomeCommunityId);
            strContent = new StringContent(CreateSoapRequest(requestXML, RegistryStoredQueryAction, meinKontext.Konnektoradresse, header).ToString(), Encoding.UTF8, "application/soap+xml");


            Endpoint = meinKontext.Konnektoradresse;
            var httpResponse = this._httpClient.PostAsync(Endpoint, strContent).GetAwaiter().GetResult();

            ProcessAdhocqueryResponse(result, httpResponse, ResponseType.Documents);
            return result;
        }

        /// <summary>
        /// v1.1.0
        /// Antwort der Instanz des Services DSRG_DocumentService Operation RegistryStoredQuery
        /// 
        /// Das Fachmoldul ePA kann bei Suchmöglichkeiten auch zur bestimmen, ob alle Suchergebnisse erfasst wurden. Die Antwort zu einer Suche beinhaltet ein Attribut totalResultCount für 
        /// die Anzahl der Suchergebnisse. Falls ein Filter eine Antwort beschränkt, so beinhaltet die Antwort ein zusätzliches Element, welches die Anzahl der Suchergebnisse vor der Filterung 
        /// angibt.
        /// </summary>
        /// <param name="ergebnis"></param>
        /// <param name="result"></param>
        /// <param name="typ"></param>
        public static void ProcessAdhocqueryResponse(Ergebnis ergebnis, HttpResponseMessage result, ResponseType typ = ResponseType.Documents)
        {
            var content1 = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Logger.Write("ProcessAdhocqueryResponse: " + content1, LogLevel.Debug);
            XDocument responseXml = XDocument.Parse(content1);
            // The AdhocQueryResponse is looked up under the ns8 namespace.
            XElement head = responseXml.Root.Element(Namespaces.SOAPENV + "Body");
            XElement response = head.Element(Namespaces.ns8 + "AdhocQueryResponse");
            if (result.IsSuccessStatusCode)
            {
                if (response != null)
                {
                    XAttribute attributStatus = response.Attribute("status");
                    if (attributStatus != null && "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Success".Equals(attributStatus.Value))
                    {
                        XAttribute totalResultCount = response.Attribute("totalResultCount");
                        Console.WriteLine("Anzahl der Ergebnisse: " + totalResultCount?.Value);
                        // Folder queries are converted to a folder list. Document and
                        // folder-content queries, and any other type, are converted to a general
                        // object list.
                        switch (typ)
                        {
                            case ResponseType.Folder:
                                var lOrdner = Konvertiere.XElement2OrdnerList(response);
                                ergebnis.Objekt = lOrdner;
                                ergebnis.Typ = lOrdner.GetType().ToString();
                                break;
                            case ResponseType.Documents:
                            case ResponseType.FolderContent: // Folder inkl. Dokumenten
                            default:
                                var ldocs = Konvertiere.XElement2ObjList(response);
                                ergebnis.Objekt = ldocs;
                                ergebnis.Typ = ldocs.GetType().ToString();
                                break;
                        }
                    }
                    else
                    {
                        processRegistryErrorList(ergebnis, response);
                    }

                    // This line is reached only when response is non-null, but attributStatus can
                    // still be null here.
                    ergebnis.StatusResult = attributStatus.Value;

                }
            }
            else
            {
                processSoapFault(ergebnis, head);
            }

            return;
        }

        private static void processRegistryErrorList(Ergebnis ergebnis, XElement responseElement)
        {
            if (ergebnis != null && responseElement != null)
            {
                Console.WriteLine("Abarbeiten der RegistryErrorList, um inhaltliche Fehler herauszufinden");
                Console.WriteLine(responseElement.ToString());
                XElement errorList = responseElement.Element(Namespaces.RegRepRs + "RegistryErrorList");
                // An empty or missing RegistryErrorList leaves StatusError untouched.
                if (errorList != null && errorList.HasElements)
                {
                    var fehler = new Fehler();
                    List<FehlerTrace> traces = new List<FehlerTrace>();
                    // Every child of the list becomes one trace. Missing errorCode, codeContext or
                    // severity attributes give null fields and do not throw.
                    foreach (var error in errorList.Elements())
                    {
                        var trace = new FehlerTrace();
                        trace.Code = error.Attribute("errorCode")?.Value;
                        // codeContext holds the readable error text and is stored as ErrorText.
                        trace.ErrorText = error.Attribute("codeContext")?.Value;
                        Console.WriteLine("Fehler: " + trace.ErrorText);
                        trace.Severity = error.Attribute("severity")?.Value;
                        traces.Add(trace);
                    }

                    fehler.Trace = traces.ToArray();
                    ergebnis.StatusError = fehler;
                }
            }
        }

        /// <summary>
        /// v1.3.0
        /// Methode für den Aufruf des Dienstes PHRManagementService->GetAuthorizationList
        /// 
        /// Diese Operation wird vom Primärsystem des Versicherten nach Bedarf aufgerufen, um eine Übersicht der gewährten Zugriffs-Berechtigungen abrufen zu können.
        /// </summary>
        /// <param name="meinKontext">Der für die Anfrage zu verwendende Konnektorkontext (entspricht ContextType)</param>
        /// <returns>Ein Ergebnisobjekt mit Statuswert und dem Objekt einer evtl. vorhandenen ePAAutorisierungsliste</returns>
        public Ergebnis ErfrageZugriffsberechtigungen(KonnektorKontext meinKontext)
        {
            var result = new Ergebnis();

            // A null context passes the version check, but meinKontext.ToXmlElement() on the next
            // line then throws.
            XNamespace xmlnamespace = Namespaces.PHRM13;
            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.ServiceVersion) && meinKontext.ServiceVersion.StartsWith("2"))
            {
                xmlnamespace = Namespaces.PHRM20;
            }
            XElement requestXML = new XElement(xmlnamespace + "GetAuthorizationList", meinKontext.ToXmlElement());

            // The action goes with the body's namespace.
            string aktion = xmlnamespace == Namespaces.PHRM20 ? GetAuthorizationListAction2 : GetAuthorizationListAction;
            var strContent = new StringContent(CreateSoapRequest(requestXML, aktion, meinKontext.Konnektoradresse).ToString(), Encoding.UTF8, "application/soap+xml");

            Endpoint = meinKontext.Konnektoradresse;
            var httpResponse = this._httpClient.PostAsync(Endpoint, strContent).GetAwaiter().GetResult();
            string content1 = httpResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Logger.Write("Response GetAuthorizationList: " + content1, LogLevel.Debug);
            XDocument responseXml = XDocument.Parse(content1);
            XElement head = responseXml.Root.Element(Namespaces.SOAPENV + "Body");
            XElement getAuthorizationListResponse = head.Element(xmlnamespace + "GetAuthorizationListResponse");
            if (httpResponse.IsSuccessStatusCode)
            {
                XElement element = getAuthorizationListResponse.Element(Namespaces.CONN + "Status");
                Console.WriteLine("Wert des Elements Status: " + element.Value);
                result.StatusResult = element.Value;

                // AuthorizationList is read in the same namespace as the request. The converter
                // receives that namespace so it can read the child elements.
                List<ePaAutorisierung> authList = Konvertiere.XElement2AuthorizationList(getAuthorizationListResponse.Element(xmlnamespace + "AuthorizationList"), xmlnamespace);
                if (authList != null)
                {
                    result.Objekt = authList;
                    result.Typ = authList.GetType().ToString();
                }
            }
            else
            {
                processSoapFault(result, head);
            }


            return result;
        }


        /// <summary>
        /// v2.0.4 bei AD 2.0
        /// Methode für den Aufruf des Dienstes PHRManagementService->GetAuthorizationState
        /// 
        /// Diese Operation wird vom Primärsystem des Versicherten nach Bedarf aufgerufen, um eine Übersicht der gewährten Zugriffs-Berechtigungen abrufen zu können.
        /// </summary>
        /// <param name="meinKontext">Der für die Anfrage zu verwendende Konnektorkontext (entspricht ContextType)</param>
        /// <param name="container">Die Parameter der Anfrage</param>
        /// <returns>Ein Ergebnisobjekt mit Statuswert und dem Objekt einer evtl. vorhandenen ePAAutorisierungsliste</returns>
        public Ergebnis ErfrageAutorisierungsZustandAktenkonto(KonnektorKontext meinKontext, ContainerGetAuthorizationState container)
        {
            var result = new Ergebnis();

            //zur Validierung muss der passende Namespace verwendet werden
            XNamespace xmlnamespace = Namespaces.PHRM20;
            //der Body ist immer Version 2.0 

            XElement requestXML = container.ToXmlElement(meinKontext);

            var xmlRequest = CreateSoapRequest(requestXML, GetAuthorizationStateAction, meinKontext.Konnektoradresse);
            XmlHelper.ValidiereDokument(xmlRequest, xmlnamespace);
            var strContent = new StringContent(xmlRequest.ToString(), Encoding.UTF8, "application/soap+xml");

            Endpoint = meinKontext.Konnektoradresse;
            var httpResponse = this._httpClient.PostAsync(Endpoint, strContent).GetAwaiter().GetResult();
            string content1 = httpResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Logger.Write("ErfrageAutorisierungsZustandAktenkonto Response: " + content1, LogLevel.Debug);
            XDocument responseXml = XDocument.Parse(content1);
            XElement head = responseXml.Root.Element(Namespaces.SOAPENV + "Body");
            XElement getAuthorizationListResponse = head.Element(xmlnamespace + "GetAuthorizationStateResponse");
            if (httpResponse.IsSuccessStatusCode)
            {
                XElement element = getAuthorizationListResponse.Element(Namespaces.CONN + "Status");
                Console.WriteLine("Wert des Elements Status: " + element.Value);
                result.StatusResult = element.Value;

                // The converted state is stored as object, and Typ records its runtime type so the
                // caller can cast it.
                object authList = Konvertiere.XElement2AuthorizationState(getAuthorizationListResponse.Element(xmlnamespace + "AuthorizationStatusList"));
                if (authList != null)
                {
                    result.Objekt = authList;
                    result.Typ = authList.GetType().ToString();
                }
            }
            else
            {
                processSoapFault(result, head);
            }


            return result;
        }
    }
}
