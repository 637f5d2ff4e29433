/*
 * Wraps a TiAdapterClient that talks to the telematics connector and exposes card lookup, PIN and
 * comfort-signature handling, certificate checks, challenge and eRezept signing, and service
 * status to the eRezept code. The constructor creates and initialises the client once, and when
 * the environment is Titus it also assigns fixed connector, CETP, mandant and service settings.
 * Every public method then goes through that one client and turns a TiAdapterException into a
 * TiDatenException, so callers only need to handle the latter. Several methods take a
 * kartenHandle, which GibKartenHandle or GibAlleHba supply, and most signing-related calls first
 * look up the user id for that handle.
 */
using Prilaria.ERezept.Ausnahmen;
using Prilaria.ERezept.Bo;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Prilaria.ERezept.Daten
{
    class TiDatenVerwaltung
    {
        /// <summary>
        /// Created once in the constructor and shared by all methods; no method replaces it.
        /// </summary>
        private TiAdapterClient _adapterClient;


        public TiDatenVerwaltung(string elMandant, string arbeitsPlatz, string elPfad)
        {
            // Init runs with the mandant before the Titus block, so the Titus values below are
            // assigned after initialisation.
            _adapterClient = new TiAdapterClient(elPfad, arbeitsPlatz);
            _adapterClient.Init(elMandant);

            // generelle Einstellungen für Titus
            if (Umgebung.Instanz.Typ == UmgebungTyp.Titus)
            {
                // This block only runs in the Titus environment; in any other environment the
                // client keeps what Init produced.
                _adapterClient.KonnektorDaten.Url = Umgebung.Instanz.TitusKonnektorUrl;
                _adapterClient.KonnektorDaten.ClientId = "elwin";
                _adapterClient.KonnektorDaten.ServicesVerbindung = TiVerbindungTyp.ServerTlsClientTls;
                _adapterClient.KonnektorDaten.ServiceDienstPort = 443;
                _adapterClient.KonnektorDaten.TlsPort = 9999;
                _adapterClient.KonnektorDaten.ServiceDienstVerbindung = TiVerbindungTyp.ServerTlsClientTls;
                _adapterClient.KonnektorDaten.ServerZertifikatPfad = Path.Combine(elPfad, Umgebung.Instanz.TitusServerZertifikat); 
                _adapterClient.KonnektorDaten.ProduktTypVersion = new Version("4.80.2");

                // One CETP entry is added for this workplace, with its client certificate path
                // resolved relative to elPfad like the server certificate above.
                var cetp = new CetpKonfiguration();
                cetp.Arbeitsplatz = arbeitsPlatz;
                cetp.Port = 9998;
                cetp.ZertifikatPfad = Path.Combine(elPfad, Umgebung.Instanz.TitusClientZertifikat);
                cetp.ZertifikatPasswort = "<ZERTIFIKAT_PASSWORT>";
                _adapterClient.KonnektorDaten.CetpDaten.Add(cetp);

                // The TI mandant name is built by prefixing the given mandant, so elMandant "1"
                // becomes "Mandant1".
                _adapterClient.MandantDaten.TiMandant = "Mandant" + elMandant;
                _adapterClient.MandantDaten.SmcbIccsn = "90123456789012345678";
                _adapterClient.MandantDaten.KonnektorId = 0;
                _adapterClient.MandantDaten.ElMandant = elMandant;

                // Each service is given an empty plain Url and only a TLS URL, matching the
                // ServerTlsClientTls connection types set above.
                var dienste = new List<TiDienst>();
                HinzufuegenDienst("6.1.2", "", "https://kon-instanz2.titus.ti-dienste.de:443/soap-api/EncryptionService/6.1.1", "EncryptionService", dienste);
                HinzufuegenDienst("7.4.1", "", "https://kon-instanz2.titus.ti-dienste.de:443/soap-api/AuthSignatureService/7.4.1", "AuthSignatureService", dienste);
                HinzufuegenDienst("1.1.0", "", "https://kon-instanz2.titus.ti-dienste.de:443/soap-api/CardTerminalService/1.1.0", "CardTerminalService",  dienste);
                HinzufuegenDienst("6.0.1", "", "https://kon-instanz2.titus.ti-dienste.de:443/soap-api/CertificateService/6.0.1", "CertificateService", dienste);
                HinzufuegenDienst("7.2.0", "", "https://kon-instanz2.titus.ti-dienste.de:443/soap-api/EventService/7.2.0", "EventService", dienste);
                HinzufuegenDienst("8.1.2", "", "https://kon-instanz2.titus.ti-dienste.de:443/soap-api/CardService/8.1.2", "CardService", dienste);
                HinzufuegenDienst("7.5.5", "", "https://kon-instanz2.titus.ti-dienste.de:443/soap-api/SignatureService/7.5.5", "SignatureService", dienste);

                // The list is handed over only after all seven entries are added.
                _adapterClient.SetzenDienste(dienste);
            }
        }

        /// <summary>
        /// Parses the version text with System.Version, so a malformed string throws
        /// FormatException here, outside the TiAdapterException handling of the other methods.
        /// </summary>
        private void HinzufuegenDienst(string version, string url, string urltls, string name, List<TiDienst> dienste)
        {
            var dienst = new TiDienst();
            dienst.DienstVersion = new Version(version);
            dienst.Url = url;
            dienst.UrlTls = urltls;
            dienst.Name = name;
            dienste.Add(dienst);
        }



        /// <summary>
        /// Returns the client's MandantDaten object itself, so in Titus it carries the values set
        /// in the constructor.
        /// </summary>
        public Mandant Mandant => this._adapterClient.MandantDaten;

        public TiStatus GibTiStatus()
        {
            TiStatus ret = new TiStatus();
            try
            {
                // In Titus the adapter is not asked at all and both flags are reported as true.
                if (Umgebung.Instanz.Typ == UmgebungTyp.Titus)
                {
                    // Bei Titus gibt es keine Prüfung der Telematik Infrastruktur
                    ret.MandantInTi = true;
                    ret.PlatzInTi = true;
                }
                else
                {
                    // Outside Titus the adapter's status object replaces the default one created
                    // above.
                    ret = this._adapterClient.GibTiStatus();
                }
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
            return ret;
        }


        /// <summary>
        /// Returns between zero and two ICCSNs: a fixed single value in Titus, otherwise the main
        /// HBA first and the reserve HBA second.
        /// </summary>
        public List<string> GibHbaIccsn(string lanr)
        {
            List<string> ret = new List<string>();
            try
            {
                if (Umgebung.Instanz.Typ == UmgebungTyp.Titus)
                {
                    ret.Add("90123456789012345678");
                }
                else
                {
                    // Only the first HBA record for the current mandant whose Lanr matches is
                    // used; no match leaves the list empty.
                    HbaDaten hbaDaten = this._adapterClient.GibHbaDaten(this._adapterClient.MandantDaten.ElMandant).FirstOrDefault(h => h.Lanr == lanr);
                    if (hbaDaten != null)
                    {
                        // Empty ICCSN strings are skipped, so a doctor without a reserve card
                        // yields a one-element list.
                        if (hbaDaten.IccsnHba != "")
                        {
                            ret.Add(hbaDaten.IccsnHba);
                        }
                        if (hbaDaten.IccsnReserveHba != "")
                        {
                            ret.Add(hbaDaten.IccsnReserveHba);
                        }
                    }
                }
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
            return ret;
        }


        public bool IstKarteFreigeschaltet(string kartenHandle, string userId = "")
        {
            try
            {
                // An empty userId selects the QES PIN; any other value selects the CH PIN for that
                // user.
                PinArtTyp pinArt = userId == "" ? PinArtTyp.Qes : PinArtTyp.Ch;
                PinStatus pinStatus = this._adapterClient.GibPinStatus(kartenHandle, pinArt, userId);
                // Any status other than Verifiziert, including unknown states, yields false.
                return pinStatus.Status == PinStatusTyp.Verifiziert;
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
        }


        /// <summary>
        /// Returns an empty string on success and a user-facing German message otherwise, so
        /// callers test for "" rather than catching an exception.
        /// </summary>
        public string FreischaltenHba(string kartenHandle)
        {
            string ret = "";
            try
            {
                // The user id is fetched first because the PIN verification needs it along with
                // the handle.
                string userId = this._adapterClient.GibUserIdZumHandle(kartenHandle);

                PinAenderung pinStatus = this._adapterClient.VerifizierenPin(kartenHandle, KarteTyp.Hba, userId);
                switch (pinStatus.Ergebnis)
                {
                    case PinErgebnisTyp.Ok:
                        break;
                    case PinErgebnisTyp.Fehler:
                        ret = "Bei der Freischaltung ist ein Fehler aufgetreten.";
                        break;
                    case PinErgebnisTyp.PinFalsch:
                        // The remaining-tries count comes straight from the adapter result, e.g. 2
                        // gives "... noch 2 Versuche."
                        ret = "Die eingegeben PIN war falsch. Es bleiben noch " + pinStatus.VerbleibendeVersuche.ToString() + " Versuche.";
                        break;
                    // Every result other than Ok, Fehler and PinFalsch is reported as a blocked
                    // PIN.
                    default:
                        ret = "Die PIN des HBA ist blockiert und kann nicht freigeschaltet werden.";
                        break;

                }
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
            return ret;
        }


        public string GibUserId(string kartenHandle)
        {
            try
            {
                return this._adapterClient.GibUserIdZumHandle(kartenHandle);
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
        }

        /// <summary>
        /// Gibt das KartenHandle für die angegebene Iccsn zurück
        /// </summary>
        /// <param name="iccsn"></param>
        /// <returns></returns>
        public string GibKartenHandle(string iccsn, string kartenTyp="SMCB")
        {
            // Stays empty when no card matches, so callers get "" instead of null.
            string ret = "";

            try
            {
                // Only the exact text "SMCB" selects SMC-B; any other value, including lower-case
                // "smcb", selects HBA.
                KarteTyp typ = kartenTyp == "SMCB" ? KarteTyp.Smcb : KarteTyp.Hba;

                List<Karte> karten = this._adapterClient.GibAlleKarten();
                Karte karte;
                if (Umgebung.Instanz.Typ == UmgebungTyp.Titus)
                {
                    // In Titus the iccsn argument is not used; the first card of the requested
                    // type whose handle contains "ARZT" is taken.
                    karte = karten.FirstOrDefault(k => k.Handle.Contains("ARZT") && k.Typ == typ);
                }
                else
                {
                    // Outside Titus the card type is not checked; the first card with the matching
                    // ICCSN wins.
                    karte = karten.FirstOrDefault(k => k.Iccsn == iccsn);
                }
                if (karte != null)
                {
                    ret = karte.Handle;
                }

            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }

            return ret;

        }


        public List<Karte> GibAlleHba()
        {
            try
            {
                // Filters the full card list on each call, so the result reflects the cards
                // present at that moment.
                return this._adapterClient.GibAlleKarten().Where(k => k.Typ == KarteTyp.Hba).ToList();
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
        }



        public System.Security.Cryptography.X509Certificates.X509Certificate2 GibZertifikat(string kartenHandle, bool istQes, string userId)
        {
            try
            {
                // istQes picks the QES certificate, otherwise the authentication certificate is
                // returned.
                return this._adapterClient.GibKartenZertifikat(kartenHandle, istQes ? ZertifikatTyp.Qes : ZertifikatTyp.Authentisierung, userId);
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
        }

        public byte[] SignierenChallenge(string cardHandle,byte[] challengeHash)
        {
            try
            {

                // Signs the given hash with PKCS#1 using the PSS scheme and an empty string as the
                // last argument.
                return this._adapterClient.GibExterneAuthentifizierung(cardHandle, challengeHash, EaSignaturTyp.Pkcs1, EaSignaturSchema.Pss, "");
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
        }

        /// <summary>
        /// Signieren der angegeben Daten mit der HBA Karte.Durch eine Signierung können mehrere XmlDaten 
        /// übergeben werden. Als Identifizierung schriebt der Fachdienst den Schlüssen der Liste.
        /// </summary>
        /// <param name="xmlDaten">Xml die mit dem HBA signiert werden sollen.</param>
        /// <param name="hba">Der HBA</param>
        /// <returns>Das Ergebnis der Signierung. Das result beinhaltet den base64 String </returns>
        public Dictionary<string,string> SignierenErezept(Dictionary<string, string> xmlDaten, Karte hba)
        {
            // Keys are the caller's dictionary keys; documents whose signing failed are absent, so
            // a caller can compare key sets to find them.
            Dictionary<string, string> ret = new Dictionary<string, string>();
            try
            {

                // The card is looked up again by ICCSN because the passed Karte may hold a handle
                // that is no longer current.
                Karte karte=this._adapterClient.GibAlleKarten().FirstOrDefault(k => k.Iccsn == hba.Iccsn);
                if (karte != null)
                {
                    string userId = this._adapterClient.GibUserIdZumHandle(karte.Handle);

                    // Komfortsignatur prüfen ob abgelaufen und wieder aktivierenen 
                    KomfortSignaturModus komfortModus = this._adapterClient.GibKomfortSignaturModus(karte.Handle, userId);
                    // Comfort signature is renewed only when the batch fits the maximum but not
                    // the remaining count, e.g. maximum 250, remaining 2, batch of 3.
                    if (komfortModus != null
                        && komfortModus.IstKomfortSignaturMoeglich
                        && komfortModus.IstKomfortSignaturAn
                        && komfortModus.MaximaleAnzahl > xmlDaten.Count
                        && komfortModus.VerbleibendeAnzahl < xmlDaten.Count)
                    {
                        try
                        {
                            // OK skall deaktiviert werden - nun aktivieren
                            if (this._adapterClient.DeaktivierenKomfortsignatur(karte.Handle, userId, false))
                            {
                                // After a successful reactivation the new user id must be used for
                                // signing, otherwise the old session id would be sent.
                                AktivierungKomfortSignatur kmfNeu = this._adapterClient.AktivierenKomfortSignatur(karte.Handle, userId, "");
                                userId = kmfNeu.UserIdNeu;
                            }
                        }
                        catch
                        {
                            // Gibt es eine Ausnahme, dann geht es auch ohne Aktivierung weiter
                        }
                    }

                    // This prefix is added to each document id and stripped again from the results
                    // to recover the original key.
                    string suffix = "ERezept-";
                    var parameter = new List<SignierenParameter>();
                    // One CMS parameter set per dictionary entry, with the XML encoded as UTF-8
                    // bytes and embedded in the signature.
                    foreach (string id in xmlDaten.Keys)
                    {
                        var signierenP = new SignierenParameter();
                        signierenP.DokumentBeschreibung = "eRezept für Medikation " + id;
                        signierenP.DokumentId = suffix + id;
                        signierenP.SignaturTyp = SignaturTypTyp.Cms;
                        signierenP.DokumentMimeTyp = "text/plain; charset=utf-8";
                        signierenP.EinfuegenSperrinformation = true;
                        signierenP.EinfuegenDokumentInSignatur = true;
                        signierenP.EingabeDaten = System.Text.Encoding.UTF8.GetBytes(xmlDaten[id]);
                        parameter.Add(signierenP);
                    }

                    // An empty input dictionary skips the connector call and returns an empty
                    // result.
                    if (parameter.Count > 0)
                    {
                        // Ab diesem Zeitpunkt werden alle xml dokumente mit der HBA signiert
                        List<SignierenErgebnis> ergebnisse = this._adapterClient.SignierenDokument(parameter, karte.Handle, SignaturCryptTyp.NichtGesetzt, userId, true);
                        // Jede Erzeugung der Signatur muss geprüft werden
                        foreach (SignierenErgebnis e in ergebnisse)
                        {
                            if (e.WarSignierungErfolgreich)
                            {
                                // Removes the prefix, so "ERezept-42" maps back to key "42".
                                string id = e.DokumentId.Substring(suffix.Length);
                                string signatur = System.Convert.ToBase64String(e.SignierteDaten);
                                ret.Add(id, signatur);
                            }
                        }
                    }
                }
                else
                {
                    // Thrown inside the try so the catch below wraps it into a TiDatenException
                    // like any adapter error.
                    throw new TiAdapterException("Es ist kein Kartenhandle für den HBA von " + hba.Inhaber + " vorhanden.");
                }
                    
            }
                    
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
            return ret;
        }

        public bool VerifizierenZertifikat(byte[] zertifikat)
        {
            bool ret;
            try
            {
                // The certificate is checked against the environment's current time rather than
                // the local clock.
                ZertifikatErgebnis result = this._adapterClient.VerifizierenZertifikat(new System.Security.Cryptography.X509Certificates.X509Certificate2(zertifikat), Umgebung.Instanz.AktuelleZeit,"");
                ret = result.Ergebnis == ZertifikatErgebnisTyp.Gueltig;
                // This TiDatenException is not caught below, so the method returns only true or
                // throws.
                if (!ret)
                    throw new TiDatenException("Fehler bei der Zertifikatsüberprüfung: " + result.Fehler);

            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
            return ret;
        }

        public KomfortSignaturModus GibSignaturModus(string hbaHandle)
        {
            KomfortSignaturModus result = new KomfortSignaturModus();
            try
            {
               // When comfort signature is switched off in the connector settings, no adapter call
               // is made.
               if (_adapterClient.KonnektorDaten.BenutzenKomfortSignatur)
                {
                    var userId = this._adapterClient.GibUserIdZumHandle(hbaHandle);
                    result = this._adapterClient.GibKomfortSignaturModus(hbaHandle, userId);
                }
                else
                {
                    // The returned object is otherwise a freshly constructed KomfortSignaturModus
                    // with only this flag set.
                    result.DarfBenutztWerden = false;
                }
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
            return result; 
        }

        /// <summary>
        /// Returns the adapter's IstAktiviert flag; the new user id from activation is not kept
        /// here.
        /// </summary>
        public bool AktivierenKomfortsignatur(string hbaHandle)
        {
            bool ret = false;
            try
            {
                var userId = this._adapterClient.GibUserIdZumHandle(hbaHandle);
                var modus = this._adapterClient.AktivierenKomfortSignatur(hbaHandle, userId, "");
                ret = modus.IstAktiviert;
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
            return ret;
        }

        /// <summary>
        /// Looks up the user id for the handle and passes false as the third argument, as
        /// SignierenErezept does when renewing.
        /// </summary>
        public void DeaktivierenKomfortsignatur(string hbaHandle)
        {
            try
            {
                var userId = this._adapterClient.GibUserIdZumHandle(hbaHandle);
                this._adapterClient.DeaktivierenKomfortsignatur(hbaHandle, userId, false);
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
        }


        public StatusFachdienst AbfragenIdpUndFachdienst()
        {
            StatusFachdienst ret = new StatusFachdienst();
            try
            {
                string fdId;
                string idpId;
                TiUmgebungTyp idpTyp;
                // PU oder RU ermitteln
                if (Umgebung.Instanz.Typ == UmgebungTyp.PU)
                {
                    // The PU branch is taken only for UmgebungTyp.PU; every other environment,
                    // including Titus, queries RU with the other ids.
                    idpTyp = TiUmgebungTyp.PU;
                    fdId = "CI-0000485";
                    idpId = "CI-0000484";
                }
                else
                {
                    idpTyp = TiUmgebungTyp.RU;
                    fdId = "CI-0000471";
                    idpId = "CI-0000472";

                }

                // A single status query covers both checks below.
                List<FachdienstStatus> status = this._adapterClient.GibTiFachdienstStatus(idpTyp);

                // Nach ID suchen
                FachdienstStatus fd = status.FirstOrDefault(d => d.FachdienstId == fdId);
                // For the service, the product name is only a fallback when no entry has the
                // expected id.
                if (fd != null)
                {
                    ret.Fachdienst = fd.IstVerfuegbar;
                }
                else
                {
                    // Sonst noch Produkt Name prüfen.
                    fd = status.FirstOrDefault(d => d.Produktname.ToLower() == "e-rezept-fachdienst");
                    if (fd != null)
                    {
                        ret.Fachdienst = fd.IstVerfuegbar;
                    }
                }

                // Nach ID suchen
                fd = status.FirstOrDefault(d => d.FachdienstId == idpId);
                if (fd != null)
                {
                    ret.Idp = fd.IstVerfuegbar;
                }

                // Zusätzlich Produkt Name prüfen.
                fd = status.FirstOrDefault(d => d.Produktname.ToLower() == "identity provider dienst");
                // For the IdP, a match by product name always overrides the id match, unlike the
                // service lookup above.
                if (fd != null)
                {
                    ret.Idp = fd.IstVerfuegbar;
                }
            }
            catch (TiAdapterException ex)
            {
                throw new TiDatenException(ex);
            }
            // Flags not set by any match keep the defaults of a new StatusFachdienst.
            return ret;
        }
    }

}
