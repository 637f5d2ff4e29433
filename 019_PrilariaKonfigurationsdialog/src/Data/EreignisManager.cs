/*
 * Manages event subscriptions on the Konnektor through the TiAdapter client. It lists available
 * and subscribed events, subscribes, renews and unsubscribes them, and saves or restores a set of
 * subscriptions per Konnektor, Mandant and Arbeitsplatz. Initialisieren must run first: it stores
 * the TiAdapter client and logger that every other method uses, and it sets the event client that
 * subscribing and unsubscribing pass along. Adapter results are copied field by field into the
 * dialog's own models, and back again when saving. Failures always go to the logger; after that,
 * some methods rethrow, some wrap the exception in KonfigurationsdialogException, and others
 * swallow it and return what they have.
 */
using Prilaria.TI.Konnektor;
using Prilaria.TiAdapter;
using Prilaria.Konfigurationsdialog.Exceptions;
using Prilaria.Konfigurationsdialog.Logging;
using Prilaria.Konfigurationsdialog.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Prilaria.Konfigurationsdialog.Data
{
    // 004's namespace Prilaria.Konnektor would hide the TiAdapter's class.
    using Konnektor = global::Prilaria.TiAdapter.Konnektor;

    /// <summary>
    /// Ereignismanager um die Ereignisse zu verwalten
    /// </summary>
    class EreignisManager
    {
    #region private Felder

        /// <summary>
        /// Set by Initialisieren; every adapter call in this class goes through it, so no other
        /// method works before initialisation.
        /// </summary>
        private TiAdapterClient _tiAdapterClient;
        private IKonfigurationLogger _logger;
        /// <summary>
        /// Passed to the subscribe and unsubscribe calls; it stays null if Initialisieren fails
        /// before assigning it.
        /// </summary>
        private EreignisClient _ereignisClient;

    #endregion

    #region Konstruktoren

        /// <summary>
        /// Konstruktor des Ereignismanagers
        /// </summary>
        public EreignisManager()
        {
        }

        /// <summary>
        /// Initialisiert den Ereignismanager
        /// </summary>
        /// <param name="tiAdapterClient">Der TIAdapterCient</param>
        /// <param name="logger">Der Logger</param>
        /// <param name="verbindungsinformationen">Die Verbindungsinformationen</param>
        /// <param name="konnektorClient">Der Konnektorclient</param>
        /// <returns></returns>
        public bool Initialisieren(TiAdapterClient tiAdapterClient, IKonfigurationLogger logger,
            Verbindungsinformationen verbindungsinformationen, KonnektorClient konnektorClient)
        {
            // Client and logger are stored before the try block, so they remain set even when the
            // method returns false; the CETP lookup below already reads the client.
            this._tiAdapterClient = tiAdapterClient;
            this._logger = logger;

            try
            {
                // The lookup never returns null, so the event client built next always receives a
                // configuration object.
                CetpKonfiguration cetpKonfig = this.SuchenRichtigeCetpKonfiguration(verbindungsinformationen);
                this._ereignisClient = this.ErmittelnEreignisClient(konnektorClient, cetpKonfig);
                this._ereignisClient = this._tiAdapterClient.StartenEreignisverwaltung();
            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Beim Initialisieren des EreignisManagers íst ein Fehler aufgetreten", false);
                // Failure is reported only through the return value and the log, leaving the
                // caller to decide whether to continue.
                return false;
            }

            return true;
        }

    #endregion

    #region private Methoden

        /// <summary>
        /// Sucht den Port und die aktuelle IP aus der Cetpkonfiguration des TiAdapterClients heraus
        /// </summary>
        /// <returns></returns>
        private CetpKonfiguration SuchenRichtigeCetpKonfiguration(Verbindungsinformationen verbindungsinformationen)
        {
            // Declared outside the try so that the fallback after the catch can still use whatever
            // was added before an exception.
            List<CetpKonfiguration> alleCetpKonfigurationen = new List<CetpKonfiguration>();

            try
            {
                Konnektor konnektor = this._tiAdapterClient.KonnektorDaten;

                // A KonnektorId of 0 skips the Arbeitsplatz match; the list then stays empty and
                // the fallback below returns a new default configuration.
                if (konnektor.KonnektorId != 0)
                {
                    alleCetpKonfigurationen.AddRange(konnektor.CetpDaten);

                    // Example: entries for Arbeitsplatz "AP1" and "AP2" with "AP2" requested yield
                    // the "AP2" entry; no match yields a new default configuration rather than
                    // another workplace's entry.
                    CetpKonfiguration cetpKonfig = alleCetpKonfigurationen.Where(x => x.Arbeitsplatz == verbindungsinformationen.Arbeitsplatz).FirstOrDefault();
                    if (cetpKonfig == null)
                        cetpKonfig = new CetpKonfiguration();

                    return cetpKonfig;
                }
            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Beim Abrufen von CetpDaten ist ein Fehler aufgetreten", false);
            }

            // Reached only when KonnektorId is 0 or an exception was caught; the first collected
            // entry is used, else a new default, so the method never returns null.
            CetpKonfiguration firstConfig = alleCetpKonfigurationen.FirstOrDefault();
            if (firstConfig == null)
                firstConfig = new CetpKonfiguration();
            return firstConfig;
        }

        /// <summary>
        /// Ermittelt die aktuelle IPv4 Addresse und den Port.
        /// Legt anhand dieser Daten den EreignisClient an.
        /// </summary>
        /// <param name="konClient">Der KonnektorClient</param>
        /// <param name="richtigeCetpKonfig">Die korrekte Cetp-Config</param>
        private EreignisClient ErmittelnEreignisClient(KonnektorClient konClient, CetpKonfiguration richtigeCetpKonfig)
        {
            // Defaults that remain if determination fails: an empty IP and web-server mode on.
            string ip = string.Empty;
            bool istWebServer = true;

            try
            {
                this._logger.Info("Ermittle Ereignis-Client");

                if (richtigeCetpKonfig != null)
                {
                    //wenn abweichende ipv4 vor handen -> diese hall
                    if (!string.IsNullOrEmpty(richtigeCetpKonfig.ArbeitsplatzIpv4))
                        ip = richtigeCetpKonfig.ArbeitsplatzIpv4;
                    else
                        ip = this.ErmittelnLokaleIp();
                }
                else
                {
                    // Without a configuration, the client is built with an empty IP and port 0.
                    return new EreignisClient(konClient, ip, 0, istWebServer);
                }

                // Web-server mode is on only for the ServerTlsClientTls connection type; if an
                // exception occurs before this line, it stays true.
                istWebServer = richtigeCetpKonfig.Verbindung == TiVerbindungTyp.ServerTlsClientTls;
            }
            catch (Exception ex)
            {
                this._logger.Fehler(ex, "Beim Ermittel des Ereignis-Clients ist ein Fehler aufgetreten", false);
            }

            // The port always comes from the chosen configuration, even when IP determination
            // failed and the IP is still empty.
            return new EreignisClient(konClient, ip, richtigeCetpKonfig.Port, istWebServer);
        }

        /// <summary>
        /// Holt die aktuelle lokale IPv4 Adresse
        /// </summary>
        /// <returns>Die IPv4 Addresse</returns>
        private string ErmittelnLokaleIp()
        {
            // Returns an empty string when no address can be determined; all exceptions are
            // swallowed.
            string ip = "";

            try
            {
                IPHostEntry host;
                host = Dns.GetHostEntry(Dns.GetHostName());
                if (host != null)
                {
                    List<IPAddress> alleIpAddressen = host.AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToList();
                    // A single IPv4 address is used directly; with none or several, the route
                    // towards the Konnektor decides.
                    if (alleIpAddressen.Count == 1)
                    {
                        ip = alleIpAddressen[0].ToString();
                    }
                    else
                    {
                        // Connecting a UDP socket sends no data; it only makes the operating
                        // system pick the local interface and address that would route to the
                        // Konnektor's host, which LocalEndPoint then reports.
                        using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                        {
                            socket.Connect(this._tiAdapterClient.KonnektorDaten.Url, 8500);
                            IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                            if (endPoint != null)
                                ip = endPoint.Address.ToString();
                        }
                    }
                }
            }
            catch
            {
            }
            return ip;
        }

    #endregion

    #region Methoden

        /// <summary>
        /// Ruft alle verfügbaren Ereignisse ab
        /// </summary>
        /// <returns>Eine Liste mit Ereignismodellen</returns>
        public List<EreignisModel> GibVerfuegbareEreignisse()
        {
            List<EreignisModel> verfuegbareEreignisse = new List<EreignisModel>();

            try
            {
                // Exceptions are logged and rethrown, unlike in GibAbonnierteEreignisse, so the
                // caller must handle adapter failures.
                List<StandardEreignis> ereignisListe = this._tiAdapterClient.GibStandardEreignisse();
                if (ereignisListe != null)
                {
                    foreach (StandardEreignis ereignis in ereignisListe)
                    {
                        verfuegbareEreignisse.Add(new EreignisModel()
                        {
                            Topic = ereignis.Topic,
                            Beschreibung = ereignis.Beschreibung,
                            Gruppe = ereignis.Gruppe,
                            Wichtigkeit = ereignis.Wichtigkeit
                        });
                    }
                }
            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Es wurde versucht, über den TiAdapter alle verfügbaren Ereignisse abzurufen", false);
                throw;
            }

            // OrderBy is stable, so events keep the adapter's order within each Gruppe.
            verfuegbareEreignisse = verfuegbareEreignisse.OrderBy(x => x.Gruppe).ToList();

            return verfuegbareEreignisse;
        }

        /// <summary>
        /// Ruft alle abonnierten Ereignisse ab
        /// </summary>
        /// <returns>Eine Liste mit Ereignismodellen</returns>
        public List<AbonniertesEreignisModel> GibAbonnierteEreignisse()
        {
            List<AbonniertesEreignisModel> abonniertEreignisse = new List<AbonniertesEreignisModel>();

            try
            {
                // Any exception is only logged; the caller then gets an empty list, or the entries
                // copied before the failure.
                List<Ereignis> aboEreignisse = this._tiAdapterClient.GibAbonnierteEreignisse();
                if (aboEreignisse != null)
                {
                    foreach (Ereignis ereignis in aboEreignisse)
                    {
                        abonniertEreignisse.Add(new AbonniertesEreignisModel()
                        {
                            Topic = ereignis.Topic,
                            Ablaufzeit = ereignis.Ablaufzeit,
                            AboId = ereignis.AboId,
                            EmpfaengerUrl = ereignis.EmpfaengerUrl,
                            Filter = ereignis.Filter
                        });
                    }
                }
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Fehler beim Abrufen der abonnierten Ereignisse", false);
            }

            return abonniertEreignisse;
        }

        /// <summary>
        /// Holt ein Ereignis und fügt es den abonnierten Ereignissen hinzu
        /// </summary>
        /// <param name="topic">Thema des Ereignisses</param>
        /// <param name="filter">Der Filter falls vorhanden</param>
        public void FuegeAbonniertesEreignisHinzu(string topic, string filter = "")
        {
            try
            {
                // Relies on the event client set during Initialisieren.
                this._tiAdapterClient.AbonnierenEreignis(this._ereignisClient, topic, filter);
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Fehler beim Hinzufügen eines Ereignisses", false);
                // The original exception is attached as the inner exception, so callers see a
                // KonfigurationsdialogException that still carries the cause.
                throw new KonfigurationsdialogException("Beim Hinzufügen eines Ereignisses ist ein Fehler aufgetreten", e);
            }
        }

        /// <summary>
        /// Erneuert ein Ereignis
        /// </summary>
        /// <param name="aboIds">Die Abo-Ids der Ereignisse</param>
        public void ErneuereAbonniertesEreignis(List<string> aboIds)
        {
            try
            {
                this._tiAdapterClient.ErneuernEreignisse(aboIds);
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Es wurde versucht, über den TiAdapter eines oder mehrere Ereignisse zu erneuern.", false);
                // Unlike adding, this does not attach the original exception; its details exist
                // only in the log.
                throw new KonfigurationsdialogException("Beim Erneuern von einem oder mehrer");
            }
        }

        /// <summary>
        /// Löscht ein Ereignis
        /// </summary>
        /// <param name="aboIds">Die Abo-Ids der Events</param>
        public void LoescheAbonniertesEreignis(List<string> aboIds)
        {
            // Any failure other than Code=4102 stops the loop, so later ids in the list are not
            // unsubscribed.
            foreach (string aboId in aboIds)
            {
                try
                {
                    this._tiAdapterClient.AbmeldenEreignis(this._ereignisClient, aboId);
                }
                catch(TiAdapterException ex)
                {
                    // A trace with Code=4102 (the subscription is already gone on the Konnektor)
                    // is ignored silently and the next id is unsubscribed. TiTrace must not be
                    // null here.
                    if (!ex.TiTrace.Contains("Code=4102"))
                    {
                        this._logger.Fehler(ex, "Es wurde versucht, über den TiAdapter ein abonniertes Ereignis zu entfernen", false);
                        throw;
                    }
                }
                catch(Exception e)
                {
                    this._logger.Fehler(e, "Es wurde versucht, über den TiAdapter ein abonniertes Ereignis zu entfernen", false);
                    throw;
                }
            }
        }

        /// <summary>
        /// Speichert abonnierte Ereignisse
        /// </summary>
        /// <param name="ereignisse">Die Ereignisse</param>
        public void SpeichereEreignisse(List<AbonniertesEreignisModel> ereignisse, int konId, string mandant, string arbeitzplatz)
        {
            // The mapping runs before the try block, so a null list throws to the caller, while
            // adapter failures below are swallowed without logging.
            List<Ereignis> events = new List<Ereignis>();
            foreach (AbonniertesEreignisModel ereignis in ereignisse)
            {
                events.Add(new Ereignis()
                {
                    AboId = ereignis.AboId,
                    Filter = ereignis.Filter,
                    Topic = ereignis.Topic,
                    EmpfaengerUrl = ereignis.EmpfaengerUrl,
                    Ablaufzeit = ereignis.Ablaufzeit
                });
            }

            try
            {
                this._tiAdapterClient.EinfuegenGespeicherteEreignisse(events,konId,mandant,arbeitzplatz);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lädt gespeicherte und abonierte Ereignisse
        /// </summary>
        /// <param name="konId">Konnektor-Id des aktuellen Konnektors</param>
        /// <param name="tiMandant">Mandant des Anwenderbereichs</param>
        /// <param name="arbeitsplatz">Arbeitsplatz im aktuellen Endpunkt</param>
        /// <param name="bereitsAbonnierteEreignisse">Alle Ereignisse welche bereits abonniert sind</param>
        /// <returns></returns>
        public List<AbonniertesEreignisModel> LadenEreignisse(int konId, string tiMandant, string arbeitsplatz, List<AbonniertesEreignisModel> bereitsAbonnierteEreignisse)
        {
            List<AbonniertesEreignisModel> abonniertEreignisse = new List<AbonniertesEreignisModel>();

            List<Ereignis> tiEreignisse = new List<Ereignis>();
            try
            {
                // A failed load is ignored and leaves the empty list, so nothing is subscribed or
                // renewed.
                tiEreignisse = this._tiAdapterClient.GibGespeicherteEreignisse(konId, tiMandant, arbeitsplatz);
            }
            catch
            {
            }

            if (tiEreignisse != null)
            {
                foreach (Ereignis tiEreignis in tiEreignisse)
                {
                    // Topics are matched by name only; filters are not compared. A saved topic
                    // with no current subscription is subscribed with its saved filter, and a
                    // failure there is ignored.
                    if (bereitsAbonnierteEreignisse.Where(x => x.Topic == tiEreignis.Topic).ToList().Count == 0)
                    {
                        //Ereignis abonnieren
                        try
                        {
                            this.FuegeAbonniertesEreignisHinzu(tiEreignis.Topic, tiEreignis.Filter);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // An already subscribed topic is renewed through the first matching
                        // subscription's AboId; a renewal failure is not caught here and ends the
                        // whole method. Example: saved topics A and B, with B currently subscribed
                        // under AboId x, lead to A being subscribed and x being renewed.
                        List<string> alleId = new List<string>();
                        AbonniertesEreignisModel abo = bereitsAbonnierteEreignisse.Where(x => x.Topic == tiEreignis.Topic).FirstOrDefault();
                        if (abo != null)
                        {
                            alleId.Add(abo.AboId);
                            this.ErneuereAbonniertesEreignis(alleId);
                        }
                    }
                }
            }

            try
            {
                // The result is re-read from the adapter rather than built from the steps above,
                // so it reflects what is actually subscribed now.
                abonniertEreignisse = this.GibAbonnierteEreignisse();
            }
            catch
            {
                //darf nicht vorkommen
            }

            return abonniertEreignisse;
        }

    #endregion

    }
}
