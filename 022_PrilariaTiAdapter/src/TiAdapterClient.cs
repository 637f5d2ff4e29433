using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Prilaria.TI.Konnektor;
using Prilaria.TiAdapter.Daten;
using Prilaria.TiAdapter.Logging;

namespace Prilaria.TiAdapter
{
    /// <summary>
    /// Stellt die Operationen bereit, um auf die Basisdienten zuzugreifen und mit den Verwaltungsdaten im EL-Windows-Client zu arbeiten
    /// </summary>
    public class TiAdapterClient
    {
        /// <summary>
        /// _elDaten, _tiDaten and _restDaten stay null until Init has run. Every operation that
        /// uses them therefore needs a successful Init first; only the constructor-set members
        /// (ElWinPfad, ArbeitsPlatz, Logger) are usable before that.
        /// </summary>
        private ElDaten _elDaten;
        private TiDaten _tiDaten;
        private RestDaten _restDaten;
        /// <summary>
        /// This flag caches the last result of GibKomfortSignaturModus (allowed and switched on).
        /// PruefenAufKomfortSignatur reads it to decide whether to deactivate comfort signature
        /// once the connector setting no longer allows it.
        /// </summary>
        private bool _istKomfortsignaturAktiviert = false;

        #region Initialisierung

        /// <summary>
        /// Konstruktor. Initialisierung der Anwendung mit den benötigten Paramentern
        /// </summary>
        /// <param name="elWinPfad">Pfad, in dem die EL-Windows-Anwendung installiert wurde. Bei Angabe von <c>null</c> wird als Pfad der Ordner der ausführenden Binärdatei benutzt.</param>
        /// <param name="arbeitsPlatz">Kennung des Arbeitsplatzes zum Zugriff auf die Verwaltungsdaten im EL-Windows</param>
        public TiAdapterClient(string elWinPfad, string arbeitsPlatz)
        {
            ArbeitsPlatz = arbeitsPlatz;
            // Datum starts as null, so time stamps use DateTime.Now until a caller sets a
            // simulation date.
            Datum = null;
            if (string.IsNullOrEmpty(elWinPfad))
            {
                // If no path is given, the folder of this assembly is used.
                elWinPfad = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Length - 4 removes the separator together with "bin", so "C:\EL\bin" becomes
                // "C:\EL". The comparison ignores case, so "BIN" is also stripped.
                if (elWinPfad.ToLower().EndsWith("bin"))
                    elWinPfad = elWinPfad.Substring(0, elWinPfad.Length - 4);
            }
            //Korrektur des Pfades. Evtl. fehlender/zuviel angehängter Backslash/Doppelpunkt für Windows-Pfade
            while (elWinPfad.EndsWith(Path.DirectorySeparatorChar.ToString()))
                elWinPfad = elWinPfad.Substring(0, elWinPfad.Length - 1);
            // Trimming trailing separators turns a drive root such as "C:\" into "C:". Adding the
            // separator back keeps it "C:\", because "C:" alone means the current directory on
            // that drive rather than its root.
            if (elWinPfad.EndsWith(Path.VolumeSeparatorChar.ToString()))
                elWinPfad = elWinPfad + Path.DirectorySeparatorChar.ToString();
            ElWinPfad = elWinPfad;
            DienstVerwaltung = null;
            _tiDaten = null;
            FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // The handler writes through Logger, which is only assigned on the next line. Every
            // constructed client adds its own handler to the AppDomain, and the handler is never
            // removed here.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            // The logger is built from the corrected path, so log output follows the same root as
            // the EL installation.
            Logger = new TiAdapterLogger(ElWinPfad, arbeitsPlatz);
            Logger.StandardLevel = LoggingStufe.Info;
            Logger.Logeintrag("Start TiAdapterClient");
            Logger.Logeintrag("Version: " + myFileVersionInfo.FileVersion);
            Logger.Logeintrag("EL-Pfad: " + ElWinPfad);
            Logger.Logeintrag("Platz:   " + ArbeitsPlatz);
        }


        /// <summary>
        /// Pfad zur EL-Windows-Anwendung (Installationspfad)
        /// </summary>
        public string ElWinPfad { get; private set; }

        /// <summary>
        /// Kennung des Arbeitsplatzes in der EL-Windows-Anwendung
        /// </summary>
        public string ArbeitsPlatz { get; private set; }

        /// <summary>
        /// Kennung des EL-Mandanten in der EL-Windows-Anwendung
        /// </summary>
        public string ELMandant { get; private set; }

        /// <summary>
        /// Verwaltungsdaten des EL-Mandanten
        /// </summary>
        public Mandant MandantDaten { get; private set; }

        /// <summary>
        /// Aktuelle Daten des verbundenen Konnektors
        /// </summary>
        public Konnektor KonnektorDaten { get; private set; }

        /// <summary>
        /// Optionaler Simulationsparameter bei der Berechnung des Zertifikatsablaufsdatums
        /// </summary>
        public DateTime? Datum { get; set; }

        /// <summary>
        /// Logging für interne Ereignisse
        /// </summary>
        internal IAdapterLogger Logger { get; set; }

        /// <summary>
        /// Klasse, die die TI-Dienstadressen des Konnektors verwaltet
        /// </summary>
        internal Prilaria.TiAdapter.Daten.TiDienstVerwaltung DienstVerwaltung { get; private set; }

        /// <summary>
        /// Initialisierung der TI-Dienste. Bei der Installation und Aktualisierung der Clients, Module sowie des Konnektors ist diese Methode auszuführen.
        /// </summary>
        /// <param name="elMandant">Kenner des Mandanten mit der TI-Ressource innerhalb der EL-Windows-Anwendung</param>
        public void Init(string elMandant)
        {
            // Every public operation brackets its work with LogeintragMethode(true) and, in
            // finally, LogeintragMethode(false), so entry and exit are logged on success and on
            // failure alike.
            Logger.LogeintragMethode(true);
            try
            {
                // Only a mandant of exactly one character is accepted; null, empty or longer
                // values are rejected before any data is read.
                if(string.IsNullOrEmpty(elMandant) || elMandant.Length > 1)
                    throw new TiAdapterException("Ungültige Angabe für den EL-Mandaten bei der Initialisierung");
                // The mandant is upper-cased, so "a" and "A" address the same EL mandant.
                // ELMandant is later used by the mail-account and station queries.
                ELMandant = elMandant.ToUpper();
                // The order of the following steps matters. Mandant data yields KonnektorId, which
                // selects the connector data. The connector data and TiMandant build
                // DienstVerwaltung, which is then filled from stored required services and stored
                // connector services.
                _elDaten = new ElDaten(ElWinPfad, ELMandant);
                MandantDaten = _elDaten.GibMandantDaten();
                KonnektorDaten = _elDaten.GibKonnektorDaten(MandantDaten.KonnektorId);
                DienstVerwaltung = new TiDienstVerwaltung(KonnektorDaten, ArbeitsPlatz, MandantDaten.TiMandant);
                _elDaten.LesenErforderlicheDienste(DienstVerwaltung);
                _elDaten.GibKonnektorDienste(MandantDaten.KonnektorId, DienstVerwaltung);
                _restDaten = new RestDaten();
                // This TiDaten has no KonnektorClient. The two-argument Init replaces it with one
                // bound to a client.
                _tiDaten = new TiDaten(DienstVerwaltung, _elDaten, null);
                // If stored data supplies fewer than 6 services, the service list is fetched from
                // the connector instead.
                if(DienstVerwaltung.AlleDienste.Count < 6)
                    _tiDaten.GibKonnektorDienste();
            }
            catch(TiAdapterException ex)
            {
                // Only TiAdapterException is caught and logged here. Other exception types pass
                // through without an error log entry, although the exit entry in finally is still
                // written.
                LogeintragAusnahme("Ausnahme bei der Initialisierung für Mandant " + elMandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Methode zur nachträglichen Bereitstellung des Konnektor-Kontext.
        /// Grund für die Bereitsstellung ist, dass die Konnektoreinstellung erst nachträglich erfolgen kann. 
        /// Bis zur erfolgreichen Verbindung mit dem TI-Konnektor darf es für den EL-Windows-Client kein Autostart für die TI-Lesegeräte geben.
        /// </summary>
        /// <param name="elMandant">Kenner des Mandanten mit der TI-Ressource innerhalb der EL-Windows-Anwendung</param>
        /// <param name="konnektorClient">Instanz der Konnektorclient-Klasse, welche durch den TiApapterClient nicht selbständig erstellt werden kann, da innnerhalb des KonnektorClientes auch ein TiAdapterClient aktiv ist.</param>
        public void Init(string elMandant, KonnektorClient konnektorClient)
        {
            Logger.LogeintragMethode(true);
            try
            {
                // Init(elMandant) must run first because it creates DienstVerwaltung and _elDaten.
                // The TiDaten it creates without a client is then replaced by one that uses the
                // supplied KonnektorClient.
                Init(elMandant);
                _tiDaten = new TiDaten(DienstVerwaltung, _elDaten, konnektorClient);
            }
            catch(TiAdapterException)
            {
                throw;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Gibt den Versionsstring für die Kompatibilitätsabfrage des Dienstes zurück. 
        /// Der Dienstname ist abhängig von der Angabe der CSV-Datei
        /// </summary>
        /// <param name="dienstName">Der Name des Dienstes aus der CSV-Datei</param>
        public System.Version GibDienstVersion(string dienstName)
        {
            Logger.LogeintragMethode(true);
            // This requires Init to have run, since DienstVerwaltung is null before that.
            System.Version versionsString = DienstVerwaltung.GibDienstVersion(dienstName);
            Logger.LogeintragMethode(false);
            return versionsString;
        }

        /// <summary>
        /// Setzt die konfigurierbaren Dienste. Diese Angaben ersetzen die bisher ermittelten Werte von der CSV-Datei.
        /// </summary>
        /// <param name="dienste">Konfigurierbare Dienste</param>
        public void SetzenDienste(List<TiDienst> dienste)
        {
            Logger.LogeintragMethode(true);
            // The given services replace the values read from the CSV file for the rest of this
            // instance's lifetime.
            DienstVerwaltung.SetzenDienste(dienste);
            Logger.LogeintragMethode(false);
        }
        #endregion

        #region Operationen zum TI-Status 

        /// <summary>
        /// Ruft Informationen zum aktuellen TI-Status des EL-Arbeitsplatzes ab
        /// </summary>
        public TiStatus GibTiStatus()
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _elDaten.GibTiStatus(ArbeitsPlatz);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage des TI-Status", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ruft Informationen zum Status der TI-Fachdienste ab
        /// </summary>
        /// <param name="umgebung"></param>
        /// <returns></returns>
        public List<FachdienstStatus> GibTiFachdienstStatus(TiUmgebungTyp umgebung)
        {
            Logger.LogeintragMethode(true);
            List<FachdienstStatus> status = new List<FachdienstStatus>();
            try
            {               
                // This runs through RestDaten, not through the connector, so it does not depend on
                // the connector services. It still needs Init, which creates _restDaten.
                return _restDaten.AbfragenTiFachdienstStatus(umgebung);
            }
            catch (TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage des TI-Fachdienst-Status", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ruft Informationen zum aktuellen Konnektorstatus des EL-Arbeitsplatzes ab
        /// </summary>
        /// <param name="alleEintraege">Angabe, ob alle im einem evtl. Clusterverband verbundenen Einträge geprüft werden sollen</param>
        public KonnektorStatus GibKonnektorStatus(bool alleEintraege)
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.GibKonnektorStatus(alleEintraege);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage des Konnektor-Status", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region Operationen zu Kartenterminals

        /// <summary>
        /// Ruft alle an den Konnektor angebundenen Karten ab
        /// </summary>
        public List<Karte> GibAlleKarten()
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.GibAlleKarten();
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage aller Karten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ruft alle beim Konnektor bekannten Kartenterminals ab.
        /// </summary>
        public List<KartenTerminal> GibAlleTerminals()
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.GibAlleTerminals();
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage aller Kartenterminals", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region Operationen für die HBAs

        /// <summary>
        /// Ruft im Datenverwaltungsdienstes des EL-Windows-Clients die ICCSN der HBAs ab, die dem EL-Mandanten zugeordnet sind (in der EL-Datenbank hinterlegt wurden)
        /// </summary>
        /// <param name="elMandant"></param>
        public List<HbaDaten> GibHbaDaten(string elMandant)
        {
            Logger.LogeintragMethode(true);
            List<HbaDaten> hbaIccsns = null;
            try
            {
                return _elDaten.GibHbaDaten(elMandant);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage des HBA-Daten für Mandant " + elMandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Aktualisiert im Datenverwaltungsdienstes des EL-Windows-Clients die Daten der HBAs, die dem EL-Mandanten zugeordnet sind (in der EL-Datenbank hinterlegt wurden)
        /// </summary>
        /// <param name="hbaDaten"></param>
        public void AktualisierenHbaDaten(List<HbaDaten> hbaDaten)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EintragenHbaDaten(hbaDaten);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Aktualisierung des HBA-Daten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ruft im Datenverwaltungsdienstes des EL-Windows-Clients die ICCSN der HBAs ab, die dem EL-Mandanten zugeordnet sind (in der EL-Datenbank hinterlegt wurden)
        /// </summary>
        /// <param name="lanr">LANR des  Arztes, für den die HBAs mit den Zertifikaten verwaltet werden</param>
        [Obsolete("Die Methode wird mit der nächsten Version entfernt. Statt dessen kann die Methode 'GibHbaDaten' benutzt werden.", false)]
        public List<string> GibHbaIccsn(string lanr)
        {
            Logger.LogeintragMethode(true);
            List<string> hbaIccsns = null;
            try
            {
                return _elDaten.GibHbaIccsn(lanr);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage des ICCSN für die HBAs", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Erstellt eine "Unique User ID" entsprechend den Vorgaben von der gematik.
        /// Die Funktion wird immer dann verwendet, wenn ein Operation mit dem Parameter <c>userId</c> angesprochen wird und dort der Parameter des Methodenaufrufes <c>userId</c>=""(Leere Zeichenkette) übergeben wird.
        /// In allen anderen Fällen, in denen nur ein Kartenhandle übergeben wird (ohne UserId), wird die Funktion intern durch das TIAdapter-Framework ausgeführt.
        /// </summary>
        /// <param name="hbaIccsn">ICCSN des HBA, der durch ein vorhnadenes Kartenhandle adressiert wird</param>
        public string GibUserId(string hbaIccsn)
        {
            // Returns a stable user id per HBA ICCSN. The first call creates and stores a GUID,
            // and later calls return the stored value.
            Logger.LogeintragMethode(true);
            // The ICCSN is checked before the try, so an invalid value throws without going
            // through LogeintragAusnahme.
            TestIccsn(hbaIccsn);
            string userId = "";
            try
            {
                Konnektor.UserIdDaten daten = _elDaten.GibUserIdDaten(hbaIccsn);
                // An empty UserId means nothing is stored yet for this ICCSN. A new GUID is
                // generated, time-stamped with Datum or the current time, and persisted so the
                // next call finds it.
                if(daten.UserId == "")
                {
                    daten.UserId = Guid.NewGuid().ToString();
                    daten.Iccsn = hbaIccsn;
                    daten.Zeit = Datum ?? DateTime.Now;
                    _elDaten.EintragenUserIdDaten(daten);
                }
                userId = daten.UserId;
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage der User-ID", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return userId;
        }

        /// <summary>
        /// Ruft die "Unique User ID" für das Kartenhandle ab.
        /// </summary>
        /// <param name="kartenHandle"></param>
        public string GibUserIdZumHandle(string kartenHandle)
        {
            Logger.LogeintragMethode(true);
            string userId = "";
            try
            {
                // GibIccsnZumHandle returns "" instead of throwing when the lookup fails. An
                // unknown handle therefore yields an empty user id here rather than an exception.
                string iccsn = GibIccsnZumHandle(kartenHandle);
                if(iccsn != "")
                    userId = GibUserId(iccsn);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage der User-ID zum Kartenhandle", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return userId;
        }
        #endregion

        #region PIN-Operationen

        /// <summary>
        /// Ruft die Fehlerzähler der PIN der angegebenen Karte ab 
        /// </summary>
        /// <param name="kartenHandle">ICCSN der Karte</param>
        /// <param name="pinArt">Zu überprüfende PIN</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public PinStatus GibPinStatus(string kartenHandle, PinArtTyp pinArt, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.GibPinStatus(kartenHandle, pinArt, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage des PIN-Status", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Aktiviert am Kartenterminal die angegebene PIN der Karte. Nach der Aktivierung muss die PIN erstmalig vom Anwender vor der Nutzung verifiziert werden.
        /// </summary>
        /// <param name="kartenHandle"></param>
        /// <param name="pinArt">Art der PIN, die aktiviert werden soll. Das SMC-B hat nur die BMP-PIN, der HBA die PIN.CH und PIN.QES</param>
        public PinAenderung AktivierenPin(string kartenHandle, PinArtTyp pinArt)
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.AktivierenPin(kartenHandle, pinArt);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Aktivierung der PIN " + pinArt.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Deaktiviert am Kartenterminal die angegebene PIN der Karte. Nach der Deaktivierung kann die PIN vom Anwender nicht mehr verifiziert werden.
        /// Die Deaktivierung der PIN ist nicht bei allen Karten direkt möglich. Diese muss ggf. noch explizit durch den Administrator der Karte vorgenommen werden.
        /// </summary>
        /// <param name="kartenHandle"></param>
        /// <param name="pinArt">Art der PIN, die deaktiviert werden soll. Das SMC-B hat nur die BMP-PIN, der HBA die PIN.CH und PIN.QES</param>
        public PinAenderung DeaktivierenPin(string kartenHandle, PinArtTyp pinArt)
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.DeaktivierenPin(kartenHandle, pinArt);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Deaktivierung der PIN " + pinArt.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ändert am Kartenterminal die angegebene PIN der Karte. Bei dieser Methode muss eine aktive PIN verwendet werden.
        /// Hier muss der Anwender den alten und dann den neuen PIN am Kartenterminal direkt eingeben. 
        /// Der Konnektor muss darüber hinaus für sicheres PIN-Pad konfiguriert sein.
        /// </summary>
        /// <param name="kartenHandle"></param>
        /// <param name="pinArt">Art der PIN, die geändert werden soll. Das SMC-B hat nur die BMP-PIN, der HBA die PIN.CH und PIN.QES</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public PinAenderung AendernPin(string kartenHandle, PinArtTyp pinArt, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.AendernPin(kartenHandle, pinArt, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Änderung der PIN " + pinArt.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Setzt am Kartenterminal die angegebene PIN der Karte zurück. Bei dieser Methode muss eine gesperre PIN verwendet werden.
        /// Hier muss der Anwender den PUK und ggf. einen neuen PIN am Kartenterminal direkt eingeben.
        /// Der Konnektor muss für sicheres PIN-Pad konfiguriert sein.
        /// </summary>
        /// <param name="kartenHandle"></param>
        /// <param name="pinTyp">Art der PIN, die zurückgesetzt werden soll. Das SMC-B hat nur die BMP-PIN, der HBA die PIN.CH und PIN.QES</param>
        /// <param name="setzenNeuePin">Angabe, ob nach dem Entsperren der PIN eine neue PIN direkt am Kartenterminal gesetzt werden soll</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public PinAenderung EntsperrenPin(string kartenHandle, PinArtTyp pinTyp, bool setzenNeuePin, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.EntsperrenPin(kartenHandle, pinTyp, setzenNeuePin, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Entsperren der PIN " + pinTyp.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Verifiziert eine PIN-Eingabe (BMP, CH) mit einer Kartenaktivierung
        /// </summary>
        /// <param name="kartenHandle">Handle der Karte</param>
        /// <param name="kartenTyp">Art der KArte (SMC-B, HBA)</param>
        /// <param name="userId">ID des Benutzers</param>
        public PinAenderung VerifizierenPin(string kartenHandle, KarteTyp kartenTyp, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.VerifizierenPin(kartenHandle, kartenTyp, userId);
            }
            catch (TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Verifizierung von " + kartenTyp.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region Kartenanforderung

        /// <summary>
        /// Fordert am angegebenen Kartenterminals die angegebene Kartenart an. Die Anforderung einer
        /// Karte wird im Regelfall innerhalb der Anwendung mit einem eingeblendeten Statusfenster über die gesamte Prozessdauer
        /// am Kartenterminal angezeigt.
        /// </summary>
        /// <param name="terminalId">ID des Kartenterminals</param>
        /// <param name="slot">Kartenplatz des Terminals (Lesegerät)</param>
        /// <param name="kartenTyp">Typ der anzufordernden Karte (SMC-B, HBA, eGK)</param>
        /// <param name="anzeigeNachricht">Nachricht am Display des Kartenlesegerätes als Statusanzeige</param>
        /// <param name="timeOut">Zeitdauer in Sekunden des Ausführungszeitraums für diese Operation</param>
        public KarteAnforderung AnfordernKarte(string terminalId, int slot, KarteTyp kartenTyp, string anzeigeNachricht, int timeOut = 20)
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.AnfordernKarte(terminalId, slot, kartenTyp, anzeigeNachricht, timeOut);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Anforderung der Karte in Terminal " + terminalId + " Slot: " + slot.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Wirft am Kartenterminal die Karte mit dem angegebenen Handle aus.
        /// </summary>
        /// <param name="kartenHandle">ICCSN der Karte</param>
        public bool AuswerfenKarte(string kartenHandle, string anzeigeNachricht)
        {
            Logger.LogeintragMethode(true);
            bool ergebnis = false;
            try
            {
                return _tiDaten.AuswerfenKarte(kartenHandle, anzeigeNachricht);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Auswerfen der Karte " + kartenHandle, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region Signaturdienst

        /// <summary>
        /// Ermittelt im Konnektor den Komfortsignatur-Modus für die angegebene Karte bzw. den Benutzer
        /// Bei der Ermittlung ist darauf zu achten, dass PIN.CH verfifiziert wurde, der Nutzer die Echtheit der SMC-B bestätigt hat 
        /// und dass PIN.QES aktiv und verfiziert wurde.
        /// </summary>
        /// <param name="hbaHandle">Kartenhandle der Ausweiskarte</param>
        /// <param name="userId">Name des Benutzeraccounts</param>
        public KomfortSignaturModus GibKomfortSignaturModus(string hbaHandle, string userId)
        {
            Logger.LogeintragMethode(true);
            KomfortSignaturModus modus = new KomfortSignaturModus();
            try
            {
                // An empty ICCSN means the handle could not be resolved. The default modus is then
                // returned unchanged and only a log entry is written.
                if(_tiDaten.GibIccsnZumHandle(hbaHandle) != "")
                {
                    // The connector setting decides first. Only when it allows comfort signature
                    // is the connector asked for the mode. The object returned by that call
                    // replaces modus, so DarfBenutztWerden is set to true again afterwards.
                    modus.DarfBenutztWerden = KonnektorDaten.BenutzenKomfortSignatur;
                    if(modus.DarfBenutztWerden)
                    {
                        modus = _tiDaten.GibKomfortSignaturModus(hbaHandle, userId);
                        modus.DarfBenutztWerden = true;
                    }
                    // The cached flag is updated only for resolvable handles. An unresolved handle
                    // leaves the previous value in place.
                    _istKomfortsignaturAktiviert = modus.DarfBenutztWerden && modus.IstKomfortSignaturAn;
                }
                else
                {
                    Logger.Logeintrag("Handle " + hbaHandle + " gehört nicht zu einem HBA.");
                }
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage des Status der Komfortsignatur für  " + hbaHandle, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return modus;
        }

        /// <summary>
        /// Einmalige Aktivierung der Komfortsignatur für eine bestimmte Karte im Konnektor. 
        /// Wenn die Komfortsignatur durch einen Benutzer aktiv ist, wird die aufrufende HBA-Karte der Komfortsignatur zugeordnet.
        /// Ist die CHA-PIN des HBA verifiziert, kann das NFD-Dokument ohne Angabe der QES-PIN signiert werden.
        /// </summary>
        /// <param name="hbaHandle">Kartenhandle der Ausweiskarte</param>
        /// <param name="userIdAktuell">Name des Benutzeraccounts der aktuell mit der Ausweiskarte eingelesenen wurde</param>
        /// <param name="hbaIccsn">ICCSN des Ausweisdokuments</param>
        public AktivierungKomfortSignatur AktivierenKomfortSignatur(string hbaHandle, string userIdAktuell, string hbaIccsn = "")
        {
            Logger.LogeintragMethode(true);
            AktivierungKomfortSignatur aktivierung = new AktivierungKomfortSignatur();
            try
            {
                // The hbaIccsn parameter is always replaced by the ICCSN resolved from the handle.
                // An empty result skips activation and returns an aktivierung with IstAktiviert
                // left at its default.
                hbaIccsn = GibIccsnZumHandle(hbaHandle);
                if(hbaIccsn != "")
                {
                    // A resolved value that is not exactly 20 digits throws here and is logged by
                    // the catch below.
                    TestIccsn(hbaIccsn);
                    aktivierung.UserIdAlt = userIdAktuell;
                    // This call also refreshes _istKomfortsignaturAktiviert as a side effect.
                    KomfortSignaturModus modus = GibKomfortSignaturModus(hbaHandle, userIdAktuell);
                    if(modus.IstKomfortSignaturMoeglich)
                    {
                        // If comfort signature is already on, the current user id and handle are
                        // reused, and nothing is activated or stored.
                        if(modus.IstKomfortSignaturAn)
                        {
                            aktivierung.IstAktiviert = true;
                            aktivierung.UserIdNeu = userIdAktuell;
                            aktivierung.KartenHandle = hbaHandle;
                        }
                        else
                        {
                            // Activation uses a fresh GUID. What gets stored is
                            // aktivierung.UserIdNeu as set by the activation call, and it is
                            // written only when that call reports success.
                            string neueUserId = Guid.NewGuid().ToString();
                            if(_tiDaten.AktivierenKomfortsignatur(hbaHandle, neueUserId, aktivierung))
                            {
                                // Storing the new user id under the HBA ICCSN makes later
                                // GibUserId calls for this card return the comfort-signature user
                                // id.
                                Konnektor.UserIdDaten daten = new Konnektor.UserIdDaten(Datum);
                                daten.UserId = aktivierung.UserIdNeu;
                                daten.Iccsn = hbaIccsn;
                                _elDaten.EintragenUserIdDaten(daten);
                            }
                        }
                    }
                }
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Aktivierung der Komfortsignatur für  " + hbaHandle, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return aktivierung;
        }

        /// <summary>
        /// Einmalige Deaktivierung der Komfortsignatur für eine bestimmte Karte im Konnektor. 
        /// Bei der Deaktivierung muss die CHA-PIN verifiziert sein.
        /// </summary>
        /// <param name="hbaHandle">Kartenhandle der Ausweiskarte</param>
        /// <param name="userId">Name des Benutzeraccounts</param>
        /// <param name="immerDeaktivieren">Mit diesem Parameter wird die Komfortsignatur immer deaktiviert, auch wenn sie nicht für diesen Account aktiviert wurde</param>
        public bool DeaktivierenKomfortsignatur(string hbaHandle, string userId, bool immerDeaktivieren = false)
        {
            Logger.LogeintragMethode(true);
            bool erfolg = false;
            try
            {
                // Deactivation is attempted only for handles that resolve to an ICCSN. Otherwise
                // the method returns false without contacting the connector.
                if(_tiDaten.GibIccsnZumHandle(hbaHandle) != "")
                    erfolg = _tiDaten.DeaktivierenKomfortsignatur(hbaHandle, userId, immerDeaktivieren);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Deaktivierung der Komfortsignatur für  " + hbaHandle, ex);
                throw ex;
            } 
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return erfolg;
        }

        /// <summary>
        /// Gibt das durch die Karte angegebenen Zertifikat. Je nach Kartentyp sind nur bestimmte Zertifikate verfügbar:
        /// eGK: C.CH.AUT, C.CH.AUT.R2048 und C.CH.AUT.R2048  (verbunden mit PIN-Angabe der CHA-PIN des Patienten)
        /// SMC-B: C.AUT, C.SMKT.AUTR2048, C.HP.ENC 
        /// HBA: C.HP.AUT, C.HP.ENC, C.HP.QES                
        /// </summary>
        /// <param name="kartenHandle">Handle / ICCSN der Karte</param>
        /// <param name="typ">Typ des Zertifikates</param>
        /// <param name="userId">ID des Benutzers (Windows-Kontoname)</param>
        public X509Certificate2 GibKartenZertifikat(string kartenHandle, ZertifikatTyp typ, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.GibKartenZertifikat(kartenHandle, typ, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen des Zertifikats für Karte  " + kartenHandle, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region Zertifikatsdienst

        /// <summary>
        /// Verifiziert das angegebene Zertifikat und gibt das Ergebnis zurück
        /// </summary>
        /// <param name="zertifikat">Das zu prüfende Zertifikat</param>
        /// <param name="verifizierungZeit">Zeit für die Überprüfung des Zertifikats</param>
        /// <param name="userId">Kennung des Benutzers (Windows-Kontoname)</param>
        public ZertifikatErgebnis VerifizierenZertifikat(X509Certificate2 zertifikat, DateTime verifizierungZeit, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.VerifizierenZertifikat(zertifikat, verifizierungZeit, userId);
            }
            catch (TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Überprüfung des Zertifikats", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ermittlung der Ablaufdaten der Verschlüsselungs- und AuthentisierungZertifikate aller gesteckten Karten. 
        /// Die Ablaufdaten werden in der Zeitzone des Konnektors zurückgegeben
        /// </summary>
        /// <param name="cryptTyp">Verschlüsselungstyp des Zertifikates</param>
        public List<ZertifikatAblaufDaten> ErmittelnZertifikateAblaufdatum(ZertifikatCryptTyp cryptTyp)
        {
            Logger.LogeintragMethode(true);
            List<ZertifikatAblaufDaten> ablaufDaten = new List<ZertifikatAblaufDaten>();
            try
            {
                // The card list is read once and passed to the bulk query. The same list is then
                // walked again for the cards the bulk query could not cover.
                List<Karte> alleKarten = _tiDaten.GibAlleKarten();
                ZertifikatAblaufDatenIntern daten = _tiDaten.ErmittelnZertifikateAblaufdatum(cryptTyp, alleKarten);
                if(daten.AblaufDaten.Count > 0)
                    ablaufDaten.AddRange(daten.AblaufDaten);
                if(daten.ZertfikatNichtVorhanden.Count > 0)
                {
                    foreach(var karte in alleKarten)
                    {
                        // eGK and KVK cards are never queried one by one here.
                        if (karte.Typ == KarteTyp.Kvk || karte.Typ == KarteTyp.Egk)
                            continue;
                        // Handles listed as having no certificate are skipped. Entries are trimmed
                        // before the comparison, so stray blanks do not cause a second query.
                        if(daten.ZertfikatNichtVorhanden.Any(k => k.Trim() == karte.Handle))
                            continue;
                        // Cards whose ICCSN already has an entry are not queried again, which
                        // keeps one entry per ICCSN.
                        if(ablaufDaten.FirstOrDefault(e => e.Iccsn == karte.Iccsn) == null)
                        {
                            string userId = "";
                            // Only HBAs need a user id for the query, and it is resolved through
                            // the stored user-id mapping.
                            if(karte.Typ == KarteTyp.Hba)
                                userId = GibUserIdZumHandle(karte.Handle);
                            ZertifikatAblaufDaten zertifikat = _tiDaten.ErmittelnZertifikateAblaufdatumFuerKarte(cryptTyp, karte.Handle, karte.Typ, userId);
                            // An empty Iccsn in the single-card result means no expiry data was
                            // found, so nothing is added.
                            if(zertifikat.Iccsn != "")
                                ablaufDaten.Add(zertifikat);
                        }
                    }
                }
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Überprüfung des Ablaufdatums des Zertifikats aller Karten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ablaufDaten;
        }
        #endregion

        #region Krypto-Dienst

        /// <summary>
        /// Durchführung einer Externen Authentifizierung. 
        /// Diese umfasst die Funktionen zum Anfordern eines Ausweises, abfragen der benötigten PIN, 
        /// Erstellen einer Signatur für die zu signierenden Daten am Kartenterminals.
        /// </summary>
        /// <param name="kartenHandle">Handle des Ausweises oder Definitionsname der Karte</param>
        /// <param name="zuSignierendeDaten">Zu signierenden Daten in Form eines Byte Arrays</param>
        /// <param name="signaturTyp">Typ der Signatur (RSASSA-PSS, ECDSA)</param>
        /// <param name="signaturSchema">Schema der Signatur (SHA-256/Base64-codiert, SHA-256)</param>
        /// <param name="userId">Kennung des Windows-Kontos des Benutzers</param>
        public byte[] GibExterneAuthentifizierung(string kartenHandle, byte[] zuSignierendeDaten, EaSignaturTyp signaturTyp, EaSignaturSchema signaturSchema, string userId = "")
        {
            Logger.LogeintragMethode(true);
            byte[] signatur = new byte[0];
            try
            {
                return _tiDaten.GibExterneAuthentifizierung(kartenHandle, zuSignierendeDaten, signaturTyp, signaturSchema, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der externen Authentifizierung", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Schickt einzelne NFD-Dokumente an den Konnektor und erzeugt, falls mit einem gesteckten HBA und verifizierter BMP möglich, eine qualifizierte elektronische Signatur.
        /// Entspricht dem Operationsaufruf*SignDocument* ab Konnektorversion 3.0
        /// </summary>
        /// <param name="dokument">Instanz der Anweisungsklasse für die Signierung des NFD</param>
        /// <param name="hbaHandle">Kartenhandle des Ausweis- oder Dienstausweisdokuments</param>
        /// <param name="userId">Kennung des Windows-Kontos des Benutzers</param>
        /// <param name="cryptTyp">Form der Signatur für die Zertifikatsversion (Outbound oder Inline)</param>
        /// <param name="aktivierenKomfortSignatur">Angabe, ob die Signatur mittels Komfortsignatur erfolgen kann.</param>
        public SignierenErgebnis SignierenNfdDokument(SignierenParameter dokument, string hbaHandle, string userId, SignaturCryptTyp cryptTyp, bool aktivierenKomfortSignatur = true)
        {
            Logger.LogeintragMethode(true);
            // The handle is checked before the try, so a missing handle throws without an
            // exception log entry.
            if(string.IsNullOrEmpty(hbaHandle))
            {
                string fehler = "Es wurde kein Kartenhandle für die Signatur des NFD-Dokumentes übergeben.";
                Logger.Logeintrag(fehler, LoggingStufe.Fehler);
                throw new TiAdapterException(fehler);
            }
            SignierenErgebnis ergebnis = new SignierenErgebnis();
            ergebnis.KartenHandle = hbaHandle;
            ergebnis.UserId = userId;
            try
            {
                // The default aktivierung has IstAktiviert false. If comfort signature is not
                // requested, the protocol step below therefore writes nothing.
                AktivierungKomfortSignatur aktivierung = new AktivierungKomfortSignatur();
                if(aktivierenKomfortSignatur)
                {
                    aktivierung = PruefenAufKomfortSignatur(hbaHandle, userId);
                    if(aktivierung.IstAktiviert)
                    {
                        // When comfort signature is active, signing uses the handle and user id
                        // stored in the activation instead of the caller's values.
                        hbaHandle = aktivierung.KartenHandle;
                        userId = aktivierung.UserIdNeu;
                    }
                }
                //Aufruf der Operation für die Signierung
                ergebnis = _tiDaten.SignierenNfdDokument(dokument, hbaHandle, userId, cryptTyp);
                // The comfort-signature protocol is written only after a successful signature and
                // only if comfort signature was active. Protocol errors are logged and do not fail
                // the signing.
                if(ergebnis.WarSignierungErfolgreich)
                    EintragenKomfortsignaturProtokoll(aktivierung, dokument.DokumentTyp, dokument.DokumentBeschreibungProtokoll, KonnektorDaten.KonnektorId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der NFD-Signierung", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnis;
        }


        /// <summary>
        /// Schickt einzelne Dokumente an den Konnektor und erzeugt, falls mit einem gesteckten HBA und verifizierter BMP möglich, eine qualifizierte elektronische Signatur.
        /// Entspricht dem Operationsaufruf*SignDocument* ab Konnektorversion 3.3
        /// </summary>
        /// <param name="dokumente">Liste der zusigneirenden Dokumente</param>
        /// <param name="hbaHandle">Kartenhandle des Ausweis- oder Dienstausweisdokuments</param>
        /// <param name="cryptTyp">Form der Signatur für die Zertifikatsversion (Outbound oder Inline)</param>
        /// <param name="userId">Kennung des Windows-Kontos des Benutzers</param>
        /// <param name="aktivierenKomfortSignatur">Angabe, ob die Signatur mittels Komfortsignatur erfolgen kann.</param>
        public List<SignierenErgebnis> SignierenDokument(List<SignierenParameter> dokumente, string hbaHandle, SignaturCryptTyp cryptTyp, string userId = "", bool aktivierenKomfortSignatur = true)
        {
            Logger.LogeintragMethode(true);
            if(string.IsNullOrEmpty(hbaHandle))
            {
                string fehler = "Es wurde kein Kartenhandle für die Signatur des Dokumentes übergeben.";
                Logger.Logeintrag(fehler, LoggingStufe.Fehler);
                throw new TiAdapterException(fehler);
            }
            List<SignierenErgebnis> ergebnisse = new List<SignierenErgebnis>();
            try
            {
                AktivierungKomfortSignatur aktivierung = new AktivierungKomfortSignatur();
                if(aktivierenKomfortSignatur)
                {
                    aktivierung = PruefenAufKomfortSignatur(hbaHandle, userId);
                    if(aktivierung.IstAktiviert)
                    {
                        hbaHandle = aktivierung.KartenHandle;
                        userId = aktivierung.UserIdNeu;
                    }
                }
                //Aufruf der Operation für die Signierung
                ergebnisse = _tiDaten.SignierenDokument(dokumente, hbaHandle, cryptTyp, userId);
                // Results are matched to the input documents by DokumentId. A result with no
                // matching input document gets no protocol entry.
                foreach(var sigDokument in ergebnisse)
                {
                    if(sigDokument.WarSignierungErfolgreich)
                    {
                        SignierenParameter sigDaten = dokumente.FirstOrDefault(d => d.DokumentId == sigDokument.DokumentId);
                        if(sigDaten != null)
                            EintragenKomfortsignaturProtokoll(aktivierung, sigDaten.DokumentTyp, sigDaten.DokumentBeschreibungProtokoll, KonnektorDaten.KonnektorId);
                    }
                }
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Dokument-Signierung", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnisse;
        }

        /// <summary>
        /// Decides whether comfort signature should be used for this signing call and returns the
        /// handle and user id to sign with. It needs a non-empty userId and signatureservice
        /// version 7.5.0 or higher; otherwise the caller's values are returned unchanged.
        /// </summary>
        private AktivierungKomfortSignatur PruefenAufKomfortSignatur(string hbaHandle, string userId)
        {
            AktivierungKomfortSignatur aktivierung = new AktivierungKomfortSignatur();
            // Both user ids start as the caller's id, so an aktivierung that was not activated
            // leaves the signing identity unchanged.
            aktivierung.UserIdAlt = aktivierung.UserIdNeu = userId;
            aktivierung.KartenHandle = hbaHandle;
            // GibDienstVersion is reached only for a non-empty userId, because && short-circuits.
            if(!string.IsNullOrEmpty(userId) && GibDienstVersion("signatureservice") >= new System.Version(7, 5, 0))
            {
                if(KonnektorDaten.BenutzenKomfortSignatur)
                {
                    // Activation failures are swallowed, so signing falls back to the caller's
                    // handle and user id instead of failing.
                    try
                    {
                        aktivierung = AktivierenKomfortSignatur(hbaHandle, userId);
                    }
                    catch
                    {
                    }
                }
                else if(_istKomfortsignaturAktiviert)
                {
                    try
                    {
                        DeaktivierenKomfortsignatur(hbaHandle, userId);
                    }
                    catch
                    {
                    }
                }
            }
            return aktivierung;
        }

        /// <summary>
        /// Writes one comfort-signature protocol entry per signed document, under the LANR of the
        /// HBA used. It does nothing when comfort signature was not active, and it never throws.
        /// </summary>
        private void EintragenKomfortsignaturProtokoll(AktivierungKomfortSignatur aktivierung, string dokumentTyp, string dokumentBeschreibung, int konnektorId)
        {
            if(aktivierung.IstAktiviert)
            {
                try
                {
                    // The handle is mapped back to the card through the full card list to get its
                    // ICCSN. If the card is no longer listed, no entry is written.
                    Karte karte = GibAlleKarten().FirstOrDefault(k => k.Handle == aktivierung.KartenHandle);
                    if(karte != null)
                    {
                        string lanr = _elDaten.GibHbaLanr(karte.Iccsn);
                        _elDaten.EintragenKomfortProtokoll(lanr, dokumentTyp, dokumentBeschreibung, konnektorId);
                    }
                }
                catch(Exception ex)
                {
                    LogeintragAusnahme("Ausnahme bei der Protokollierung der Komfortsignatur", ex);
                }
            }
        }

        /// <summary>
        /// Verifiziert die signierten Daten und gibt das Ergebnis zurück
        /// </summary>
        /// <param name="signaturTyp">Art der Signatur</param>
        /// <param name="kurzText">Auftrag für die Verifizierung</param>
        /// <param name="signierteDaten">Signierte Daten als Byte-Array</param>
        /// <param name="xmlDaten">Alternativ zu "Signierte Daten" können die signierten Daten als XML an den Konnektor übergeben werden</param>
        public VerifizierungErgebnis VerifizierenDokument(SignaturTypTyp signaturTyp, string kurzText, byte[] signierteDaten, string xmlDaten = "")
        {
            Logger.LogeintragMethode(true);
            VerifizierungErgebnis ergebnis = new VerifizierungErgebnis();
            try
            {
                ergebnis = _tiDaten.VerifizierenDokument(signaturTyp, kurzText, signierteDaten, xmlDaten);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Verifizierung des Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnis;
        }

        /// <summary>
        /// Verifiziert ein signiertes NFD-Dokuments und gibt das Ergebnis zurück
        /// </summary>
        /// <param name="dokumentId">Kennung des Dokuments</param>
        /// <param name="kurzText">Auftrag für die Verifizierung</param>
        /// <param name="nfdXml">Bearbeitetes signiertes NFD-Dokument</param>
        public bool VerifizierenNfdDokument(string dokumentId, string kurzText, string nfdXml)
        {
            Logger.LogeintragMethode(true);
            bool ergebnis = false;
            try
            {
                ergebnis = _tiDaten.VerifizierenNfdDokument(dokumentId, kurzText, nfdXml);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme bei der Verifizierung des NFD-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnis;
        }
        #endregion

        #region Fachdienste FD2  Notfalldaten, Elektronsiche Patientenakte, eMedicationPlan

        /// <summary>
        /// Holt die gespeicherten Notfalldaten für die gesteckte eGK. Ggf. kann ein aktualisiertes Dokument mit der aktuellen Version der Dokumentenschablone 
        /// aus der VSD0071 für Notfalldaten erstellt werden.
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest. Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="istNotfall">Angabe, ob der Zugriff durch einen Notfall ausgelöst wird</param>
        /// <param name="istUpdate">Angabe, ob die Daten aktualisiert werden sollen</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public NfdErgebnis LesenNfdDokument(string egkHandle, string hbaHandle, bool istNotfall, bool istUpdate, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.LesenNfdDokument(egkHandle, hbaHandle, istNotfall, istUpdate, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen des NFD-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Schreibt die signierten Notfalldaten in die gesteckte eGK. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="nfdXml">XML-String des Notfalldaten</param>
        /// <param name="signierteNFD">Signierter  Byte-Array der Notafalldaten</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public bool SchreibenNfdDokument(string egkHandle, string hbaHandle, string nfdXml, byte[] signierteNFD, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.SchreibenNfdDokument(egkHandle, hbaHandle, nfdXml, signierteNFD, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Schreiben des NFD-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Entfernt die Notfalldaten aus der eGK. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public bool LoeschenNfdDokument(string egkHandle, string hbaHandle, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.LoeschenNfdDokument(egkHandle, hbaHandle, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen des NFD-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Holt die gespeicherten DPE-Daten der Patientenakte für die gesteckte eGK aus der gematik-Cloud. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="istNotfall">Angabe, ob der Zugriff durch einen Notfall ausgelöst wird</param>
        /// <param name="istUpdate">Angabe, ob die Daten aktualisiert werden sollen</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public string LesenDpeDokument(string egkHandle, string hbaHandle, bool istNotfall, bool istUpdate, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.LesenDpeDokument(egkHandle, hbaHandle, istNotfall, istUpdate, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen des DPE-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Schreibt die signierten DPE-Daten  in die Cloud für die gesteckte eGK. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="dpeXml">XML-String der Daten der Patientenakte</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public bool SchreibenDpeDokument(string egkHandle, string hbaHandle, string dpeXml, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.SchreibenDpeDokument(egkHandle, hbaHandle, dpeXml, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Schreiben des DPE-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Löscht die DPE-Daten der Patientenakte. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public bool LoeschenDpeDokument(string egkHandle, string hbaHandle, string userId = "")
        {
            Logger.LogeintragMethode(true);
            try
            {
                return _tiDaten.LoeschenDpeDokument(egkHandle, hbaHandle, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen des DPE-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Holt die gespeicherten eMedicationPlan-Daten für die gesteckte eGK aus der gematik-Cloud. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest. Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="istVertreter">Angabe, ob die Daten durch einen Stellvertreter gelesen werden soll</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public EmpErgebnis LesenEmpDokument(string egkHandle, string hbaHandle, bool istVertreter, string userId = "")
        {
            Logger.LogeintragMethode(true);
            EmpErgebnis ergebnis = new EmpErgebnis();
            try
            {
                ergebnis = _tiDaten.LesenEmpDokument(egkHandle, hbaHandle, istVertreter, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen des EMP-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnis;
        }

        /// <summary>
        /// Schreibt die signierten Daten des Eme-Dokuments in die Cloud für die gesteckte eGK. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="empXml">XML-String der Daten des eMedicationPlans</param>
        /// <param name="istVertreter">Angabe, ob die Daten durch einen Stellvertreter gelesen werden soll</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public EmpErgebnis SchreibenEmpDokument(string egkHandle, string hbaHandle, string empXml, bool istVertreter, string userId = "")
        {
            Logger.LogeintragMethode(true);
            EmpErgebnis ergebnis = new EmpErgebnis();
            try
            {
                ergebnis = _tiDaten.SchreibenEmpDokument(egkHandle, hbaHandle, empXml, istVertreter, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Schreiben des EMP-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnis;
        }

        /// <summary>
        /// Holt die gespeicherten Einwilligungsdaten für das eMedicationPlan-Dokument für die gesteckte eGK aus der gematik-Cloud. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public EmpErgebnis LesenEmpEinwilligung(string egkHandle, string hbaHandle, string userId = "")
        {
            Logger.LogeintragMethode(true);
            EmpErgebnis ergebnis = new EmpErgebnis();
            try
            {
                ergebnis = _tiDaten.LesenEmpEinwilligung(egkHandle, hbaHandle, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen der Einwilligung des EMP-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnis;
        }

        /// <summary>
        /// Speichert die Einwilligungsanforderung für den Zugriff auf das EMP-Dokument in der Cloud. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="einwilligungXml">Einwilligung des Versicherten xin Form eines XML-Strings</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public EmpErgebnis SchreibenEmpEinwilligung(string egkHandle, string hbaHandle, string einwilligungXml, string userId = "")
        {
            Logger.LogeintragMethode(true);
            EmpErgebnis ergebnis = new EmpErgebnis();
            try
            {
                ergebnis = _tiDaten.SchreibenEmpEinwilligung(egkHandle, hbaHandle, einwilligungXml, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Schreiben der Einwilligung des EMP-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnis;
        }

        /// <summary>
        /// Löscht die Einwilligungsanforderung für den Zugriff auf das EMP-Dokument in der Cloud. 
        /// </summary>
        /// <param name="egkHandle">Kartenhandle der eGK, für das die Notfalldaten gelesen werden</param>
        /// <param name="hbaHandle">Kartenhandle des Arztes, der die Daten liest.Der Parameter ist nur dann notwendig, wenn im Konnektor der Abruf der Daten per PIN.CH / BMP gesichert wurde.</param>
        /// <param name="userId">Kennung des Benutzers</param>
        public EmpErgebnis LoeschenEmpEinwilligung(string egkHandle, string hbaHandle, string userId = "")
        {
            Logger.LogeintragMethode(true);
            EmpErgebnis ergebnis = new EmpErgebnis();
            try
            {
                ergebnis = _tiDaten.LoeschenEmpEinwilligung(egkHandle, hbaHandle, userId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen der Einwilligung des EMP-Dokuments", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ergebnis;
        }
        #endregion

        #region Konnektor, Mandant

        /// <summary>
        /// Ruft alle im EL-Windows-Administrationsdienst gespeicherte Konnektoren ab
        /// </summary>
        public List<Konnektor> GibAlleKonnektordaten()
        {
            Logger.LogeintragMethode(true);
            List<Konnektor> alleDaten = new List<Konnektor>();
            try
            {
                // The connectors are loaded one query per id. An empty id list returns an empty
                // list.
                List<int> alleIds = _elDaten.GibAlleKonektorIds();
                foreach(int id in alleIds)
                {
                    alleDaten.Add(_elDaten.GibKonnektorDaten(id));
                }
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen aller Konnektordaten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return alleDaten;
        }

        /// <summary>
        /// Fügt einen Konnektor hinzu bzw. ändert die Werte
        /// </summary>
        /// <param name="konnektor">Daten des bzw. der Konnektors</param>
        public void EinfuegenKonnektor(Konnektor konnektor)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EintragenKonnektordDaten(konnektor);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Eintragen der Konnektordaten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }

        }

        /// <summary>
        /// Löscht die Daten des Konnektors
        /// </summary>
        /// <param name="konnektorId">Daten des bzw. der Konnektors</param>
        public void LoeschenKonnektor(int konnektorId)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.LoeschenKonnektornDaten(konnektorId);
                // If the deleted connector is the current one, KonnektorDaten is replaced by an
                // empty Konnektor so no stale data stays in use.
                if(konnektorId == KonnektorDaten.KonnektorId)
                    KonnektorDaten = new Konnektor();
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen der Konnektordaten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ruft alle im EL-Windows-Administrationsdienst für dem Konnektor gespeicherten Mandanten ab
        /// </summary>
        /// <param name="konnektorId">Kennung des Konnektors für den die Mandanten ermittelt werden sollen</param>
        public List<Mandant> GibAlleMandantenZumKonnektor(int konnektorId)
        {
            List<Mandant> alleDaten = null;
            Logger.LogeintragMethode(true);
            try
            {
                alleDaten = _elDaten.GibAlleMandantenZumKonnektor(konnektorId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Einlesen aller Mandanten für Konnektor " + konnektorId.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return alleDaten;
        }

        /// <summary>
        /// Fügt den TI-Mandanten zum Konnektor hinzu bzw. ändert die Daten im EL-Windows-Administrationsdienst
        /// </summary>
        /// <param name="mandant">Daten des Mandanten</param>
        public void EinfuegenMandant(Mandant mandant)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EintragenMandantenDaten(mandant);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Eintragen der Mandantendaten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }

        }

        /// <summary>
        /// Löscht den TI-Mandanten zum Konnektor aus dem EL-Windows-Administrationsdienst
        /// </summary>
        /// <param name="mandant">Daten des Mandanten</param>
        public void LoeschenMandant(Mandant mandant)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.LoeschenMandantenDaten(mandant);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen der Mandantendaten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Überprüft, ob die TI-Parameter nicht aktualisiert werden müssen
        /// </summary>
        /// <param name="mandant">Mndant</param>
        /// <param name="clientId">Client-ID</param>
        /// <param name="arbeitsplatz">Arbeitsplatz</param>
        public bool UeberpruefenTiParameter(string mandant, string clientId, string arbeitsplatz)
        {
            Logger.LogeintragMethode(true);
            bool aktualisierung = false;
            try
            {
                aktualisierung = _tiDaten.UeberpruefenTiParameter(mandant, clientId, arbeitsplatz);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme bei der Überprüfung der TI-Parameter", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return aktualisierung;
        }
        #endregion

        #region Verwaltung der Ereignisse

        /// <summary>
        /// Ruft alle abonnierten Ereignisse des Konnektors für den betreffenden Mandanten und Arbeitsplatz ab
        /// </summary>
        public List<StandardEreignis> GibStandardEreignisse()
        {
            Logger.LogeintragMethode(true);
            List<StandardEreignis> ereignisse = new List<StandardEreignis>();
            try
            {
                ereignisse = _elDaten.GibStandardEreignisse();
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme bei der Lesen der Standardereignisse", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ereignisse;
        }

        /// <summary>
        /// Ruft die gespeicherten Ereignisse, die für ein Mandanten, bzw. Arbeitsplatz abonniert wurden, ab.
        /// </summary>
        /// <param name="konnektorId">Kennung der aufrufenden Konnektorkonfiguration</param>
        /// <param name="mandant">Name des EL-Mandanten mit der TI-Konfiguration</param>
        /// <param name="platz">Bezeichnung des Arbeitsplatzes im EL-Windows</param>
        public List<Ereignis> GibGespeicherteEreignisse(int konnektorId, string mandant, string platz)
        {
            Logger.LogeintragMethode(true);
            List<Ereignis> ereignisse = new List<Ereignis>();
            try
            {
                ereignisse = _elDaten.GibGespeicherteEreignisse(konnektorId, mandant, platz);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen der gespeicherten Ereignisse für TI-Mandant " + mandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ereignisse;
        }

        /// <summary>
        /// Migriert die aktiven Ereignisse aus der TI-Anwendung auf die Datenbankbelegung
        /// </summary>
        /// <param name="ereignisse">Liste der zu migrierten Ereignisse</param>
        /// <param name="konnektorId">Kennung der aufrufenden Konnektorkonfiguration</param>
        /// <param name="mandant">Name des EL-Mandanten mit der TI-Konfiguration</param>
        /// <param name="platz">Bezeichnung des Arbeitsplatzes im EL-Windows</param>
        public void EinfuegenGespeicherteEreignisse(List<Ereignis> ereignisse, int konnektorId, string mandant, string platz)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EintragenEreignisse(ereignisse, konnektorId, mandant, platz);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Schreiben der gespeicherten Ereignisse für TI-Mandant " + mandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Startet die Ereignisverwaltung.
        /// </summary>
        public EreignisClient StartenEreignisverwaltung()
        {
            Logger.LogeintragMethode(true);
            // The guard makes a call made before Init fail with a clear message instead of a null
            // dereference.
            if(KonnektorDaten == null || DienstVerwaltung == null)
            {
                string fehler = "Der TI-Adapter wurde noch nicht initialisiert. Eine Verwaltung der Ereignisse ist somit nicht möglich.";
                Logger.Logeintrag(fehler, LoggingStufe.Fehler);
                throw new TiAdapterException(fehler);
            }
            EreignisClient client = null;
            try
            {
                // The local IP is determined through DienstVerwaltung and passed to the event
                // client along with the connector data and workstation.
                string lokaleIp = DienstVerwaltung.ErmittelnLokaleIp();
                client = _tiDaten.StartenEreignisVerwaltung(KonnektorDaten, ArbeitsPlatz, lokaleIp);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Starten der Ereignisverwaltung", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return client;
        }

        /// <summary>
        /// Beendet die Ereignisverwaltung.
        /// </summary>
        public void BeendenEreignisVerwaltung(EreignisClient ereignisClient)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _tiDaten.BeendenEreignisVerwaltung(ereignisClient);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Beenden der Ereignisverwaltung", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ruft alle abonnierten Ereignisse des Konnektors für den betreffenden Mandanten und Arbeitsplatz ab
        /// </summary>
        public List<Ereignis> GibAbonnierteEreignisse()
        {
            Logger.LogeintragMethode(true);
            List<Ereignis> ereignisse = new List<Ereignis>();
            try
            {
                ereignisse = _tiDaten.GibEreignisse();
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme bei der Lesen der abonnierten Ereignisse", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ereignisse;
        }

        /// <summary>
        /// Erneuert die Ablauzeit aller angemeldeter Ereignisse im Konnektor
        /// </summary>
        /// <param name="aboIds">Liste der zu ernemuernden Konnektor_Ereignisse</param>
        public void ErneuernEreignisse(List<string> aboIds)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _tiDaten.ErneuernEreignisse(aboIds);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Erneuern der Ablaufzeit der Ereignisse ", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Meldet ein Ereignis durch einen EreignisClient am Konnektor ab
        /// </summary>
        /// <param name="ereignisClient">Ereignisclinet beim abzumeldeden am Konnektor</param>
        /// <param name="aboId">Kennkung des abonnierten Ereignisses</param>
        public void AbmeldenEreignis(EreignisClient ereignisClient, string aboId)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _tiDaten.AbmeldenEreignis(ereignisClient, aboId);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Abmelden des Ereignis " + aboId, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Abonniert auf einem Konnektor ein Ereignis
        /// </summary>
        /// <param name="ereignisClient">Ereignisclinet beim anzumeldeden am Konnektor</param>
        /// <param name="topic">URI des abzumeldenen Ereignisses</param>
        /// <param name="filter">Filter zur Eingrenzung des Ereignisses</param>
        public Ereignis AbonnierenEreignis(EreignisClient ereignisClient, string topic, string filter)
        {
            Logger.LogeintragMethode(true);
            Ereignis ereignis = new Ereignis();
            try
            {
                ereignis = _tiDaten.AbonnierenEreignis(ereignisClient, topic, filter);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Abonnieren des Ereignis " + topic, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return ereignis;
        }
        #endregion

        #region EL-Krankenkassenclients
        /// <summary>
        /// Ruft die KIM-Plätze von einem EL-Krankenkassenclient ab
        /// </summary>
        /// <param name="manadant">Kenner des EL-Mandanten, für den die KIM-Constraints und Client-Domänen abgerufen werden</param>
        [Obsolete("Wird ab dem 1.1.24 nicht mehr verwendet. Ein ähnliche Methode ist GibStationenInTi.", false)]
        public List<KimPlatz> GibKimPlaetze(string manadant)
        {
            List<KimPlatz> plaetze = new List<KimPlatz>();
            Logger.LogeintragMethode(true);
            try
            {
                plaetze = _elDaten.GibKimPlaetze(manadant);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen des KIM-Arbeitsplatzdaten für Mandanten " + manadant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return plaetze;
        }

        /// <summary>
        /// Speichert die KIM-Plätze in von einem EL-Krankenkassenclient
        /// </summary>
        /// <param name="platz">Instanz der Daten für den Platz</param>
        [Obsolete("Wird ab dem 1.1.24 nicht mehr verwendet.", false)]
        public void EinfuegenKimPlatz(KimPlatz platz)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EintragenKimPlatz(platz);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Einfügen des KIM-Arbeitsplatzdaten für Mandanten " + platz.ElMandant + " und Platz " + platz.Arbeitsplatz, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Löscht die KIM-Plätze von einem EL-Krankenkassenclient
        /// </summary>
        /// <param name="mandant">Kenner des EL-Mandanten, für den die KIM-Constraints gelöscht werden sollen</param>
        /// <param name="platz">Name des EL-Kassenplatzes, for den der KIM-Platz gelöscht werden soll</param>
        [Obsolete("Wird ab dem 1.1.24 nicht mehr verwendet.", false)]
        public void LoeschenKimPlatz(string mandant, string platz)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.LoeschenKimPlatz(mandant, platz);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Einfügen des KIM-Arbeitsplatzdaten für Mandanten " + mandant + " und Platz " + platz, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Ruft die KIM-Dienstdaten von einem EL-Krankenkassenclient ab
        /// </summary>
        /// <param name="mandant">Kenner des EL-Mandanten, für den die KIM-Constraints und Client-Domänen abgerufen werden sollen</param>
        [Obsolete("Wird ab dem 1.1.24 durch die Methode GibAlleClientModule ersetzt.", false)]
        public KimDienst GibKimDienst(string mandant)
        {
            Logger.LogeintragMethode(true);
            KimDienst dienst = new KimDienst();
            try
            {
                dienst = _elDaten.GibKimDienst(mandant);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen des KIM-Dienstdaten für Mandanten " + mandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return dienst;
        }

        /// <summary>
        /// Speichert die KIM-Dienstdaten für die EL-Krankenkassenclients
        /// </summary>
        /// <param name="dienst">Instanz der Daten für den Dienst</param>
        [Obsolete("Wird ab dem 1.1.24 durch die Methode EinfuegenClientModul ersetzt.", false)]
        public void EinfuegenKimDienst(KimDienst dienst)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EintragenKimDienst(dienst);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Einfügen des KIM-Dienstdaten für Mandanten " + dienst.ElMandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Löscht die KIM-Dienstdaten von einem EL-Krankenkassenclient
        /// </summary>
        /// <param name="mandant">Kenner des EL-Mandanten, für den die KIM-Constraints gelöscht werden sollen</param>
        [Obsolete("Wird ab dem 1.1.24 durch die Methode LoeschenClientModul ersetzt.", false)]
        public void LoeschenKimDienst(string mandant)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.LoeschenKimDienst(mandant);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen des KIM-Dienstdaten für Mandanten " + mandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region Mailkonten

        /// <summary>
        /// Liest alle Email-Konten aus dem EL-Windows-Adminstrationsdienst ein. Auch der Passwortwert wird mit dem Wert einlesen, aber nicht benutzt.
        /// </summary>
        public List<MailKonto> GibAlleMailkonten()
        {
            Logger.LogeintragMethode(true);
            List<MailKonto> konten = new List<MailKonto>();
            try
            {
                // This uses ELMandant from Init, which is null before Init has run.
                konten = _elDaten.GibAlleMailkonten(ELMandant);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen aller Email-Konten für Mandant " + ELMandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return konten;
        }

        /// <summary>
        /// Schreibt einen Eintrag im EL-Windows-Administrationsdienst für ein EmailKonto für den EL-Mandanten der TI-Adapter-Instanz.
        /// </summary>
        /// <param name="konto">Instanz der Datenklasse MailKonto mit den Kontodaten</param>
        public void EinfuegenMailKonto(MailKonto konto)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EinfuegenMailKonto(konto);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Eintragen des Email-Kontos " + konto.Adresse, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Löscht ein durch Parameter angegebenes Email-Konto
        /// </summary>
        /// <param name="adresse">EMail-Adresse des zu löschenden Kontos</param>
        public void LoeschenMailKonto(string adresse)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.LoeschenMailKonto(adresse);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen des Email-Kontos " + adresse, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region Util-Klasse

        /// <summary>
        /// Ruft alle TI-Arbeitsplätze des EL-Mandanten ab.
        /// </summary>
        public List<string> GibStationenInTi()
        {
            Logger.LogeintragMethode(true);
            List<string> platze = new List<string>();
            try
            {
                platze = _elDaten.GibStationenInTi(ELMandant);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen aller TI-Arbeitsplätze für Mandant " + ELMandant, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return platze;
        }
        #endregion

        #region Private Methoden

        /// <summary>
        /// Accepts exactly 20 decimal digits. The regex is not anchored, so it alone would accept
        /// longer strings that contain 20 digits; the length check closes that. For example,
        /// "12345678901234567890" passes, while the same digits plus one more fail on length.
        /// </summary>
        private void TestIccsn(string iccsn)
        {
            if(iccsn == null)
                throw new TiAdapterException("Es wurde kein Wert für die ICCSN übergeben.");
            Regex iccsnFormat = new Regex("[0-9]{20}");
            if(!iccsnFormat.Match(iccsn).Success || iccsn.Length != 20)
                throw new TiAdapterException("Die Nummer " + iccsn + " ist keine gültige ICCSN.");
        }


        /// <summary>
        /// Builds one error entry holding the message, the SOAP trace when a TiAdapterException
        /// carries one, and the stack trace, and logs it at error level.
        /// </summary>
        private void LogeintragAusnahme(string text, Exception ex)
        {
            text += ": " + ex.Message;
            if(ex is TiAdapterException)
            {
                TiAdapterException ex2 = ex as TiAdapterException;
                if(!string.IsNullOrEmpty(ex2.TiTrace))
                    text += Environment.NewLine + "SOAP-TRACE:" + Environment.NewLine + ex2.TiTrace;
            }
            text += Environment.NewLine + "STACKTRACE:" + Environment.NewLine + ex.StackTrace;
            Logger.Logeintrag(text, LoggingStufe.Fehler);
        }

        /// <summary>
        /// Lookup failures are logged and turned into "". Callers treat "" as "handle does not
        /// belong to a resolvable card".
        /// </summary>
        private string GibIccsnZumHandle(string kartenHandle)
        {
            string iccsn = "";
            try
            {
                iccsn = _tiDaten.GibIccsnZumHandle(kartenHandle);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme bei der Abfrage der ICCSN zum Kartenhandle", ex);
            }
            return iccsn;
        }
        #endregion

        #region Konnektoradministrator

        /// <summary>
        /// Ruft alle für dem Konnektor konfigurierten Administratoren ab
        /// </summary>
        /// <param name="konnektorId">Kennung des Konnektors für den die Mandanten ermittelt werden sollen</param>
        public List<KonnektorAdmin> GibKonnektorAdmins(int konnektorId)
        {
            List<KonnektorAdmin> alleDaten = null;
            Logger.LogeintragMethode(true);
            try
            {
                alleDaten = _elDaten.GibKonnektorAdmins(konnektorId);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Einlesen aller Administratoren für Konnektor " + konnektorId.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return alleDaten;
        }

        /// <summary>
        /// Fügt einen KonnektorAdmin hinzu bzw. ändert die Daten 
        /// </summary>
        /// <param name="admin">Datenobjekt des KonnektorAdmins</param>
        public void EintragenKonnektorAdmin(KonnektorAdmin admin)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EintragenKonnektorAdmin(admin);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim der Änderung der Administratorendaten für Konto " + admin.Kontoname, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Löscht die Daten des KonnektorAdmins
        /// </summary>
        /// <param name="admin">Datenobjekt des KonnektorAdmins</param>
        public void LoeschenKonnektorAdmin(KonnektorAdmin admin)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.LoeschenKonnektorAdmin(admin);
            }
            catch(TiAdapterException ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen der Administratorendaten für Konto " + admin.Kontoname, ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region Clienzmodule

        /// <summary>
        /// Ruft die spezifischen Eigenschaften des gewünschten Clients
        /// </summary>
        /// <param name="id">Kennung des Clientmoduls, dessen Eigenschaften abgerufen werden sollen</param>
        public ClientModul GibClientModul(int id)
        {
            Logger.LogeintragMethode(true);
            ClientModul modul = new ClientModul();
            try
            {
                modul = _elDaten.GibClientModul(id);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen des Clientmoduls " + id.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return modul;
        }

        /// <summary>
        /// Ruft die spezifischen Eigenschaften für alle Module für den EL-Mandanten ab
        /// </summary>
        public List<ClientModul> GibAlleClientModule()
        {
            Logger.LogeintragMethode(true);
            List<ClientModul> module = new List<ClientModul>();
            try
            {
                // The list is filled in place by the call, so it is returned even when the call
                // adds nothing.
                _elDaten.GibAlleClientModule(module);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Lesen aller Clientmoduldaten", ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return module;
        }

        /// <summary>
        /// Fügt ein Clientmodul hinzu bzw. ändert den Eintrag
        /// </summary>
        /// <param name="modul">Instanz der Daten für ein Clientmodul</param>
        public void EinfuegenClientModul(ClientModul modul)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.EintragenClientModul(modul);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Einfügen des Clientmoduldaten mit der ID " + modul.Id.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }

        /// <summary>
        /// Löscht ein Clientmodul
        /// </summary>
        /// <param name="id">Kennung des zu löschenden Eintrags</param>
        public void LoeschenClientModul(int id)
        {
            Logger.LogeintragMethode(true);
            try
            {
                _elDaten.LoeschenClientModul(id);
            }
            catch(Exception ex)
            {
                LogeintragAusnahme("Ausnahme beim Löschen des Clientmoduls " + id.ToString(), ex);
                throw ex;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
        }
        #endregion

        #region ePA

        /// <summary>
        /// Gibt die elektronische Patientenakte-Daten zurück für den aktuellen Nutzer zurück
        /// </summary>
        public EpaDaten GibEpaDaten()
        {
            Logger.LogeintragMethode(true);
            EpaDaten epaDaten = new EpaDaten();
            try
            {
                KonnektorKontext attribut = DienstVerwaltung.GibDienstKontext("phrservice");
                epaDaten.PhrServiceUrl = attribut.Konnektoradresse;
                // The version is parsed only when present. System.Version throws on a malformed
                // string, and that exception is not caught by this catch block.
                if(!string.IsNullOrEmpty(attribut.ServiceVersion))
                    epaDaten.PhrServiceVersion = new System.Version(attribut.ServiceVersion);
                attribut = DienstVerwaltung.GibDienstKontext("phrmanagementservice");
                epaDaten.PhrManagementUrl = attribut.Konnektoradresse;
                if(!string.IsNullOrEmpty(attribut.ServiceVersion))
                    epaDaten.PhrManagementVersion = new System.Version(attribut.ServiceVersion);
            }
            catch(TiAdapterException)
            {
                throw;
            }
            finally
            {
                Logger.LogeintragMethode(false);
            }
            return epaDaten;
        }

        #endregion
        /// <summary>
        /// The AppDomain handler writes unhandled exceptions to this client's log. ExceptionObject
        /// is cast with "as", which yields null for objects that are not an Exception.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Logeintrag("Unbehandelte Ausnahme für TiAdapterClient: ", e.ExceptionObject as Exception);
            Logger.Logeintrag((e.ExceptionObject as Exception).StackTrace);
        }
    }
}
