using Prilaria.TiAdapter;
using Prilaria.Konfigurationsdialog.Logging;
using Prilaria.Konfigurationsdialog.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prilaria.Konfigurationsdialog.Data
{
    public class KartenManager : IKartenManager
    {
    #region Felder

        private TiAdapterClient _tiAdapterClient;
        private IKonfigurationLogger _logger;

    #endregion

    #region Konstruktoren

        /// <summary>
        /// Kostruktor des KartenManagers
        /// </summary>
        public KartenManager()
        {

        }

        /// <summary>
        /// Initialisiert den Kartenmanager
        /// </summary>
        /// <param name="tiAdapterClient">Der TiAdapter-Client</param>
        /// <param name="logger">DasLoggerObjekt</param>
        public void Initialisieren(TiAdapterClient tiAdapterClient, IKonfigurationLogger logger)
        {
            this._tiAdapterClient = tiAdapterClient;
            this._logger = logger;
        }

    #endregion

    #region Methoden

        /// <summary>
        /// Returniert alle verfügbaren Karten
        /// </summary>
        /// <returns>Eine Liste mit Karten</returns>
        public List<KarteModel> GibAlleKarten()
        {
            this._logger.Info("Versuche Karten abzurufen");
            List<KarteModel> alleKarten = new List<KarteModel>();
            try
            {
                List<Karte> kartenliste = this._tiAdapterClient.GibAlleKarten();
                if (kartenliste != null)
                {
                    // Cards are queried in parallel, so the order of the result is not
                    // deterministic and the shared list needs the lock below.
                    Parallel.ForEach(kartenliste, karte =>
                    {
                        //Schlüsselkarte nicht abrufen
                        if (karte.Typ != KarteTyp.Terminal)
                        {
                            KarteModel zuHinzufuegendeKarte = new KarteModel()
                            {
                                Halter = karte.Inhaber,
                                Handle = karte.Handle,
                                Iccsn = karte.Iccsn,
                                Kvnr = karte.Kvnr,
                                Typ = karte.Typ,
                                Slot = karte.Slot,
                                TerminalId = karte.Terminal,
                                Einsteckzeit = karte.EinsteckZeit
                            };
                            try
                            {
                                // The PIN type used for each card comes from the per-card-type
                                // default.
                                zuHinzufuegendeKarte.PinStatus = this.GibPinStatus(karte.Handle, karte.Typ, this.GibRichtigePinArt(karte.Typ));
                            }
                            catch
                            {
                                // A card whose PIN status fails keeps its entry, with an empty
                                // status, instead of failing the whole list.
                                zuHinzufuegendeKarte.PinStatus = new PinStatus();
                            }
                            lock (alleKarten)
                            {
                                alleKarten.Add(zuHinzufuegendeKarte);
                            }
                        }
                    });
                }

                this._logger.Info("Karten erfolgreich abgerufen");
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Beim Abrufen der Karten für die Terminals ist ein Fehler aufgetreten.", false);
                // Errors raised inside Parallel.ForEach arrive as an AggregateException, which is
                // logged and rethrown.
                throw;
            }

            return alleKarten;
        }

        /// <summary>
        /// Spreichert alle übergeben HBA-Daten
        /// </summary>
        /// <param name="alleHbaDaten">Alle HBA-Daten die gespeichert werden sollen.</param>
        public void SpeichernHbaDaten(List<HbaDaten> alleHbaDaten)
        {
            try
            {
                this._tiAdapterClient.AktualisierenHbaDaten(alleHbaDaten);
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Beim Aktualisieren/Speichern der HBA-Daten ist ein Fehler aufgetreten", false);
                throw;
            }
        }

        /// <summary>
        /// Ruft zu einer gegebenen Karte den PIN-Status ab
        /// </summary>
        /// <param name="kartenHandle">Der Karten-Handle</param>
        /// <returns></returns>
        public PinStatus GibPinStatus(string kartenHandle, KarteTyp typ, PinArtTyp pinArt)
        {
            this._logger.Info("Rufe PIN-Status einer Karte ab");

            try
            {
                string userId = string.Empty;
                // Only HBA cards need a user id for the PIN query; other card types send an empty
                // string.
                if (typ == KarteTyp.Hba)
                {
                    userId = this._tiAdapterClient.GibUserIdZumHandle(kartenHandle);
                }

                PinStatus status = this._tiAdapterClient.GibPinStatus(kartenHandle, pinArt, userId);
                this._logger.Info("PIN-Status erfolgreich abgerufen");
                return status;

            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Beim Abrufen des PIN-Status einer Karte ist ein Fehler aufgetreten.", false);
                throw;
            }
        }

        /// <summary>
        /// Vorbelegung der PIN-Art je Kartentyp
        /// </summary>
        /// <param name="typ"></param>
        /// <returns></returns>
        private PinArtTyp GibRichtigePinArt(KarteTyp typ)
        {
            // eGK and every unlisted card type default to PUK; SMC-B and HBA use PIN.
            switch (typ)
            {
                //gSMC-Karte
                case KarteTyp.Smcb:
                    return PinArtTyp.Smc;

                //eGK
                case KarteTyp.Egk:
                    return PinArtTyp.Ch;

                //eHBA
                case KarteTyp.Hba:
                    return PinArtTyp.Ch;

                default:
                    return PinArtTyp.Ch;
            }
        }

        /// <summary>
        /// Ändern der PIN
        /// </summary>
        /// <param name="karteHandle">Das Handle einer Karte</param>
        /// <param name="typ">Der Typ der Karte (wird benötigt um die korrekte PIN zu setzen)</param>
        public PinAenderung AendernKartePin(string karteHandle, KarteTyp typ)
        {
            try
            {
                PinArtTyp typenPin = this.GibRichtigePinArt(typ);

                // An empty user id is passed, so this overload does not fit PINs that need a user
                // id; AendernKartePinHba covers the HBA case.
                PinAenderung pinAenderung = this._tiAdapterClient.AendernPin(karteHandle, typenPin, "");
                return pinAenderung;
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Beim Ändern der PIN für eien Karte ist ein Fehler aufgetreten", false);
                throw;
            }
        }

        /// <summary>
        /// Ändern der PIN für die Karte
        /// </summary>
        /// <param name="karteHandle">Das Handle zu einer Karte</param>
        /// <param name="typ">Der Typ der ausgeführet wird</param>
        public PinAenderung AendernKartePin(string karteHandle, PinArtTyp typ)
        {
            try
            {
                PinAenderung pinAenderung = this._tiAdapterClient.AendernPin(karteHandle, typ, "");
                return pinAenderung;
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Beim Ändern der PIN für eien Karte ist ein Fehler aufgetreten", false);
                throw;
            }
        }

        /// <summary>
        /// Ändern der PIN für eine HBA
        /// </summary>
        /// <param name="karteHandle">Das Handle der HBA-Karte</param>
        /// <param name="pinArt">Die PIN-Art</param>
        public PinAenderung AendernKartePinHba(string karteHandle, PinArtTyp pinArt)
        {
            try
            {
                // The HBA user id has to be resolved from the handle before the change call.
                string userId = this._tiAdapterClient.GibUserIdZumHandle(karteHandle);
                PinAenderung pinAenderung = this._tiAdapterClient.AendernPin(karteHandle, pinArt, userId);
                return pinAenderung;
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Beim Ändern der PIN für eine HBA ist ein Fehler aufgetreten", false);
                throw;
            }
        }

        /// <summary>
        /// Erhöht den Sicherheitszustand
        /// </summary>
        /// <param name="karteHandle"></param>
        public PinAenderung ErhoeheSicherheitszustand(string karteHandle, KarteTyp kartetyp)
        {
            try
            {
                //fragt die userId ab
                string userId = string.Empty;
                // As with the status query, only HBA cards are verified with a user id.
                if (kartetyp == KarteTyp.Hba)
                {
                    userId = this._tiAdapterClient.GibUserIdZumHandle(karteHandle);
                }

                return this._tiAdapterClient.VerifizierenPin(karteHandle, kartetyp, userId);

            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Beim Erhöhen des Sicherheitszustandes ist ein Fehler aufgetreten", false);
                throw;
            }
        }

        /// <summary>
        /// Entsperren einer Karte
        /// </summary>
        /// <param name="karteHandle">Das Handle der zu entsperrenden Karte</param>
        /// <param name="pinArt">Die ausgewählte PIN-Art</param>
        /// <param name="pinImAnschlussAendern">Gibt an ob die PIN im Anschluss geändert wird</param>
        public PinAenderung EntsperrenKarte(string karteHandle, PinArtTyp pinArt, bool pinImAnschlussAendern)
        {
            PinAenderung antwort = new PinAenderung();
            try
            {
                //fragt die userId ab
                string userId = string.Empty;
                // A user id is looked up only for PIN and MobilePin; other PIN types are unlocked
                // with an empty id.
                if (pinArt == PinArtTyp.Ch || pinArt == PinArtTyp.MobilePin)
                {
                    userId = this._tiAdapterClient.GibUserIdZumHandle(karteHandle);
                }

                antwort = this._tiAdapterClient.EntsperrenPin(karteHandle, pinArt, pinImAnschlussAendern, userId);
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Beim Entsperren einer Karte ist ein Fehler aufgetreten", false);
                // Failures are not thrown but come back as ProzessFehler, unlike the other PIN
                // methods.
                antwort.Ergebnis = PinErgebnisTyp.Fehler;
            }
            return antwort;
        }

        /// <summary>
        /// Aktiviert die PIN bei der eGK 
        /// </summary>
        /// <param name="karteHandle">Handle zur Karte</param>
        public void AktivierenPinEgk(string karteHandle)
        {
            try
            {
                // The eGK's PIN.CH leaves its transport state through a PIN change at the terminal;
                // the TiAdapter enables (AktivierenPin) only the AMTS, DPE and NFD PINs.
                this._tiAdapterClient.AendernPin(karteHandle, PinArtTyp.Ch);
            }
            catch(Exception e)
            {
                this._logger.Fehler(e, "Beim Aktivieren der PIN für eine eGK ist ein Fehler aufgetreten", false);
                throw;
            }
        }

        /// <summary>
        /// Ruft alle HBA-Daten ab
        /// </summary>
        /// <returns></returns>
        public List<HbaDaten> GibAlleHbaDaten()
        {
            List<HbaDaten> hbaDaten = new List<HbaDaten>();
            try
            {
                // Only HBA data for the adapter's ELMandant is requested; a null answer gives an
                // empty list.
                List<HbaDaten> alleHbaDaten = this._tiAdapterClient.GibHbaDaten(this._tiAdapterClient.ELMandant);

                if (alleHbaDaten != null)
                {
                    hbaDaten.AddRange(alleHbaDaten);
                }
            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Beim Abrufen der HBA-Daten ist ein Fehler aufgetreten", false);
                throw;
            }

            return hbaDaten;
        }

    #endregion

    }
}
