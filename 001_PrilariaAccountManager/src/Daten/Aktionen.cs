/*
 * Bundles the account manager's operations in one object. It reads cards, accounts and client
 * modules through the TiAdapterClient. It writes the configuration of the client-module program,
 * then starts, stops and routes it. Accounts are registered through AdministrationsModul, REST
 * calls go through ClientModulRest, and directory lookups through LdapManager. Connector and
 * Mandant are taken from the adapter in the constructor, and the client-module list is read lazily
 * into _clientModule. Most adapter access runs through Ausfuehren, which lets
 * AccountManagerException pass and turns every other exception into a logged ClientModulException.
 * Account operations first look up the account's plugged card and, for HBA accounts, the user id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.IsisMtt.X509;
using Org.BouncyCastle.X509;
using Prilaria.AccountManager.Ausnahmen;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;
using Prilaria.TiAdapter;

namespace Prilaria.AccountManager.Daten
{
    /// <summary>
    /// Führt die Aktionen des AccountManagers aus: EL-Daten über den TiAdapter, Clientmodul-Programm,
    /// Administrationsmodul und REST des Clientmoduls, Verzeichnisdienst
    /// </summary>
    internal class Aktionen
    {
        /// <summary>
        /// Cache behind ClientModule. Null means not yet read or invalidated: ErzeugenCmTabelle
        /// sets it back to null after inserting a module, so the next access queries the adapter
        /// again.
        /// </summary>
        private List<ClientModulDaten> _clientModule;

        public Aktionen(TiAdapterClient tiAdapter, string elWinPfad, string arbeitsPlatz, string elLokal, IAccountLogger logger)
        {
            TiAdapter = tiAdapter;
            ArbeitsPlatz = arbeitsPlatz;
            Logger = logger;
            // Both references are read once here, and every later method uses these properties.
            // Konnektor may be null, which GibKonnektorDaten reports as a ClientModulException.
            Konnektor = tiAdapter.KonnektorDaten;
            Mandant = tiAdapter.MandantDaten;
            // Das Clientmodul wird im lokalen EL-Ordner (sonst im EL-Ordner) im Unterordner KIM ausgeführt
            CmParameter = new ClientModulParameter
            {
                ProgrammPfad = Path.Combine(string.IsNullOrEmpty(elLokal) ? elWinPfad : elLokal, "KIM"),
                ProgrammName = "clientmodul.exe",
                KonfigurationYaml = "konfiguration.yml",
                KonfigurationBin = "konfiguration.bin",
                ProzessIdDatei = "clientmodul.pid",
                AdminYaml = "admin.yml"
            };
        }

        #region Properties
        private TiAdapterClient TiAdapter { get; set; }
        private string ArbeitsPlatz { get; set; }
        private IAccountLogger Logger { get; set; }
        public ClientModulParameter CmParameter { get; private set; }

        /// <summary>
        /// Konnektor und Mandant aus der Initialisierung des TiAdapters
        /// </summary>
        internal Konnektor Konnektor { get; set; }
        internal Mandant Mandant { get; set; }

        private string CmPfad => Path.Combine(CmParameter.ProgrammPfad, CmParameter.ProgrammName);
        private string PidPfad => Path.Combine(CmParameter.ProgrammPfad, CmParameter.ProzessIdDatei);

        /// <summary>
        /// Alle Clientmodule des Mandanten (ti_cm)
        /// </summary>
        public List<ClientModulDaten> ClientModule
        {
            get
            {
                // A failing read surfaces as ClientModulException from Ausfuehren and leaves the
                // cache null, so the next access retries.
                if (_clientModule == null)
                    _clientModule = Ausfuehren("Lesen der Clientmodule", () => TiAdapter.GibAlleClientModule().Select(ZuClientModulDaten).ToList());
                return _clientModule;
            }
            internal set { _clientModule = value; }
        }

        /// <summary>
        /// Läuft der Prozess aus der PID-Datei des Clientmoduls?
        /// </summary>
        public bool IstClientmodulAktiv => new IbmCmKonfiguration(CmPfad, PidPfad, Logger).IstClientmodulAktiv();
        #endregion

        #region Clientmodul
        /// <summary>
        /// Version des Clientmodul-Programms
        /// </summary>
        public string GibManagerVersion()
        {
            // A missing program gives a text with the expected path instead of an exception, so
            // the caller can show it in place of a version.
            if (!File.Exists(CmPfad))
                return "nicht vorhanden (" + CmPfad + ")";
            return new DateiManager().GibDateiVersion(CmPfad).ToString();
        }

        /// <summary>
        /// Schreibt die Konfiguration und startet das Clientmodul; gibt "" oder den Fehlertext zurück
        /// </summary>
        public string StartenClientModul(CmLoggingSufe logStufe, bool loggingPerformance, bool neuStarten)
        {
            try
            {
                // GibIbmClientmodul throws when no module is flagged IstIbmModul. That and every
                // other error end in the catch blocks below, so failures reach the caller only as
                // the returned text.
                var cm = GibIbmClientmodul();
                var cmKonfig = new IbmCmKonfiguration(cm, CmParameter, Logger);
                // A running program is left alone unless neuStarten is set. On restart, a
                // non-empty stop text is returned before any file is written, so the configuration
                // is only rewritten after the stop call reported no error.
                if (cmKonfig.IstClientmodulAktiv())
                {
                    if (!neuStarten)
                        return "";
                    var stopp = cmKonfig.StoppenClientmodul();
                    if (stopp != "")
                        return stopp;
                }
                // The files are written before the start call, so the started process reads the
                // current configuration.
                SchreibenKonfiguration(cm, cmKonfig, logStufe, loggingPerformance);
                var prozessId = cmKonfig.StartenClientmodul();
                Logger.Logeintrag("Clientmodul gestartet, Prozess-ID " + prozessId);
                return "";
            }
            catch (AccountManagerException ex)
            {
                Logger.Logeintrag("Ausnahme beim Start des Clientmoduls: " + ex.LoggerAnzeige(), LoggingStufe.Fehler);
                return ex.KundenAnzeige();
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme beim Start des Clientmoduls", ex);
                return "Beim Start des Clientmoduls ist folgender Fehler aufgetreten: " + ex.Message;
            }
        }

        public string StoppenClientModul()
        {
            // Unlike StartenClientModul, this reads no client-module data and builds
            // IbmCmKonfiguration from the program and PID paths alone.
            return new IbmCmKonfiguration(CmPfad, PidPfad, Logger).StoppenClientmodul();
        }

        /// <summary>
        /// schreibt die Yaml-Dateien und setzt die geänderten Zertifikate und Passwörter in der BIN-Datei
        /// </summary>
        private void SchreibenKonfiguration(ClientModulDaten cm, IbmCmKonfiguration cmKonfig, CmLoggingSufe logStufe, bool loggingPerformance)
        {
            // Only the single connector from GibKonnektorDaten is configured; that call throws
            // when Konnektor is null.
            var konnektoren = new List<KonnektorDaten> { GibKonnektorDaten() };
            var dateien = new DateiManager();
            Directory.CreateDirectory(CmParameter.ProgrammPfad);
            var yamlPfad = Path.Combine(CmParameter.ProgrammPfad, CmParameter.KonfigurationYaml);
            var yaml = cm.ErstellenCmYaml(konnektoren, Path.Combine(CmParameter.ProgrammPfad, "clientmodul.log"), logStufe, loggingPerformance);
            // konfiguration.yml is rewritten only when it is missing or IstYamlGleich reports a
            // difference. admin.yml below is written on every call, with an empty user id.
            if (!File.Exists(yamlPfad) || !cm.IstYamlGleich(yamlPfad, yaml))
                dateien.SchreibenYamlDatei(yamlPfad, yaml);
            dateien.SchreibenYamlDatei(Path.Combine(CmParameter.ProgrammPfad, CmParameter.AdminYaml),
                cm.ErstellenAdminYaml(konnektoren[0], Mandant, ArbeitsPlatz, ""));

            // vergleich.dat records the certificates and passwords last set in the binary
            // configuration. When it is missing, the comparison runs against a freshly created
            // VergleichBinaer.
            var vergleichPfad = Path.Combine(CmParameter.ProgrammPfad, "vergleich.dat");
            var vergleich = new VergleichBinaer();
            if (File.Exists(vergleichPfad))
                vergleich.LesenDatei(vergleichPfad);
            // The result is a flag set. KonnektorUngleich and ClientmodulUngleich are tested
            // separately, so both parts can be updated in one pass. Each value is set in the
            // binary configuration and recorded in vergleich before the file is saved.
            var ergebnis = vergleich.VergleichenDateien(konnektoren, cm, false);
            if ((ergebnis & VergleichBinaerErgebnis.KonnektorUngleich) != 0)
            {
                foreach (var k in konnektoren)
                {
                    cmKonfig.SetzenKonnektorZertifikat(k.KonnektorId, k.KonnektorZertifikat);
                    cmKonfig.SetzenKonnektorAuthentisierung(k.KonnektorId, k.ClientZertifikat, k.ClientZertifikatPasswort);
                    vergleich.SetzenKonnektorZertifikat(k.KonnektorId, k.KonnektorZertifikat, k.ClientZertifikat, k.ClientZertifikatPasswort);
                }
            }
            if ((ergebnis & VergleichBinaerErgebnis.ClientmodulUngleich) != 0)
            {
                cmKonfig.SetzenMailZertifikat(cm.ClientModulZertifikat, cm.ClientModulZertifikatPasswort);
                vergleich.SetzenMailZertifikat(cm.ClientModulZertifikat, cm.ClientModulZertifikatPasswort);
                vergleich.SetzenMasterPasswort(cm.MasterPasswort);
            }
            // The comparison file is saved only when something was set, so an unchanged setup
            // leaves it untouched.
            if (ergebnis != VergleichBinaerErgebnis.IstGleich)
                vergleich.SchreibenDatei(vergleichPfad);
        }

        /// <summary>
        /// setzt die Routen zu den Fachdienst-Adressen über den Konnektor; gibt "" oder den Fehlertext zurück
        /// </summary>
        public string SetztenFdRouten(string lokaleIp)
        {
            // Without the workstation IP no route is attempted.
            if (string.IsNullOrEmpty(lokaleIp))
                return "Die IP-Adresse des Arbeitsplatzes ist nicht bekannt, die Routen können nicht gesetzt werden.";
            try
            {
                // The first IPv4 address of the connector host serves as the gateway. First throws
                // when the host has none, and the catch turns that into the error text.
                var konnektorIp = GibIpAdressen(Konnektor.Url).First();
                var programm = new Prozess(Logger);
                foreach (var ziel in GibFachdienstAdressen())
                {
                    var ergebnis = programm.AusfuehrenProzess("route", "-p add " + ziel + " mask 255.255.255.255 " + konnektorIp,
                        CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
                    if (ergebnis.Ausnahme != "")
                        return "Die Route zum Fachdienst " + ziel + " konnte nicht gesetzt werden: " + ergebnis.Ausnahme;
                }
                return "";
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme beim Setzen der Routen", ex);
                return "Beim Setzen der Routen ist folgender Fehler aufgetreten: " + ex.Message;
            }
        }

        /// <summary>
        /// prüft, ob jede Fachdienst-Adresse über den Konnektor geroutet wird
        /// </summary>
        public bool SindFdRoutenGesetzt()
        {
            try
            {
                var konnektorIp = GibIpAdressen(Konnektor.Url).First();
                var adressen = GibFachdienstAdressen();
                var programm = new Prozess(Logger);
                // With no known service address the result is false. Otherwise the "route print"
                // output for every address must contain the connector IP as text.
                return adressen.Count > 0 && adressen.All(ziel =>
                    programm.AusfuehrenProzess("route", "print " + ziel, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad).Ausgabe.Contains(konnektorIp));
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme bei der Prüfung der Routen", ex);
                return false;
            }
        }

        private List<string> GibFachdienstAdressen()
        {
            // Modules with an empty DienstUrl are skipped, and an address shared by several
            // modules appears only once after Distinct.
            return ClientModule.Where(c => c.DienstUrl != "")
                .SelectMany(c => GibIpAdressen(c.DienstUrl)).Distinct().ToList();
        }

        private static IEnumerable<string> GibIpAdressen(string url)
        {
            // Full URLs give their host through Uri, while bare values are cut at the first ':' or
            // '/', so "host:8443/pfad" gives "host". Only IPv4 addresses are returned, as strings;
            // DNS failures throw to the caller.
            var host = url.Contains("://") ? new Uri(url).Host : url.Split(':', '/')[0];
            return Dns.GetHostAddresses(host).Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).Select(a => a.ToString());
        }
        #endregion

        #region Konvertierung
        /// <summary>
        /// legt aus der KIM-Konfiguration (ti_kim) das Clientmodul in ti_cm an;
        /// true, wenn bereits Clientmoduldaten in ti_cm vorhanden sind
        /// </summary>
        public bool ErzeugenCmTabelle(KonvertierungErgebnis ergebnis)
        {
            try
            {
                // An existing ti_cm entry ends the conversion with true and changes nothing.
                if (TiAdapter.GibAlleClientModule().Count > 0)
                    return true;
                var kim = TiAdapter.GibKimDienst(TiAdapter.ELMandant);
                // An empty DienstUrl means there are no KIM data for the mandant. The result
                // records the error and false is returned.
                if (kim.DienstUrl == "")
                {
                    ergebnis.IstClientmodulFehler = true;
                    ergebnis.KeineKimDaten = "Für den Mandanten " + TiAdapter.ELMandant + " sind keine KIM-Daten vorhanden.";
                    return false;
                }
                var modul = new ClientModul();
                // Standard values are set first and then overwritten by the ports and certificate
                // from the KIM configuration. The master password is generated here, not copied.
                modul.SetzenStandardWerte();
                modul.DienstUrl = kim.DienstUrl;
                modul.Pop3Port = kim.Pop3Port;
                modul.SmtpPort = kim.SmtpPort;
                modul.VzdPort = kim.VzdPort;
                modul.ManagementPort = kim.ManagementPort;
                modul.ClientModulZertifikatPfad = kim.ClientModulZertifikatPfad;
                modul.ClientModulZertifikatPasswort = kim.ClientModulZertifikatPasswort;
                var master = new Passwort();
                master.ErstellenPasswort(16);
                modul.MasterPasswort = master.Wert;
                TiAdapter.EinfuegenClientModul(modul);
                // Clears the cache so that ClientModule reads the newly inserted module.
                _clientModule = null;
                // After a successful insert the method still returns false, because true is kept
                // for an already filled ti_cm. Errors are only recorded in ergebnis, never thrown.
                ergebnis.ClientmodulDaten = modul.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme beim Erzeugen der Tabelle ti_cm", ex);
                ergebnis.IstClientmodulFehler = true;
                ergebnis.AusnahmeClientmodul = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// verknüpft die KIM-Konten (kom_acc) mit dem Clientmodul und übernimmt das Clientmodul-Programm aus dem Update-Ordner
        /// </summary>
        public void ErweiternKomAccTabelle(KonvertierungErgebnis ergebnis, string updateOrdner)
        {
            try
            {
                // First throws when ti_cm is empty, and the catch then marks an account error.
                var cm = TiAdapter.GibAlleClientModule().First();
                var daten = new List<string>();
                // Only Kim accounts that are not yet linked (ClientmodulId 0) are changed and
                // saved, so a repeated run leaves linked accounts alone. Each linked address is
                // listed in AccountDaten.
                foreach (var konto in TiAdapter.GibAlleMailkonten().Where(k => k.Typ == KontoTyp.Kim && k.ClientmodulId == 0))
                {
                    konto.ClientmodulId = cm.Id;
                    TiAdapter.EinfuegenMailKonto(konto);
                    daten.Add(konto.Adresse + " -> Clientmodul " + cm.Id);
                }
                ergebnis.AccountDaten = daten.ToArray();
                // A null update folder combines to the bare program name, which File.Exists
                // resolves against the working directory. The program is copied only when
                // TestenAufUpdate approves the source against the current CmPfad.
                var quelle = Path.Combine(updateOrdner ?? "", CmParameter.ProgrammName);
                var dateien = new DateiManager();
                if (File.Exists(quelle) && dateien.TestenAufUpdate(quelle, CmPfad))
                    dateien.KopierenDatei(quelle, CmPfad);
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme beim Erweitern der Tabelle kom_acc", ex);
                ergebnis.IstAccountFehler = true;
                ergebnis.AusnahmeAccount = ex.Message;
            }
        }

        /// <summary>
        /// protokolliert das Ergebnis der Konvertierung im Log und im Update-Ordner
        /// </summary>
        public void AbschliessenKonvertierung(KonvertierungErgebnis ergebnis, string antwort, string updateOrdner)
        {
            // The log entry is written independently of the file. A failure writing the protocol
            // file is only logged and never reaches the caller.
            var text = "Konvertierung Clientmoduldaten: " + antwort + Environment.NewLine + ergebnis;
            Logger.Logeintrag(text);
            try
            {
                if (!string.IsNullOrEmpty(updateOrdner) && Directory.Exists(updateOrdner))
                    File.WriteAllText(Path.Combine(updateOrdner, "konvertierung_clientmodul.txt"), text);
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Das Protokoll der Konvertierung konnte nicht geschrieben werden", ex);
            }
        }
        #endregion

        #region Karten und Konten
        public List<AccountKarte> GibAlleKarten()
        {
            // Only HBA and SMC-B cards are kept, and the adapter's card type is mapped onto
            // Bo.KarteTyp.
            return Ausfuehren("Lesen der Karten", () => TiAdapter.GibAlleKarten()
                .Where(k => k.Typ == Prilaria.TiAdapter.KarteTyp.Hba || k.Typ == Prilaria.TiAdapter.KarteTyp.Smcb)
                .Select(k => new AccountKarte
                {
                    Typ = k.Typ == Prilaria.TiAdapter.KarteTyp.Hba ? Bo.KarteTyp.HBA : Bo.KarteTyp.SMCB,
                    Iccsn = k.Iccsn,
                    Handle = k.Handle,
                    Inhaber = k.Inhaber
                }).ToList());
        }

        /// <summary>
        /// prüft, ob die Karte des Kontos gesteckt ist; gibt "" oder den Fehlertext zurück
        /// </summary>
        public string TestenKarte(bool istSmcb, string iccsn, string name)
        {
            var typ = istSmcb ? Bo.KarteTyp.SMCB : Bo.KarteTyp.HBA;
            // Both ICCSN and type must match, so a plugged card of the other type with the same
            // ICCSN counts as not plugged.
            if (GibAlleKarten().Any(k => k.Iccsn == iccsn && k.Typ == typ))
                return "";
            return "Die Karte " + (istSmcb ? "SMC-B" : "eHBA") + " (ICCSN " + iccsn + ") für das Konto " + name + " ist nicht gesteckt.";
        }

        /// <summary>
        /// alle KIM-Konten des Mandanten (kom_acc)
        /// </summary>
        public List<KimAccount> GibAlleKonten()
        {
            // Only Kim accounts are returned. ClientmodulName and IstIbmClientmodul come from the
            // cached ClientModule list and keep their defaults when ClientmodulId matches no
            // module.
            return Ausfuehren("Lesen der Konten", () => TiAdapter.GibAlleMailkonten().Where(k => k.Typ == KontoTyp.Kim).Select(k =>
            {
                var konto = new KimAccount
                {
                    Email = k.Adresse,
                    Passwort = new Passwort(k.Passwort),
                    ClientmodulId = k.ClientmodulId,
                    Name = k.Bemerkung,
                    Lanr = k.Lanr,
                    IstHbaAccount = k.IstHbaZertifikat,
                    Iccsn = k.Iccsn,
                    Info = k.Info,
                    StatusTiAdatpter = k.Status
                };
                var cm = ClientModule.FirstOrDefault(c => c.Id == k.ClientmodulId);
                if (cm != null)
                {
                    konto.ClientmodulName = cm.Bezeichnung;
                    konto.IstIbmClientmodul = cm.IstIbmModul;
                }
                return konto;
            }).ToList());
        }

        public void SpeichernKonto(KimAccount konto)
        {
            // Writes the whole account through EinfuegenMailKonto, the same call
            // ErweiternKomAccTabelle uses for already stored accounts. A null Info is stored as
            // "".
            Ausfuehren("Speichern des Kontos " + konto.Email, () =>
            {
                TiAdapter.EinfuegenMailKonto(new MailKonto
                {
                    Adresse = konto.Email,
                    Passwort = konto.Passwort.Wert,
                    ClientmodulId = konto.ClientmodulId,
                    Typ = KontoTyp.Kim,
                    Status = konto.StatusTiAdatpter,
                    Lanr = konto.Lanr,
                    Bemerkung = konto.Name,
                    Info = konto.Info ?? "",
                    ElMandant = TiAdapter.ELMandant,
                    IstHbaZertifikat = konto.IstHbaAccount,
                    Iccsn = konto.Iccsn
                });
                return true;
            });
        }

        public void LoeschenKonto(KimAccount konto)
        {
            Ausfuehren("Löschen des Kontos " + konto.Email, () => { TiAdapter.LoeschenMailKonto(konto.Email); return true; });
        }

        public bool RegistrierenKimKonto(KimAccount konto)
        {
            // The card is looked up outside Ausfuehren, so a missing card raises RestException
            // directly. A false answer from the administration module leaves the stored status
            // unchanged.
            var karte = GibKarteZumKonto(konto);
            if (!Ausfuehren("Registrieren des Kontos " + konto.Email, () =>
                    GibAdministrationsModul(konto).RegistrierenKonto(konto.Email, konto.Passwort.Wert, karte.Handle, GibUserId(konto))))
                return false;
            konto.Status = ErstellungStatusTyp.Registriert;
            SpeichernKonto(konto);
            return true;
        }

        public bool DeregistrierenKimKonto(KimAccount konto)
        {
            var karte = GibKarteZumKonto(konto);
            if (!Ausfuehren("Deregistrieren des Kontos " + konto.Email, () =>
                    GibAdministrationsModul(konto).DeregistrierenKonto(konto.Email, konto.Passwort.Wert, karte.Handle, GibUserId(konto))))
                return false;
            konto.Status = ErstellungStatusTyp.Deregistriert;
            SpeichernKonto(konto);
            return true;
        }

        /// <summary>
        /// fragt den Status beim Clientmodul ab und speichert einen geänderten Status
        /// </summary>
        public ErstellungStatusTyp AbfragenKontoStatus(KimAccount konto)
        {
            var karte = GibKarteZumKonto(konto);
            // Only Registriert, Deregistriert and Gesperrt replace the stored status; any other
            // answer keeps konto.Status. The account is saved only when the status changed.
            var status = Ausfuehren("Abfragen des Status des Kontos " + konto.Email, () =>
                GibAdministrationsModul(konto).ErmittelnKontoStatus(konto.Email, konto.Passwort.Wert, karte.Handle, GibUserId(konto)));
            var neu = status == KontoStatusTyp.Registriert ? ErstellungStatusTyp.Registriert
                    : status == KontoStatusTyp.Deregistriert ? ErstellungStatusTyp.Deregistriert
                    : status == KontoStatusTyp.Gesperrt ? ErstellungStatusTyp.Gesperrt
                    : konto.Status;
            if (neu != konto.Status)
            {
                konto.Status = neu;
                SpeichernKonto(konto);
            }
            return neu;
        }

        public string SetzenKimVerion(KimAccount konto, string version)
        {
            var cm = GibClientmodul(konto);
            // admin.yml is rewritten with this account's user id before the version is set through
            // IbmCmKonfiguration.
            SchreibenAdminYaml(cm, GibUserId(konto));
            new IbmCmKonfiguration(cm, CmParameter, Logger).SetzenKimVersion(version, konto, GibKarteZumKonto(konto).Handle);
            Ausfuehren("Speichern des Clientmoduls", () =>
            {
                var modul = TiAdapter.GibClientModul(cm.Id);
                // A version ending in "+" turns large files on: "1.5+" gives true, "1.5" gives
                // false. The flag is saved in ti_cm and also set on the cached ClientModulDaten
                // below, so the cache matches without a reload.
                modul.NutzenGrosseDateien = version.EndsWith("+");
                TiAdapter.EinfuegenClientModul(modul);
                return true;
            });
            cm.NutzenGrosseDateien = version.EndsWith("+");
            return "Für das Konto " + konto.Email + " wurde die KIM-Version " + version + " gesetzt.";
        }

        public bool AendernPasswort(KimAccount konto, string passwortNeu)
        {
            var anfrage = new PasswordRequest { newPassword = passwortNeu };
            FuellenAnfrage(anfrage, konto);
            // The REST call comes first. If it throws, the local password is not changed and
            // nothing is saved.
            GibRest(konto).AendernPasswort(anfrage);
            konto.Passwort.SetzenPasswort(passwortNeu, false);
            SpeichernKonto(konto);
            return true;
        }

        /// <summary>
        /// erzeugt mit der neuen Karte das TI-Zertifikat des Kontos beim Fachdienst und speichert die Karte zum Konto
        /// </summary>
        public void AendernKarteZuKonto(KimAccount konto, AccountKarte karte)
        {
            var cm = GibClientmodul(konto);
            // The user id comes from the new card (HBA only), not from the account's current card,
            // matching the new card's handle passed to SetzenTiZertifikat.
            SchreibenAdminYaml(cm, GibUserId(karte.Typ == Bo.KarteTyp.HBA, karte.Iccsn));
            new IbmCmKonfiguration(cm, CmParameter, Logger).SetzenTiZertifikat(konto, karte.Handle);
            // The account is updated and saved only after SetzenTiZertifikat returned without an
            // exception.
            konto.Iccsn = karte.Iccsn;
            konto.IstHbaAccount = karte.Typ == Bo.KarteTyp.HBA;
            SpeichernKonto(konto);
        }

        public AbwesenheitNotiz GibAbwesenheitNotiz(KimAccount konto)
        {
            var anfrage = new StandardRequest();
            FuellenAnfrage(anfrage, konto);
            return ZuAbwesenheitNotiz(GibRest(konto).GibAbwesenheit(anfrage));
        }

        public AbwesenheitNotiz SetzenAbwesenheitNotiz(KimAccount konto, AbwesenheitNotiz notiz)
        {
            // Start and end go out as Unix milliseconds. new DateTimeOffset(DateTime) applies the
            // local offset to Local or Unspecified values, and ZuAbwesenheitNotiz converts the
            // answer back to local time.
            var anfrage = new OOORequest
            {
                message = notiz.Nachricht,
                active = notiz.IstAktiviert,
                validFrom = new DateTimeOffset(notiz.Start).ToUnixTimeMilliseconds(),
                validTo = new DateTimeOffset(notiz.Ende).ToUnixTimeMilliseconds()
            };
            FuellenAnfrage(anfrage, konto);
            return ZuAbwesenheitNotiz(GibRest(konto).SetzenAbwesenheit(anfrage));
        }
        #endregion

        #region Verzeichnisdienst
        public LdapSucheErgebnis SuchenVzdDaten(string kimAdresse)
        {
            // Prefers the module flagged IstIbmModul, else the first one. With no module the port
            // falls back to 636, and without a CETP entry for this workstation an empty
            // certificate path and password are passed.
            var cm = ClientModule.FirstOrDefault(c => c.IstIbmModul) ?? ClientModule.FirstOrDefault();
            var cetp = GibCetpDaten();
            // GibKonnektorDaten is evaluated first and throws when Konnektor is null, before
            // Konnektor.ServerZertifikatPfad is read.
            return new LdapManager(GibKonnektorDaten().Url, cm?.VzdPort ?? 636, cetp?.ZertifikatPfad ?? "", cetp?.ZertifikatPasswort ?? "", Konnektor.ServerZertifikatPfad)
                .ErmittelnDatenZuAdresse(kimAdresse);
        }

        /// <summary>
        /// Telematik-ID aus dem Zertifikat der Karte des Kontos (Admission-Erweiterung, Registrierungsnummer)
        /// </summary>
        public string GibTelematikId(KimAccount konto)
        {
            var karte = GibKarteZumKonto(konto);
            var zertifikat = Ausfuehren("Lesen des Kartenzertifikats", () =>
                TiAdapter.GibKartenZertifikat(karte.Handle, ZertifikatTyp.Authentisierung, GibUserId(konto)));
            // BouncyCastle's GetExtensionValue returns the extension as an octet string, or null
            // when it is absent. Its octets hold the DER encoding parsed as AdmissionSyntax below.
            var erweiterung = new X509CertificateParser().ReadCertificate(zertifikat.RawData)
                .GetExtensionValue(new DerObjectIdentifier("1.3.36.8.3.3"));
            if (erweiterung == null)
                return "";
            var admission = AdmissionSyntax.GetInstance(Asn1Object.FromByteArray(erweiterung.GetOctets()));
            // Returns the first non-empty registration number over all admissions and their
            // profession infos; if there is none, the result is "".
            foreach (var eintrag in admission.GetContentsOfAdmissions())
                foreach (var beruf in eintrag.GetProfessionInfos())
                    if (!string.IsNullOrEmpty(beruf.RegistrationNumber))
                        return beruf.RegistrationNumber;
            return "";
        }
        #endregion

        #region private Methoden
        /// <summary>
        /// AccountManagerException passes unchanged. Any other exception is logged with the action
        /// text and replaced by a ClientModulException whose message combines both, e.g. "Ausnahme
        /// beim Lesen der Karten: " followed by the original message.
        /// </summary>
        private T Ausfuehren<T>(string aktion, Func<T> funktion)
        {
            try
            {
                return funktion();
            }
            catch (AccountManagerException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme beim " + aktion, ex);
                throw new ClientModulException("Ausnahme beim " + aktion + ": " + ex.Message, null);
            }
        }

        private ClientModulDaten GibIbmClientmodul()
        {
            var cm = ClientModule.FirstOrDefault(c => c.IstIbmModul);
            if (cm == null)
                throw new ClientModulException("Für den Mandanten ist kein IBM-Clientmodul eingerichtet.", null);
            return cm;
        }

        private ClientModulDaten GibClientmodul(KimAccount konto)
        {
            var cm = ClientModule.FirstOrDefault(c => c.Id == konto.ClientmodulId);
            if (cm == null)
                throw new ClientModulException("Für das Konto " + konto.Email + " ist kein Clientmodul vorhanden.", null);
            return cm;
        }

        private AccountKarte GibKarteZumKonto(KimAccount konto)
        {
            // Matches on ICCSN only. GibAlleKarten is queried anew on each call, so every account
            // operation reads the plugged cards again.
            var karte = GibAlleKarten().FirstOrDefault(k => k.Iccsn == konto.Iccsn);
            if (karte == null)
                throw new RestException("Die Karte (ICCSN " + konto.Iccsn + ") des Kontos " + konto.Email + " ist nicht gesteckt.");
            return karte;
        }

        /// <summary>
        /// User-ID nur für HBA-Konten
        /// </summary>
        private string GibUserId(KimAccount konto)
        {
            return GibUserId(konto.IstHbaAccount, konto.Iccsn);
        }

        private string GibUserId(bool istHba, string iccsn)
        {
            // Non-HBA accounts get "" without an adapter call.
            return istHba ? Ausfuehren("Lesen der User-ID", () => TiAdapter.GibUserId(iccsn)) : "";
        }

        /// <summary>
        /// admin.yml für die Client-Aufrufe des Clientmoduls (-e client), bei einem eHBA mit dessen User-ID
        /// </summary>
        private void SchreibenAdminYaml(ClientModulDaten cm, string userId)
        {
            var konnektor = GibKonnektorDaten();
            Ausfuehren("Schreiben der Datei " + CmParameter.AdminYaml, () =>
            {
                new DateiManager().SchreibenYamlDatei(Path.Combine(CmParameter.ProgrammPfad, CmParameter.AdminYaml),
                    cm.ErstellenAdminYaml(konnektor, Mandant, ArbeitsPlatz, userId));
                return true;
            });
        }

        private CetpKonfiguration GibCetpDaten()
        {
            // Null when there is no connector or no CETP entry for this workstation; callers then
            // fall back to empty certificate data.
            return Konnektor?.CetpDaten.FirstOrDefault(c => c.Arbeitsplatz == ArbeitsPlatz);
        }

        private KonnektorDaten GibKonnektorDaten()
        {
            if (Konnektor == null)
                throw new ClientModulException("Es sind keine Konnektordaten vorhanden.", null);
            var cetp = GibCetpDaten();
            // IstTslVerbindung is true for every ServiceDienstVerbindung except KeinTls. A missing
            // CETP entry gives an empty client certificate and password.
            return new KonnektorDaten
            {
                KonnektorId = Konnektor.KonnektorId,
                Url = Konnektor.Url,
                ClientId = Konnektor.ClientId,
                KonnektorZertifikat = Konnektor.ServerZertifikatPfad,
                ClientZertifikat = cetp?.ZertifikatPfad ?? "",
                ClientZertifikatPasswort = new Passwort(cetp?.ZertifikatPasswort ?? ""),
                IstTslVerbindung = Konnektor.ServiceDienstVerbindung != TiVerbindungTyp.KeinTls,
                SdsPort = Konnektor.ServiceDienstPort
            };
        }

        private AdministrationsModul GibAdministrationsModul(KimAccount konto)
        {
            var cm = GibClientmodul(konto);
            // Each call builds a new AdministrationsModul aimed at the IP address and HTTP port of
            // the account's module.
            return new AdministrationsModul(Mandant.TiMandant, ArbeitsPlatz, Konnektor, cm.IpAdresse, cm.HttpPort, Logger);
        }

        private ClientModulRest GibRest(KimAccount konto)
        {
            var cm = GibClientmodul(konto);
            var cetp = GibCetpDaten();
            // Construction runs inside Ausfuehren, so its failures appear as ClientModulException
            // mentioning "Lesen des Clientzertifikats". A missing CETP entry passes null as
            // certificate path and password.
            return Ausfuehren("Lesen des Clientzertifikats", () => new ClientModulRest(cm.IpAdresse, cm.HttpPort, cetp?.ZertifikatPfad, cetp?.ZertifikatPasswort));
        }

        private void FuellenAnfrage(StandardRequest anfrage, KimAccount konto)
        {
            anfrage.konnektorId = Konnektor.KonnektorId.ToString();
            // The card lookup throws RestException when the account's card is not plugged, so no
            // request is sent.
            anfrage.cardHandle = GibKarteZumKonto(konto).Handle;
            anfrage.clientSystemId = Konnektor.ClientId;
            anfrage.mandantId = Mandant.TiMandant;
            anfrage.workplaceId = ArbeitsPlatz;
            anfrage.userId = GibUserId(konto);
            anfrage.username = konto.Email;
            anfrage.password = konto.Passwort.Wert;
        }

        private static AbwesenheitNotiz ZuAbwesenheitNotiz(OOOResponse antwort)
        {
            // A null message becomes "", and the Unix millisecond times are turned into local
            // DateTime values.
            return new AbwesenheitNotiz
            {
                Nachricht = antwort.message ?? "",
                IstAktiviert = antwort.active,
                Start = DateTimeOffset.FromUnixTimeMilliseconds(antwort.validFrom).LocalDateTime,
                Ende = DateTimeOffset.FromUnixTimeMilliseconds(antwort.validTo).LocalDateTime
            };
        }

        private static ClientModulDaten ZuClientModulDaten(ClientModul modul)
        {
            // The ManagementPort fields become HttpPort and HttpPortFd. KimVersion Kim10 gives
            // "1.0", Kim15 gives "1.5", and any other value gives "".
            return new ClientModulDaten
            {
                Id = modul.Id,
                DienstUrl = modul.DienstUrl,
                ClientModulZertifikat = modul.ClientModulZertifikatPfad,
                ClientModulZertifikatPasswort = new Passwort(modul.ClientModulZertifikatPasswort),
                Pop3Port = modul.Pop3Port,
                SmtpPort = modul.SmtpPort,
                HttpPort = modul.ManagementPort,
                Pop3PortFd = modul.Pop3PortFd,
                SmtpPortFd = modul.SmtpPortFd,
                HttpPortFd = modul.ManagementPortFd,
                VzdPort = modul.VzdPort,
                Bezeichnung = modul.Bezeichnung,
                NutzenGrosseDateien = modul.NutzenGrosseDateien,
                IstIbmModul = modul.IstIbmModul,
                KimVersion = modul.KimVersion == KimVersionTyp.Kim10 ? "1.0" : modul.KimVersion == KimVersionTyp.Kim15 ? "1.5" : "",
                MasterPasswort = new Passwort(modul.MasterPasswort),
                IpAdresse = modul.IpAdresse
            };
        }
        #endregion
    }
}
