using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Prilaria.Konnektor.Services;
using Prilaria.TI.Common;
using Prilaria.TI.Konnektor.DienstRef;
using Prilaria.TI.OPB4;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Registered for COM under the fixed Guid and ProgId, so changing either breaks existing
    /// registrations. With ClassInterfaceType.None, COM callers reach the members only through
    /// IKonnektorClient. ComSourceInterfaces publishes events through IKonnektorEvents, whose
    /// members are matched by name to this class's events such as KonnektorEreignis.
    /// </summary>
    [ComVisible(true)]

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("49A5FBCA-CA8B-49D1-9E1D-A5AEC91618C9")]
    [ProgId("Prilaria.TI.Konnektor")]
    [ComSourceInterfaces(typeof(IKonnektorEvents))]
    public class KonnektorClient : IKonnektorClient
    {
        /// <summary>
        /// Signature of the COM-facing event: one converted KonEreignis per received connector
        /// event, with no sender or EventArgs wrapper, so COM sinks get the payload directly.
        /// </summary>
        public delegate void ParamEventHandler(KonEreignis param);
        /// <summary>
        /// Backing field for ElPfad. It stays null until the setter runs, and InitLogger passes it
        /// to Logger.Init as it stands.
        /// </summary>
        private string _ElPfad;
        private string _station;

        /// <summary>
        /// Reacts only to a real change. Every new value re-initialises the logger. A non-null
        /// value also hands the path to XmlHelper, runs the environment check for it and loads
        /// value sets from a subfolder, e.g. C:\EL gives C:\EL\TI\EpaValueSets. Assigning the
        /// current value again does nothing at all.
        /// </summary>
        public string ElPfad
        {
            get
            {
                return _ElPfad;
            }
            set
            {
                if (_ElPfad != value)
                {
                    _ElPfad = value;
                    // The logger is initialised before the null check, so clearing the path with
                    // null still calls Logger.Init, this time with a null path.
                    this.InitLogger();

                    if (_ElPfad != null)
                    {
                        XmlHelper.ElPfad = _ElPfad;
                        Dateisystem.pruefeUmgebung(_ElPfad);
                        // Path.Combine adds the separators, so the base path may be given with or
                        // without a trailing backslash.
                        new ValueSetCreator().FillValueSets(System.IO.Path.Combine(_ElPfad, "TI", "EpaValueSets"));
                    }
                }
            }
        }

        /// <summary>
        /// Change-only setter like ElPfad. The station is the second argument to Logger.Init, so a
        /// new station re-initialises the logger with whatever path is set at that moment.
        /// </summary>
        public string Station
        {
            get
            {
                return _station;
            }
            set
            {
                if (_station != value)
                {
                    _station = value;
                    this.InitLogger();
                }
            }
        }

        /// <summary>
        /// Shared by both setters, so setting ElPfad and Station one after the other initialises
        /// the logger twice. After Init it logs the file version of the assembly that holds
        /// KonnektorClient, read from its location on disk, so each log shows which build is
        /// loaded.
        /// </summary>
        private void InitLogger()
        {
            Logger.Init(_ElPfad, this._station);

            var konnektorClientLocation = System.Reflection.Assembly.GetAssembly(typeof(KonnektorClient)).Location;
            var myFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(konnektorClientLocation).FileVersion;

            Logger.Write("Logger im KonnektorClient v" + myFileVersion + " erfolgreich initialisiert!", LogLevel.Debug);
        }

        public string Mandant { get; set; }
        public string Login { get; set; }

        public bool IstNebenstelle { get; set; }

        /// <summary>
        /// Raised by EvtMan_KonnektorEventOccured for each event a running listener delivers. It is
        /// null while no .NET or COM sink is attached, and in that case events are dropped.
        /// </summary>
        public event ParamEventHandler KonnektorEreignis;
        /// <summary>
        /// Running CETP listeners keyed by local port. An entry is added only after
        /// EventManager.Start returned 0 and is removed by StopEventService, so at most one
        /// listener exists per port.
        /// </summary>
        private Dictionary<int, EventManager> lstEventManager = null;
        /// <summary>
        /// One cancellation source per connector address polled by StartKeepAlivePolling. An
        /// existing key blocks a second poll of the same address, and StopKeepAlivePolling uses the
        /// key to find the token to cancel.
        /// </summary>
        Dictionary<string, System.Threading.CancellationTokenSource> dctPollingToken;
        /// <summary>
        /// Last availability seen per connector address. The polling task writes it and
        /// IstKonnektorVerfuegbar reads it. A missing key means no round has finished yet, or
        /// polling was stopped.
        /// </summary>
        Dictionary<string, bool> dctKonnektorVerfuegbar;

        /// <summary>
        /// Sets up process-wide state before any call: an environment check, a log hook for
        /// unhandled exceptions, a certificate validation callback from Krypto, and TLS 1.2 for
        /// ServicePointManager-based connections. These ServicePointManager settings apply to the
        /// whole AppDomain, so they also govern HttpWebRequest and the SOAP bindings used by every
        /// method below. The three registries start empty.
        /// </summary>
        public KonnektorClient()
        {
            Dateisystem.pruefeUmgebung("");
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // Attached with +=, so each constructed KonnektorClient adds one more registration of
            // the same Krypto method to the process-wide callback.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(Krypto.RemoteCertificateValidationCallback);
            // Plain assignment, not a bitwise OR, so TLS 1.2 is the only protocol enabled for
            // these connections.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this.dctPollingToken = new Dictionary<string, CancellationTokenSource>();
            this.dctKonnektorVerfuegbar = new Dictionary<string, bool>();
            this.lstEventManager = new Dictionary<int, EventManager>();
        }

        /// <summary>
        /// Only logs. ExceptionObject can be a non-Exception object, in which case ex is null and
        /// Logger.Write receives null. The runtime still ends the process after this handler
        /// returns.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            Logger.Write("Unbehandelte Ausnahme im KonnektorClient: ", ex, LogLevel.Fehler);
        }

        /// <summary>
        /// Copies the connector's Status into the result. StatusResult is taken whenever a status
        /// exists. StatusError is replaced only when the connector sent an Error, so a trace entry
        /// added earlier (for instance by pruefeTLS) survives a successful call. A null status
        /// leaves the result untouched.
        /// </summary>
        private void processStatus(Ergebnis resultat, Status myStat)
        {
            if (myStat != null)
            {
                resultat.StatusResult = myStat.Result.ToString();

                if (myStat.Error != null)
                {
                    resultat.StatusError = Konvertiere.Error2Fehler(myStat.Error);
                }
            }
        }

        /// <summary>
        /// Turns any exception into a Warning result. A SOAP fault is converted as a whole and
        /// replaces StatusError. An AggregateException is unwrapped and each inner exception is
        /// processed in turn. Any other exception is appended as one FehlerTrace to the existing
        /// error, keeping earlier entries. Example: a result that already holds one trace from a
        /// failed certificate load and then gets a WebException ends up with two entries.
        /// </summary>
        private void processException(Exception myEx, Ergebnis resultat, string tcMethod)
        {
            Logger.Write("Ausnahme bei " + tcMethod, myEx, LogLevel.Fehler);
            Console.WriteLine("Ausnahme {0} bei {1}!", myEx.GetType(), tcMethod);

            // Set first, so every branch below, including the early returns, reports Warning.
            resultat.StatusResult = Ergebnis.Result.Warning.ToString();

            if (myEx is System.Web.Services.Protocols.SoapException)
            {
                resultat.StatusError = Konvertiere.SoapException2Fehler(myEx as System.Web.Services.Protocols.SoapException);

                return;
            }

            if (myEx is System.Web.Services.Protocols.SoapHeaderException)
            {
                var e = myEx as System.Web.Services.Protocols.SoapHeaderException;
                Console.WriteLine("exotische SoapHeaderException: " + e.Detail?.ToString() + ", " + e.Message);
                resultat.StatusError = Konvertiere.SoapException2Fehler(myEx as System.Web.Services.Protocols.SoapException);

                return;
            }

            // An AggregateException with no inner exceptions still returns here, so the result is
            // Warning but gains no trace entry.
            if (myEx is System.AggregateException)
            {
                var e = myEx as System.AggregateException;
                Console.WriteLine("AggregateException: " + e.Message);
                if (e.InnerExceptions != null && 0 < e.InnerExceptions.Count)
                {
                    foreach (var innerEx in e.InnerExceptions)
                    {
                        // Recursion reuses the same result, so with several inner exceptions the
                        // trace entries accumulate in order, while a SOAP fault among them
                        // replaces StatusError when it is reached.
                        this.processException(innerEx, resultat, tcMethod);
                    } // foreach (var innerEx in e.InnerExceptions) {
                } // if (e.InnerExceptions != null && 0 < e.InnerExceptions.Count)
                return;
            } // if (myEx is System.AggregateException) {

            // Reuses the existing Fehler when there is one, so this exception is added to its
            // trace instead of replacing an earlier message. The timestamp is then moved to now.
            Fehler myError = new Fehler();

            if (resultat.StatusError != null)
            {
                myError = resultat.StatusError;
            }

            List<FehlerTrace> lstTrace = new List<FehlerTrace>();

            // The old trace array is copied into a list because arrays cannot grow. After
            // appending, the list is turned back into an array.
            if (myError.Trace != null && 0 < myError.Trace.Count())
            {
                lstTrace = myError.Trace.ToList();
            }

            FehlerTrace nextTrace = Konvertiere.Exception2FehlerTrace(myEx);
            lstTrace.Add(nextTrace);
            myError.Trace = lstTrace.ToArray();
            myError.Timestamp = DateTime.Now;
            resultat.StatusError = myError;

        }

        /// <summary>
        /// Same append logic as the generic branch of processException, but the trace entry comes
        /// from a plain message through Konvertiere.Meldung2FehlerTrace, and nothing is logged. It
        /// always sets Warning, even if a connector status of OK was copied into the result
        /// earlier.
        /// </summary>
        private void processFehlermeldung(string tcMeldung, Ergebnis resultat, string tcMethod)
        {
            resultat.StatusResult = Ergebnis.Result.Warning.ToString();

            Fehler myError = new Fehler();

            if (resultat.StatusError != null)
            {
                myError = resultat.StatusError;
            }

            List<FehlerTrace> lstTrace = new List<FehlerTrace>();

            if (myError.Trace != null && 0 < myError.Trace.Count())
            {
                lstTrace = myError.Trace.ToList();
            }

            FehlerTrace nextTrace = Konvertiere.Meldung2FehlerTrace(tcMeldung);
            lstTrace.Add(nextTrace);
            myError.Trace = lstTrace.ToArray();
            myError.Timestamp = DateTime.Now;
            resultat.StatusError = myError;
        }

        /// <summary>
        /// Acts only when the address begins with the lower-case prefix "https". In that case it
        /// loads the client certificate from ZertifikatsDatei with ZertifikatsKennwort and returns
        /// it for the caller to attach. A failed load adds a trace entry, but the call continues
        /// without a client certificate. The server certificate is loaded on every such call, and
        /// its return value is ignored here. Any other address returns null and touches nothing.
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 pruefeTLS(KonnektorKontext Kontext, string lcMethod, Ergebnis resultat)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = null;

            if (Kontext.Konnektoradresse.StartsWith("https"))
            {
                lcert = Krypto.LadeZertifikat(Kontext.ZertifikatsDatei, Kontext.ZertifikatsKennwort);

                if (lcert == null)
                {
                    this.processFehlermeldung("Zertifikat " + Kontext.ZertifikatsDatei + " konnte nicht geladen werden.", resultat, lcMethod);
                }

                // Runs even when the client certificate failed to load, so a single call can add
                // two trace entries, one for each file.
                this.LadeKonnektorZertifikat(Kontext, resultat);
            } // if (Kontext.Konnektoradresse.StartsWith("https")) {

            return lcert;
        }

        /// <summary>
        /// Loads the connector's server certificate from ServerZertifikatsDatei with a fixed
        /// password argument and passes it to Krypto.hinterlegeZertifikat, which decides how it is
        /// used. A failed load is recorded on the result as a trace entry. For non-https addresses
        /// it returns null without reading the file. StartEventService also calls it for TLS
        /// listeners.
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 LadeKonnektorZertifikat(KonnektorKontext Kontext, Ergebnis resultat)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 lcert;

            if (Kontext.Konnektoradresse.StartsWith("https"))
            {
                lcert = Krypto.LadeZertifikat(Kontext.ServerZertifikatsDatei, "x");

                if (lcert != null)
                {
                    Krypto.hinterlegeZertifikat(lcert);
                }
                else
                {
                    this.processFehlermeldung("Zertifikat " + Kontext.ServerZertifikatsDatei + " konnte nicht geladen werden.", resultat, "GetDienstverzeichnis");
                }
            } // if (Kontext.Konnektoradresse.StartsWith("https")) {
            else
            {
                return null;
            }

            return lcert;
        }

        /// <summary>
        /// Fetches the connector's service directory with a plain HTTP GET on Konnektoradresse, not
        /// over SOAP. It reads the body as UTF-8 XML into ConnectorServices and converts that into
        /// a DienstVerzeichnis. A null Kontext returns an empty Ergebnis with no status. The
        /// keep-alive poller calls this method on each round and treats StatusResult OK as
        /// "available".
        /// </summary>
        public Ergebnis GetDienstVerzeichnis(KonnektorKontext Kontext)
        {
            string lcMethod = "GetDienstVerzeichnis()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                string tlcResultLog = string.Empty;

                try
                {
                    System.Net.HttpWebRequest lrq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Kontext.Konnektoradresse);

                    // The request object exists already but nothing has been sent yet, so the
                    // certificate can still be attached and the server certificate is in place
                    // before GetResponse opens the connection.
                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        lrq.ClientCertificates.Add(lcert);
                    }

                    // GetResponse throws WebException for error statuses such as 404 or 500, so
                    // those go through processException. The else branch only sees statuses that
                    // do not throw, for example 204.
                    using (System.Net.HttpWebResponse lrsp = (System.Net.HttpWebResponse)lrq.GetResponse())
                    {
                        if (lrsp.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            result.StatusResult = Ergebnis.Result.OK.ToString();
                            System.IO.Stream respStr = lrsp.GetResponseStream();
                            // The XmlSerializer(Type) constructor reuses a cached generated
                            // serializer, so creating one per call does not rebuild it each time.
                            System.Xml.Serialization.XmlSerializer xsNamen = new System.Xml.Serialization.XmlSerializer(typeof(OPB4.ConnectorServices));
                            OPB4.ConnectorServices myServices =
                            (OPB4.ConnectorServices)xsNamen.Deserialize(new System.IO.StreamReader(respStr, System.Text.Encoding.UTF8));
                            DienstVerzeichnis myResult = Konvertiere.Services2DienstVerzeichnis(myServices);
                            result.Typ = myResult.GetType().ToString();
                            result.Objekt = myResult;
                        }
                        else
                        {
                            result.StatusResult = Ergebnis.Result.Warning.ToString();
                            Logger.Write("KonnektorClient.GetDienstVerzeichnis() erhält HTTP-Status " + lrsp.StatusCode.ToString(), LogLevel.Warnung);
                            tlcResultLog = "Fehler bei Serviceaufruf : " + lrsp.StatusCode;
                        }
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if( Kontext != null ) {

            return result;
        }

        /// <summary>
        /// Asks the event service for card terminals; mandantWide is sent as the request's
        /// mandantwide flag. Objekt and Typ are set only when at least one terminal comes back, so
        /// an empty list yields a status with a null Objekt.
        /// </summary>
        public Ergebnis GetKartenTerminals(KonnektorKontext Kontext, bool mandantWide = false)
        {
            string lcMethod = "GetKartenTerminals()";
            Ergebnis result = new Ergebnis();

            // Like every method with this guard, a null Kontext skips everything and returns a
            // fresh Ergebnis with no status and no error.
            if (Kontext != null)
            {
                try
                {
                    // Same order in each SOAP method: new binding, attach the pruefeTLS
                    // certificate if there is one, then set Url to Konnektoradresse. The binding
                    // is local and used for this one call only.
                    OPB4.EventServiceBinding myEvtServie = new OPB4.EventServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myEvtServie.ClientCertificates.Add(lcert);
                    }

                    myEvtServie.Url = Kontext.Konnektoradresse;

                    OPB4.GetCardTerminals GetCardTerminalsType = new OPB4.GetCardTerminals();
                    // Copies the four identifiers field by field; CreateContext produces the same
                    // ContextType and is used by the subscription and VSD calls.
                    GetCardTerminalsType.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };
                    GetCardTerminalsType.mandantwide = mandantWide;

                    OPB4.GetCardTerminalsResponse resp = myEvtServie.GetCardTerminals(GetCardTerminalsType);

                    OPB4.Status resStat = resp.Status;

                    // Copied before the terminals are read, so the connector status is kept even
                    // when the list is empty.
                    this.processStatus(result, resStat);

                    OPB4.CardTerminalInfoType[] respArr = resp.CardTerminals;

                    if (respArr != null && 0 < respArr.Count())
                    {
                        KartenTerminal[] myArrTerminals = Konvertiere.ConvertTerminals(respArr);
                        result.Typ = myArrTerminals.GetType().ToString();
                        result.Objekt = myArrTerminals;
                    } //  if( respArr != null && 0 < respArr.Count() ) {
                } //  try{
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        } // public Ergebnis GetKartenTerminals(KonnektorKontext Kontext) {

        /// <summary>
        /// Lists cards for the context, optionally narrowed to one terminal and slot. CtId and
        /// SlotId are set only when they are non-blank, so whitespace-only values behave like
        /// omitted ones. As with terminals, an empty card list leaves Objekt null.
        /// </summary>
        public Ergebnis GetKarten(KonnektorKontext Kontext, string CtId = "", string SlotId = "", bool mandantWide = false)
        {
            string lcMethod = "GetKarten()";
            // Uses null-conditional access, so this debug line also works for a null Kontext
            // before the guard below.
            Logger.Write("GetKarten(" + Kontext?.MandantId + "/" + Kontext?.WorkplaceId + ")", LogLevel.Debug);
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.EventServiceBinding myEvtServie = new OPB4.EventServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myEvtServie.ClientCertificates.Add(lcert);
                    }

                    myEvtServie.Url = Kontext.Konnektoradresse;

                    OPB4.GetCards GetCardsType = new OPB4.GetCards();
                    GetCardsType.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };
                    GetCardsType.mandantwide = mandantWide;
                    if (!string.IsNullOrWhiteSpace(CtId))
                    {
                        GetCardsType.CtId = CtId;
                    }

                    if (!string.IsNullOrWhiteSpace(SlotId))
                    {
                        GetCardsType.SlotId = SlotId;
                    }

                    OPB4.GetCardsResponse resp = myEvtServie.GetCards(GetCardsType);
                    OPB4.Status resStat = resp.Status;

                    this.processStatus(result, resStat);

                    OPB4.CardInfoType[] respArr = resp.Cards;

                    if (respArr != null && 0 < respArr.Count())
                    {
                        KartenInfo[] myArrKarten = Konvertiere.arrCardInfoType2arrKartenInfo(respArr);
                        result.Typ = myArrKarten.GetType().ToString();
                        result.Objekt = myArrKarten;
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        } // public Ergebnis GetKarten(KonnektorKontext Kontext)

        /// <summary>
        /// Sends RequestCard for a terminal slot. CtId and SlotId are always put in the request,
        /// even when blank. Card type, display message and timeout string are optional and are sent
        /// only when non-blank; the timeout is not parsed. Objekt is built only when the response
        /// names a card; otherwise only the connector status is returned.
        /// </summary>
        public Ergebnis RequestCard(KonnektorKontext Kontext, string CtId, string SlotId, string CardType = "", string DisplayMsg = "", string Timeout = "")
        {
            string lcMethod = "RequestCard()";
            Console.WriteLine("RequestCard(Kontext, CtId = {0}, SlotId = {1}, CardType = {2}, DisplayMsg = {3}, Timeout = {4})", CtId, SlotId, CardType, DisplayMsg, Timeout);
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.CardTerminalServiceBinding myEvtServie = new OPB4.CardTerminalServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myEvtServie.ClientCertificates.Add(lcert);
                    }

                    myEvtServie.Url = Kontext.Konnektoradresse;

                    OPB4.RequestCard reqCard = new OPB4.RequestCard();

                    reqCard.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };

                    OPB4.Slot mySlot = new OPB4.Slot()
                    {
                        CtId = CtId,
                        SlotId = SlotId
                    };

                    reqCard.Slot = mySlot;

                    // The switch is exact and case-sensitive: "EGK" maps, but "eGK" or any name
                    // not listed falls through to UNKNOWN. Because CardTypeSpecified is still set,
                    // UNKNOWN is then sent to the connector. A blank CardType leaves the element
                    // out.
                    if (!string.IsNullOrWhiteSpace(CardType))
                    {
                        OPB4.CardTypeType cardTyp = OPB4.CardTypeType.UNKNOWN;

                        switch (CardType)
                        {
                            case "EGK":
                                cardTyp = OPB4.CardTypeType.EGK;
                                break;
                            case "HBA":
                                cardTyp = OPB4.CardTypeType.HBA;
                                break;
                            case "HBAqSig":
                                cardTyp = OPB4.CardTypeType.HBAqSig;
                                break;
                            case "HBAx":
                                cardTyp = OPB4.CardTypeType.HBAx;
                                break;
                            case "HSMB":
                                cardTyp = OPB4.CardTypeType.HSMB;
                                break;
                            case "KVK":
                                cardTyp = OPB4.CardTypeType.KVK;
                                break;
                            case "SMB":
                                cardTyp = OPB4.CardTypeType.SMB;
                                break;
                            case "SMCB":
                                cardTyp = OPB4.CardTypeType.SMCB;
                                break;
                            case "SMCKT":
                                cardTyp = OPB4.CardTypeType.SMCKT;
                                break;
                            case "ZOD_20":
                                cardTyp = OPB4.CardTypeType.ZOD_20;
                                break;
                        } // switch (CardType) {

                        reqCard.CardType = cardTyp;
                        // XmlSerializer writes a value-type element only when its matching
                        // Specified flag is true, so without this line the chosen card type would
                        // not be sent.
                        reqCard.CardTypeSpecified = true;
                    }

                    if (!string.IsNullOrWhiteSpace(DisplayMsg))
                    {
                        reqCard.DisplayMsg = DisplayMsg;
                    }

                    if (!string.IsNullOrWhiteSpace(Timeout) )
                    {
                        reqCard.TimeOut = Timeout;
                    }

                    OPB4.RequestCardResponse resp = myEvtServie.RequestCard(reqCard);
                    OPB4.Status resStat = resp.Status;
                    this.processStatus(result, resStat);

                    if (resp.Card != null)
                    {
                        KartenRequest loRequest = Konvertiere.RequestCardResponse2KartenRequest(resp);
                        result.Typ = loRequest.GetType().ToString();
                        result.Objekt = loRequest;
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        } // public Ergebnis RequestCard(KonnektorKontext Kontext, string CtId, string SlotId, string CardType = ""

        /// <summary>
        /// Ejects a card named either by slot or by handle; both go into the same choice field
        /// Item. The slot is used only when CtId and SlotId are both non-blank. A non-blank
        /// CardHandle is assigned afterwards, so it wins when both are given. With neither, Item
        /// stays unset. Only the connector status is returned, never an Objekt.
        /// </summary>
        public Ergebnis EjectCard(KonnektorKontext Kontext, string CardHandle = "", string CtId = "", string SlotId = "", string DisplayMsg = "", string Timeout = "")
        {
            string lcMethod = "EjectCard()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.CardTerminalServiceBinding myEvtServie = new OPB4.CardTerminalServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myEvtServie.ClientCertificates.Add(lcert);
                    }

                    myEvtServie.Url = Kontext.Konnektoradresse;

                    OPB4.EjectCard reqEject = new OPB4.EjectCard();
                    reqEject.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };

                    if (!string.IsNullOrWhiteSpace(CtId) && !string.IsNullOrWhiteSpace(SlotId))
                    {
                        OPB4.Slot mySlot = new OPB4.Slot()
                        {
                            CtId = CtId,
                            SlotId = SlotId
                        };

                        reqEject.Item = mySlot;
                    } // if( !string.IsNullOrWhiteSpace(CtId) && !string.IsNullOrWhiteSpace(SlotId) ) {

                    if (!string.IsNullOrWhiteSpace(CardHandle))
                    {
                        reqEject.Item = CardHandle;
                    }

                    if (!string.IsNullOrWhiteSpace(DisplayMsg))
                    {
                        reqEject.DisplayMsg = DisplayMsg;
                    }

                    if (!string.IsNullOrWhiteSpace(Timeout))
                    {
                        reqEject.TimeOut = Timeout;
                    }

                    // The status is read straight from the response and passed to processStatus,
                    // which ignores a null status.
                    OPB4.Status resEjectStat = myEvtServie.EjectCard(reqEject).Status;
                    this.processStatus(result, resEjectStat);
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        } // public Ergebnis EjectCard(KonnektorKontext Kontext, string CardHandle)

        /// <summary>
        /// Changes the PIN of type PinTyp on the card behind CardHandle; PinTyp is passed through
        /// as given. When a response comes back, processStatus copies the status and the PIN result
        /// is converted into Objekt. Url is set before pruefeTLS here, but the order does not
        /// matter because nothing is sent until ChangePin is called.
        /// </summary>
        public Ergebnis ChangePin(KonnektorKontext Kontext, string CardHandle, string PinTyp)
        {
            string lcMethod = "ChangePin()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.CardServiceBinding myCardServie = new OPB4.CardServiceBinding();

                    myCardServie.Url = Kontext.Konnektoradresse;

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myCardServie.ClientCertificates.Add(lcert);
                    }

                    OPB4.ChangePin reqEject = new OPB4.ChangePin();
                    reqEject.CardHandle = CardHandle;
                    reqEject.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };
                    reqEject.PinTyp = PinTyp;
                    OPB4.PinResponseType pinResultStatus = myCardServie.ChangePin(reqEject);

                    if (pinResultStatus != null)
                    {
                        OPB4.Status pinStatus = pinResultStatus.Status;
                        this.processStatus(result, pinStatus);
                        result.Objekt = Konvertiere.PinResultType2PinErgebnis(pinResultStatus);
                        // Typ is taken from the converted object, so it names the converter's
                        // result type rather than the SOAP response type.
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Same flow as ChangePin for UnblockPin. SetNewPin controls both the value and whether the
        /// element is sent at all.
        /// </summary>
        public Ergebnis UnblockPin(KonnektorKontext Kontext, string CardHandle, string PinTyp, bool SetNewPin = false)
        {
            string lcMethod = "UnblockPin()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.CardServiceBinding myCardServie = new OPB4.CardServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myCardServie.ClientCertificates.Add(lcert);
                    }

                    myCardServie.Url = Kontext.Konnektoradresse;

                    OPB4.UnblockPin reqEject = new OPB4.UnblockPin();
                    reqEject.CardHandle = CardHandle;
                    reqEject.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };
                    reqEject.PinTyp = PinTyp;
                    reqEject.SetNewPin = SetNewPin;
                    // Using SetNewPin as its own Specified flag means false is never transmitted:
                    // the element is left out of the request instead of being sent as false.
                    reqEject.SetNewPinSpecified = SetNewPin;
                    OPB4.PinResponseType pinResultStatus = myCardServie.UnblockPin(reqEject);

                    if (pinResultStatus != null)
                    {
                        OPB4.Status pinStatus = pinResultStatus.Status;
                        this.processStatus(result, pinStatus);
                        result.Objekt = Konvertiere.PinResultType2PinErgebnis(pinResultStatus);
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Queries the status of a PIN with the same request shape as ChangePin, but converts the
        /// response with PinStatusResponse2PinStatus into a status object instead of a PIN result.
        /// </summary>
        public Ergebnis GetPinStatus(KonnektorKontext Kontext, string CardHandle, string PinTyp)
        {
            string lcMethod = "GetPinStatus()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.CardServiceBinding myCardServie = new OPB4.CardServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myCardServie.ClientCertificates.Add(lcert);
                    }

                    myCardServie.Url = Kontext.Konnektoradresse;

                    OPB4.GetPinStatus reqEject = new OPB4.GetPinStatus();
                    reqEject.CardHandle = CardHandle;
                    reqEject.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };
                    reqEject.PinTyp = PinTyp;
                    OPB4.GetPinStatusResponse pinResultStatus = myCardServie.GetPinStatus(reqEject);

                    if (pinResultStatus != null)
                    {
                        OPB4.Status pinOpStatus = pinResultStatus.Status;
                        this.processStatus(result, pinOpStatus);
                        result.Objekt = Konvertiere.PinStatusResponse2PinStatus(pinResultStatus);
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Asks the connector to verify a PIN of type PinTyp on the card; the status and the
        /// converted PIN result come back as in ChangePin.
        /// </summary>
        public Ergebnis VerifyPin(KonnektorKontext Kontext, string CardHandle, string PinTyp)
        {
            string lcMethod = "VerifyPin()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.CardServiceBinding myCardServie = new OPB4.CardServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myCardServie.ClientCertificates.Add(lcert);
                    }

                    myCardServie.Url = Kontext.Konnektoradresse;

                    OPB4.VerifyPin reqEject = new OPB4.VerifyPin();
                    reqEject.CardHandle = CardHandle;
                    reqEject.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };
                    reqEject.PinTyp = PinTyp;
                    OPB4.PinResponseType pinResultStatus = myCardServie.VerifyPin(reqEject);

                    if (pinResultStatus != null)
                    {
                        OPB4.Status pinOpStatus = pinResultStatus.Status;
                        this.processStatus(result, pinOpStatus);
                        result.Objekt = Konvertiere.PinResultType2PinErgebnis(pinResultStatus);
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Same request shape as the other PIN calls, but the status is copied by hand. StatusError
        /// is assigned from Error2Fehler whether or not Error is null, so any earlier StatusError,
        /// such as a pruefeTLS trace, is overwritten. processStatus would have kept it.
        /// </summary>
        public Ergebnis EnablePin(KonnektorKontext Kontext, string CardHandle, string PinTyp)
        {
            string lcMethod = "EnablePin()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.CardServiceBinding myCardServie = new OPB4.CardServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myCardServie.ClientCertificates.Add(lcert);
                    }

                    myCardServie.Url = Kontext.Konnektoradresse;

                    OPB4.EnablePin reqEject = new OPB4.EnablePin()
                    {
                        CardHandle = CardHandle,
                        Context = new OPB4.ContextType()
                        {
                            ClientSystemId = Kontext.ClientSystemId,
                            MandantId = Kontext.MandantId,
                            UserId = Kontext.UserId,
                            WorkplaceId = Kontext.WorkplaceId
                        }
                    };
                    reqEject.PinTyp = PinTyp;
                    OPB4.PinResponseType pinResultStatus = myCardServie.EnablePin(reqEject);

                    if (pinResultStatus != null)
                    {
                        OPB4.Status pinOpStatus = pinResultStatus.Status;
                        // The converted PIN result is still set when the response has no Status,
                        // so Objekt can be present while StatusResult stays unset.
                        if (pinOpStatus != null)
                        {
                            result.StatusError = Konvertiere.Error2Fehler(pinOpStatus.Error);
                            result.StatusResult = pinOpStatus.Result.ToString();
                        }
                        result.Objekt = Konvertiere.PinResultType2PinErgebnis(pinResultStatus);
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Counterpart of EnablePin for DisablePin, with the same manual status copy that always
        /// overwrites StatusError when a status exists.
        /// </summary>
        public Ergebnis DisablePin(KonnektorKontext Kontext, string CardHandle, string PinTyp)
        {
            string lcMethod = "DisablePin()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.CardServiceBinding myCardServie = new OPB4.CardServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myCardServie.ClientCertificates.Add(lcert);
                    }

                    myCardServie.Url = Kontext.Konnektoradresse;

                    OPB4.DisablePin reqEject = new OPB4.DisablePin()
                    {
                        CardHandle = CardHandle,
                        Context = new OPB4.ContextType()
                        {
                            ClientSystemId = Kontext.ClientSystemId,
                            MandantId = Kontext.MandantId,
                            UserId = Kontext.UserId,
                            WorkplaceId = Kontext.WorkplaceId
                        }
                    };
                    reqEject.PinTyp = PinTyp;
                    OPB4.PinResponseType pinResultStatus = myCardServie.DisablePin(reqEject);

                    if (pinResultStatus != null)
                    {
                        OPB4.Status pinOpStatus = pinResultStatus.Status;
                        if (pinOpStatus != null)
                        {
                            result.StatusError = Konvertiere.Error2Fehler(pinOpStatus.Error);
                            result.StatusResult = pinOpStatus.Result.ToString();
                        }
                        result.Objekt = Konvertiere.PinResultType2PinErgebnis(pinResultStatus);
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Asks the event service for resource information. Each selector (CardHandle, CtId, Iccsn,
        /// SlotId) is set only when non-blank, so with all of them blank the request carries just
        /// the context. Whenever a response arrives it is converted, whatever its status.
        /// </summary>
        public Ergebnis GetResourceInformation(KonnektorKontext Kontext, string CardHandle = "", string CtId = "", string Iccsn = "", string SlotId = "")
        {
            string lcMethod = "GetResourceInformation()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.EventServiceBinding myEvtServie = new OPB4.EventServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myEvtServie.ClientCertificates.Add(lcert);
                    }

                    myEvtServie.Url = Kontext.Konnektoradresse;



                    OPB4.GetResourceInformation reqInfo = new OPB4.GetResourceInformation();

                    if (!string.IsNullOrWhiteSpace(CardHandle))
                    {
                        reqInfo.CardHandle = CardHandle;
                    }

                    if (!string.IsNullOrWhiteSpace(CtId))
                    {
                        reqInfo.CtId = CtId;
                    }

                    reqInfo.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };

                    if (!string.IsNullOrWhiteSpace(Iccsn))
                    {
                        reqInfo.Iccsn = Iccsn;
                    }

                    if (!string.IsNullOrWhiteSpace(SlotId))
                    {
                        reqInfo.SlotId = SlotId;
                    }

                    OPB4.GetResourceInformationResponse resp = myEvtServie.GetResourceInformation(reqInfo);

                    if (resp != null)
                    {
                        OPB4.Status reqResourceStatus = resp.Status;
                        this.processStatus(result, reqResourceStatus);
                        result.Objekt = Konvertiere.ResourceInformation2RessourcenInfo(resp);
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Asks for subscriptions held by the context. mandantWide is always sent, and
        /// SubscriptionID narrows the query only when it is non-blank. The response is converted
        /// into an array of subscriptions in Objekt.
        /// </summary>
        public Ergebnis GetSubscription(KonnektorKontext Kontext, string SubscriptionID = "", bool mandantWide = false)
        {
            string lcMethod = "GetSubscription()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.EventServiceBinding myEvtServie = new OPB4.EventServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myEvtServie.ClientCertificates.Add(lcert);
                    }

                    myEvtServie.Url = Kontext.Konnektoradresse;



                    OPB4.GetSubscription reqIn = new OPB4.GetSubscription();

                    reqIn.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };

                    reqIn.mandantwide = mandantWide;

                    if (!string.IsNullOrWhiteSpace(SubscriptionID))
                    {
                        reqIn.SubscriptionID = SubscriptionID;
                    }

                    OPB4.GetSubscriptionResponse resSubscripten = myEvtServie.GetSubscription(reqIn);

                    if (resSubscripten != null)
                    {
                        OPB4.Status myStatus = resSubscripten.Status;

                        this.processStatus(result, myStatus);

                        result.Objekt = Konvertiere.SubscriptionResponse2arrSubskription(resSubscripten);
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Renews the given subscription IDs in one call. The array is passed on as it is,
        /// including null or empty, and the connector decides what to do with it. The response is
        /// converted into subscriptions in Objekt.
        /// </summary>
        public Ergebnis RenewSubscriptions(KonnektorKontext Kontext, string[] arrSubscriptionID)
        {
            string lcMethod = "RenewSubscriptions()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.EventServiceBinding myEvtServie = new OPB4.EventServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myEvtServie.ClientCertificates.Add(lcert);
                    }

                    myEvtServie.Url = Kontext.Konnektoradresse;

                    OPB4.RenewSubscriptions reqIn = new OPB4.RenewSubscriptions();

                    reqIn.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = Kontext.ClientSystemId,
                        MandantId = Kontext.MandantId,
                        UserId = Kontext.UserId,
                        WorkplaceId = Kontext.WorkplaceId
                    };

                    reqIn.SubscriptionID = arrSubscriptionID;

                    OPB4.RenewSubscriptionsResponse resSubscripten = myEvtServie.RenewSubscriptions(reqIn);

                    if (resSubscripten != null)
                    {
                        OPB4.Status myStatus = resSubscripten.Status;

                        this.processStatus(result, myStatus);

                        result.Objekt = Konvertiere.RenewResponse2arrSubskription(resSubscripten);
                        result.Typ = result.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Sends ReadVSD with EhcHandle, HpcHandle and the two flags passed through. The result is
        /// marked OK only because a VSD_Status element came back; its content is not examined here.
        /// The full response is always converted into a VsdContainer, so Objekt is set even when
        /// StatusResult stays unset.
        /// </summary>
        public Ergebnis ReadVSD(KonnektorKontext Kontext, string EhcHandle, string HpcHandle, bool OnlineCheck, bool OnlineReceipt)
        {
            string lcMethod = "ReadVSD()";
            Ergebnis result = new Ergebnis();

            if (Kontext != null)
            {
                try
                {
                    OPB4.VSDServiceBinding myVSDServie = new OPB4.VSDServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                    if (lcert != null)
                    {
                        myVSDServie.ClientCertificates.Add(lcert);
                    }

                    myVSDServie.Url = Kontext.Konnektoradresse;

                    OPB4.ReadVSD reqRVSD = new OPB4.ReadVSD();
                    // CreateContext gives the same four fields as the inline initialisers used
                    // elsewhere.
                    reqRVSD.Context = CreateContext(Kontext);

                    reqRVSD.EhcHandle = EhcHandle;
                    reqRVSD.HpcHandle = HpcHandle;
                    reqRVSD.PerformOnlineCheck = OnlineCheck;
                    reqRVSD.ReadOnlineReceipt = OnlineReceipt;

                    OPB4.ReadVSDResponse resVSD = myVSDServie.ReadVSD(reqRVSD);
                    OPB4.VSD_StatusType lVsdState = resVSD.VSD_Status;

                    if (lVsdState != null)
                    {
                        result.StatusResult = Ergebnis.Result.OK.ToString();
                    }

                    VsdContainer myVsd = Konvertiere.VsdResponse2VsdContainer(resVSD);
                    result.Typ = myVsd.GetType().ToString();
                    result.Objekt = myVsd;
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, result, lcMethod);
                }
            } // if (Kontext != null) {

            return result;
        }

        /// <summary>
        /// Uses the separate KvkService helper, which keeps its own endpoint, context and
        /// certificate collection, instead of a generated binding. The raw string reply and the
        /// result both go to the converter, which can record errors on the result. Objekt is set
        /// only when the converted string is non-blank.
        /// </summary>
        public Ergebnis ReadKVK(KonnektorKontext Kontext, string SelectedCard)
        {
            string lcMethod = "ReadKVK";
            Ergebnis result = new Ergebnis();
            KvkService myKvkService = new KvkService();
            myKvkService.Kontext = Kontext;
            myKvkService.Endpoint = Kontext.Konnektoradresse;

            try
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                if (lcert != null)
                {
                    myKvkService.myClientCertificates.Add(lcert);
                }

                string response = myKvkService.ReadKVK(SelectedCard);

                string myResult = Konvertiere.KVKResponse2KVKInfoMitFehler(result,response);

                if (!string.IsNullOrWhiteSpace(myResult))
                {
                    result.Objekt = myResult;
                    result.Typ = myResult.GetType().ToString();
                }
            }
            catch (Exception myEx)
            {
                this.processException(myEx, result, lcMethod);
            } // try {

            return result;
        }

        /// <summary>
        /// Bridges EventManager's .NET event to the COM event. Events without data, or that arrive
        /// while no sink is attached, are dropped without a log entry.
        /// </summary>
        private void EvtMan_KonnektorEventOccured(object sender, KonnektorEventArgs e)
        {
            if (e != null && e.Data != null)
            {
                KonEreignis lEreignis = e.Data;
                if (KonnektorEreignis != null)
                {
                    Logger.Write("KonEreignis aus EventManager empfangen, löse EventHandler im KonnektorClient aus, Ereignis passiert jetzt COM-Schnittstelle...", LogLevel.Info);
                    this.KonnektorEreignis(lEreignis);
                }
            }
        }


        /// <summary>
        /// Starts a local CETP listener on tcHost:tnPort and registers it under that port. Order
        /// matters: a port already in use is refused before anything is created; a TLS listener
        /// needs a loadable client certificate, which becomes the listener's certificate, and the
        /// connector's server certificate is registered too; the binding and the event handler are
        /// attached before Start; the manager is stored only when Start returns 0.
        /// </summary>
        public Ergebnis StartEventService(KonnektorKontext Kontext, string tcHost, int tnPort, bool UseTls = false)
        {

            Ergebnis result = new Ergebnis();

            if (Kontext != null && !string.IsNullOrWhiteSpace(Kontext.Konnektoradresse))
            {
                // Checked first, so a second start on the same port reports a message instead of
                // trying to bind the port again.
                if (this.lstEventManager.ContainsKey(tnPort))
                {
                    processFehlermeldung("Kann CETP-Lauscher nicht starten, da auf diesem Port bereits einer läuft.", result, "StartEventService");
                    return result;
                }
                try
                {
                    EventManager myEvtMan;

                    if (UseTls == true)
                    {
                        // Only the file path is required; the password may be blank, and a load
                        // that fails is reported by the else branch below.
                        if (string.IsNullOrWhiteSpace(Kontext.ZertifikatsDatei))
                        {
                            processFehlermeldung("Pfad bzw. Kennwort zum Zertifikatscontainer wurden nicht angegeben.", result, "StartEventService");
                            return result;
                        }

                        X509Certificate2 cert = Krypto.LadeZertifikat(Kontext.ZertifikatsDatei, Kontext.ZertifikatsKennwort);

                        if (cert != null)
                        {
                            myEvtMan = new EventManager(tcHost, tnPort, UseTls);
                            myEvtMan._zertifikat = cert;
                            // Registers the server certificate alongside; a failure there only
                            // adds a trace entry and does not stop the listener from starting.
                            this.LadeKonnektorZertifikat(Kontext, result);
                        }
                        else
                        {
                            processFehlermeldung("Port und Adresse können nicht belauscht werden.", result, "StartEventService");
                            return result;
                        }
                    }
                    else
                    {
                        myEvtMan = new EventManager(tcHost, tnPort, UseTls);
                    }

                    // This binding is kept on the manager and later reused by AbonniereEreignis,
                    // AbbestelleEreignis and stopCETPServer. Its URL is fixed here from this
                    // Kontext, and client certificates are added to it by those later calls, not
                    // now.
                    OPB4.EventServiceBinding myEvtService = new OPB4.EventServiceBinding();

                    myEvtService.Url = Kontext.Konnektoradresse;

                    myEvtMan.evtService = myEvtService;

                    //Vom EventManager lokale Verarbeitung starten
                    myEvtMan.KonnektorEventOccured += EvtMan_KonnektorEventOccured;

                    // Success is reported as 0. Any other value leaves the manager unregistered,
                    // so the port stays free for a retry, and StatusResult becomes Warning through
                    // processFehlermeldung.
                    int loErgebnis = myEvtMan.Start();

                    if (loErgebnis == 0)
                    {
                        result.StatusResult = Ergebnis.Result.OK.ToString();
                        this.lstEventManager.Add(tnPort, myEvtMan);
                        Logger.Write("CETP-Lauscher an " + tcHost + ":" + tnPort.ToString() + " gestartet. TLS " + UseTls.ToString(), LogLevel.Info);
                    }
                    else
                    {
                        processFehlermeldung("CETP-Lauscher konnte nicht gestartet werden. Probleme mit IP/Port/Zertifikatsdatei?", result, "StartEventService");
                    }

                }
                catch (Exception myEx)
                {
                    this.processException(myEx, result, "StartEventService()");
                }
            } // if (Kontext != null && !string.IsNullOrWhiteSpace(Kontext.Konnektoradresse)) {
            else
            {
                // A missing Kontext or a blank Konnektoradresse is reported as a trace entry,
                // unlike most other methods, which return an empty result in that case.
                processFehlermeldung("Konnektoradresse nicht angegeben.", result, "StartEventService");
                return result;
            }


            return result;
        }

        public Ergebnis AbonniereEreignis(KonnektorKontext Kontext, int tnPort, string tcTopic, string tcFilter = "")
        {
            string lcMethod = "AbonniereEreignis()";
            Ergebnis result = new Ergebnis();

            if (lstEventManager.ContainsKey(tnPort))
            {
                EventManager lstEvtMan;
                lstEventManager.TryGetValue(tnPort, out lstEvtMan);

                if (lstEvtMan != null && lstEvtMan.evtService != null)
                {
                    OPB4.SubscriptionType lTopic = new OPB4.SubscriptionType()
                    {
                        EventTo = "cetp://" + lstEvtMan._host + ":" + tnPort.ToString(),
                        Topic = tcTopic
                    };

                    if (!string.IsNullOrWhiteSpace(tcFilter))
                    {
                        lTopic.Filter = tcFilter;
                    }

                    try
                    {
                        System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                        if (lcert != null)
                        {
                            // Certificates go into the manager's long-lived binding, not a fresh
                            // one, so they remain attached for later calls on this port.
                            lstEvtMan.evtService.ClientCertificates.Add(lcert);
                        }

                        Subscribe mySub = new Subscribe()
                        {
                            Context = CreateContext(Kontext),
                            Subscription = lTopic
                        };

                        SubscribeResponse resSubscribe = lstEvtMan.evtService.Subscribe(mySub);

                        if (resSubscribe != null)
                        {
                            processStatus(result, resSubscribe.Status);
                            // The converted subscription, including the ID the connector assigned,
                            // is what a caller later passes to AbbestelleEreignis or
                            // RenewSubscriptions.
                            result.Objekt = Konvertiere.SubscribeResponse2Subskription(resSubscribe);
                            result.Typ = result.Objekt.GetType().ToString();
                            Logger.Write("AbonniereEreignis(KonnektorKontext, " + tcTopic + ", " + tcFilter + "), liefert " + resSubscribe.SubscriptionID, LogLevel.Info);
                        }
                    }
                    catch (Exception myEx)
                    {
                        this.processException(myEx, result, lcMethod);
                    }

                } // if (lstEvtMan != null && lstEvtMan.evtService != null) {
                else
                {
                    Console.WriteLine("Subscribe " + tcTopic + ": Server zum Empfang von Ereignissen nicht gestart. StartEventService() aufrufen.");
                    // StatusError is set directly and StatusResult is left unset, so callers see
                    // an error without the Warning result that processFehlermeldung would add.
                    result.StatusError = new Fehler()
                    {
                        Timestamp = DateTime.Now,
                        Trace =
                        new FehlerTrace[] {
                            new FehlerTrace() { ErrorText = "Ereignisdienst wurde auf diesem Computer nicht gestartet." }
                            } // Trace =
                    }; // result.StatusError = new Fehler{
                } // else (lstEvtMan != null && lstEvtMan.evtService != null) {
            } // if (lstEventManager.ContainsKey(tnPort)) {
            else
            {
                processFehlermeldung("Kein CETP-Server verfügbar an diesem Port.", result, "AbonniereEreignis");

            }
            return result;
        } // public Ergebnis AbonniereEreignis(KonnektorKontext Kontext, int tnPort, string tcTopic, string tcFilter = "") {

        /// <summary>
        /// Cancels subscriptions through the listener's binding while the listener keeps running;
        /// StopEventService ends the listener itself. A blank SubscriptionID unsubscribes by the
        /// listener's EventTo address; a non-blank one unsubscribes by that ID.
        /// </summary>
        public Ergebnis AbbestelleEreignis(KonnektorKontext Kontext, int tnPort, string SubscriptionID = "")
        {
            string lcMethod = "AbbestelleEreignis()";
            Ergebnis result = new Ergebnis();

            if (lstEventManager.ContainsKey(tnPort))
            {
                EventManager lstEvtMan;
                lstEventManager.TryGetValue(tnPort, out lstEvtMan);

                if (lstEvtMan != null && lstEvtMan.evtService != null)
                {
                    OPB4.Unsubscribe lUnSubs = new OPB4.Unsubscribe();
                    lUnSubs.Context = CreateContext(Kontext);

                    if (string.IsNullOrWhiteSpace(SubscriptionID))
                    {
                        // ItemElementName tells the serializer which choice element Item is
                        // written as, so it must be set together with Item.
                        lUnSubs.ItemElementName = OPB4.ItemChoiceType3.EventTo;
                        lUnSubs.Item = "cetp://" + lstEvtMan._host + ":" + tnPort.ToString();
                    }
                    else
                    {
                        lUnSubs.ItemElementName = OPB4.ItemChoiceType3.SubscriptionID;
                        lUnSubs.Item = SubscriptionID;
                    }

                    try
                    {
                        System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(Kontext, lcMethod, result);

                        if (lcert != null)
                        {
                            lstEvtMan.evtService.ClientCertificates.Add(lcert);
                        }

                        OPB4.UnsubscribeResponse myUnSubscribe = lstEvtMan.evtService.Unsubscribe(lUnSubs);

                        if (myUnSubscribe != null)
                        {
                            processStatus(result, myUnSubscribe.Status);
                        }
                    } // try {
                    catch (Exception myEx)
                    {
                        this.processException(myEx, result, lcMethod);
                    }

                } // if (lstEvtMan != null && lstEvtMan.evtService != null) {
                else
                {
                    Console.WriteLine("Subscribe " + SubscriptionID + ": Server zum Empfang von Ereignissen nicht gestart. StartEventService() aufrufen.");
                    result.StatusError = new Fehler()
                    {
                        Timestamp = DateTime.Now,
                        Trace =
                            new FehlerTrace[] {
                                new FehlerTrace() { ErrorText = "Ereignisdienst wurde auf diesem Computer nicht gestartet." }
                            } // Trace =
                    }; // result.StatusError = new Fehler{
                } // else (lstEvtMan != null && lstEvtMan.evtService != null) {
            } // if (lstEventManager.ContainsKey(tnPort)){
            else
            {
                processFehlermeldung("Kein CETP-Server verfügbar an diesem Port.", result, lcMethod);
            }

            return result;
        } // public Ergebnis AbbestelleEreignis(KonnektorKontext Kontext, int tnPort, string SubscriptionID = "") {

        /// <summary>
        /// Port 0 stops every listener and then clears the registry in one step, because a
        /// dictionary cannot be changed while it is being enumerated. Any other port stops just
        /// that listener and removes its entry. Connector statuses and errors from all stops
        /// accumulate in one result.
        /// </summary>
        public Ergebnis StopEventService(KonnektorKontext Kontext, int tnPort)
        {
            Ergebnis result = new Ergebnis();

            if (tnPort == 0)
            {
                foreach (KeyValuePair<int, EventManager> luService in this.lstEventManager)
                {
                    EventManager lEvtMan = luService.Value;

                    this.stopCETPServer(Kontext, result, lEvtMan);
                }
                this.lstEventManager.Clear();
            } // if( tnPort == 0) {
            else
            {
                if (lstEventManager.ContainsKey(tnPort))
                {
                    EventManager lstEvtMan;
                    lstEventManager.TryGetValue(tnPort, out lstEvtMan);
                    this.stopCETPServer(Kontext, result, lstEvtMan);
                    this.lstEventManager.Remove(tnPort);
                }
                else
                {
                    processFehlermeldung("Kein CETP-Server verfügbar an diesem Port.", result, "StopEventService");
                }
            } // else

            return result;
        }

        private void stopCETPServer(KonnektorKontext Kontext, Ergebnis ergebnis, EventManager _evtMan)
        {
            if (_evtMan != null && _evtMan.evtService != null)
            {
                try
                {
                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS( Kontext, "AbbestelleEreignis", ergebnis);

                    if (lcert != null)
                    {
                        _evtMan.evtService.ClientCertificates.Add(lcert);
                    }

                    OPB4.UnsubscribeResponse myUnSubscribe = _evtMan.evtService.Unsubscribe(
                        new OPB4.Unsubscribe()
                        {
                            Context = CreateContext(Kontext),
                            ItemElementName = OPB4.ItemChoiceType3.EventTo,
                            Item = "cetp://" + _evtMan._host + ":" + _evtMan._port.ToString()
                        }
                    ); // OPB4.UnsubscribeResponse myUnSubscribe =

                    if (myUnSubscribe != null)
                    {
                        processStatus(ergebnis, myUnSubscribe.Status);
                    }
                } // try {
                catch (Exception myEx)
                {
                    processException(myEx, ergebnis, "StopEventService()");
                }
                if (_evtMan != null)
                {
                    // Blocks until the asynchronous Stop has finished, so StopEventService returns
                    // only after the listener is down.
                    _evtMan.Stop().GetAwaiter().GetResult();
                }
            } // if (_evtMan != null && _evtMan.evtService != null) {
        }

        /// <summary>
        /// Copies the four identifiers out of Kontext; callers must pass a non-null Kontext.
        /// </summary>
        private OPB4.ContextType CreateContext(KonnektorKontext Kontext)
        {
            return new OPB4.ContextType()
            {
                MandantId = Kontext.MandantId,
                ClientSystemId = Kontext.ClientSystemId,
                UserId = Kontext.UserId,
                WorkplaceId = Kontext.WorkplaceId
            };
        }

        /// <summary>
        /// Lists the ports of registered listeners, each followed by Environment.NewLine. For
        /// example, ports 8585 and 8586 give "8585\r\n8586\r\n" on Windows. With no listener Objekt
        /// is an empty string and the result is still OK, with Typ System.String.
        /// </summary>
        public Ergebnis ScannePorts()
        {
            Ergebnis result = new Ergebnis();
            string lcPorts = string.Empty;

            foreach (KeyValuePair<int, EventManager> luService in this.lstEventManager)
            {
                lcPorts = lcPorts + luService.Key.ToString() + Environment.NewLine;
            }

            result.Objekt = lcPorts;
            result.StatusResult = Ergebnis.Result.OK.ToString();
            result.Typ = result.Objekt.GetType().ToString();
            return result;
        }

        /*
         * Solange Polling läuft, erfolgt dauerhaft ein GetDienstVerzeichnis()
         * und im Fehlerfall wird erkannt, dass Konnektor ausgefallen ist.
         * 
         * Der Aufrufer kann über IstKonnektorVerfuegbar() den zuletzt ermittelten
         * Zustand abfragen.
         */
        public Ergebnis StartKeepAlivePolling(KonnektorKontext meinKontext, int intervallMS = 3000)
        {
            // The method returns as soon as the background task is scheduled; its OK means polling
            // has started, not that the connector answered.
            Ergebnis loErgebnis = new Ergebnis();

            if (meinKontext == null || string.IsNullOrWhiteSpace(meinKontext.Konnektoradresse))
            {
                loErgebnis.StatusError = new Fehler()
                {
                    Timestamp = DateTime.Now,
                    Trace =
                    new FehlerTrace[] {
                        new FehlerTrace() { ErrorText = "KonnektorKontext oder Konnektoradresse nicht angegeben." }
                        } // Trace =
                }; // loErgebnis.StatusError = new Fehler{
                return loErgebnis;
            } // if( meinKontext == null || string.IsNullOrWhiteSpace(meinKontext.Konnektoradresse) ) {

            // The address string itself is the key, so the same connector written differently,
            // e.g. with a trailing slash, counts as a separate address and can be polled twice.
            if (dctPollingToken.ContainsKey(meinKontext.Konnektoradresse))
            {
                loErgebnis.StatusError = new Fehler()
                {
                    Timestamp = DateTime.Now,
                    Trace =
                    new FehlerTrace[] {
                        new FehlerTrace() { ErrorText = "Konnektoradresse " + meinKontext.Konnektoradresse + " wird bereits gepollt." }
                            } // Trace =
                }; // loErgebnis.StatusError = new Fehler{
                return loErgebnis;
            }


            // Recomputed on each round and then copied into dctKonnektorVerfuegbar.
            bool llKonnektorVerfuegbar = false;

            var lcPollingToken = new CancellationTokenSource();
            CancellationToken ct = lcPollingToken.Token;

            // Cancellation is checked only at the top of each round, so after StopKeepAlivePolling
            // the task can still finish the current request and its sleep: up to the request time
            // plus intervallMS, 3000 ms by default. Passing ct to Task.Run also keeps the task
            // from starting if it is cancelled before being scheduled.
            Task.Run(
            delegate
           {
               while (true)
               {
                   if (ct.IsCancellationRequested)
                   {
                       break;
                   }

                   try
                   {
                        // GetDienstVerzeichnis catches connector failures itself, so availability
                        // comes from StatusResult: OK means reachable, and anything else,
                        // including an unset status from a null context, means not reachable.
                        loErgebnis = this.GetDienstVerzeichnis(meinKontext);

                        if (Ergebnis.Result.OK.ToString() == loErgebnis.StatusResult)
                        {
                            llKonnektorVerfuegbar = true;
                        }
                        else
                        {
                            llKonnektorVerfuegbar = false;
                        }

                        // The stored flag is replaced only when its value changes; removing and
                        // re-adding keeps exactly one entry per address.
                        if (this.dctKonnektorVerfuegbar.ContainsKey(meinKontext.Konnektoradresse))
                        {
                            bool llBool;
                            this.dctKonnektorVerfuegbar.TryGetValue(meinKontext.Konnektoradresse, out llBool);

                            if (llBool != llKonnektorVerfuegbar)
                            {
                                this.dctKonnektorVerfuegbar.Remove(meinKontext.Konnektoradresse);
                                this.dctKonnektorVerfuegbar.Add(meinKontext.Konnektoradresse, llKonnektorVerfuegbar);
                            }
                        }
                        else
                        {
                            this.dctKonnektorVerfuegbar.Add(meinKontext.Konnektoradresse, llKonnektorVerfuegbar);
                        }

                        Thread.Sleep(intervallMS);
                   } // try {
                   catch (Exception myEx)
                   {
                       llKonnektorVerfuegbar = false;
                       this.processException(myEx, loErgebnis, "StartKeepAlivePolling()");
                   }
               } // while (true)
           }, // delegate {
            ct); // Task.Run(

            // Registered after scheduling the task; until StopKeepAlivePolling removes it, every
            // further start for this address is refused.
            this.dctPollingToken.Add(meinKontext.Konnektoradresse, lcPollingToken);

            loErgebnis.StatusResult = Ergebnis.Result.OK.ToString();

            return loErgebnis;
        }

        /// <summary>
        /// Returns the last value the poller stored. It returns false for a null context, a blank
        /// address, an address that was never polled, or one whose first round has not finished, so
        /// false does not tell "down" apart from "unknown".
        /// </summary>
        public bool IstKonnektorVerfuegbar(KonnektorKontext meinKontext)
        {
            bool llVerfuegbar = false;

            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.Konnektoradresse))
            {
                if (this.dctKonnektorVerfuegbar.ContainsKey(meinKontext.Konnektoradresse))
                {
                    this.dctKonnektorVerfuegbar.TryGetValue(meinKontext.Konnektoradresse, out llVerfuegbar);
                }
            }

            return llVerfuegbar;
        }

        /// <summary>
        /// Cancels the poller and drops the address from both dictionaries, so
        /// IstKonnektorVerfuegbar reports false at once and polling can be started again. A round
        /// already in progress may still finish.
        /// </summary>
        public Ergebnis StopKeepAlivePolling(KonnektorKontext meinKontext)
        {
            Ergebnis loErgebnis = new Ergebnis();

            if (meinKontext == null || string.IsNullOrWhiteSpace(meinKontext.Konnektoradresse))
            {
                loErgebnis.StatusError = new Fehler()
                {
                    Timestamp = DateTime.Now,
                    Trace =
                    new FehlerTrace[] {
                        new FehlerTrace() { ErrorText = "KonnektorKontext oder Konnektoradresse nicht angegeben." }
                        } // Trace =
                }; // loErgebnis.StatusError = new Fehler{
                return loErgebnis;
            } // if( meinKontext == null || string.IsNullOrWhiteSpace(meinKontext.Konnektoradresse) ) {

            if (!dctPollingToken.ContainsKey(meinKontext.Konnektoradresse))
            {
                loErgebnis.StatusError = new Fehler()
                {
                    Timestamp = DateTime.Now,
                    Trace =
                    new FehlerTrace[] {
                        new FehlerTrace() { ErrorText = "Konnektoradresse " + meinKontext.Konnektoradresse + " wird nicht gepollt, stoppen nicht möglich." }
                            } // Trace =
                }; // loErgebnis.StatusError = new Fehler{
                return loErgebnis;
            }

            CancellationTokenSource lcPollingToken;

            dctPollingToken.TryGetValue(meinKontext.Konnektoradresse, out lcPollingToken);

            if (lcPollingToken != null)
            {
                lcPollingToken.Cancel();

                dctPollingToken.Remove(meinKontext.Konnektoradresse);
            }

            try
            {
                // Dictionary.Remove returns false for a missing key instead of throwing; a failure
                // here is only logged as a warning and leaves StatusResult unset.
                dctKonnektorVerfuegbar.Remove(meinKontext.Konnektoradresse);
                loErgebnis.StatusResult = Ergebnis.Result.OK.ToString();
            }
            catch (Exception myEx)
            {
                Logger.Write("StopKeepAlivePolling() Remove scheitert auf Liste der Konnektorverfügbarkeiten.", myEx, LogLevel.Warnung);
            }
            return loErgebnis;
        }

        /// <summary>
        /// Reads the NFD through the NFD binding. The document bytes are decoded as ISO-8859-15
        /// text, and the verification result's high-level result, timestamp and timestamp type are
        /// copied when present. The container is returned even when both parts are missing.
        /// StatusError is overwritten from the response status.
        /// </summary>
        public Ergebnis ReadNFD(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, bool EmergencyIndicator, bool UpdateIndicator)
        {
            string lcMethod = "ReadNFD()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    NFDServiceBinding myNFDServie = new NFDServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myNFDServie.ClientCertificates.Add(lcert);
                    }

                    myNFDServie.Url = meinKontext.Konnektoradresse;

                    OPB4.ReadNFD reqNFD = new OPB4.ReadNFD();

                    reqNFD.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    reqNFD.EhcHandle = EhcHandle;
                    reqNFD.HpcHandle = HpcHandle;
                    reqNFD.EmergencyIndicator = EmergencyIndicator;
                    reqNFD.UpdateIndicator = UpdateIndicator;

                    OPB4.ReadNFDResponse readNFDResponse = myNFDServie.ReadNFD(reqNFD);

                    if (readNFDResponse != null)
                    {
                        OPB4.Status2 reqNFDStatus = readNFDResponse.Status;

                        if (reqNFDStatus != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(reqNFDStatus.Error);
                            lrErgebnis.StatusResult = reqNFDStatus.Result.ToString();
                        }

                        // Created whenever a response arrives, so callers always get a
                        // ContainerNfdResultat and check its fields for content.
                        ContainerNfdResultat myNFDResult = new ContainerNfdResultat();

                        if (readNFDResponse.NFDDocument != null)
                        {
                            // ISO-8859-15 is also used by WriteNFD, WriteDPE, ReadDPE and the AMTS
                            // writes, so text read here keeps its bytes when written back, as long
                            // as each character exists in that code page.
                            myNFDResult.NFDDokument = System.Text.Encoding.GetEncoding("ISO-8859-15").GetString(readNFDResponse.NFDDocument);
                        }

                        if (readNFDResponse.VerificationResult != null)
                        {
                            OPB4.VerificationResultType1 resultTypeVer = readNFDResponse.VerificationResult;

                            myNFDResult.VRHighLevelResult = resultTypeVer.HighLevelResult.ToString();
                            myNFDResult.VRTimestamp = resultTypeVer.Timestamp;
                            myNFDResult.VRTimestampType = resultTypeVer.TimestampType.ToString();
                        }

                        lrErgebnis.Objekt = myNFDResult;
                        lrErgebnis.Typ = lrErgebnis.Objekt.GetType().ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {


            return lrErgebnis;

        }

        /// <summary>
        /// Writes NFD bytes to the card. A non-empty signierteNFD is sent as given and NFDDocument
        /// is then ignored. Only when signierteNFD is null or empty and NFDDocument is non-empty
        /// are the ISO-8859-15 bytes of NFDDocument sent instead. With both empty, the empty or
        /// null array goes out unchanged. Only the connector status is returned.
        /// </summary>
        public Ergebnis WriteNFD(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, string NFDDocument, byte[] signierteNFD)
        {
            string lcMethod = "WriteNFD()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    NFDServiceBinding myNFDServie = new NFDServiceBinding();


                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myNFDServie.ClientCertificates.Add(lcert);
                    }

                    myNFDServie.Url = meinKontext.Konnektoradresse;

                    OPB4.ContextType lrContext = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    // 14.4.2020 - hier mus wir die übergebenen Daten aus dem NFDDocument-Parameter verwenden!
                    if ( !string.IsNullOrEmpty( NFDDocument ) )
                    {
                        if (signierteNFD == null || signierteNFD.Length == 0)
                        {
                            signierteNFD = System.Text.Encoding.GetEncoding("ISO-8859-15").GetBytes(NFDDocument);
                        }
                    }

                    OPB4.Status2 writeNFDResponse = myNFDServie.WriteNFD(lrContext, EhcHandle , HpcHandle, signierteNFD);

                    if (writeNFDResponse != null)
                    {
                        lrErgebnis.StatusError = Konvertiere.Error2Fehler(writeNFDResponse.Error);
                        lrErgebnis.StatusResult = writeNFDResponse.Result.ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {

            return lrErgebnis;
        }

        /// <summary>
        /// Calls EraseNFD with EhcHandle and HpcHandle; the returned Status2 is copied into the
        /// result and no Objekt is set.
        /// </summary>
        public Ergebnis EraseNFD(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle)
        {
            string lcMethod = "EraseNFD()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    NFDServiceBinding myNFDServie = new NFDServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myNFDServie.ClientCertificates.Add(lcert);
                    }

                    myNFDServie.Url = meinKontext.Konnektoradresse;

                    OPB4.ContextType lrContext = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    OPB4.Status2 eraseNFDResponse = myNFDServie.EraseNFD(lrContext, EhcHandle, HpcHandle);

                    if (eraseNFDResponse != null)
                    {
                        lrErgebnis.StatusError = Konvertiere.Error2Fehler(eraseNFDResponse.Error);
                        lrErgebnis.StatusResult = eraseNFDResponse.Result.ToString();
                    }

                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {

            return lrErgebnis;

        }

        /// <summary>
        /// Reads the DPE. Unlike ReadNFD, Objekt is the decoded ISO-8859-15 string itself. It is
        /// set only when DPEDocument is present, and no verification data is returned.
        /// </summary>
        public Ergebnis ReadDPE(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, bool EmergencyIndicator, bool UpdateIndicator)
        {
            string lcMethod = "ReadDPE()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    DPEServiceBinding myDPEServie = new DPEServiceBinding();


                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myDPEServie.ClientCertificates.Add(lcert);
                    }

                    myDPEServie.Url = meinKontext.Konnektoradresse;

                    OPB4.ReadDPE reqDPE = new OPB4.ReadDPE();

                    reqDPE.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    reqDPE.EhcHandle = EhcHandle;
                    reqDPE.HpcHandle = HpcHandle;
                    reqDPE.EmergencyIndicator = EmergencyIndicator;
                    reqDPE.UpdateIndicator = UpdateIndicator;

                    OPB4.ReadDPEResponse readDPEResponse = myDPEServie.ReadDPE(reqDPE);

                    if (readDPEResponse != null)
                    {
                        if (readDPEResponse.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(readDPEResponse.Status.Error);
                            lrErgebnis.StatusResult = readDPEResponse.Status.Result.ToString();
                        }

                        if (readDPEResponse.DPEDocument != null)
                        {
                            lrErgebnis.Objekt = System.Text.Encoding.GetEncoding("ISO-8859-15").GetString(readDPEResponse.DPEDocument);
                            lrErgebnis.Typ = lrErgebnis.Objekt.GetType().ToString();
                        }

                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {

            return lrErgebnis;

        }

        /// <summary>
        /// Encodes DPEDocument as ISO-8859-15 bytes and sends them. A null DPEDocument makes
        /// GetBytes throw ArgumentNullException, which processException reports as a Warning. Only
        /// the connector status is returned.
        /// </summary>
        public Ergebnis WriteDPE(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, string DPEDocument)
        {
            string lcMethod = "WriteDPE()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    DPEServiceBinding myDPEServie = new DPEServiceBinding();


                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myDPEServie.ClientCertificates.Add(lcert);
                    }

                    myDPEServie.Url = meinKontext.Konnektoradresse;

                    OPB4.ContextType lrContext = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    // 24.05.2021 - UTF-8 fehlt beim BundleObjekt im RecordIdentifier - habs auf iso-8859-15 umgestellt
                    byte[] signierteDPE = System.Text.Encoding.GetEncoding("ISO-8859-15").GetBytes(DPEDocument);

                    OPB4.Status1 writeDPEResponse = myDPEServie.WriteDPE(lrContext, EhcHandle, HpcHandle, signierteDPE);

                    if (writeDPEResponse != null)
                    {
                        lrErgebnis.StatusError = Konvertiere.Error2Fehler(writeDPEResponse.Error);
                        lrErgebnis.StatusResult = writeDPEResponse.Result.ToString();
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {

            return lrErgebnis;
        }

        /// <summary>
        /// Counterpart of EraseNFD for DPE data; the DPE binding returns a Status1, which is copied
        /// into the result the same way.
        /// </summary>
        public Ergebnis EraseDPE(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle)
        {
            string lcMethod = "EraseDPE()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    DPEServiceBinding myDPEServie = new DPEServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myDPEServie.ClientCertificates.Add(lcert);
                    }

                    myDPEServie.Url = meinKontext.Konnektoradresse;

                    OPB4.ContextType lrContext = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    OPB4.Status1 eraseNFDResponse = myDPEServie.EraseDPE(lrContext, EhcHandle, HpcHandle);

                    if (eraseNFDResponse != null)
                    {
                        lrErgebnis.StatusError = Konvertiere.Error2Fehler(eraseNFDResponse.Error);
                        lrErgebnis.StatusResult = eraseNFDResponse.Result.ToString();
                    }

                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {

            return lrErgebnis;
        }

        /// <summary>
        /// Sends ReadMP through the AMTS binding with both card handles. istVertreter selects the
        /// UsingPIN value: true gives VertreterPIN, false gives AMTSPIN. Whenever a response
        /// arrives it is converted into a ContainerReadEmp, also when its Status is missing.
        /// </summary>
        public Ergebnis ReadEMP(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, bool istVertreter)
        {
            string lcMethod = "ReadEMP()";
            Console.WriteLine("ReadEMP(Kontext, {0}, {1}, {2})", EhcHandle, HpcHandle, istVertreter);
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    OPB4.AMTSServiceBinding myDPEServie = new OPB4.AMTSServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myDPEServie.ClientCertificates.Add(lcert);
                    }

                    myDPEServie.Url = meinKontext.Konnektoradresse;

                    OPB4.ReadMP reqEmp = new OPB4.ReadMP();

                    reqEmp.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    reqEmp.EhcHandle = EhcHandle;
                    reqEmp.HpcHandle = HpcHandle;

                    if (istVertreter == true )
                    {
                        reqEmp.UsingPIN = OPB4.ReadMPUsingPIN.VertreterPIN;
                    } // if (istVertreter == true )
                    else
                    {
                        reqEmp.UsingPIN = OPB4.ReadMPUsingPIN.AMTSPIN;
                    }

                    OPB4.ReadMPResponse readEmpResponse = myDPEServie.ReadMP(reqEmp);

                    if (readEmpResponse != null)
                    {
                        if (readEmpResponse.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(readEmpResponse.Status.Error);
                            lrErgebnis.StatusResult = readEmpResponse.Status.Result.ToString();
                        }

                        if (readEmpResponse != null)
                        {
                            ContainerReadEmp lrEmpResult = Konvertiere.readMpResponse2ReadMpContainer(readEmpResponse);

                            lrErgebnis.Typ = lrEmpResult.GetType().ToString();
                            lrErgebnis.Objekt = lrEmpResult;
                        }
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {

            return lrErgebnis;
        }

        /// <summary>
        /// Sends MpData as ISO-8859-15 bytes through WriteMP, with the same UsingPIN choice as
        /// ReadEMP. Objekt is the response's EGKValid value and Typ its type name, so callers get a
        /// boxed value rather than a container.
        /// </summary>
        public Ergebnis WriteEMP(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, string MpData, bool istVertreter)
        {
            string lcMethod = "WriteEMP()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    OPB4.AMTSServiceBinding myDPEServie = new OPB4.AMTSServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myDPEServie.ClientCertificates.Add(lcert);
                    }

                    myDPEServie.Url = meinKontext.Konnektoradresse;

                    OPB4.WriteMP reqEmp = new OPB4.WriteMP();

                    reqEmp.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    reqEmp.EhcHandle = EhcHandle;
                    reqEmp.HpcHandle = HpcHandle;

                    if (istVertreter == true)
                    {
                        reqEmp.UsingPIN = OPB4.WriteMPUsingPIN.VertreterPIN;
                    } // if (istVertreter == true )
                    else
                    {
                        reqEmp.UsingPIN = OPB4.WriteMPUsingPIN.AMTSPIN;
                    }

                    // 24.05.2021 - UTF-8 fehlt beim BundleObjekt im RecordIdentifier - habs auf iso-8859-15 umgestellt
                    byte[] signierteMPData = System.Text.Encoding.GetEncoding("ISO-8859-15").GetBytes(MpData);
                    reqEmp.MPData = signierteMPData;

                    OPB4.WriteMPResponse writeEmpResponse = myDPEServie.WriteMP(reqEmp);

                    if (writeEmpResponse != null)
                    {
                        if (writeEmpResponse.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(writeEmpResponse.Status.Error);
                            lrErgebnis.StatusResult = writeEmpResponse.Status.Result.ToString();
                        }

                        lrErgebnis.Typ = writeEmpResponse.EGKValid.GetType().ToString();
                        lrErgebnis.Objekt = writeEmpResponse.EGKValid;
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {

            return lrErgebnis;
        }

        // 19.04.2022 - etsprechend des EMP auch ConsentData implementieren
        public Ergebnis ReadConsent(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle)
        {
            // Same AMTS binding and handle pair as ReadEMP, but without a PIN choice. Any response
            // is converted into a ContainerReadConsent after its status is copied.
            string lcMethod = "ReadConsent()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    OPB4.AMTSServiceBinding myAmtsServie = new OPB4.AMTSServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myAmtsServie.ClientCertificates.Add(lcert);
                    }

                    myAmtsServie.Url = meinKontext.Konnektoradresse;

                    OPB4.ReadConsent reqNfd = new OPB4.ReadConsent();

                    reqNfd.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    reqNfd.EhcHandle = EhcHandle;
                    reqNfd.HpcHandle = HpcHandle;

                    OPB4.ReadConsentResponse readNfdResponse = myAmtsServie.ReadConsent(reqNfd);

                    if (readNfdResponse != null)
                    {
                        if (readNfdResponse.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(readNfdResponse.Status.Error);
                            lrErgebnis.StatusResult = readNfdResponse.Status.Result.ToString();
                        }

                        if (readNfdResponse != null)
                        {
                            ContainerReadConsent  lrNFDResult = Konvertiere.readConsentResponse2ReadConsentContainer(readNfdResponse);

                            lrErgebnis.Typ = lrNFDResult.GetType().ToString();
                            lrErgebnis.Objekt = lrNFDResult;
                        }
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {

            return lrErgebnis;
        }

        // 19.04.2022 - etsprechend des EMP auch ConsentData implementieren
        public Ergebnis WriteConsent(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, string ConsentData)
        {
            // Needs non-blank ConsentData as well as a context. If either is missing, only a log
            // line is written and the empty Ergebnis comes back without status or error. The data
            // is sent as ISO-8859-15 bytes, and Objekt is EGKValid, as in WriteEMP.
            string lcMethod = "WriteConsent()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null && !string.IsNullOrWhiteSpace(ConsentData) )
            {
                try
                {
                    OPB4.AMTSServiceBinding myAmtsServie = new OPB4.AMTSServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myAmtsServie.ClientCertificates.Add(lcert);
                    }

                    myAmtsServie.Url = meinKontext.Konnektoradresse;

                    OPB4.WriteConsent reqConsent = new OPB4.WriteConsent();

                    reqConsent.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    reqConsent.EhcHandle = EhcHandle;
                    reqConsent.HpcHandle = HpcHandle;

                    // 24.05.2021 - UTF-8 fehlt beim BundleObjekt im RecordIdentifier - habs auf iso-8859-15 umgestellt
                    byte[] signierteEmpData = System.Text.Encoding.GetEncoding("ISO-8859-15").GetBytes(ConsentData);
                    reqConsent.ConsentData = signierteEmpData;

                    OPB4.WriteConsentResponse writeNfdResponse = myAmtsServie.WriteConsent(reqConsent);

                    if (writeNfdResponse != null)
                    {
                        if (writeNfdResponse.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(writeNfdResponse.Status.Error);
                            lrErgebnis.StatusResult = writeNfdResponse.Status.Result.ToString();
                        }

                        lrErgebnis.Typ = writeNfdResponse.EGKValid.GetType().ToString();
                        lrErgebnis.Objekt = writeNfdResponse.EGKValid;
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else

            return lrErgebnis;
        }

        // 04.05.2022 - etsprechend des EMP auch ConsentData implementieren
        public Ergebnis DeleteConsent(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle)
        {
            // Deletes consent data for the two handles. It returns the connector status and
            // EGKValid like WriteConsent, and only logs when the context is missing.
            string lcMethod = "DeleteConsent()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    OPB4.AMTSServiceBinding myAmtsServie = new OPB4.AMTSServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myAmtsServie.ClientCertificates.Add(lcert);
                    }

                    myAmtsServie.Url = meinKontext.Konnektoradresse;

                    OPB4.DeleteConsent reqClear = new OPB4.DeleteConsent();

                    reqClear.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    reqClear.EhcHandle = EhcHandle;
                    reqClear.HpcHandle = HpcHandle;

                    OPB4.DeleteConsentResponse delNfdResponse = myAmtsServie.DeleteConsent(reqClear);

                    if (delNfdResponse != null)
                    {
                        if (delNfdResponse.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(delNfdResponse.Status.Error);
                            lrErgebnis.StatusResult = delNfdResponse.Status.Result.ToString();
                        }

                        if (delNfdResponse != null)
                        {
                            lrErgebnis.Typ = delNfdResponse.EGKValid.GetType().ToString();
                            lrErgebnis.Objekt = delNfdResponse.EGKValid;
                        }
                    }
                } // try {
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            } // if (Kontext != null) {
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else

            return lrErgebnis;
        }


        /***
         * SignatureService ab DA 4.3.1 ++
         * REMARK: Version-Dependency, d.h. Quellcode-Versionen nebenBei gehalten
         ***/
        public Ergebnis SignDocument(KonnektorKontext meinKontext, string CardHandle, ContainerSignRequest SignRequest, string JobNumber = "", string signaturAlgo = "")
        {
            // Builds two parallel requests, one for each signature-service binding, and sends only
            // one of them. A ServiceVersion starting with "7.4" (e.g. "7.4.1") uses the ...1
            // types; any other value (e.g. "7.5.0") uses the default types and is logged as v7.5.
            // Without a context or a ServiceVersion the method only logs and returns an empty
            // result.
            string lcMethod = "SignDocument()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.ServiceVersion))
            {
                try
                {
                    string tlcVersionSignaturservice = meinKontext.ServiceVersion;

                    SignatureServiceBinding mySigServ = new SignatureServiceBinding();
                    SignatureServiceBinding1 mySigServ1 = new SignatureServiceBinding1();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        mySigServ.ClientCertificates.Add(lcert);
                        mySigServ1.ClientCertificates.Add(lcert);
                    }

                    mySigServ.Url = meinKontext.Konnektoradresse;
                    mySigServ1.Url = meinKontext.Konnektoradresse;

                    OPB4.SignDocument reqSig = new OPB4.SignDocument()
                    {
                        Context = new OPB4.ContextType()
                        {
                            ClientSystemId = meinKontext.ClientSystemId,
                            MandantId = meinKontext.MandantId,
                            UserId = meinKontext.UserId,
                            WorkplaceId = meinKontext.WorkplaceId
                        },
                        CardHandle = CardHandle
                    };

                    OPB4.SignDocument1 reqSig1 = new OPB4.SignDocument1()
                    {
                        Context = new OPB4.ContextType()
                        {
                            ClientSystemId = meinKontext.ClientSystemId,
                            MandantId = meinKontext.MandantId,
                            UserId = meinKontext.UserId,
                            WorkplaceId = meinKontext.WorkplaceId
                        },
                        CardHandle = CardHandle
                    };

                    if (!string.IsNullOrWhiteSpace(JobNumber))
                    {
                        reqSig.JobNumber = JobNumber;
                        reqSig1.JobNumber = JobNumber;
                    }

                    // Both conversions run even though only one request is sent, so a failure
                    // converting either variant ends the call through processException.
                    OPB4.SignRequest[] arrSignRequest = Konvertiere.ContainerSignRequest2arrSignRequest(SignRequest);
                    OPB4.SignRequest1[] arrSignRequest1 = Konvertiere.ContainerSignRequest2arrSignRequest1(SignRequest);

                    reqSig.SignRequest = arrSignRequest;
                    reqSig1.SignRequest = arrSignRequest1;

                    //Tl-Elemente bleiben in der Response leer
                    reqSig.TvMode = OPB4.TvMode.NONE;
                    reqSig1.TvMode = OPB4.TvMode1.NONE;

                    //Angegebene mathematisch auszuführende Algorithmen
                    if (!String.IsNullOrEmpty(signaturAlgo))
                    {
                        // signaturAlgo must match an enum member name exactly, since this TryParse
                        // overload is case-sensitive. Each variant parses on its own; a name that
                        // does not parse leaves Crypt unspecified, so that element is left out of
                        // the request.
                        OPB4.SignDocumentCrypt lSignDocCrypt;
                        if (Enum.TryParse<OPB4.SignDocumentCrypt>(signaturAlgo, out lSignDocCrypt))
                        {
                            reqSig.Crypt = lSignDocCrypt;
                            reqSig.CryptSpecified = true;
                        }
                        OPB4.SignDocumentCrypt1 lSignDocCrypt1;
                        if (Enum.TryParse<OPB4.SignDocumentCrypt1>(signaturAlgo, out lSignDocCrypt1))
                        {
                            reqSig1.Crypt = lSignDocCrypt1;
                            reqSig1.CryptSpecified = true;
                        }
                    }

                    if (tlcVersionSignaturservice.StartsWith("7.4"))
                    {
                        Logger.Write(lcMethod + " nutzt SignatureServiceBinding v7.4 aufgrund Angabe im Kontext.", LogLevel.Info);

                        OPB4.SignResponse1[] respSig = mySigServ1.SignDocument(reqSig1);

                        // With several responses, StatusError and StatusResult end up from the
                        // last response that has a Status, overwriting earlier ones. Each response
                        // is also handed to XmlHelper.SchreibeXmlResponseInDatei before all of
                        // them are converted together.
                        if (respSig != null && 0 < respSig.Count())
                        {
                            foreach (OPB4.SignResponse1 lrSigResp in respSig)
                            {
                                if (lrSigResp.Status != null)
                                {
                                    lrErgebnis.StatusError = Konvertiere.Error2Fehler(lrSigResp.Status.Error);
                                    lrErgebnis.StatusResult = lrSigResp.Status.Result.ToString();
                                }

                                // 23.02.2022 - Fehler A_18701: Der gesendete TI-Nachrichten-Body ist leer bzw. wurde nicht gefüllt.
                                XmlHelper.SchreibeXmlResponseInDatei(lrSigResp);
                            } // foreach ( OPB4.SignResponse1 lrSigResp in respSig){

                            ContainerSignResultat lrSignResult = Konvertiere.SignResponse2SignResult1(respSig);
                            lrErgebnis.Typ = lrSignResult.GetType().ToString();
                            lrErgebnis.Objekt = lrSignResult;
                        } // if (respSig != null && 0 < respSig.Count()) {
                    } // if (meinKontext.ServiceVersion.StartsWith("7.4")){
                    else
                    {
                        Logger.Write(lcMethod + " nutzt SignatureServiceBinding v7.5 aufgrund Angabe im Kontext.", LogLevel.Info);

                        OPB4.SignResponse[] respSig = mySigServ.SignDocument(reqSig);

                        if (respSig != null && 0 < respSig.Count())
                        {
                            foreach (OPB4.SignResponse lrSigResp in respSig)
                            {
                                if (lrSigResp.Status != null)
                                {
                                    lrErgebnis.StatusError = Konvertiere.Error2Fehler(lrSigResp.Status.Error);
                                    lrErgebnis.StatusResult = lrSigResp.Status.Result.ToString();
                                }

                                // 23.02.2022 - Fehler A_18701: Der gesendete TI-Nachrichten-Body ist leer bzw. wurde nicht gefüllt.
                                XmlHelper.SchreibeXmlResponseInDatei(lrSigResp);
                            } // foreach ( OPB4.SignResponse lrSigResp in respSig ) {

                            ContainerSignResultat lrSignResult = Konvertiere.SignResponse2SignResult(respSig);
                            lrErgebnis.Typ = lrSignResult.GetType().ToString();
                            lrErgebnis.Objekt = lrSignResult;
                        } // if (respSig != null && 0 < respSig.Count()) {
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter inkl. Serviceversion unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /// <summary>
        /// Signs through the connector and writes the signed document to the card in one call,
        /// using schreibeNfd against nfdUrl rather than Konnektoradresse. The card is written only
        /// if no response reported a non-OK status and at least one returned DocumentWithSignature.
        /// Afterwards StatusResult and StatusError reflect WriteNFD, not the signature. Binding
        /// choice follows SignDocument; no Crypt algorithm can be given.
        /// </summary>
        public Ergebnis SignAndWriteNFD(KonnektorKontext meinKontext, string EhcHandle, string CardHandle, ContainerSignRequest SignRequest, string nfdUrl, string JobNumber = "")
        {
            string lcMethod = "SignAndWriteNFD()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.ServiceVersion))
            {
                try
                {
                    string tlcVersionSignaturservice = meinKontext.ServiceVersion;

                    SignatureServiceBinding mySigServ = new SignatureServiceBinding();
                    SignatureServiceBinding1 mySigServ1 = new SignatureServiceBinding1();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        mySigServ.ClientCertificates.Add(lcert);
                        mySigServ1.ClientCertificates.Add(lcert);
                    }

                    mySigServ.Url = meinKontext.Konnektoradresse;
                    mySigServ1.Url = meinKontext.Konnektoradresse;

                    OPB4.SignDocument reqSig = new OPB4.SignDocument()
                    {
                        Context = new OPB4.ContextType()
                        {
                            ClientSystemId = meinKontext.ClientSystemId,
                            MandantId = meinKontext.MandantId,
                            UserId = meinKontext.UserId,
                            WorkplaceId = meinKontext.WorkplaceId
                        },
                        CardHandle = CardHandle
                    };

                    OPB4.SignDocument1 reqSig1 = new OPB4.SignDocument1()
                    {
                        Context = new OPB4.ContextType()
                        {
                            ClientSystemId = meinKontext.ClientSystemId,
                            MandantId = meinKontext.MandantId,
                            UserId = meinKontext.UserId,
                            WorkplaceId = meinKontext.WorkplaceId
                        },
                        CardHandle = CardHandle
                    };

                    if (!string.IsNullOrWhiteSpace(JobNumber))
                    {
                        reqSig.JobNumber = JobNumber;
                        reqSig1.JobNumber = JobNumber;
                    }

                    OPB4.SignRequest[] arrSignRequest = Konvertiere.ContainerSignRequest2arrSignRequest(SignRequest);
                    OPB4.SignRequest1[] arrSignRequest1 = Konvertiere.ContainerSignRequest2arrSignRequest1(SignRequest);

                    reqSig.SignRequest = arrSignRequest;
                    reqSig1.SignRequest = arrSignRequest1;

                    //Tl-Elemente bleiben in der Response leer
                    reqSig.TvMode = OPB4.TvMode.NONE;
                    reqSig1.TvMode = OPB4.TvMode1.NONE;

                    if (tlcVersionSignaturservice.StartsWith("7.4"))
                    {
                        Logger.Write(lcMethod + " nutzt SignatureServiceBinding v7.4 aufgrund Angabe im Kontext.", LogLevel.Info);

                        OPB4.SignResponse1[] respSig = mySigServ1.SignDocument(reqSig1);

                        if (respSig != null && 0 < respSig.Count())
                        {
                            // Starts out empty; the card is written only when a signed document
                            // was returned and no response reported an error.
                            byte[] arrBytes = new byte[0];
                            bool llSignFehler = false;

                            foreach (OPB4.SignResponse1 lrSigResp in respSig)
                            {
                                if (lrSigResp.Status != null)
                                {
                                    lrErgebnis.StatusError = Konvertiere.Error2Fehler(lrSigResp.Status.Error);
                                    lrErgebnis.StatusResult = lrSigResp.Status.Result.ToString();
                                    // Once a response is not OK the flag stays set, even if a
                                    // later one is OK, while StatusResult shows the last response.
                                    // Example: first OK, second Warning: flag true, nothing
                                    // written, result Warning.
                                    if (lrErgebnis.StatusResult != Ergebnis.Result.OK.ToString()) llSignFehler = true;
                                }
                                // SignatureObject ist hier bei ALl-inclusive nicht relevant
                                object lcSignatureObject = lrSigResp.SignatureObject?.Item;

                                if ((lrSigResp.OptionalOutputs != null) && (lrSigResp.OptionalOutputs.DocumentWithSignature != null) && (lrSigResp.OptionalOutputs.DocumentWithSignature.Item != null))
                                {
                                    // The choice item is cast to byte[]. When several responses
                                    // carry a signed document, the last one wins.
                                    arrBytes = (byte[])lrSigResp.OptionalOutputs.DocumentWithSignature.Item;
                                }
                            } // foreach ( OPB4.SignResponse1 lrSigResp in respSig){

                            if (!llSignFehler && 0 < arrBytes.Length)
                            {
                                schreibeNfd(meinKontext, EhcHandle, CardHandle, nfdUrl, lrErgebnis, lcert, arrBytes);
                            }
                            else if (!llSignFehler)
                            {
                                // Reached only when every status was OK but no signed document
                                // came back. Failed signatures already carry their own error, so
                                // no message is added for them.
                                this.processFehlermeldung("Signatur lieferte kein signiertes Dokument, NFD wurde nicht geschrieben.", lrErgebnis, lcMethod);
                            }
                        } // if (respSig != null && 0 < respSig.Count()) {
                    } // if (meinKontext.ServiceVersion.StartsWith("7.4")){
                    else 
                    {
                        Logger.Write(lcMethod + " nutzt SignatureServiceBinding v7.5 aufgrund Angabe im Kontext.", LogLevel.Info);

                        OPB4.SignResponse[] respSig = mySigServ.SignDocument(reqSig);

                        if (respSig != null && 0 < respSig.Count())
                        {
                            byte[] arrBytes = new byte[0];
                            bool llSignFehler = false;

                            foreach (OPB4.SignResponse lrSigResp in respSig)
                            {
                                if (lrSigResp.Status != null)
                                {
                                    lrErgebnis.StatusError = Konvertiere.Error2Fehler(lrSigResp.Status.Error);
                                    lrErgebnis.StatusResult = lrSigResp.Status.Result.ToString();
                                    if (lrErgebnis.StatusResult != Ergebnis.Result.OK.ToString()) llSignFehler = true;
                                }
                                // SignatureObject ist hier bei ALl-inclusive nicht relevant
                                object lcSignatureObject = lrSigResp.SignatureObject?.Item;

                                if ( (lrSigResp.OptionalOutputs != null) && (lrSigResp.OptionalOutputs.DocumentWithSignature != null) && (lrSigResp.OptionalOutputs.DocumentWithSignature.Item != null ) )
                                {
                                    arrBytes = (byte[])lrSigResp.OptionalOutputs.DocumentWithSignature.Item;
                                }
                            } // foreach ( OPB4.SignResponse lrSigResp in respSig ) {

                            if (!llSignFehler && 0 < arrBytes.Length)
                            {
                                schreibeNfd(meinKontext, EhcHandle, CardHandle, nfdUrl, lrErgebnis, lcert, arrBytes);
                            }
                            else if (!llSignFehler)
                            {
                                this.processFehlermeldung("Signatur lieferte kein signiertes Dokument, NFD wurde nicht geschrieben.", lrErgebnis, lcMethod);
                            }
                        } // if (respSig != null && 0 < respSig.Count()) {
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter inkl. Serviceversion unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /// <summary>
        /// Static, so it shares no instance state. It builds its own NFD binding at nfdUrl, reuses
        /// the client certificate pruefeTLS already loaded for the signing call instead of loading
        /// it again, and overwrites StatusError and StatusResult of the passed result with the
        /// WriteNFD status.
        /// </summary>
        private static void schreibeNfd(KonnektorKontext meinKontext, string EhcHandle, string CardHandle, string nfdUrl, Ergebnis ergebnis, System.Security.Cryptography.X509Certificates.X509Certificate2 cert, byte[] arrBytes)
        {
            OPB4.NFDServiceBinding myNFDServie = new OPB4.NFDServiceBinding();

            if (cert != null)
            {
                myNFDServie.ClientCertificates.Add(cert);
            }

            myNFDServie.Url = nfdUrl;

            OPB4.ContextType lrContext = new OPB4.ContextType()
            {
                ClientSystemId = meinKontext.ClientSystemId,
                MandantId = meinKontext.MandantId,
                UserId = meinKontext.UserId,
                WorkplaceId = meinKontext.WorkplaceId
            };

            OPB4.Status2 writeNFDResponse = myNFDServie.WriteNFD(lrContext, EhcHandle, CardHandle, arrBytes);

            if (writeNFDResponse != null)
            {
                ergebnis.StatusError = Konvertiere.Error2Fehler(writeNFDResponse.Error);
                ergebnis.StatusResult = writeNFDResponse.Result.ToString();
            }
        }

        /// <summary>
        /// Gets a job number from the binding chosen by ServiceVersion, as in SignDocument. The
        /// result is OK only when a non-blank number comes back; otherwise StatusResult stays unset
        /// and no error is recorded. The number can be passed to SignDocument or SignAndWriteNFD as
        /// JobNumber.
        /// </summary>
        public Ergebnis GetJobNumber(KonnektorKontext meinKontext)
        {
            string lcMethod = "GetJobNumber()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.ServiceVersion))
            {
                try
                {
                    string tlcVersionSignaturservice = meinKontext.ServiceVersion;

                    SignatureServiceBinding mySigServ = new SignatureServiceBinding();
                    SignatureServiceBinding1 mySigServ1 = new SignatureServiceBinding1();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        mySigServ.ClientCertificates.Add(lcert);
                        mySigServ1.ClientCertificates.Add(lcert);
                    }

                    mySigServ.Url = meinKontext.Konnektoradresse;
                    mySigServ1.Url = meinKontext.Konnektoradresse;

                    OPB4.GetJobNumber reqSig = new OPB4.GetJobNumber();
                    OPB4.GetJobNumber1 reqSig1 = new OPB4.GetJobNumber1();

                    reqSig.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    reqSig1.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    if (tlcVersionSignaturservice.StartsWith("7.4"))
                    {
                        Logger.Write(lcMethod + " nutzt SignatureServiceBinding v7.4 aufgrund Angabe im Kontext.", LogLevel.Info);

                        OPB4.GetJobNumberResponse1 respSig = mySigServ1.GetJobNumber(reqSig1);

                        if (respSig != null && !string.IsNullOrWhiteSpace(respSig.JobNumber))
                        {
                            lrErgebnis.StatusResult = Ergebnis.Result.OK.ToString();
                            lrErgebnis.Typ = respSig.JobNumber.GetType().ToString();
                            lrErgebnis.Objekt = respSig.JobNumber;
                        }
                    } // if (meinKontext.ServiceVersion.StartsWith("7.4")){
                    else 
                    {
                        Logger.Write(lcMethod + " nutzt SignatureServiceBinding v7.5 aufgrund Angabe im Kontext.", LogLevel.Info);

                        OPB4.GetJobNumberResponse respSig = mySigServ.GetJobNumber(reqSig);

                        if ((respSig != null) && !string.IsNullOrWhiteSpace(respSig.JobNumber))
                        {
                            lrErgebnis.StatusResult = Ergebnis.Result.OK.ToString();
                            lrErgebnis.Typ = respSig.JobNumber.GetType().ToString();
                            lrErgebnis.Objekt = respSig.JobNumber;
                        }
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter inkl. Serviceversion unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /// <summary>
        /// Konvertiere builds both request variants from the container, then the context is set on
        /// each, replacing anything the converter put there. Binding choice and status copying
        /// follow SignDocument, and the chosen response is converted into a
        /// ContainerVerifyResultat.
        /// </summary>
        public Ergebnis VerifyDocument(KonnektorKontext meinKontext, ContainerVerifyRequest VerifyRequest)
        {
            string lcMethod = "VerifyDocument()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.ServiceVersion))
            {
                try
                {
                    string tlcVersionSignaturservice = meinKontext.ServiceVersion;

                    SignatureServiceBinding mySigServ = new SignatureServiceBinding();
                    SignatureServiceBinding1 mySigServ1 = new SignatureServiceBinding1();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        mySigServ.ClientCertificates.Add(lcert);
                        mySigServ1.ClientCertificates.Add(lcert);
                    }

                    mySigServ.Url = meinKontext.Konnektoradresse;
                    mySigServ1.Url = meinKontext.Konnektoradresse;

                    OPB4.VerifyDocument reqSig = Konvertiere.ContainerVerifyRequest2VerifyDocument(VerifyRequest);
                    reqSig.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    OPB4.VerifyDocument1 reqSig1 = Konvertiere.ContainerVerifyRequest2VerifyDocument1(VerifyRequest);
                    reqSig1.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    if (tlcVersionSignaturservice.StartsWith("7.4"))
                    {
                        Logger.Write(lcMethod + " nutzt SignatureServiceBinding v7.4 aufgrund Angabe im Kontext.", LogLevel.Info);

                        OPB4.VerifyDocumentResponse1 respSig = mySigServ1.VerifyDocument(reqSig1);

                        if (respSig != null)
                        {
                            if (respSig.Status != null)
                            {
                                lrErgebnis.StatusError = Konvertiere.Error2Fehler(respSig.Status.Error);
                                lrErgebnis.StatusResult = respSig.Status.Result.ToString();
                            }

                            ContainerVerifyResultat lrSignResult = Konvertiere.VerifyResponse2VerifyResult1(respSig);
                            lrErgebnis.Typ = lrSignResult.GetType().ToString();
                            lrErgebnis.Objekt = lrSignResult;
                        }
                    } // if (meinKontext.ServiceVersion.StartsWith("7.4")){
                    else
                    {
                        Logger.Write(lcMethod + " nutzt SignatureServiceBinding v7.5 aufgrund Angabe im Kontext.", LogLevel.Info);

                        OPB4.VerifyDocumentResponse respSig = mySigServ.VerifyDocument(reqSig);

                        if (respSig != null)
                        {
                            if (respSig.Status != null)
                            {
                                lrErgebnis.StatusError = Konvertiere.Error2Fehler(respSig.Status.Error);
                                lrErgebnis.StatusResult = respSig.Status.Result.ToString();
                            }

                            ContainerVerifyResultat lrSignResult = Konvertiere.VerifyResponse2VerifyResult(respSig);
                            lrErgebnis.Typ = lrSignResult.GetType().ToString();
                            lrErgebnis.Objekt = lrSignResult;
                        }
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter inkl. Serviceversion unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /// <summary>
        /// Available only when ServiceVersion does not start with "7.4". For 7.4 it writes an error
        /// log and returns the empty result. Otherwise OK is set whenever a response arrives,
        /// without reading a status, and Objekt is the returned SignatureMode as text.
        /// </summary>
        public Ergebnis ActivateComfortSignature(KonnektorKontext meinKontext, string CardHandle)
        {
            string lcMethod = "ActivateComfortSignature()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.ServiceVersion))
            {
                try
                {
                    string tlcVersionSignaturservice = meinKontext.ServiceVersion;

                    SignatureServiceBinding mySigServ = new SignatureServiceBinding();
                    SignatureServiceBinding1 mySigServ1 = new SignatureServiceBinding1();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        mySigServ.ClientCertificates.Add(lcert);
                        mySigServ1.ClientCertificates.Add(lcert);
                    }

                    mySigServ.Url = meinKontext.Konnektoradresse;
                    mySigServ1.Url = meinKontext.Konnektoradresse;

                    OPB4.ActivateComfortSignature reqSig = new OPB4.ActivateComfortSignature();
                    reqSig.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };
                    reqSig.CardHandle = CardHandle;

                    if (tlcVersionSignaturservice.StartsWith("7.4"))
                    {
                        Logger.Write("Fehler bei " + lcMethod + ", erst ab SignatureService v7.5 unterstützt.", LogLevel.Fehler);
                    } // if (meinKontext.ServiceVersion.StartsWith("7.4")){
                    else 
                    {
                        OPB4.ActivateComfortSignatureResponse respSig = mySigServ.ActivateComfortSignature(reqSig);

                        if (respSig != null)
                        {
                            lrErgebnis.StatusResult = Ergebnis.Result.OK.ToString();
                            lrErgebnis.Typ = respSig.SignatureMode.GetType().ToString();
                            lrErgebnis.Objekt = respSig.SignatureMode.ToString();
                        }
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /// <summary>
        /// The Parameter array is passed directly as the whole request. For 7.4 the method only
        /// logs, and pruefeTLS is not even run. OK means a response object came back; its content
        /// is not read.
        /// </summary>
        public Ergebnis DeActivateComfortSignature(KonnektorKontext meinKontext, string[] Parameter)
        {
            string lcMethod = "DeActivateComfortSignature()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.ServiceVersion))
            {
                try
                {
                    string tlcVersionSignaturservice = meinKontext.ServiceVersion;

                    if (tlcVersionSignaturservice.StartsWith("7.4"))
                    {
                        Logger.Write("Fehler bei " + lcMethod + ", erst ab SignatureService v7.5 unterstützt.", LogLevel.Fehler);
                    }
                    else 
                    {
                        SignatureServiceBinding mySigServ = new SignatureServiceBinding();

                        System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                        if (lcert != null)
                        {
                            mySigServ.ClientCertificates.Add(lcert);
                        }

                        mySigServ.Url = meinKontext.Konnektoradresse;

                        OPB4.DeactivateComfortSignatureResponse respSig = mySigServ.DeactivateComfortSignature(Parameter);

                        if (respSig != null)
                        {
                            lrErgebnis.StatusResult = Ergebnis.Result.OK.ToString();
                        }
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter inkl. Serviceversion unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /// <summary>
        /// Only for versions other than 7.4. The status goes through processStatus, so an earlier
        /// trace survives when the connector reports no error, and the response is converted into a
        /// Signaturmodus.
        /// </summary>
        public Ergebnis GetSignatureMode(KonnektorKontext meinKontext, string CardHandle)
        {
            string lcMethod = "GetSignatureMode()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null && !string.IsNullOrWhiteSpace(meinKontext.ServiceVersion))
            {
                try
                {
                    string tlcVersionSignaturservice = meinKontext.ServiceVersion;

                    if (tlcVersionSignaturservice.StartsWith("7.4"))
                    {
                        Logger.Write("Fehler bei " + lcMethod + ", erst ab SignatureService v7.5 unterstützt.", LogLevel.Fehler);
                    }
                    else 
                    {
                        SignatureServiceBinding mySigServ = new SignatureServiceBinding();

                        System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                        if (lcert != null)
                        {
                            mySigServ.ClientCertificates.Add(lcert);
                        }

                        mySigServ.Url = meinKontext.Konnektoradresse;

                        OPB4.GetSignatureMode reqSig = new OPB4.GetSignatureMode();
                        reqSig.Context = new OPB4.ContextType()
                        {
                            ClientSystemId = meinKontext.ClientSystemId,
                            MandantId = meinKontext.MandantId,
                            UserId = meinKontext.UserId,
                            WorkplaceId = meinKontext.WorkplaceId
                        };
                        reqSig.CardHandle = CardHandle;

                        OPB4.GetSignatureModeResponse loSign = mySigServ.GetSignatureMode(reqSig);

                        if (loSign != null)
                        {
                            this.processStatus(lrErgebnis, loSign.Status);
                            Signaturmodus loModus = Konvertiere.SignatureModeResponse2Signaturmodus(loSign);
                            lrErgebnis.Typ = loModus.GetType().ToString();
                            lrErgebnis.Objekt = loModus;
                        }
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter inkl. Serviceversion unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /***
         * CertificateService ab DA 4.3.1 ++
         ***/


        public Ergebnis ReadCertificate(KonnektorKontext meinKontext, ContainerReadCertificate ReadCert)
        {
            // Konvertiere builds the ReadCardCertificate request from the container, and the
            // context is set afterwards. When a response arrives, StatusError is overwritten from
            // its status and the response is converted into a ContainerReadCertificateResultat.
            string lcMethod = "ReadCertificate()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    OPB4.CertificateServiceBinding myCertificateService = new OPB4.CertificateServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myCertificateService.ClientCertificates.Add(lcert);
                    }

                    myCertificateService.Url = meinKontext.Konnektoradresse;

                    OPB4.ReadCardCertificate reqCert = Konvertiere.ContainerReadCertificate2ReadCardCertificate(ReadCert);

                    reqCert.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    OPB4.ReadCardCertificateResponse respCert = myCertificateService.ReadCardCertificate(reqCert);

                    if (respCert != null)
                    {
                        if (respCert.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(respCert.Status.Error);
                            lrErgebnis.StatusResult = respCert.Status.Result.ToString();
                        }

                        ContainerReadCertificateResultat lrCertResult = Konvertiere.ReadCardCertificateResponse2CertificateResultat(respCert);
                        lrErgebnis.Typ = lrCertResult.GetType().ToString();
                        lrErgebnis.Objekt = lrCertResult;
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;

        }

        /// <summary>
        /// Same flow as ReadCertificate for VerifyCertificate: converter-built request, context
        /// added, status copied, response converted into a ContainerVerifyCertificateResultat.
        /// </summary>
        public Ergebnis VerifyCertificate(KonnektorKontext meinKontext, ContainerVerifyCertificate VerifyCertificateRequest)
        {
            string lcMethod = "VerifyCertificate()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    OPB4.CertificateServiceBinding myCertificateService = new OPB4.CertificateServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myCertificateService.ClientCertificates.Add(lcert);
                    }

                    myCertificateService.Url = meinKontext.Konnektoradresse;

                    OPB4.VerifyCertificate reqCert = Konvertiere.ContainerVerifyCertificateRequest2VerifyCertificate( VerifyCertificateRequest);

                    reqCert.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    OPB4.VerifyCertificateResponse respCert = myCertificateService.VerifyCertificate(reqCert);

                    if (respCert != null)
                    {
                        if (respCert.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(respCert.Status.Error);
                            lrErgebnis.StatusResult = respCert.Status.Result.ToString();
                        }

                        ContainerVerifyCertificateResultat lrCertResult = Konvertiere.VerifyCertificateResponse2ContainerVerifyCertificateResultat(respCert);
                        lrErgebnis.Typ = lrCertResult.GetType().ToString();
                        lrErgebnis.Objekt = lrCertResult;
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /// <summary>
        /// Same flow as ReadCertificate for CheckCertificateExpiration; the response becomes a
        /// ContainerCheckCertificateResultat.
        /// </summary>
        public Ergebnis CheckCertificateExpiration(KonnektorKontext meinKontext, ContainerCheckCertificateExpiration CheckCertificateRequest)
        {
            string lcMethod = "CheckCertificateExpiration()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    OPB4.CertificateServiceBinding myCertificateService = new OPB4.CertificateServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        myCertificateService.ClientCertificates.Add(lcert);
                    }

                    myCertificateService.Url = meinKontext.Konnektoradresse;

                    OPB4.CheckCertificateExpiration reqCert = Konvertiere.ContainerCheckCertificateRequest2CheckCertificate(CheckCertificateRequest);

                    reqCert.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    OPB4.CheckCertificateExpirationResponse respCert = myCertificateService.CheckCertificateExpiration(reqCert);

                    if (respCert != null)
                    {
                        if (respCert.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(respCert.Status.Error);
                            lrErgebnis.StatusResult = respCert.Status.Result.ToString();
                        }

                        ContainerCheckCertificateResultat lrCertResult = Konvertiere.CheckCertificateResponse2ContainerCheckCertificateResultat(respCert);
                        lrErgebnis.Typ = lrCertResult.GetType().ToString();
                        lrErgebnis.Objekt = lrCertResult;
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;

        }

        /*
         * EPA-Basisdienst 
         */

        // ErmittleAktenanbieter as Ergebnis
        public Ergebnis ErmittleAktenanbieter(KonnektorKontext meinKontext, string KVNR)
        {
            // Hands the work to PhrService over an HttpClient whose handler carries the pruefeTLS
            // client certificate. On success, the Ergebnis returned by PhrService replaces the
            // local one, so a certificate warning recorded by pruefeTLS is dropped. Only an
            // exception is added to the local result, which then still holds that warning.
            string lcMethod = "ErmittleAktenanbieter()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    WebRequestHandler handler = new WebRequestHandler();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        handler.ClientCertificates.Add(lcert);
                    }

                    // Same client setup as PrepareHttpClientKonnektor, written out inline: the
                    // client certificate, if any, and a fixed User-Agent header for every request.
                    PhrService loCliPhr = new PhrService(new HttpClient(handler) { DefaultRequestHeaders = { { "User-Agent", "EL" } } });
                    lrErgebnis = loCliPhr.ErmittleAktenanbieter(meinKontext, KVNR);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        // AktiviereAktenkonto as Ergebnis
        public Ergebnis AktiviereAktenkonto(KonnektorKontext meinKontext, string EhcHandle, string HomeCommunityID, string KVNR)
        {
            // Same pattern as ErmittleAktenanbieter; EhcHandle, HomeCommunityID and KVNR go to
            // PhrService unchanged.
            string lcMethod = "AktiviereAktenkonto()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    WebRequestHandler handler = new WebRequestHandler();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        handler.ClientCertificates.Add(lcert);
                    }

                    PhrService loCliPhr = new PhrService(new HttpClient(handler) { DefaultRequestHeaders = { { "User-Agent", "EL" } } });
                    lrErgebnis = loCliPhr.AktiviereAktenkonto(meinKontext, EhcHandle, HomeCommunityID, KVNR);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        // 2.3.2022 - 629 fachmodul epa weitere dienste
        public Ergebnis ErfrageBerechtigung(KonnektorKontext meinKontext, ContainerErfrageBerechtigung container)
        {
            // pruefeTLS runs inside PrepareHttpClientKonnektor against lrErgebnis, and then the
            // Ergebnis from PhrService replaces lrErgebnis on success.
            string lcMethod = "ErfrageBerechtigung()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    PhrService loCliPhr = new PhrService(PrepareHttpClientKonnektor(meinKontext, lcMethod, lrErgebnis));
                    lrErgebnis = loCliPhr.ErfrageBerechtigung(meinKontext, container);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else {

            return lrErgebnis;
        }

        /// <summary>
        /// Creates a new HttpClient on a WebRequestHandler for each call. It attaches the client
        /// certificate when the address is https and writes any load problems to the passed result.
        /// The User-Agent header is set as a default, so it goes with every request this client
        /// sends.
        /// </summary>
        private HttpClient PrepareHttpClientKonnektor(KonnektorKontext meinKontext, string lcMethod, Ergebnis ergebnis)
        {
            WebRequestHandler handler = new WebRequestHandler();

            System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, ergebnis);

            if (lcert != null)
            {
                handler.ClientCertificates.Add(lcert);
            }

            return new HttpClient(handler) { DefaultRequestHeaders = { { "User-Agent", "EL" } } };
        }

        /// <summary>
        /// Hands document submission to PhrService.DokumenteEinstellen. Exceptions thrown while
        /// building the client or during the call are recorded on the local result.
        /// </summary>
        public Ergebnis EpaDokumenteEinstellen(KonnektorKontext meinKontext, ContainerSubmissionSet container)
        {
            string lcMethod = "EpaDokumenteEinstellen()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    PhrService loCliPhr = new PhrService(PrepareHttpClientKonnektor(meinKontext, lcMethod, lrErgebnis));
                    lrErgebnis = loCliPhr.DokumenteEinstellen(meinKontext, container);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else {

            return lrErgebnis;
        }

        /// <summary>
        /// Hands the download to PhrService.DokumentHerunterladen; the Ergebnis returned there
        /// becomes the method's result.
        /// </summary>
        public Ergebnis EpaDokumentHerunterladen(KonnektorKontext meinKontext, ContainerEpaDokumentHerunterladen container)
        {
            string lcMethod = "EpaDokumentHerunterladen()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    PhrService loCliPhr = new PhrService(PrepareHttpClientKonnektor(meinKontext, lcMethod, lrErgebnis));
                    lrErgebnis = loCliPhr.DokumentHerunterladen(meinKontext, container);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else {

            return lrErgebnis;
        }

        /// <summary>
        /// Hands deletion to PhrService.DokumentLoeschen, with the same exception handling as the
        /// other EPA calls.
        /// </summary>
        public Ergebnis EpaDokumentLoeschen(KonnektorKontext meinKontext, ContainerEpaLoeschen container)
        {
            string lcMethod = "EpaDokumentLoeschen()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    PhrService loCliPhr = new PhrService(PrepareHttpClientKonnektor(meinKontext, lcMethod, lrErgebnis));
                    lrErgebnis = loCliPhr.DokumentLoeschen(meinKontext, container);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else {

            return lrErgebnis;
        }

        /// <summary>
        /// Hands the search to PhrService.DokumentSuchen; the search parameters in the container
        /// are passed on unchanged.
        /// </summary>
        public Ergebnis EpaDokumentSuchen(KonnektorKontext meinKontext, ContainerEpaSuchparameter container)
        {
            string lcMethod = "EpaDokumentSuchen()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    PhrService loCliPhr = new PhrService(PrepareHttpClientKonnektor(meinKontext, lcMethod, lrErgebnis));
                    lrErgebnis = loCliPhr.DokumentSuchen(meinKontext, container);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else {

            return lrErgebnis;
        }

        public Ergebnis GibEpaOrdner(KonnektorKontext kontext, ContainerEpaSuchparameter container)
        {
            // false selects the folder listing in GibOrdnerInfos.
            return this.GibOrdnerInfos(false, kontext, container);
        }

        public Ergebnis GibEpaOrdnerInhalt(KonnektorKontext kontext, ContainerEpaSuchparameter container)
        {
            // true selects the folder contents in GibOrdnerInfos.
            return this.GibOrdnerInfos(true, kontext, container);
        }

        /// <summary>
        /// Shared body for both folder calls. ordnerInhalt chooses the PhrService method and the
        /// name used in log messages; for example, true gives "GibEpaOrdnerInhalt()" and calls
        /// GibOrdnerInhalt.
        /// </summary>
        private Ergebnis GibOrdnerInfos(bool ordnerInhalt, KonnektorKontext konnektorKontext, ContainerEpaSuchparameter container)
        {
            string lcMethod = ordnerInhalt ? "GibEpaOrdnerInhalt()" : "GibEpaOrdner()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (konnektorKontext != null)
            {
                try
                {
                    PhrService loCliPhr = new PhrService(PrepareHttpClientKonnektor(konnektorKontext, lcMethod, lrErgebnis));
                    lrErgebnis = ordnerInhalt ? loCliPhr.GibOrdnerInhalt(konnektorKontext, container) : loCliPhr.GibOrdner(konnektorKontext, container);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }

        /// <summary>
        /// Needs only the context; PhrService.ErfrageZugriffsberechtigungen supplies the whole
        /// Ergebnis.
        /// </summary>
        public Ergebnis GetEpaAutorisierungsliste(KonnektorKontext meinKontext)
        {
            string lcMethod = "EpaGetAuthorizationList()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    PhrService loCliPhr = new PhrService(PrepareHttpClientKonnektor(meinKontext, lcMethod, lrErgebnis));
                    lrErgebnis = loCliPhr.ErfrageZugriffsberechtigungen(meinKontext);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else {

            return lrErgebnis;
        }

        /// <summary>
        /// Passes the container to PhrService.ErfrageAutorisierungsZustandAktenkonto and returns
        /// its result as it is.
        /// </summary>
        public Ergebnis GetEpaAutorisierungsZustand(KonnektorKontext meinKontext, ContainerGetAuthorizationState container)
        {
            string lcMethod = "EpaGetAuthorizationState()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    PhrService loCliPhr = new PhrService(PrepareHttpClientKonnektor(meinKontext, lcMethod, lrErgebnis));
                    lrErgebnis = loCliPhr.ErfrageAutorisierungsZustandAktenkonto(meinKontext, container);
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            } // else {

            return lrErgebnis;
        }


        /// <summary>
        /// Calls ExternalAuthenticate on the auth signature binding. Konvertiere builds the request
        /// from AuthParameter, and the context is set afterwards. The response is converted into an
        /// ExternalAuthenticateResultat, with StatusError overwritten from the response status when
        /// one is present.
        /// </summary>
        public Ergebnis AuthExternalAuthenticate(KonnektorKontext meinKontext, AuthParameter authParm)
        {
            string lcMethod = "AuthExtenalAuthenticate()";
            Ergebnis lrErgebnis = new Ergebnis();

            if (meinKontext != null)
            {
                try
                {
                    OPB4.AuthSignatureServiceBinding authService = new OPB4.AuthSignatureServiceBinding();

                    System.Security.Cryptography.X509Certificates.X509Certificate2 lcert = this.pruefeTLS(meinKontext, lcMethod, lrErgebnis);

                    if (lcert != null)
                    {
                        authService.ClientCertificates.Add(lcert);
                    }

                    authService.Url = meinKontext.Konnektoradresse;

                    OPB4.ExternalAuthenticate reqSign = Konvertiere.ContainerAuthParameter2ExternalAuthenticate(authParm);

                    reqSign.Context = new OPB4.ContextType()
                    {
                        ClientSystemId = meinKontext.ClientSystemId,
                        MandantId = meinKontext.MandantId,
                        UserId = meinKontext.UserId,
                        WorkplaceId = meinKontext.WorkplaceId
                    };

                    OPB4.ExternalAuthenticateResponse respSign = authService.ExternalAuthenticate(reqSign);

                    if (respSign != null)
                    {
                        if (respSign.Status != null)
                        {
                            lrErgebnis.StatusError = Konvertiere.Error2Fehler(respSign.Status.Error);
                            lrErgebnis.StatusResult = respSign.Status.Result.ToString();
                        }

                        ExternalAuthenticateResultat lrAuthResult = Konvertiere.ExternalAuthenticateResponse2ContainerExternalAuthenticateResultat(respSign);
                        lrErgebnis.Typ = lrAuthResult.GetType().ToString();
                        lrErgebnis.Objekt = lrAuthResult;
                    }
                }
                catch (Exception myEx)
                {
                    this.processException(myEx, lrErgebnis, lcMethod);
                }
            }
            else
            {
                Logger.Write("Fehler bei " + lcMethod + ", Eingangsparameter unvollständig.", LogLevel.Fehler);
            }

            return lrErgebnis;
        }
    }
}
