/*
 * Wraps the calls of a connector client in one adapter. Each public method asks _dienstVerwaltung
 * for a service context by service name, fills in the request, calls the client and maps the
 * returned Ergebnis into the adapter's own result types. A StatusResult of "OK" leads to the
 * mapping; any other result is turned into a TiAdapterException by ErstellenAusnahme, which also
 * writes a log entry through _elDaten. Most methods rethrow a TiAdapterException unchanged and
 * wrap any other exception through ErstellenFehler, so callers mostly see one exception type. The
 * state shared across calls is the client and a cache of inserted cards, which GibAlleKarten
 * rebuilds and GibIccsnZumHandle reads; document signing is split into connector-sized batches and
 * retried while the card is busy.
 */
using Prilaria.TI.Konnektor;
using Prilaria.TI.OPB4;
using Prilaria.TiAdapter.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;

namespace Prilaria.TiAdapter.Daten
{
    /// <summary>
    /// An instance is bound to one TiDienstVerwaltung and one ElDaten. The first supplies the
    /// context for each connector call and the client, mandant, workplace and user values written
    /// into error log entries. The second stores the log entries built in ErstellenLogeintrag.
    /// Besides the client, the only state kept between calls is the card cache.
    /// </summary>
    internal class TiDaten
    {
        /// <summary>
        /// Compared with StatusResult and per-document Status using ordinal ==, so only this exact
        /// upper-case value counts as success. GibPinErgbnis upper-cases its input before it
        /// compares.
        /// </summary>
        private const string OK = "OK";
        /// <summary>
        /// Written as Ergebnis into every log entry, for connector failures and locally caught
        /// exceptions alike.
        /// </summary>
        private const string WARNING = "WARNING";

        /// <summary>
        /// Supplies the context for each connector call by service name, and the connector and
        /// client ids that the error log entries record.
        /// </summary>
        private TiDienstVerwaltung _dienstVerwaltung;
        /// <summary>
        /// Receives one log entry for each exception that ErstellenAusnahme builds.
        /// </summary>
        private ElDaten _elDaten;
        /// <summary>
        /// Cache from the last successful GibAlleKarten, holding only cards whose type is neither
        /// Terminal nor Unbekannt. GibIccsnZumHandle looks here first and goes to the connector
        /// only on a miss.
        /// </summary>
        private List<Karte> _aktuelleKarten;

        /// <summary>
        /// A null client is replaced by a new KonnektorClient, so Client is never null after
        /// construction because its setter is private. The other two arguments are stored without
        /// checks; a null one fails on the first call or on the first error.
        /// </summary>
        public TiDaten(TiDienstVerwaltung dienstVerwaltung, ElDaten elDaten, KonnektorClient client)
        {
            if (client == null)
            {
                Client = new KonnektorClient();
            }
            else
            {
                Client = client;
            }

            _dienstVerwaltung = dienstVerwaltung;
            _elDaten = elDaten;
            _aktuelleKarten = new List<Karte>();
        }

        #region Ermitteln

        /// <summary>
        /// StartenEreignisVerwaltung hands this same instance to each EreignisClient it creates,
        /// and the event methods below cast it back from there.
        /// </summary>
        private KonnektorClient Client { get; set; }

        /// <summary>
        /// Loads the connector's service directory and registers one TiDienst for each service
        /// version with the service manager; the method has no return value and acts only on
        /// _dienstVerwaltung. Unlike the other methods, it takes its context from
        /// GibServiceDienstKontext instead of asking for one by service name.
        /// </summary>
        public void GibKonnektorDienste()
        {
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibServiceDienstKontext();

                Ergebnis ergebnis = Client.GetDienstVerzeichnis(kontext);
                if(ergebnis.StatusResult == OK)
                {
                    foreach(DienstInformation dienst in ((DienstVerzeichnis)ergebnis.Objekt).arrDienste)
                    {
                        // Versions are sorted by their version string before they are registered,
                        // so HinzufuegenDienst receives them in that order for each service. The
                        // string is then parsed with new Version; a malformed value throws
                        // FormatException, which the general catch below wraps and logs.
                        foreach(DienstVersion version in dienst.arrVersionen.OrderBy(d => d.Version))
                        {
                            TiDienst dienstInfo = new TiDienst();
                            dienstInfo.DienstVersion = new Version(version.Version);
                            dienstInfo.Name = dienst.Name;
                            dienstInfo.Url = version.Endpunkt;
                            dienstInfo.UrlTls = version.EndpunktTls;

                            _dienstVerwaltung.HinzufuegenDienst(dienstInfo);
                        }
                    }
                }
                else
                {
                    // A non-OK result becomes a logged TiAdapterException. The catch just below
                    // rethrows it, so it is neither wrapped nor logged a second time.
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(GibKonnektorDienste));
                }
            }
            catch(TiAdapterException)
            {
                // Rethrowing here keeps the exception that is already logged. Without this clause
                // the general catch would wrap it again and write a second log entry, and the same
                // pattern runs through the methods below.
                throw;
            }
            catch(Exception ex)
            {
                // Any other exception, such as a failed cast of Objekt, a null member or a
                // transport error, becomes a local Fehler whose trace code is the method name. It
                // is then logged and thrown in the same way as a connector error.
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibKonnektorDienste)), methode: nameof(GibKonnektorDienste));
            }
        }

        /// <summary>
        /// Reads the resource information with empty filters and maps the VPN states and the state
        /// entries into a KonnektorStatus. With alleEintraege false, only entries whose Value is
        /// true are kept: three states with Values true, false and false give one entry, and with
        /// alleEintraege true they give three. A null KonnektorInfo returns the status with default
        /// values instead of raising an error.
        /// </summary>
        public KonnektorStatus GibKonnektorStatus(bool alleEintraege)
        {
            KonnektorStatus status = new KonnektorStatus();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");

            try
            {
                Ergebnis ergebnis = Client.GetResourceInformation(kontext, "", "", "", "");
                if(ergebnis.StatusResult == OK)
                {
                    RessourcenInfo info = (RessourcenInfo)ergebnis.Objekt;
                    if(info.KonnektorInfo != null)
                    {
                        // Both VPN strings are lower-cased before the comparison, so "Online" and
                        // "ONLINE" also count as online; any other text means offline. A null
                        // status string throws here, and the general catch wraps it.
                        status.IstTiOnline = info.KonnektorInfo.VPNTIConnectionStatus.ToLower() == "online";
                        status.IstSisOnline = info.KonnektorInfo.VPNSISConnectionStatus.ToLower() == "online";

                        if(info.KonnektorInfo != null && info.KonnektorInfo.arrKonZustand != null)
                        {
                            foreach(KonZustand zustand in info.KonnektorInfo.arrKonZustand)
                            {
                                if(alleEintraege == true || zustand.Value == true)
                                {
                                    KonnektorStatusEintrag eintrag = new KonnektorStatusEintrag();
                                    eintrag.Name = zustand.ErrorCondition;
                                    eintrag.Schweregrad = zustand.ErrorStateSeverity;
                                    eintrag.Typ = zustand.ErrorStateType;
                                    eintrag.IstAktiv = zustand.Value;
                                    eintrag.GueltigAb = zustand.ValidFrom;
                                    // KonnektorStatus supplies the description text itself, looked
                                    // up by the error condition name.
                                    eintrag.Beschreibung = status.GibBeschreibung(eintrag.Name);

                                    status.Eintraege.Add(eintrag);
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(GibKonnektorStatus));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibKonnektorStatus)), methode: nameof(GibKonnektorStatus));
            }

            return status;
        }

        /// <summary>
        /// Checks a combination of mandant, client system and workplace by listing the card
        /// terminals with it. An OK result gives true; a failure whose trace contains code 4021
        /// gives false; any other failure throws. The method has no try/catch, so exceptions from
        /// the client itself leave it unwrapped and unlogged.
        /// </summary>
        public bool UeberpruefenTiParameter(string mandant, string clientId, string arbeitsplatz)
        {
            bool istParameterKorrekt;
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");
            // The three values overwrite the ones in the eventservice context before the call, so
            // the connector checks the caller's combination and not the configured one.
            kontext.MandantId = mandant;
            kontext.ClientSystemId = clientId;
            kontext.WorkplaceId = arbeitsplatz;

            Ergebnis ergebnis = Client.GetKartenTerminals(kontext, true);
            if(ergebnis.StatusResult == OK)
            {
                istParameterKorrekt = true;
            }
            else
            {
                // Fehler 4021 => Falscher Client
                bool istClientFehler = ergebnis.StatusError.Trace.Any(t => t.Code == "4021");
                // Only code 4021 counts as wrong parameters. It must match the code string
                // exactly, but it may stand in any entry of the trace.
                if(istClientFehler == false)
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(UeberpruefenTiParameter));
                }
                else
                {
                    istParameterKorrekt = false;
                }
            }

            return istParameterKorrekt;
        }

        /// <summary>
        /// Returns the ICCSN of the HBA with this handle, or "" if no such card is found. The cache
        /// is tried first; on a miss GibAlleKarten is called, which also rebuilds the cache, so a
        /// card inserted since the last refresh is still found at the cost of one connector call.
        /// Handles of cards that are not of type Hba never match, and errors from GibAlleKarten
        /// propagate.
        /// </summary>
        public string GibIccsnZumHandle(string hbaHandle)
        {
            string iccsn = "";

            Karte karte = _aktuelleKarten.FirstOrDefault(k => k.Handle == hbaHandle && k.Typ == KarteTyp.Hba);
            if(karte != null)
            {
                iccsn = karte.Iccsn;
            }
            else
            {
                karte = GibAlleKarten().FirstOrDefault(k => k.Handle == hbaHandle && k.Typ == KarteTyp.Hba);
                if(karte != null)
                {
                    iccsn = karte.Iccsn;
                }
            }

            return iccsn;
        }

        #endregion

        #region Terminal

        /// <summary>
        /// Lists the card terminals and maps each one into the adapter's KartenTerminal. An OK
        /// result with a null object gives an empty list, not an error. Firmware and hardware
        /// version strings are converted through Hilfsfunktionen.GibVersion.
        /// </summary>
        public List<KartenTerminal> GibAlleTerminals()
        {
            List<KartenTerminal> terminals = new List<KartenTerminal>();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");

            try
            {
                Ergebnis ergebnis = Client.GetKartenTerminals(kontext, true);
                if(ergebnis.StatusResult == OK)
                {
                    if(ergebnis.Objekt != null)
                    {
                        Prilaria.TI.Konnektor.KartenTerminal[] tis_terminals = (Prilaria.TI.Konnektor.KartenTerminal[])ergebnis.Objekt;
                        if(tis_terminals != null)
                        {
                            foreach(Prilaria.TI.Konnektor.KartenTerminal tis_terminal in tis_terminals)
                            {
                                KartenTerminal terminal = new KartenTerminal();
                                // The workplace ids are appended to the terminal's list, so a
                                // terminal that serves several workplaces shows all of them.
                                terminal.Arbeitspltaetze.AddRange(tis_terminal.workplaceIds.ToList());
                                terminal.Ip4Adresse = tis_terminal.IpAdresse;
                                terminal.MacAdresse = tis_terminal.macAddress;
                                terminal.Name = tis_terminal.Name;
                                terminal.TerminalId = tis_terminal.ctId;
                                terminal.IstPhysisch = tis_terminal.IsPhysical;
                                terminal.IstVerbunden = tis_terminal.IsConnected;
                                // A terminal without ProduktInformation makes this line throw. The
                                // general catch then fails the whole listing instead of skipping
                                // that one terminal.
                                terminal.FirmwareVersion = Hilfsfunktionen.GibVersion(tis_terminal.ProduktInformation.LocalFwVersion);
                                terminal.HardwareVersion = Hilfsfunktionen.GibVersion(tis_terminal.ProduktInformation.LocalHwVersion);
                                terminal.ProduktName = tis_terminal.ProduktInformation.ProductName;

                                terminals.Add(terminal);
                            }
                        }
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(GibAlleTerminals));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibAlleTerminals)), methode: nameof(GibAlleTerminals));
            }

            return terminals;
        }

        #endregion

        #region Karten

        /// <summary>
        /// Reads all cards and returns every one of them, terminal cards and unknown types
        /// included, while refreshing _aktuelleKarten with the rest. Each card is built by
        /// GibKartenInformationen, so type strings map here exactly as they do in AnfordernKarte.
        /// </summary>
        public List<Karte> GibAlleKarten()
        {
            List<Karte> karten = new List<Karte>();
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");
                Ergebnis ergebnis = Client.GetKarten(kontext, "", "", true);

                if(ergebnis.StatusResult == OK)
                {
                    // The cache is cleared only after an OK result, because a failure throws
                    // before this point and leaves the previous cache in place. An OK result with
                    // a null object leaves the cache empty.
                    _aktuelleKarten.Clear();

                    if(ergebnis.Objekt != null)
                    {
                        KartenInfo[] kartenInfos = (KartenInfo[])ergebnis.Objekt;
                        foreach(KartenInfo info in kartenInfos)
                        {
                            Karte karte = GibKartenInformationen(info);
                            karten.Add(karte);

                            if(karte.Typ != KarteTyp.Terminal && karte.Typ != KarteTyp.Unbekannt)
                            {
                                // The cache holds a Karte built through the Karte(Karte)
                                // constructor, not the instance that goes back to the caller.
                                // Cards of type Terminal or Unbekannt are returned but not cached.
                                _aktuelleKarten.Add(new Karte(karte));
                            }
                        }
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(GibAlleKarten));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibAlleKarten)), methode: nameof(GibAlleKarten));
            }

            return karten;
        }

        /// <summary>
        /// Maps the connector's card info into a Karte, and a null info gives a Karte with default
        /// values. A SlotId that isn't numeric leaves Slot at its default, and an empty
        /// ObjectSystemVersion or Kvnr leaves that field unset. CardType is matched exactly and
        /// case-sensitively, so "HBAx" gives Hba but "hba" gives Unbekannt.
        /// </summary>
        private Karte GibKartenInformationen(KartenInfo info)
        {
            Karte karte = new Karte();
            if(info != null)
            {
                karte.Handle = info.CardHandle;
                karte.Iccsn = info.Iccsn;
                karte.Inhaber = info.CardHolderName;
                karte.Terminal = info.CtId;
                if(int.TryParse(info.SlotId, out int slot) == true)
                {
                    karte.Slot = slot;
                }
                if(string.IsNullOrEmpty(info.ObjectSystemVersion) == false)
                {
                    karte.ObjektVersion = Hilfsfunktionen.GibVersion(info.ObjectSystemVersion);
                }
                if(string.IsNullOrEmpty(info.Kvnr) == false)
                {
                    karte.Kvnr = info.Kvnr;
                }
                karte.EinsteckZeit = info.InsertTime;

                // Several connector strings can map to one type: "SMB", "SMCB" and "HSMB" all give
                // Smcb. "SMCKT" gives Terminal, a type that GibAlleKarten keeps out of the cache.
                switch(info.CardType)
                {
                    case "EGK":
                        karte.Typ = KarteTyp.Egk;
                        break;
                    case "KVK":
                        karte.Typ = KarteTyp.Kvk;
                        break;
                    case "HBA":
                    case "HBAx":
                        karte.Typ = KarteTyp.Hba;
                        break;
                    case "SMB":
                    case "SMCB":
                    case "HSMB":
                        karte.Typ = KarteTyp.Smcb;
                        break;
                    case "SMCKT":
                        karte.Typ = KarteTyp.Terminal;
                        break;
                    default:
                        karte.Typ = KarteTyp.Unbekannt;
                        break;
                }

            }

            return karte;
        }

        /// <summary>
        /// Reads the state of one PIN on a card, with userId written into the cardservice context.
        /// The remaining tries are parsed leniently: "3" gives 3, and a value that isn't numeric
        /// leaves the default. The status string is upper-cased before matching, so "verified" also
        /// gives Verifiziert, and an unknown string leaves Status at its default.
        /// </summary>
        public PinStatus GibPinStatus(string kartenHandle, PinArtTyp pinArt, string userId = "")
        {
            PinStatus pinStatus = new PinStatus();
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("cardservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.GetPinStatus(kontext, kartenHandle, GibPinArt(pinArt));

                if(ergebnis.StatusResult == OK)
                {
                    Prilaria.TI.Konnektor.PinStatus info = (Prilaria.TI.Konnektor.PinStatus)ergebnis.Objekt;

                    if(int.TryParse(info.VerbleibendeVersuche, out int versuche))
                    {
                        pinStatus.VerbleibendeVersuche = versuche;
                    }

                    switch(info.PinStatusString.ToUpper())
                    {
                        case "BLOCKED":
                            pinStatus.Status = PinStatusTyp.Gesperrt;
                            break;
                        case "TRANSPORT_PIN":
                            pinStatus.Status = PinStatusTyp.Transport;
                            break;
                        case "VERIFIED":
                            pinStatus.Status = PinStatusTyp.Verifiziert;
                            break;
                        case "VERIFIABLE":
                            pinStatus.Status = PinStatusTyp.Verifizierbar;
                            break;
                        case "EMPTY_PIN":
                            pinStatus.Status = PinStatusTyp.Leer;
                            break;
                        case "DISABLED":
                            pinStatus.Status = PinStatusTyp.Ausgeschaltet;
                            break;
                    }
                }
                else
                {
                    // Handle and PIN kind are added as lines of text. ErstellenAusnahme puts them
                    // below "Parameter:" in the message and also into the log entry.
                    string param = $"KartenHandle={kartenHandle}\r\nPinArtTyp={pinArt}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(GibPinStatus));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibPinStatus)), methode: nameof(GibPinStatus));
            }

            return pinStatus;
        }

        /// <summary>
        /// Enables a PIN, but only for the kinds Amts, Dpe and Nfd; any other kind is refused with
        /// a local error before the connector is called. On success it returns the remaining tries
        /// and the mapped PIN result, so a wrong PIN (PinFalsch) can be told apart from a blocked
        /// one.
        /// </summary>
        public PinAenderung AktivierenPin(string kartenHandle, PinArtTyp pinArt)
        {
            PinAenderung pinAenderung = new PinAenderung();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("cardservice");
            try
            {
                if((pinArt == PinArtTyp.Amts) || (pinArt == PinArtTyp.Dpe) || (pinArt == PinArtTyp.Nfd))
                {
                    Ergebnis ergebnis = Client.EnablePin(kontext, kartenHandle, GibPinArt(pinArt));

                    if(ergebnis.StatusResult == OK)
                    {
                        PinErgebnis info = (PinErgebnis)ergebnis.Objekt;

                        if(int.TryParse(info.VerbleibendeVersuche, out int versuche))
                        {
                            pinAenderung.VerbleibendeVersuche = versuche;
                        }
                        pinAenderung.Ergebnis = GibPinErgbnis(info.PinResult);
                    }
                    else
                    {
                        string param = $"KartenHandle={kartenHandle}\r\nPinArtTyp={pinArt}";
                        throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(AktivierenPin));
                    }
                }
                else
                {
                    // No method name is passed to ErstellenFehler here, so CallerMemberName puts
                    // "AktivierenPin" in as the trace code. The refusal is therefore logged like a
                    // connector error.
                    throw ErstellenAusnahme(ErstellenFehler("Die Aktivierung der PIN ist für die PIN-Art " + pinArt.ToString() + " nicht erlaubt."), methode: nameof(AktivierenPin));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(AktivierenPin)), methode: nameof(AktivierenPin));
            }

            return pinAenderung;
        }

        /// <summary>
        /// Works like AktivierenPin but calls DisablePin, with the same three allowed PIN kinds,
        /// the same mapping of the result and the same local refusal of other kinds.
        /// </summary>
        public PinAenderung DeaktivierenPin(string kartenHandle, PinArtTyp pinArt)
        {
            PinAenderung pinAenderung = new PinAenderung();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("cardservice");
            try
            {
                if((pinArt == PinArtTyp.Amts) || (pinArt == PinArtTyp.Dpe) || (pinArt == PinArtTyp.Nfd))
                {
                    Ergebnis ergebnis = Client.DisablePin(kontext, kartenHandle, GibPinArt(pinArt));

                    if(ergebnis.StatusResult == OK)
                    {
                        PinErgebnis info = (PinErgebnis)ergebnis.Objekt;

                        if(int.TryParse(info.VerbleibendeVersuche, out int versuche))
                        {
                            pinAenderung.VerbleibendeVersuche = versuche;
                        }
                        pinAenderung.Ergebnis = GibPinErgbnis(info.PinResult);
                    }
                    else
                    {
                        string param = $"KartenHandle={kartenHandle}\r\nPinArtTyp={pinArt}";
                        throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(DeaktivierenPin));
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ErstellenFehler("Die Deaktivierung der PIN ist für die PIN-Art " + pinArt.ToString() + " nicht erlaubt."), methode: nameof(DeaktivierenPin));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(DeaktivierenPin)), methode: nameof(DeaktivierenPin));
            }

            return pinAenderung;
        }

        /// <summary>
        /// Changes a PIN through the connector, with userId in the context. No PIN kind is refused
        /// locally here; GibPinArt turns a kind it doesn't know into an empty string, which is sent
        /// as it is. The result and the remaining tries are mapped as in the other PIN methods.
        /// </summary>
        public PinAenderung AendernPin(string kartenHandle, PinArtTyp pinArt, string userId = "")
        {
            PinAenderung pinAenderung = new PinAenderung();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("cardservice");
            kontext.UserId = userId;

            try
            {
                Ergebnis ergebnis = Client.ChangePin(kontext, kartenHandle, GibPinArt(pinArt));

                if(ergebnis.StatusResult == OK)
                {
                    PinErgebnis info = (PinErgebnis)ergebnis.Objekt;

                    if(int.TryParse(info.VerbleibendeVersuche, out int versuche))
                    {
                        pinAenderung.VerbleibendeVersuche = versuche;
                    }
                    pinAenderung.Ergebnis = GibPinErgbnis(info.PinResult);
                }
                else
                {
                    string param = $"KartenHandle={kartenHandle}\r\nPinArtTyp={pinArt}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(AendernPin));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(AendernPin)), methode: nameof(AendernPin));
            }

            return pinAenderung;
        }

        /// <summary>
        /// Unblocks a PIN, and setzenNeuePin is passed to the connector unchanged as a flag. The
        /// result is mapped as in the other PIN methods, and the parameters logged on failure
        /// include the flag.
        /// </summary>
        public PinAenderung EntsperrenPin(string kartenHandle, PinArtTyp pinTyp, bool setzenNeuePin, string userId)
        {
            PinAenderung pinAenderung = new PinAenderung();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("cardservice");
            kontext.UserId = userId;

            try
            {
                Ergebnis ergebnis = Client.UnblockPin(kontext, kartenHandle, GibPinArt(pinTyp), setzenNeuePin);
                if(ergebnis.StatusResult == OK)
                {
                    PinErgebnis info = (PinErgebnis)ergebnis.Objekt;

                    if(int.TryParse(info.VerbleibendeVersuche, out int versuche))
                    {
                        pinAenderung.VerbleibendeVersuche = versuche;
                    }
                    pinAenderung.Ergebnis = GibPinErgbnis(info.PinResult);
                }
                else
                {
                    string param = $"KartenHandle={kartenHandle}\r\nKarteTyp={pinTyp}\r\nNeuePin={setzenNeuePin}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(EntsperrenPin));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(EntsperrenPin)), methode: nameof(EntsperrenPin));
            }

            return pinAenderung;
        }

        /// <summary>
        /// Verifies a PIN whose reference comes from the card type and not from a PinArtTyp: Hba
        /// gives "PIN.CH" and Smcb gives "PIN.SMC". Any other card type throws a local error before
        /// the connector is called.
        /// </summary>
        public PinAenderung VerifizierenPin(string kartenHandle, KarteTyp kartenTyp, string userId = "")
        {
            PinAenderung pinAenderung = new PinAenderung();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("cardservice");
            kontext.UserId = userId;

            try
            {
                string pinArt;

                switch(kartenTyp)
                {
                    case KarteTyp.Hba:
                        pinArt = "PIN.CH";
                        break;
                    case KarteTyp.Smcb:
                        pinArt = "PIN.SMC";
                        break;
                    default:
                        throw ErstellenAusnahme(ErstellenFehler("Der Kartentyp " + kartenTyp.ToString() + " kann nicht verifiziert werden."), methode: nameof(VerifizierenPin));
                }

                Ergebnis ergebnis = Client.VerifyPin(kontext, kartenHandle, pinArt);

                if(ergebnis.StatusResult == OK)
                {
                    PinErgebnis info = (PinErgebnis)ergebnis.Objekt;

                    if(int.TryParse(info.VerbleibendeVersuche, out int versuche))
                    {
                        pinAenderung.VerbleibendeVersuche = versuche;
                    }
                    pinAenderung.Ergebnis = GibPinErgbnis(info.PinResult);
                }
                else
                {
                    string param = $"KartenHandle={kartenHandle}\r\nKarteTyp={kartenTyp}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(VerifizierenPin));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(VerifizierenPin)), methode: nameof(VerifizierenPin));
            }

            return pinAenderung;
        }

        /// <summary>
        /// Asks a terminal to request a card in a slot, showing anzeigeNachricht. timeOut 20 is
        /// sent as "20", while 0 or a negative value is sent as an empty string. The card type goes
        /// through Karte.KartentypToTityp, and the returned card data is mapped by
        /// GibKartenInformationen, with AlreadyInserted telling whether the card was already in the
        /// slot.
        /// </summary>
        public KarteAnforderung AnfordernKarte(string terminalId, int slot, KarteTyp kartenTyp, string anzeigeNachricht, int timeOut = 20)
        {
            KarteAnforderung karte = new KarteAnforderung();
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("cardterminalservice");
                string tityp = Karte.KartentypToTityp(kartenTyp);
                string timeoutParam = timeOut <= 0 ? "" : timeOut.ToString();
                Ergebnis ergebnis = Client.RequestCard(kontext, terminalId, slot.ToString(), tityp, anzeigeNachricht, timeoutParam);

                if(ergebnis.StatusResult == OK)
                {
                    KartenRequest info = (KartenRequest)ergebnis.Objekt;
                    karte.WarBreitsGesteckt = info.AlreadyInserted;
                    karte.KarteDaten = GibKartenInformationen(info.Karte);
                }
                else
                {
                    string param = $"CTID={terminalId}\r\nSlot={slot}\r\nNachricht={anzeigeNachricht}\r\nTimeout={timeOut}\r\nKartentyp={kartenTyp}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(AnfordernKarte));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(AnfordernKarte)), methode: nameof(AnfordernKarte));
            }

            return karte;
        }

        /// <summary>
        /// Ejects a card by its handle, with terminal and slot passed empty. The method returns
        /// true or throws; it never returns false.
        /// </summary>
        public bool AuswerfenKarte(string kartenHandle, string anzeigeNachricht)
        {
            bool istAusgeworfen;
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("cardterminalservice");

                Ergebnis ergebnis = Client.EjectCard(kontext, kartenHandle, "", "", anzeigeNachricht, "1");

                if(ergebnis.StatusResult == OK)
                {
                    istAusgeworfen = true;
                }
                else
                {
                    string param = $"Kartenhandle={kartenHandle}\r\nNachricht={anzeigeNachricht}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(AuswerfenKarte));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(AuswerfenKarte)), methode: nameof(AuswerfenKarte));
            }

            return istAusgeworfen;
        }

        /// <summary>
        /// Maps the connector's PIN result after upper-casing it, so "Rejected" and "REJECTED" both
        /// give PinFalsch, and an unknown string gives Unbekannt. A null string throws in ToUpper,
        /// and the calling method's general catch wraps it.
        /// </summary>
        private PinErgebnisTyp GibPinErgbnis(string ergebnisString)
        {
            PinErgebnisTyp typ;

            switch(ergebnisString.ToUpper())
            {
                case OK:
                    typ = PinErgebnisTyp.Ok;
                    break;
                case "REJECTED":
                    typ = PinErgebnisTyp.PinFalsch;
                    break;
                case "ERROR":
                    typ = PinErgebnisTyp.Fehler;
                    break;
                case "WASBLOCKED":
                    typ = PinErgebnisTyp.WarBlockiert;
                    break;
                case "NOWBLOCKED":
                    typ = PinErgebnisTyp.IstBlockiert;
                    break;
                case "TRANSPORT_PIN":
                    typ = PinErgebnisTyp.Transport;
                    break;
                default:
                    typ = PinErgebnisTyp.Unbekannt;
                    break;
            }

            return typ;
        }

        /// <summary>
        /// Maps PinArtTyp to the connector's PIN reference, for example Nfd to "MRPIN.NFD" and Smc
        /// to "PIN.SMC". Any other enum value gives "", which the callers send without a check.
        /// </summary>
        private string GibPinArt(PinArtTyp pinArt)
        {
            string typ;
            switch(pinArt)
            {
                case PinArtTyp.Amts:
                    typ = "MRPIN.AMTS";
                    break;
                case PinArtTyp.AmtsRep:
                    typ = "PIN.AMTS_REP";
                    break;
                case PinArtTyp.Ch:
                    typ = "PIN.CH";
                    break;
                case PinArtTyp.Dpe:
                    typ = "MRPIN.DPE";
                    break;
                case PinArtTyp.DpeRead:
                    typ = "MRPIN.DPE_READ";
                    break;
                case PinArtTyp.Nfd:
                    typ = "MRPIN.NFD";
                    break;
                case PinArtTyp.NfdRead:
                    typ = "MRPIN.NFD_READ";
                    break;
                case PinArtTyp.Qes:
                    typ = "PIN.QES";
                    break;
                case PinArtTyp.Smc:
                    typ = "PIN.SMC";
                    break;
                default:
                    typ = "";
                    break;
            }

            return typ;
        }

        #endregion

        #region Komfortsignatur

        /// <summary>
        /// Reads the comfort signature state of an HBA, but only when the signatureservice version
        /// is at least 7.5.0; older versions get a local error. Empty optional fields keep their
        /// defaults. MaxComfort and CountRemaining are read with int.Parse, so a value that isn't
        /// numeric throws and the general catch wraps it.
        /// </summary>
        public KomfortSignaturModus GibKomfortSignaturModus(string hbaHandle, string userId)
        {
            KomfortSignaturModus modus = new KomfortSignaturModus();
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("signatureservice");
                kontext.UserId = userId;

                // Compares version objects: "7.4.2" is refused, while "7.5.0" and "7.6" pass
                // because the minor version 6 is greater than 5. The same check guards
                // AktivierenKomfortsignatur and DeaktivierenKomfortsignatur.
                if(Hilfsfunktionen.GibVersion(kontext.ServiceVersion) >= new Version(7, 5, 0))
                {
                    Ergebnis ergebnis = Client.GetSignatureMode(kontext, hbaHandle);

                    if(ergebnis.StatusResult == OK)
                    {
                        Signaturmodus info = (Signaturmodus)ergebnis.Objekt;

                        // A null Signaturstatus throws here. "enabled" matches as well as
                        // "ENABLED" because the value is upper-cased first.
                        modus.IstKomfortSignaturMoeglich = info.Signaturstatus.ToUpper() == "ENABLED";

                        if(string.IsNullOrEmpty(info.Modus) == false)
                        {
                            modus.IstKomfortSignaturAn = info.Modus.ToUpper() == "COMFORT";
                        }
                        if(string.IsNullOrEmpty(info.MaxComfort) == false)
                        {
                            modus.MaximaleAnzahl = int.Parse(info.MaxComfort);
                        }
                        if(string.IsNullOrEmpty(info.CountRemaining) == false)
                        {
                            modus.VerbleibendeAnzahl = int.Parse(info.CountRemaining);
                        }
                        if(string.IsNullOrEmpty(info.Timer) == false)
                        {
                            // XmlConvert.ToTimeSpan reads the xs:duration form, so "PT30M" becomes
                            // 30 minutes and "PT1H" one hour. Other forms throw FormatException,
                            // which the general catch wraps.
                            modus.MaximaleZeit = XmlConvert.ToTimeSpan(info.Timer);
                        }
                        if(string.IsNullOrEmpty(info.TimeRemaining) == false)
                        {
                            modus.VerbleibendeZeit = XmlConvert.ToTimeSpan(info.TimeRemaining);
                        }
                    }
                    else
                    {
                        string param = $"HbaHandle={hbaHandle}\r\nUserId={userId}";
                        throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(GibKomfortSignaturModus));
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ErstellenFehler("Die Version des Signaturservice (" + kontext.ServiceVersion + ") ist zu niedrig um die Komfortsignatur zu unterstützen."), methode: nameof(GibKomfortSignaturModus));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibKomfortSignaturModus)), methode: nameof(GibKomfortSignaturModus));
            }

            return modus;
        }

        /// <summary>
        /// Activates comfort signature for an HBA under userId and records the result in
        /// aktivierung. It returns true only when the connector reports "COMFORT"; any other OK
        /// value returns false and leaves aktivierung as it was. Error 4018 starts the recovery
        /// below instead of throwing, other errors throw, and the version check works as in
        /// GibKomfortSignaturModus.
        /// </summary>
        public bool AktivierenKomfortsignatur(string hbaHandle, string userId, AktivierungKomfortSignatur aktivierung)
        {
            bool wurdeKomfortsignaturAktiviert = false;
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("signatureservice");
                if(Hilfsfunktionen.GibVersion(kontext.ServiceVersion) >= new Version(7, 5, 0))
                {
                    kontext.UserId = userId;
                    Ergebnis ergebnis = Client.ActivateComfortSignature(kontext, hbaHandle);

                    if(ergebnis.StatusResult == OK)
                    {
                        // An exact, case-sensitive string comparison. If Objekt isn't a string,
                        // the cast fails and the general catch wraps the error.
                        if(((string)ergebnis.Objekt) == "COMFORT")
                        {
                            wurdeKomfortsignaturAktiviert = true;
                            aktivierung.KartenHandle = hbaHandle;
                            aktivierung.UserIdNeu = userId;
                            aktivierung.IstAktiviert = true;
                        }
                    }
                    else
                    {
                        // TestAufFehlerCode looks at every trace entry, so 4018 is found even when
                        // it isn't the first entry.
                        if(TestAufFehlerCode(4018, ergebnis.StatusError))
                        {
                            /*
                            // 4018   SignatureService   Aktivieren Komfortsignatur fehlgeschlagen, Karte wurde neu eingelesen und ist noch verbunden.
                            // [Ursache] Die Karte musste nach der Authentisierung neu eingelesen werden.
                            // [Behebung] Starten Sie die Aktivierung erneut inklusive PIN-Eingabe etc.
                            */
                            aktivierung.WurdeNeuEingelesen = true;

                            // Bei dem Fehler 4018 ist diese Karte dadurch aktualisiert und das Kartenhandle des Clients ungültig.
                            // Deshalb vom Client bereits ermitteln, damit der diesen wieder verwenden kann.
                            string terminalId = "";
                            // Terminal and slot start as "" and 0, and they keep these values if
                            // the card is missing from the new list. The request below then uses
                            // them as they are.
                            int slot = 0;
                            try
                            {
                                // Die Karte schnell auswerfen, solange diese noch Eingelesen ist.
                                Karte karte = GibAlleKarten().FirstOrDefault(k => k.Handle.Equals(hbaHandle, StringComparison.OrdinalIgnoreCase));
                                // The handle is compared ignoring case here, unlike in
                                // GibIccsnZumHandle. Calling GibAlleKarten also rebuilds the card
                                // cache.
                                if(karte != null)
                                {
                                    terminalId = karte.Terminal;
                                    slot = karte.Slot;
                                }
                                // If the eject succeeds, nothing more happens here. The method
                                // returns false with WurdeNeuEingelesen set, and the caller has to
                                // start the activation again.
                                AuswerfenKarte(hbaHandle, "");
                            }
                            catch(TiAdapterException tiEx)
                            {
                                // Looks for the "Code=4203" line that ErstellenTraceFehlermeldung
                                // writes into TiTrace. Any other eject failure is rethrown and
                                // leaves through the outer catch unchanged.
                                if(tiEx.TiTrace.Contains("Code=4203"))
                                {
                                    /*
                                      3055   EventService   Abonnementname ist nicht eindeutig.
                                      3044   EventService   Registrierung der Ressource fehlgeschlagen.
                                      4203   CardTerminalService   Die Karte konnte nicht entnommen werden, da die Parameterkombination falsch ist.
                                      [Ursache] Bedingt durch einen Fehler im Konnektor wird die Karte(n) nicht mehr erkannt bzw. nicht mehr gefunden. Möglicherweise wird eine falsche Version des alten EventService verwendet, welche das Abonnement mehrfach verwendet. Die Ursache ist noch nicht abschließend analysiert.
                                      [Behebung] Starten Sie den Konnektor neu. Treten die Meldungen auf obwohl der Konnektor aktuelle Softwarestände verwendet, schicken Sie gegebenenfalls eine Supportanfrage an die Firma secunet.
                                    */

                                    Thread.Sleep(2000);

                                    // After a two-second pause the HBA is requested again in the
                                    // same terminal and slot with timeout 1. A new GUID becomes
                                    // the user id, and the activation runs again recursively with
                                    // the card's new handle. Its result becomes the result of this
                                    // call, and it fills aktivierung, including UserIdNeu.
                                    KarteAnforderung karte = AnfordernKarte(terminalId, slot, KarteTyp.Hba, "", 1);
                                    userId = Guid.NewGuid().ToString();
                                    wurdeKomfortsignaturAktiviert = AktivierenKomfortsignatur(karte.KarteDaten.Handle, userId, aktivierung);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            string param = $"HbaHandle={hbaHandle}\r\nUserId={userId}";
                            throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(AktivierenKomfortsignatur));
                        }
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ErstellenFehler("Die Version des Signaturservice (" + kontext.ServiceVersion + ") ist zu niedrig um die Komfortsignatur zu unterstützen."), methode: nameof(AktivierenKomfortsignatur));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(AktivierenKomfortsignatur)), methode: nameof(AktivierenKomfortsignatur));
            }

            return wurdeKomfortsignaturAktiviert;
        }

        /// <summary>
        /// Turns comfort signature off for one HBA. With immerDeaktivieren set, the connector is
        /// called directly; otherwise GibKomfortSignaturModus is asked first, which costs another
        /// round trip and checks the version again, and the call is made only while the mode is on.
        /// The method returns true whenever nothing throws, including when there was nothing to
        /// turn off.
        /// </summary>
        public bool DeaktivierenKomfortsignatur(string hbaHandle, string userId, bool immerDeaktivieren = false)
        {
            bool erfolgreich;
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("signatureservice");
                if(Hilfsfunktionen.GibVersion(kontext.ServiceVersion) >= new Version(7, 5, 0))
                {
                    kontext.UserId = userId;
                    erfolgreich = true;

                    if(immerDeaktivieren == true)
                    {
                        // The connector takes an array of handles, and only this one handle is
                        // sent.
                        Ergebnis ergebnis = Client.DeActivateComfortSignature(kontext, new string[] { hbaHandle });
                        if(ergebnis.StatusResult != OK)
                        {
                            string param = $"HbaHandle={hbaHandle}\r\nUserId={userId}\r\nDeaktivieren={immerDeaktivieren}";
                            throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(DeaktivierenKomfortsignatur));
                        }
                    }
                    else if(GibKomfortSignaturModus(hbaHandle, userId).IstKomfortSignaturAn)
                    {
                        Ergebnis ergebnis = Client.DeActivateComfortSignature(kontext, new string[] { hbaHandle });
                        if(ergebnis.StatusResult != OK)
                        {
                            string param = $"HbaHandle={hbaHandle}\r\nUserId={userId}\r\nDeaktivieren={immerDeaktivieren}";
                            throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(DeaktivierenKomfortsignatur));
                        }
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ErstellenFehler("Die Version des Signaturservice (" + kontext.ServiceVersion + ") ist zu niedrig um die Komfortsignatur zu unterstützen."), methode: nameof(DeaktivierenKomfortsignatur));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(DeaktivierenKomfortsignatur)), methode: nameof(DeaktivierenKomfortsignatur));
            }

            return erfolgreich;
        }

        #endregion

        #region Zertifikat

        /// <summary>
        /// Reads one certificate of the given kind from a card, using the references C.AUT, C.SIG,
        /// C.QES and C.ENC; an unmapped typ sends "" as the reference. Only the first returned
        /// entry is used, and an empty list returns null, so callers must handle null.
        /// </summary>
        public X509Certificate2 GibKartenZertifikat(string kartenHandle, ZertifikatTyp typ, string userId = "")
        {
            X509Certificate2 zertifikat = null;
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("certificateservice");
            kontext.UserId = userId;
            try
            {
                string certTyp = "";
                switch(typ)
                {
                    case ZertifikatTyp.Authentisierung:
                        certTyp = "C.AUT";
                        break;
                    case ZertifikatTyp.NichtQes:
                        certTyp = "C.SIG";
                        break;
                    case ZertifikatTyp.Qes:
                        certTyp = "C.QES";
                        break;
                    case ZertifikatTyp.Verschluesselung:
                        certTyp = "C.ENC";
                        break;
                }

                ContainerReadCertificate param = new ContainerReadCertificate();
                param.CardHandle = kartenHandle;
                param.CertList = new string[] { certTyp };

                Ergebnis ergebnis = Client.ReadCertificate(kontext, param);

                if(ergebnis.StatusResult == OK)
                {
                    X509DataInfo[] zertifikateUndDaten = ((ContainerReadCertificateResultat)ergebnis.Objekt).CertDataList;

                    // A null CertDataList throws here and is wrapped. Bytes that don't form a
                    // valid certificate throw in the X509Certificate2 constructor and are wrapped
                    // in the same way.
                    if(zertifikateUndDaten.Length > 0)
                    {
                        zertifikat = new X509Certificate2(zertifikateUndDaten[0].Zertifikat);
                    }
                }
                else
                {
                    string param2 = $"KartenHandle={kartenHandle}\r\nUserId={userId}\r\nZertifikatTyp={typ}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param2, nameof(GibKartenZertifikat));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibKartenZertifikat)), methode: nameof(GibKartenZertifikat));
            }

            return zertifikat;
        }

        /// <summary>
        /// Has the connector verify a certificate at the given time, with userId in the context.
        /// The result string is mapped by StringNachZertifikatErgebnisTyp, and the role OIDs are
        /// appended to RollenOid. A null certificate throws at RawData, and the general catch wraps
        /// it.
        /// </summary>
        public ZertifikatErgebnis VerifizierenZertifikat(X509Certificate2 zertifikat, DateTime verifizierungZeit, string userId = "")
        {
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("certificateservice");
            kontext.UserId = userId;
            ZertifikatErgebnis zertErgebnis = new ZertifikatErgebnis();
            try
            {
                ContainerVerifyCertificate param = new ContainerVerifyCertificate();
                param.VerificationTime = verifizierungZeit;
                param.Zertifikat = zertifikat.RawData;

                Ergebnis ergebnis = Client.VerifyCertificate(kontext, param);

                if(ergebnis.StatusResult == OK)
                {
                    ContainerVerifyCertificateResultat info = (ContainerVerifyCertificateResultat)ergebnis.Objekt;
                    zertErgebnis.Ergebnis = StringNachZertifikatErgebnisTyp(info.VerificationResult);
                    zertErgebnis.RollenOid.AddRange(info.RoleList); 

                    // An error text is set only when the result is not valid and at least one
                    // trace entry exists. It is built from the first entry as "ErrorText (Code)".
                    if((zertErgebnis.Ergebnis != ZertifikatErgebnisTyp.Gueltig) && (info.ErrorTraces.Length > 0))
                    {
                        zertErgebnis.Fehler = info.ErrorTraces[0].ErrorText + " (" + info.ErrorTraces[0].Code + ")";
                    }
                }
                else
                {
                    string param2 = $"Zertifikat={zertifikat.FriendlyName}\r\nUserId={userId}\r\nZeit={verifizierungZeit}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param2, nameof(VerifizierenZertifikat));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(VerifizierenZertifikat)), methode: nameof(VerifizierenZertifikat));
            }

            return zertErgebnis;
        }

        /// <summary>
        /// Lists the expiry data of all certificates of one crypt type, without a card handle and
        /// under the fixed user id "USERID". The card type of each entry is looked up by handle in
        /// karten, for example a list from GibAlleKarten. Errors 4257 and 4015 don't throw: for
        /// 4257 the handles named in the error text are collected in ZertfikatNichtVorhanden, and
        /// for 4015 the result stays empty.
        /// </summary>
        public ZertifikatAblaufDatenIntern ErmittelnZertifikateAblaufdatum(ZertifikatCryptTyp cryptTyp, List<Karte> karten)
        {
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("certificateservice");
            kontext.UserId = "USERID";
            ZertifikatAblaufDatenIntern ablaufDatenIntern = new ZertifikatAblaufDatenIntern();
            try
            {
                ContainerCheckCertificateExpiration param = new ContainerCheckCertificateExpiration();
                // The enum name is upper-cased, so a value named Ecc would be sent as "ECC".
                param.CryptType = cryptTyp.ToString().ToUpper();
                Ergebnis ergebnis = Client.CheckCertificateExpiration(kontext, param);

                if(ergebnis.StatusResult == OK)
                {
                    Zertifikatsablauf[] zertifikate = ((ContainerCheckCertificateResultat)ergebnis.Objekt).Ablaufliste;
                    for(int i = 0; i < zertifikate.Length; i++)
                    {
                        Zertifikatsablauf zertifikat = zertifikate[i];
                        ZertifikatAblaufDaten ablaufDaten = new ZertifikatAblaufDaten();
                        ablaufDaten.Ablaufdatum = zertifikat.validity;
                        ablaufDaten.Bezeichnung = zertifikat.subject_commonName;
                        ablaufDaten.CryptTyp = cryptTyp;
                        ablaufDaten.Iccsn = zertifikat.ICCSN;
                        ablaufDaten.Seriennummer = zertifikat.serialNumber;

                        if(string.IsNullOrEmpty(zertifikat.CardHandle))
                        {
                            // An entry without a card handle is flagged IstSmcK. Its lookup below
                            // finds no card unless karten holds a card with the same empty or null
                            // handle.
                            ablaufDaten.IstSmcK = true;
                        }

                        //Karte suchen
                        Karte karte = karten.FirstOrDefault(k => k.Handle == zertifikat.CardHandle);
                        // Cards missing from karten leave Kartentyp at its default, and a null
                        // karten throws, which the general catch wraps.
                        if(karte != null)
                        {
                            ablaufDaten.Kartentyp = karte.Typ;
                        }

                        ablaufDatenIntern.AblaufDaten.Add(ablaufDaten);
                    }
                }
                else
                {
                    // Fehler:
                    // 4257 -> Es wurde kein Zertifikat in der Karte gefunden.
                    int fehlerCode = 0;
                    // Only the code of the first trace entry is parsed. A missing trace or a code
                    // that isn't numeric leaves 0, and locally built errors carry a method name as
                    // code, so such cases always take the exception branch.
                    if((ergebnis.StatusError.Trace != null) && (ergebnis.StatusError.Trace.Length > 0))
                    {
                        int.TryParse(ergebnis.StatusError.Trace[0].Code, out fehlerCode);
                    }

                    if((fehlerCode != 4257) && (fehlerCode != 4015))
                    {
                        string param2 = $"CryptTyp={cryptTyp}";
                        throw ErstellenAusnahme(ergebnis.StatusError, param2, nameof(ErmittelnZertifikateAblaufdatum));
                    }
                    else
                    {
                        // Es können noch Daten im Fehler enthalten sein.
                        if(fehlerCode == 4257)
                        {
                            string fehlerMeldung = ergebnis.StatusError.Trace[0].ErrorText;
                            // If the text is "...Karte:H1,H2,", the part after "Karte:" is
                            // "H1,H2,", and splitting it with empty entries removed gives "H1" and
                            // "H2". A space after the colon or a comma stays part of a handle.
                            // Text without "Karte:", or text that starts with it (pos 0), adds
                            // nothing.
                            int pos = fehlerMeldung.IndexOf("Karte:");

                            if(pos > 0)
                            {
                                pos += "Karte:".Length;
                                string[] handles = fehlerMeldung.Substring(pos).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                ablaufDatenIntern.ZertfikatNichtVorhanden.AddRange(handles);
                            }
                        }
                    }
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(ErmittelnZertifikateAblaufdatum)), methode: nameof(ErmittelnZertifikateAblaufdatum));
            }

            return ablaufDatenIntern;
        }

        /// <summary>
        /// Checks the expiry for one card, with CardHandle set and under the caller's userId. Only
        /// the first list entry is used, and the given kartenTyp is copied in rather than looked
        /// up. Errors 4257, 4019 and 4015 return an empty ZertifikatAblaufDaten, as does an OK
        /// result with a null or empty list, so the return value alone can't tell these cases
        /// apart.
        /// </summary>
        public ZertifikatAblaufDaten ErmittelnZertifikateAblaufdatumFuerKarte(ZertifikatCryptTyp cryptTyp, string kartenHandle, KarteTyp kartenTyp, string userId = "")
        {
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("certificateservice");
            kontext.UserId = userId;
            ZertifikatAblaufDaten ablaufDatenErgebnis = new ZertifikatAblaufDaten();
            try
            {
                ContainerCheckCertificateExpiration param = new ContainerCheckCertificateExpiration();
                param.CryptType = cryptTyp.ToString().ToUpper();
                param.CardHandle = kartenHandle;

                Ergebnis ergebnis = Client.CheckCertificateExpiration(kontext, param);

                if(ergebnis.StatusResult == OK)
                {
                    if(ergebnis.Objekt != null)
                    {
                        ContainerCheckCertificateResultat zertifikatErgebnis = (ContainerCheckCertificateResultat)ergebnis.Objekt;

                        if(zertifikatErgebnis.Ablaufliste != null && zertifikatErgebnis.Ablaufliste.Length > 0)
                        {
                            Zertifikatsablauf zertifikat = zertifikatErgebnis.Ablaufliste[0];

                            ablaufDatenErgebnis.Ablaufdatum = zertifikat.validity;
                            ablaufDatenErgebnis.Bezeichnung = zertifikat.subject_commonName;
                            ablaufDatenErgebnis.CryptTyp = cryptTyp;
                            ablaufDatenErgebnis.Iccsn = zertifikat.ICCSN;
                            ablaufDatenErgebnis.Seriennummer = zertifikat.serialNumber;

                            if(string.IsNullOrEmpty(zertifikat.CardHandle))
                            {
                                ablaufDatenErgebnis.IstSmcK = true;
                            }

                            ablaufDatenErgebnis.Kartentyp = kartenTyp;
                        }
                    }
                }
                else
                {
                    // Fehler:
                    // 4257 -> Es wurde kein Zertifikat in der Karte gefunden.
                    int fehlerCode = 0;
                    if((ergebnis.StatusError.Trace != null) && (ergebnis.StatusError.Trace.Length > 0))
                    {
                        int.TryParse(ergebnis.StatusError.Trace[0].Code, out fehlerCode);
                    }

                    if((fehlerCode != 4257) && (fehlerCode != 4019) && (fehlerCode != 4015))
                    {
                        string param2 = $"CryptTyp={cryptTyp}\r\nKartenhandle={kartenHandle}\r\nKartentyp={kartenTyp}\r\nUser-ID={userId}";
                        throw ErstellenAusnahme(ergebnis.StatusError, param2, nameof(ErmittelnZertifikateAblaufdatumFuerKarte));
                    }
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(ErmittelnZertifikateAblaufdatumFuerKarte)), methode: nameof(ErmittelnZertifikateAblaufdatumFuerKarte));
            }

            return ablaufDatenErgebnis;
        }

        #endregion

        #region Authentifizierung

        /// <summary>
        /// Has a card sign data for external authentication, with userId in the context. Pkcs15
        /// selects "RSASSA-PKCS1-v1_5" and any other schema "RSASSA-PSS"; Pkcs1 selects the rfc3447
        /// URN and any other type the ECDSA URN. The result is the raw signature bytes taken from
        /// the Base64Signature in the response.
        /// </summary>
        public byte[] GibExterneAuthentifizierung(string kartenHandle, byte[] zuSignierendeDaten, EaSignaturTyp signaturTyp, EaSignaturSchema signaturSchema, string userId = "")
        {
            byte[] authentisierung;
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("authsignatureservice");
            kontext.UserId = userId;
            try
            {
                AuthParameter param = new AuthParameter();
                param.MimeType = "application/octet-stream"; // MIMETYPE_OCTETSTREAM
                param.KartenHandle = kartenHandle;
                param.SignatureSchemes = (signaturSchema == EaSignaturSchema.Pkcs15) ? "RSASSA-PKCS1-v1_5" : "RSASSA-PSS";
                param.SignatureType = (signaturTyp == EaSignaturTyp.Pkcs1) ? "urn:ietf:rfc:3447" : "urn:bsi:tr:03111:ecdsa";
                param.Base64Value = zuSignierendeDaten;

                Ergebnis ergebnis = Client.AuthExternalAuthenticate(kontext, param);

                if(ergebnis.StatusResult == OK)
                {
                    // Three casts in a row; if the response holds a different object type, an
                    // InvalidCastException results and the general catch wraps it.
                    authentisierung = ((Base64Signature)((ExternalAuthenticateResultat)ergebnis.Objekt).Signatorobjekt).Value;
                }
                else
                {
                    string param2 = $"KarteHandle={kartenHandle}\r\nUserId{userId}\r\nAnzahlBytes{zuSignierendeDaten.Length}\r\nEaSignaturTyp{signaturTyp}\r\nEaSignaturSchema{signaturSchema}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param2, nameof(GibExterneAuthentifizierung));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibExterneAuthentifizierung)), methode: nameof(GibExterneAuthentifizierung));
            }

            return authentisierung;
        }

        #endregion

        #region Signatur

        /// <summary>
        /// Signs one NFD XML document with an HBA as an XML signature placed inside the document,
        /// and returns the whole signed document. The result carries handle and user even on
        /// failure. A per-document failure inside an OK response is returned with a message instead
        /// of being thrown.
        /// </summary>
        public SignierenErgebnis SignierenNfdDokument(SignierenParameter dokument, string hbaHandle, string userId, SignaturCryptTyp cryptTyp)
        {
            SignierenErgebnis sigErgebnis = new SignierenErgebnis();
            sigErgebnis.KartenHandle = hbaHandle;
            sigErgebnis.UserId = userId;
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("signatureservice");
                kontext.UserId = userId;
                ContainerSignRequest container = new ContainerSignRequest();
                container.arrRequests = new SignaturRequest[1];

                SignaturRequest request = new SignaturRequest();
                request.Dokument = new Dokument();
                request.Dokument.ID = dokument.DokumentId;
                // RefURI has to be a fragment reference, so "NFD1" becomes "#NFD1" and "#NFD1"
                // stays as it is. An empty DokumentId throws in Substring, and the general catch
                // wraps it.
                request.Dokument.RefURI = dokument.DokumentId.Substring(0, 1) == "#" ? dokument.DokumentId : "#" + dokument.DokumentId;
                request.Dokument.ShortText = dokument.DokumentBeschreibung;
                request.Dokument.Item = dokument.EingabeDaten; // Im Namespace IHE_DEV2_Document soll der XML-Inhalt des NFD verwendet werden (XMLData).
                request.RequestID = dokument.DokumentId;
                request.IncludeRevocationInfo = true;
                request.SignaturTyp = SingaturTypNachString(SignaturTypTyp.Xml);
                request.SigPlacWhichDocument = dokument.DokumentId;
                request.SigPlacCreateEnvelopedSignature = false;
                request.SigPlacItemElementName = "XPathFirstChildOf";
                // With XPathFirstChildOf, the signature goes in as the first child of
                // SignatureArzt below the root NFD_Document. Because of local-name(), the path
                // matches whatever namespace prefixes the document uses.
                request.SigPlacItem = "/*[local-name()='NFD_Document']/*[local-name()='SignatureArzt']";
                request.OptionalInputs = new OptInputs();
                request.OptionalInputs.SignaturePolicyIdentifier = "urn:gematik:fa:sak:nfdm:r1:v1";

                container.arrRequests[0] = request;

                // Each call gets a new job number. GibJobNummer returns "" on a non-OK result, and
                // the signing still goes ahead with it.
                string jobNummer = GibJobNummer(kontext);
                Ergebnis ergebnis = Client.SignDocument(kontext, hbaHandle, container, jobNummer, SignaturCryptTypNachString(cryptTyp));

                if(ergebnis.StatusResult == OK)
                {
                    // Only the first SignResultat is read, since exactly one request was sent.
                    SignResultat sr = ((ContainerSignResultat)ergebnis.Objekt).SignResultate[0];

                    if((sr.DokumentMitSignatur != null) && (sr.Status == OK))
                    {
                        sigErgebnis.WarSignierungErfolgreich = true;
                        sigErgebnis.DokumentId = sr.RequestID;
                        sigErgebnis.SignierteDaten = (byte[])sr.DokumentMitSignatur.Item;
                    }
                    else
                    {
                        sigErgebnis.WarSignierungErfolgreich = false;
                        sigErgebnis.Fehlermeldung = ErstellenSoapFehlermeldung(sr.Fehler, nameof(SignierenNfdDokument));
                    }
                }
                else
                {
                    string param = $"Dokument={dokument.DokumentBeschreibung}\r\nUserId={userId}\r\nHbaHandle={hbaHandle}\r\nCryptTyp={cryptTyp}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(SignierenNfdDokument));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(SignierenNfdDokument)), methode: nameof(SignierenNfdDokument));
            }

            return sigErgebnis;
        }

        /// <summary>
        /// Verifies the signature inside an NFD document under the signatureservice context. It
        /// returns true only for a high-level result of VALID; INVALID, INCONCLUSIVE and unknown
        /// strings give false. Which signature gets checked is set by the pointer built below.
        /// </summary>
        public bool VerifizierenNfdDokument(string dokumentId, string kurzText, string nfdXml)
        {
            bool istGueltig;
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("signatureservice");
            try
            {
                Dokument signiertesDokument = new Dokument();
                signiertesDokument.ShortText = kurzText;
                signiertesDokument.ID = dokumentId;
                // ISO-8859-15 is used to encode the XML string. Characters outside that code page
                // are replaced during encoding rather than raising an error.
                signiertesDokument.Item = Encoding.GetEncoding("ISO-8859-15").GetBytes(nfdXml);

                // Nach der Signatur wird im NFD noch die Signatur und eventuell der bestätigte öff. Schlüssel eingefügt.
                // Die Prüfung muss somit nur auf bestimmte Elemente geprüft werden.
                SignaturePtr signaturPtr = new SignaturePtr();
                // The pointer names the same document id and selects the Signature element below
                // SignatureArzt, the place where SignierenNfdDokument inserts its signature.
                signaturPtr.WhichDocument = dokumentId;
                signaturPtr.XPath = "/*[local-name()='NFD_Document']/*[local-name()='SignatureArzt']/*[local-name()='Signature']";

                //Die angegebene Signatur muss im Dokument aufgefunden werden können.
                SignatureObject signatureObject = new SignatureObject();
                signatureObject.Item = signaturPtr;

                VerifyDocumentOptInputs verifyOptInputs = new VerifyDocumentOptInputs();
                verifyOptInputs.returnVerifyReport = new ReturnVerifyReport();
                // The full-detail report with certificate and revocation values is requested, but
                // only the high-level result is read from it.
                verifyOptInputs.returnVerifyReport.IncludeCertificateValues = true;
                verifyOptInputs.returnVerifyReport.IncludeRevocationValues = true;
                verifyOptInputs.returnVerifyReport.ReportDetailLevel = "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:reportdetail:allDetails";

                ContainerVerifyRequest request = new ContainerVerifyRequest();
                request.Dokument = signiertesDokument;
                request.SignatureObject = signatureObject;
                request.VerifyOptionalInputs = verifyOptInputs;

                Ergebnis ergebnis = Client.VerifyDocument(kontext, request);
                if(ergebnis.StatusResult != OK)
                {
                    string param = $"DocumentID={dokumentId}\r\nKurztext={kurzText}\r\nNfdXml={nfdXml}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(VerifizierenNfdDokument));
                }

                ContainerVerifyResultat info = (ContainerVerifyResultat)ergebnis.Objekt;
                istGueltig = StringNachZertifikatErgebnisTyp(info.HigLevelResult) == ZertifikatErgebnisTyp.Gueltig;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(VerifizierenNfdDokument)), methode: nameof(VerifizierenNfdDokument));
            }

            return istGueltig;
        }

        /// <summary>
        /// Verifies a PDF or CMS signature. NichtGesetzt, Smime and Xml are refused first with a
        /// plain TiAdapterException, which gets no log entry because it doesn't go through
        /// ErstellenAusnahme. VerifizierungWurdeDurchgefuehrt is set only after an OK answer, and
        /// the check certificates returned by the connector are collected.
        /// </summary>
        public VerifizierungErgebnis VerifizierenDokument(SignaturTypTyp signaturTyp, string kurzText, byte[] signierteDaten, string xmlDaten = "")
        {
            if((signaturTyp == SignaturTypTyp.NichtGesetzt) || (signaturTyp == SignaturTypTyp.Smime) || (signaturTyp == SignaturTypTyp.Xml))
            {
                throw new TiAdapterException("Der Signatur-Typ " + signaturTyp.ToString() + " wird von der Methode VerifizierenDokument nicht unterstützt.");
            }

            VerifizierungErgebnis ergebnis = new VerifizierungErgebnis();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("signatureservice");
            try
            {
                SignatureObject signatureObject = null;
                // Bei Cms -> Detached signature.
                /*
                    http://<ip>:8080/Services/SignatureService?style=document
                    <xsd:complexType name="Base64Signature">
                        <xsd:simpleContent>
                            Type="urn:ietf:rfc:5652" -> CMS

                    Implementiert ist die PKCS#7-Signatur (CMS) mit der Signaturebene ES-BES gemäß RFC5652 unter Verwendung eines ECC Zertifikats am HBA im Konnektor.
                    Folgende Signatur-Optionen werden dabei unterstützt:
                    Base64, aber kein Hash
                    detached Signature (External/Detached), d.h. die ID wird im AttachementInfo angegeben (im DSS-WSDL als Attachment bezeichnet) und in der Signatur gezeigt.
                */
                Dokument zuVerifizierendesDokument = null;
                // For PDF, the signed file itself is sent as the document with the MIME type
                // "application/pdf-a", and no separate signature object is sent.
                if(signaturTyp == SignaturTypTyp.Pdf)
                {
                    zuVerifizierendesDokument = new Dokument();
                    zuVerifizierendesDokument.ShortText = kurzText;
                    Base64Data base64Data = new Base64Data();
                    base64Data.MimeType = "application/pdf-a";
                    base64Data.Value = signierteDaten;
                    zuVerifizierendesDokument.Item = base64Data;
                }

                // For CMS, the signature bytes go into a Base64Signature of type RFC 5652. The
                // signed content, when xmlDaten holds any, is sent as a UTF-8 document; otherwise
                // the request has no document.
                if(signaturTyp == SignaturTypTyp.Cms)
                {
                    if(!string.IsNullOrEmpty(xmlDaten))
                    {
                        zuVerifizierendesDokument = new Dokument();
                        zuVerifizierendesDokument.ShortText = kurzText;
                        zuVerifizierendesDokument.Item = xmlDaten != "" ? Encoding.UTF8.GetBytes(xmlDaten) : null;
                    }

                    Base64Signature signature = new Base64Signature();
                    signature.Type = SingaturTypNachString(signaturTyp);
                    signature.Value = signierteDaten;
                    signatureObject = new SignatureObject();
                    signatureObject.Item = signature;
                }

                VerifyDocumentOptInputs verifyOptInputs = new VerifyDocumentOptInputs();
                verifyOptInputs.returnVerifyReport = new ReturnVerifyReport();
                verifyOptInputs.returnVerifyReport.IncludeCertificateValues = true;
                verifyOptInputs.returnVerifyReport.IncludeRevocationValues = true;
                verifyOptInputs.returnVerifyReport.ReportDetailLevel = "urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:reportdetail:allDetails";

                ContainerVerifyRequest parameter = new ContainerVerifyRequest();
                parameter.Dokument = zuVerifizierendesDokument;
                parameter.VerifyOptionalInputs = verifyOptInputs;
                parameter.SignatureObject = signatureObject;

                Ergebnis tiErgebnis = Client.VerifyDocument(kontext, parameter);

                if(tiErgebnis.StatusResult != OK)
                {
                    string param = $"SignaturTyp={signaturTyp}\r\nKurztext={kurzText}\r\nDokumentLänge={signierteDaten.Length}\r\nXML={xmlDaten}";
                    throw ErstellenAusnahme(tiErgebnis.StatusError, param, nameof(VerifizierenDokument));
                }

                ergebnis.VerifizierungWurdeDurchgefuehrt = true;
                ContainerVerifyResultat info = (ContainerVerifyResultat)tiErgebnis.Objekt;
                ergebnis.Ergebnis = StringNachZertifikatErgebnisTyp(info.HigLevelResult);

                // Das Signaturzertifikat steht in AttachementInfo -> CertID -> ContentID
                if(info.PruefZertifikat != null)
                {
                    // Each raw certificate is parsed with X509Certificate2. Bytes that aren't a
                    // valid certificate throw, and the general catch then fails the whole
                    // verification.
                    foreach(byte[] rawZert in info.PruefZertifikat)
                    {
                        ergebnis.Pruefzertifikate.Add(new X509Certificate2(rawZert));
                    }
                }
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(VerifizierenDokument)), methode: nameof(VerifizierenDokument));
            }

            return ergebnis;
        }

        /// <summary>
        /// Splits the documents into batches of at most 50 and below 196923088 bytes of input,
        /// signs each batch through SignierenDokumentIntern and returns all results in order. 120
        /// small documents give batches of 50, 50 and 20. A document that reaches the size limit on
        /// its own is sent in a batch by itself.
        /// </summary>
        public List<SignierenErgebnis> SignierenDokument(List<SignierenParameter> dokumente, string hbaHandle, SignaturCryptTyp cryptTyp, string userId = "")
        {
            List<SignierenErgebnis> ergebnisse = new List<SignierenErgebnis>();

            List<SignierenParameter> aktuelleDokumente = new List<SignierenParameter>();
            int aktuelleAnzahl = 0;
            int aktuelleGroesse = 0;
            int maxGroesse = 196923088;

            for(int i = 0; i < dokumente.Count; i++)
            {
                SignierenParameter dokument = dokumente[i];
                aktuelleAnzahl++;
                aktuelleGroesse += dokument.EingabeDaten.Length;

                // The counters already include document i. Exceeding 50 means the 51st document
                // starts a flush, and at that point it hasn't been added to the batch.
                if((aktuelleAnzahl > 50) || (aktuelleGroesse >= maxGroesse))
                {
                    // An empty batch means this single document reaches the size limit by itself.
                    // As it can't be split, it is sent alone.
                    if(aktuelleDokumente.Count == 0)
                    {
                        // Ein Dokument ist zu groß für den Konnektor
                        aktuelleDokumente.Add(dokument);
                    }
                    else
                    {
                        // i auf das vorherige Dokument zurücksetzen.
                        i--;
                    }

                    // In the other case, i-- makes the loop visit the same document again, and it
                    // starts the next batch with fresh counters. With 51 small documents, i is 50
                    // when the count reaches 51; i drops to 49, the 50 collected documents are
                    // signed, and the next pass takes document 50 with a count of 1.
                    ergebnisse.AddRange(SignierenDokumentIntern(aktuelleDokumente, hbaHandle, userId, cryptTyp));
                    aktuelleAnzahl = 0;
                    aktuelleGroesse = 0;
                    aktuelleDokumente.Clear();
                }
                else
                {
                    aktuelleDokumente.Add(dokument);
                }
            }

            // Whatever is still collected after the loop, up to 50 documents, is signed as the
            // last batch.
            if(aktuelleDokumente.Count > 0)
            {
                ergebnisse.AddRange(SignierenDokumentIntern(aktuelleDokumente, hbaHandle, userId, cryptTyp));
            }

            return ergebnisse;
        }

        /// <summary>
        /// Builds one sign request for each document in list order and signs them all in one
        /// connector call under one job number. It changes the SignierenParameter objects it is
        /// given: PDF documents get EinfuegenSperrinformation false, and non-CMS documents get
        /// EinfuegenDokumentInSignatur false. Only when that flag stays true is IncludeEContent
        /// set.
        /// </summary>
        private List<SignierenErgebnis> SignierenDokumentIntern(List<SignierenParameter> dokumente, string hbaHandle, string userId, SignaturCryptTyp cryptTyp)
        {
            List<SignierenErgebnis> ergebnisse = new List<SignierenErgebnis>();

            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("signatureservice");
                kontext.UserId = userId;
                ContainerSignRequest container = new ContainerSignRequest();
                container.arrRequests = new SignaturRequest[dokumente.Count];

                int i = 0;
                foreach(SignierenParameter dokument in dokumente)
                {
                    if(dokument.SignaturTyp == SignaturTypTyp.Pdf)
                    {
                        dokument.EinfuegenSperrinformation = false;
                    }
                    if(dokument.SignaturTyp != SignaturTypTyp.Cms)
                    {
                        dokument.EinfuegenDokumentInSignatur = false;
                    }

                    SignaturRequest request = new SignaturRequest();
                    request.Dokument = new Dokument();
                    request.Dokument.ID = dokument.DokumentId;
                    request.Dokument.ShortText = dokument.DokumentBeschreibung;
                    Base64Data base64Data = new Base64Data();
                    base64Data.MimeType = dokument.DokumentMimeTyp;
                    base64Data.Value = dokument.EingabeDaten;
                    request.Dokument.Item = base64Data;
                    // RequestID takes the DokumentId, so each SignResultat is matched to its
                    // document by that id and not by position.
                    request.RequestID = dokument.DokumentId;
                    request.SignaturTyp = SingaturTypNachString(dokument.SignaturTyp);
                    request.IncludeRevocationInfo = dokument.EinfuegenSperrinformation;
                    if(dokument.EinfuegenDokumentInSignatur == true)
                    {
                        request.OptionalInputs = new OptInputs();
                        request.OptionalInputs.IncludeEContent = true;
                        request.OptionalInputs.IncludeEContentSpecified = true;
                    }

                    container.arrRequests[i] = request;
                    i++;
                }

                string jobNummer = GibJobNummer(kontext);

                int anzahlversuche = 0;
                Ergebnis ergebnis;

                // Makes at most four calls: the first and up to three retries while some trace
                // entry has code 1032, each after a one-second pause and with the same container
                // and job number. Any other error, or a fourth 1032, throws. Per-document failures
                // inside an OK answer go into the results instead.
                do
                {
                    ergebnis = Client.SignDocument(kontext, hbaHandle, container, jobNummer, SignaturCryptTypNachString(cryptTyp));

                    if(ergebnis.StatusResult == OK)
                    {
                        foreach(SignResultat sr in ((ContainerSignResultat)ergebnis.Objekt).SignResultate)
                        {
                            SignierenErgebnis sigErgebnis = new SignierenErgebnis();
                            sigErgebnis.KartenHandle = hbaHandle;
                            sigErgebnis.UserId = userId;
                            sigErgebnis.DokumentId = sr.RequestID;

                            if((sr.Signaturobjekt != null) && (sr.Status == OK))
                            {
                                sigErgebnis.WarSignierungErfolgreich = true;
                                sigErgebnis.SignierteDaten = ((Base64Signature)sr.Signaturobjekt).Value;
                            }
                            else
                            {
                                sigErgebnis.WarSignierungErfolgreich = false;
                                sigErgebnis.Fehlermeldung = ErstellenSoapFehlermeldung(sr.Fehler, nameof(SignierenDokumentIntern));
                            }
                            ergebnisse.Add(sigErgebnis);
                        }
                        // The break is the only normal way out of the loop, taken after the first
                        // OK answer.
                        break;
                    }
                    else
                    {
                        if((ergebnis.StatusError != null) && (ergebnis.StatusError.Trace != null) &&
                            (ergebnis.StatusError.Trace.Any(t => t.Code == "1032" && anzahlversuche < 3)))
                        {
                            // 1032 -> Karte läuft bereits eine Signatur.
                            // Ggf. noch mal versuchen.
                            anzahlversuche++;
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            string param = $"DokumentAnzahl={dokumente.Count}\r\nUserId={userId}\r\nHbaHandle={hbaHandle}\r\nSignaturCryptTyp={cryptTyp}";
                            throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(SignierenDokumentIntern));
                        }
                    }
                }
                while(true);
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(SignierenDokumentIntern)), methode: nameof(SignierenDokumentIntern));
            }

            return ergebnisse;
        }

        /// <summary>
        /// Maps the signature type to the identifier the connector expects: Cms and Smime to their
        /// RFC URNs, Pdf to the ETSI URI and Xml to the RFC 3275 URN. NichtGesetzt and any other
        /// value give "".
        /// </summary>
        private string SingaturTypNachString(SignaturTypTyp typ)
        {
            string sig = "";
            switch(typ)
            {
                case SignaturTypTyp.Cms:
                    sig = "urn:ietf:rfc:5652";
                    break;
                case SignaturTypTyp.Pdf:
                    sig = "http://uri.etsi.org/02778/3";
                    break;
                case SignaturTypTyp.Smime:
                    sig = "urn:ietf:rfc:5751";
                    break;
                case SignaturTypTyp.Xml:
                    sig = "urn:ietf:rfc:3275";
                    break;
            }

            return sig;
        }

        /// <summary>
        /// Gets a job number for one signing call. A non-OK result is no error here: it returns ""
        /// and the signing proceeds with that value. Every exception, a TiAdapterException
        /// included, is wrapped.
        /// </summary>
        private string GibJobNummer(KonnektorKontext kontext)
        {
            string jobNummer = "";
            try
            {
                Ergebnis ergebnis = Client.GetJobNumber(kontext);

                if(ergebnis.StatusResult == OK)
                {
                    jobNummer = (string)ergebnis.Objekt;
                }
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibJobNummer)), methode: nameof(GibJobNummer));
            }

            return jobNummer;
        }

        #endregion

        #region NFD

        /// <summary>
        /// Erases the NFD on an eGK, authorised by the HBA handle and userId. It returns true or
        /// throws.
        /// </summary>
        public bool LoeschenNfdDokument(string egkHandle, string hbaHandle, string userId = "")
        {
            bool erfolgreich;
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("nfdservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.EraseNFD(kontext, egkHandle, hbaHandle);

                if(ergebnis.StatusResult == OK)
                {
                    erfolgreich = true;
                }
                else
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(LoeschenNfdDokument));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(LoeschenNfdDokument)), methode: nameof(LoeschenNfdDokument));
            }

            return erfolgreich;
        }

        /// <summary>
        /// Writes the NFD XML together with its signed form to the eGK and returns true or throws.
        /// The parameters logged on failure take UserId from the context, which holds the userId
        /// set just before the call.
        /// </summary>
        public bool SchreibenNfdDokument(string egkHandle, string hbaHandle, string nfdXml, byte[] signierteNFD, string userId = "")
        {
            bool erfolgreich;
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("nfdservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.WriteNFD(kontext, egkHandle, hbaHandle, nfdXml, signierteNFD);

                if(ergebnis.StatusResult == OK)
                {
                    erfolgreich = true;
                }
                else
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={kontext.UserId}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(SchreibenNfdDokument));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(SchreibenNfdDokument)), methode: nameof(SchreibenNfdDokument));
            }

            return erfolgreich;
        }

        /// <summary>
        /// Reads an NFD, passing istNotfall and istUpdate to the connector unchanged. A null result
        /// object returns an empty NfdErgebnis; otherwise the document, the timestamp and the
        /// mapped high-level result of the verification report are filled in.
        /// </summary>
        public NfdErgebnis LesenNfdDokument(string egkHandle, string hbaHandle, bool istNotfall, bool istUpdate, string userId = "")
        {
            NfdErgebnis info = new NfdErgebnis();
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("nfdservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.ReadNFD(kontext, egkHandle, hbaHandle, istNotfall, istUpdate);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}\r\nIstNotfall={istNotfall}\r\nIstUpdate={istUpdate}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(LesenNfdDokument));
                }

                if(ergebnis.Objekt != null)
                {
                    ContainerNfdResultat nfdInfo = (ContainerNfdResultat)ergebnis.Objekt;
                    info.DokumentXml = nfdInfo.NFDDokument;
                    info.ZertfikatZeitstempel = nfdInfo.VRTimestamp;
                    info.ZertfikatStatus = StringNachZertifikatErgebnisTyp(nfdInfo.VRHighLevelResult);
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(LesenNfdDokument)), methode: nameof(LesenNfdDokument));
            }

            return info;
        }

        #endregion

        #region DPE

        /// <summary>
        /// Reads the DPE XML as a string. A null result object gives null, since casting null to
        /// string succeeds.
        /// </summary>
        public string LesenDpeDokument(string egkHandle, string hbaHandle, bool istNotfall, bool istUpdate, string userId = "")
        {
            string dokumentXml;
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("dpeservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.ReadDPE(kontext, egkHandle, hbaHandle, istNotfall, istUpdate);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}\r\nIstNotfall={istNotfall}\r\nIstUpdate{istUpdate}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(LesenDpeDokument));
                }

                dokumentXml = (string)ergebnis.Objekt;
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(LesenDpeDokument)), methode: nameof(LesenDpeDokument));
            }

            return dokumentXml;
        }

        /// <summary>
        /// Writes the DPE XML under the dpeservice context and returns true or throws.
        /// </summary>
        public bool SchreibenDpeDokument(string egkHandle, string hbaHandle, string dpeXml, string userId = "")
        {
            bool erfolgreich;
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("dpeservice");
            kontext.UserId = userId;
            try
            {
                Ergebnis ergebnis = Client.WriteDPE(kontext, egkHandle, hbaHandle, dpeXml);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}\r\nDpeXml={dpeXml}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(SchreibenDpeDokument));
                }

                erfolgreich = true;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(SchreibenDpeDokument)), methode: nameof(SchreibenDpeDokument));
            }

            return erfolgreich;
        }

        /// <summary>
        /// Runs its call under the dpeservice context with userId set, and returns true or throws.
        /// </summary>
        public bool LoeschenDpeDokument(string egkHandle, string hbaHandle, string userId = "")
        {
            bool erfolgreich;
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("dpeservice");
            kontext.UserId = userId;
            try
            {
                Ergebnis ergebnis = Client.EraseNFD(kontext, egkHandle, hbaHandle);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(LoeschenDpeDokument));
                }

                erfolgreich = true;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(LoeschenDpeDokument)), methode: nameof(LoeschenDpeDokument));
            }

            return erfolgreich;
        }

        #endregion

        #region EMP

        /// <summary>
        /// Reads the eMP under the amtsservice context and returns its XML and the EGKValid flag.
        /// EGKUsage is parsed into Nutzungsgrad only when it is numeric, and otherwise stays at its
        /// default.
        /// </summary>
        public EmpErgebnis LesenEmpDokument(string egkHandle, string hbaHandle, bool istVertreter, string userId = "")
        {
            EmpErgebnis info = new EmpErgebnis();
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("amtsservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.ReadEMP(kontext, egkHandle, hbaHandle, istVertreter);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}\r\nIstVertreter={istVertreter}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(LesenEmpDokument));
                }

                ContainerReadEmp containerInfo = (ContainerReadEmp)ergebnis.Objekt;
                info.Xml = containerInfo.MpData;
                info.EgkIstGueltig = containerInfo.EGKValid;

                if(int.TryParse(containerInfo.EGKUsage, out int nutzungsgrad) == true)
                {
                    info.Nutzungsgrad = nutzungsgrad;
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(LesenEmpDokument)), methode: nameof(LesenEmpDokument));
            }

            return info;
        }

        /// <summary>
        /// Writes an eMP; null or empty XML is refused locally before any connector call. Its
        /// return value holds the EGKValid flag from the connector and the XML as it was sent.
        /// </summary>
        public EmpErgebnis SchreibenEmpDokument(string egkHandle, string hbaHandle, string empXml, bool istVertreter, string userId = "")
        {
            EmpErgebnis info = new EmpErgebnis();
            try
            {
                if(string.IsNullOrEmpty(empXml) == true)
                {
                    throw ErstellenAusnahme(ErstellenFehler("Es wurden keine XML-Daten für den eMP übergeben."), methode: nameof(SchreibenEmpDokument));
                }

                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("amtsservice");
                kontext.UserId = userId;

                // Die TI kann nur 1.6 und nicht 1.5 speichern.
                if(empXml.Contains("AMTS_Document/v1.5"))
                {
                    // Every occurrence is replaced, so "...AMTS_Document/v1.5..." is sent as
                    // "...AMTS_Document/v1.6...". The returned Xml and the logged parameters show
                    // the replaced text.
                    empXml = empXml.Replace("AMTS_Document/v1.5", "AMTS_Document/v1.6");
                }

                Ergebnis ergebnis = Client.WriteEMP(kontext, egkHandle, hbaHandle, empXml, istVertreter);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle{hbaHandle}\r\nUserId={userId}\r\nEmpXml={empXml}\r\nIstVertreter={istVertreter}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(SchreibenEmpDokument));
                }

                // Objekt is unboxed as bool; any other type throws InvalidCastException, and the
                // general catch wraps it.
                info.EgkIstGueltig = (bool)ergebnis.Objekt;
                info.Xml = empXml;
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(SchreibenEmpDokument)), methode: nameof(SchreibenEmpDokument));
            }

            return info;
        }

        /// <summary>
        /// Reads the eMP consent under the amtsservice context and returns the consent XML and the
        /// EGKValid flag.
        /// </summary>
        public EmpErgebnis LesenEmpEinwilligung(string egkHandle, string hbaHandle, string userId = "")
        {
            EmpErgebnis info = new EmpErgebnis();
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("amtsservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.ReadConsent(kontext, egkHandle, hbaHandle);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(LesenEmpEinwilligung));
                }

                ContainerReadConsent containerInfo = (ContainerReadConsent)ergebnis.Objekt;
                info.Xml = containerInfo.ConsentData;
                info.EgkIstGueltig = containerInfo.EGKValid;
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(LesenEmpEinwilligung)), methode: nameof(LesenEmpEinwilligung));
            }

            return info;
        }

        /// <summary>
        /// Writes the eMP consent; null or empty XML is refused locally before the connector is
        /// called. The returned Xml is the text given.
        /// </summary>
        public EmpErgebnis SchreibenEmpEinwilligung(string egkHandle, string hbaHandle, string einwilligungXml, string userId = "")
        {
            EmpErgebnis info = new EmpErgebnis();
            try
            {
                if(string.IsNullOrEmpty(einwilligungXml) == true)
                {
                    throw ErstellenAusnahme(ErstellenFehler("Es wurden keine XML-Daten die Einwilligung für den eMP übergeben."), methode: nameof(SchreibenEmpEinwilligung));
                }

                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("amtsservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.WriteConsent(kontext, egkHandle, hbaHandle, einwilligungXml);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}\r\nEinwilligungXml={einwilligungXml}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(SchreibenEmpEinwilligung));
                }

                info.EgkIstGueltig = (bool)ergebnis.Objekt;
                info.Xml = einwilligungXml;
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(SchreibenEmpEinwilligung)), methode: nameof(SchreibenEmpEinwilligung));
            }

            return info;
        }

        /// <summary>
        /// Deletes the eMP consent. The result holds only EgkIstGueltig, unboxed from Objekt as in
        /// the write methods.
        /// </summary>
        public EmpErgebnis LoeschenEmpEinwilligung(string egkHandle, string hbaHandle, string userId = "")
        {
            EmpErgebnis info = new EmpErgebnis();
            try
            {
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("amtsservice");
                kontext.UserId = userId;
                Ergebnis ergebnis = Client.DeleteConsent(kontext, egkHandle, hbaHandle);

                if(ergebnis.StatusResult != OK)
                {
                    string param = $"EgkHandle={egkHandle}\r\nHbaHandle={hbaHandle}\r\nUserId={userId}";
                    throw ErstellenAusnahme(ergebnis.StatusError, param, nameof(LoeschenEmpEinwilligung));
                }

                info.EgkIstGueltig = (bool)ergebnis.Objekt;
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(LoeschenEmpEinwilligung)), methode: nameof(LoeschenEmpEinwilligung));
            }

            return info;
        }

        #endregion

        #region Ereignisdienst

        /// <summary>
        /// Starts the connector's event service aimed at this client's CETP listener. It needs at
        /// least one CETP configuration and takes the one for workplace platz, or the first one if
        /// none matches. The returned EreignisClient holds the same KonnektorClient together with
        /// the IP, port and TLS flag, and the other event methods use it.
        /// </summary>
        public EreignisClient StartenEreignisVerwaltung(Konnektor konnektor, string platz, string ip4Adresse)
        {
            if(konnektor.CetpDaten.Count == 0)
            {
                throw new TiAdapterException("Es sind keine CETP-Konfigurationsdaten für den Konnektor vorhanden. Es können somit keine Ereignisse abonniert werden.");
            }

            CetpKonfiguration cetpKonfiguration = konnektor.CetpDaten.FirstOrDefault(c => c.Arbeitsplatz == platz);
            if(cetpKonfiguration == null)
            {
                cetpKonfiguration = konnektor.CetpDaten[0];
            }

            // An empty ArbeitsplatzIpv4 falls back to the ip4Adresse passed in. TLS is used for
            // every connection type except KeinTls.
            string cetpIp = cetpKonfiguration.ArbeitsplatzIpv4 == "" ? ip4Adresse : cetpKonfiguration.ArbeitsplatzIpv4;
            bool istTlsClient = cetpKonfiguration.Verbindung != TiVerbindungTyp.KeinTls;

            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");
            try
            {
                Ergebnis ergebnis = Client.StartEventService(kontext, cetpIp, cetpKonfiguration.Port, istTlsClient);
                if(ergebnis.StatusResult != OK)
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(StartenEreignisVerwaltung));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(StartenEreignisVerwaltung)), methode: nameof(StartenEreignisVerwaltung));
            }

            // The EreignisClient is created only after the connector has accepted the start, so a
            // failed start leaves no EreignisClient behind.
            return new EreignisClient(Client, cetpIp, cetpKonfiguration.Port, istTlsClient);
        }

        /// <summary>
        /// Stops the event service for the listener port of ereignisClient, using the client it
        /// holds. The cast back to KonnektorClient fails if that client is of another type, and the
        /// error is wrapped.
        /// </summary>
        public void BeendenEreignisVerwaltung(EreignisClient ereignisClient)
        {
            try
            {
                KonnektorClient client = (KonnektorClient)ereignisClient.Client;
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");
                Ergebnis ergebnis = client.StopEventService(kontext, ereignisClient.Port);
                if(ergebnis.StatusResult != OK)
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(BeendenEreignisVerwaltung));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(BeendenEreignisVerwaltung)), methode: nameof(BeendenEreignisVerwaltung));
            }
        }

        /// <summary>
        /// Lists the connector's subscriptions with an empty id and the flag true, and maps topic,
        /// filter, receiver URL, id and termination time. A null array gives an empty list.
        /// </summary>
        public List<Ereignis> GibEreignisse()
        {
            List<Ereignis> ereignisse = new List<Ereignis>();
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");
            try
            {
                Ergebnis ergebnis = Client.GetSubscription(kontext, "", true);
                if(ergebnis.StatusResult == OK)
                {
                    Subskription[] abos = (Subskription[])ergebnis.Objekt;
                    if(abos != null)
                    {
                        foreach(Subskription abo in abos)
                        {
                            Ereignis eintrag = new Ereignis();
                            eintrag.Topic = abo.Topic;
                            eintrag.Filter = abo.Filter;
                            eintrag.EmpfaengerUrl = abo.EventTo;
                            eintrag.AboId = abo.SubscriptionID;
                            eintrag.Ablaufzeit = abo.TerminationTime;

                            ereignisse.Add(eintrag);
                        }
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(GibEreignisse));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(GibEreignisse)), methode: nameof(GibEreignisse));
            }

            return ereignisse;
        }

        /// <summary>
        /// Renews all given subscription ids in one call. An empty list is sent as an empty array,
        /// and a null list throws in ToArray, which the general catch wraps.
        /// </summary>
        public void ErneuernEreignisse(List<string> aboIds)
        {
            KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");
            try
            {
                Ergebnis ergebnis = Client.RenewSubscriptions(kontext, aboIds.ToArray());
                if(ergebnis.StatusResult != OK)
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(ErneuernEreignisse));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(ErneuernEreignisse)), methode: nameof(ErneuernEreignisse));
            }
        }

        /// <summary>
        /// Cancels one subscription on the listener port of ereignisClient, using the client it
        /// holds.
        /// </summary>
        public void AbmeldenEreignis(EreignisClient ereignisClient, string aboId)
        {
            try
            {
                KonnektorClient client = (KonnektorClient)ereignisClient.Client;
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");
                Ergebnis ergebnis = client.AbbestelleEreignis(kontext, ereignisClient.Port, aboId);
                if(ergebnis.StatusResult != OK)
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(AbmeldenEreignis));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(AbmeldenEreignis)), methode: nameof(AbmeldenEreignis));
            }
        }

        public Ereignis AbonnierenEreignis(EreignisClient ereignisClient, string topic, string filter)
        {
            Ereignis ereignis = new Ereignis();
            try
            {
                KonnektorClient client = (KonnektorClient)ereignisClient.Client;
                KonnektorKontext kontext = _dienstVerwaltung.GibDienstKontext("eventservice");
                Ergebnis ergebnis = client.AbonniereEreignis(kontext, ereignisClient.Port, topic, filter);
                if(ergebnis.StatusResult == OK)
                {
                    Subskription abo = (Subskription)ergebnis.Objekt;
                    if(abo != null)
                    {
                        ereignis.Filter = filter;
                        ereignis.Topic = topic;
                        ereignis.AboId = abo.SubscriptionID;
                        ereignis.Ablaufzeit = abo.TerminationTime;
                        ereignis.EmpfaengerUrl = "cetp://" + ereignisClient.Ipv4Adresse + ":" + ereignisClient.Port.ToString();
                    }
                }
                else
                {
                    throw ErstellenAusnahme(ergebnis.StatusError, methode: nameof(AbonnierenEreignis));
                }
            }
            catch(TiAdapterException)
            {
                throw;
            }
            catch(Exception ex)
            {
                throw ErstellenAusnahme(ErstellenFehler(ex.Message, nameof(AbonnierenEreignis)), methode: nameof(AbonnierenEreignis));
            }

            return ereignis;
        }

        #endregion

        #region Hilfsmethoden

        /// <summary>
        /// Maps VALID, INVALID and INCONCLUSIVE without regard to case; any other string gives
        /// Unbekannt. A null string throws in ToUpper, and the calling method's catch wraps it.
        /// </summary>
        private ZertifikatErgebnisTyp StringNachZertifikatErgebnisTyp(string typ)
        {
            ZertifikatErgebnisTyp zertifikatErgebnisTyp = ZertifikatErgebnisTyp.Unbekannt;
            switch(typ.ToUpper())
            {
                case "VALID":
                    zertifikatErgebnisTyp = ZertifikatErgebnisTyp.Gueltig;
                    break;
                case "INVALID":
                    zertifikatErgebnisTyp = ZertifikatErgebnisTyp.Ungueltig;
                    break;
                case "INCONCLUSIVE":
                    zertifikatErgebnisTyp = ZertifikatErgebnisTyp.Uneindeutig;
                    break;
            }

            return zertifikatErgebnisTyp;
        }

        /// <summary>
        /// Maps the crypt type to "ECC", "RSA" or "RSA_ECC"; any other value gives "", which the
        /// signing methods send unchanged.
        /// </summary>
        private string SignaturCryptTypNachString(SignaturCryptTyp cryptTyp)
        {
            string typ = "";
            switch(cryptTyp)
            {
                case SignaturCryptTyp.Ecc:
                    typ = "ECC";
                    break;
                case SignaturCryptTyp.Rsa:
                    typ = "RSA";
                    break;
                case SignaturCryptTyp.RsaEcc:
                    typ = "RSA_ECC";
                    break;
            }

            return typ;
        }

        /// <summary>
        /// True if the trimmed code of any trace entry equals the number written as text, so " 4018
        /// " matches 4018. A number of 0 or less, or a null fehler, gives false. Local errors from
        /// ErstellenFehler carry a method name as code and never match.
        /// </summary>
        private bool TestAufFehlerCode(int fehlerNummer, Fehler fehler)
        {
            if((fehlerNummer > 0) && (fehler != null) && (fehler.Trace.Length > 0))
            {
                string nummer = fehlerNummer.ToString();
                foreach(FehlerTrace fehlerInfo in fehler.Trace)
                {
                    if(fehlerInfo.Code.Trim() == nummer)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the exception for every error path: it formats the detailed trace, writes a log
        /// entry and composes the message from the short error text, " (LogID: id)" and an optional
        /// parameter block. For one entry "[Error 4018] Text" with log id 17 and the parameter
        /// "HbaHandle=H1", the message is "[Error 4018] Text (LogID: 17)", then "Parameter:", then
        /// "HbaHandle=H1" on separate lines. IstTiFehler is set true even for local errors, and
        /// TiTrace holds the detailed trace.
        /// </summary>
        private TiAdapterException ErstellenAusnahme(Fehler fehler, string parameter = "", [CallerMemberName] string methode = "")
        {
            string traceNachricht = ErstellenTraceFehlermeldung(fehler);

            Logeintrag eintrag = ErstellenLogeintrag(fehler, traceNachricht, methode, parameter);
            string nachricht = ErstellenSoapFehlermeldung(fehler, methode);
            nachricht += " (LogID: " + eintrag.Id.ToString() + ")";
            if(parameter != "")
            {
                // The parameter block is added only when parameter text was given; calls without
                // it end with the LogID part.
                nachricht += Environment.NewLine + "Parameter:" + Environment.NewLine + parameter;
            }

            return new TiAdapterException(nachricht) { IstTiFehler = true, TiLogId = eintrag.Id, TiTrace = traceNachricht };
        }

        /// <summary>
        /// Short form of the error: one line per trace entry as "[Severity Code] ErrorText",
        /// followed by " : DetailValue" when present, joined with Environment.NewLine and without a
        /// newline at the end. A null or empty trace gives a fallback message that names tiMethode.
        /// </summary>
        private string ErstellenSoapFehlermeldung(Fehler fehler, string tiMethode)
        {
            string meldung = "";

            if(fehler.Trace != null && fehler.Trace.Length > 0)
            {
                for(int i = 0; i < fehler.Trace.Length; i++)
                {
                    FehlerTrace fehlerInfo = fehler.Trace[i];
                    meldung += "[" + fehlerInfo.Severity + " " + fehlerInfo.Code + "] " + fehlerInfo.ErrorText;
                    if(string.IsNullOrEmpty(fehlerInfo.DetailValue) == false)
                    {
                        meldung += " : " + fehlerInfo.DetailValue;
                    }
                    if(i < fehler.Trace.Length - 1)
                    {
                        meldung += Environment.NewLine;
                    }
                }
            }
            else
            {
                meldung = "Unbekannter Fehler beim Aufruf der TI-Methode " + tiMethode;
            }

            return meldung;
        }

        /// <summary>
        /// Long form for the log entry and for TiTrace: each entry becomes a block that starts with
        /// "[n]", counting from 1, followed by Key=Value lines; AktivierenKomfortsignatur searches
        /// these for "Code=4203". Blocks are separated by Environment.NewLine, and a null or empty
        /// trace gives "".
        /// </summary>
        private string ErstellenTraceFehlermeldung(Fehler fehler)
        {
            string meldung = "";

            if(fehler.Trace != null && fehler.Trace.Length > 0)
            {
                for(int i = 0; i < fehler.Trace.Length; i++)
                {
                    FehlerTrace fehlerInfo = fehler.Trace[i];
                    meldung += $"[{i + 1}]\r\nEventID={fehlerInfo.EventID}\r\nInstance={fehlerInfo.Instance}\r\nCompType={fehlerInfo.CompType}\r\nCode={fehlerInfo.Code}\r\nSeverity={fehlerInfo.Severity}\r\nErrorType={fehlerInfo.ErrorType}\r\nErrorText={fehlerInfo.ErrorText}";
                    if(string.IsNullOrEmpty(fehlerInfo.DetailValue) == false)
                    {
                        meldung += "\r\nDetail=" + fehlerInfo.DetailValue;
                    }
                    if(i < fehler.Trace.Length - 1)
                    {
                        meldung += Environment.NewLine;
                    }
                }
            }

            return meldung;
        }

        /// <summary>
        /// Builds a one-entry Fehler from the message of a local exception. Code holds the method
        /// name, taken from CallerMemberName when none is passed, so numeric checks read 0 and
        /// TestAufFehlerCode doesn't match these errors. CompType and Instance come from the
        /// connector's ClientId, and Timestamp is local time.
        /// </summary>
        private Fehler ErstellenFehler(string nachricht, [CallerMemberName] string methode = null)
        {
            Fehler fehler = new Fehler();
            fehler.MessageID = "Exception";
            fehler.Timestamp = DateTime.Now;
            fehler.Trace = new FehlerTrace[1];

            FehlerTrace trace = new FehlerTrace();
            trace.Code = methode;
            trace.CompType = _dienstVerwaltung.KonnektorDaten.ClientId;
            trace.ErrorText = nachricht;
            trace.ErrorType = "Technical";
            trace.EventID = "Interface";
            trace.Severity = "Error";
            trace.Instance = _dienstVerwaltung.KonnektorDaten.ClientId + "-Lokal";

            fehler.Trace[0] = trace;

            return fehler;
        }

        /// <summary>
        /// Fills a log entry from fehler and the service manager: Ergebnis WARNING, then a header
        /// with ClientId, MandantId, WorkplaceId and UserId taken from _dienstVerwaltung rather
        /// than from the call's own context, then the call's parameter text. Only a
        /// TiAdapterException thrown while storing is caught: its message is appended to Trace and
        /// the entry is returned anyway. Any other exception escapes to the method that was
        /// building the error.
        /// </summary>
        private Logeintrag ErstellenLogeintrag(Fehler fehler, string tiMeldung, string methode, string parameter)
        {
            Logeintrag eintrag = new Logeintrag();
            try
            {
                eintrag.Trace = tiMeldung;
                eintrag.KonnektorId = _dienstVerwaltung.KonnektorDaten.KonnektorId;
                eintrag.Ergebnis = WARNING;
                eintrag.MessageId = fehler.MessageID ?? "";
                eintrag.ServerZeit = fehler.Timestamp;
                eintrag.Methode = methode;
                eintrag.Parameter = $"ClientId={_dienstVerwaltung.KonnektorDaten.ClientId}\r\nMandantId={_dienstVerwaltung.TiMandant}\r\nWorkplaceId={_dienstVerwaltung.ArbeitsPlatz}\r\nUserId={_dienstVerwaltung.UserId}\r\n{parameter}";

                _elDaten.EintragenTiLogeintrag(eintrag);
            }
            catch(TiAdapterException ex)
            {
                eintrag.Trace = eintrag.Trace + Environment.NewLine + ex.Message;
            }

            return eintrag;
        }

        #endregion
    }
}
