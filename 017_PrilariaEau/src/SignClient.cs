/*
 * Signs a list of eAU documents with a card through the TI adapter and writes each result back
 * onto the same SignedEau objects. The adapter is initialised for the client first. One CMS
 * signing request per eAU is built, then the comfort-signature mode is queried for the card, and
 * then all requests are signed in one call. Results map back to eAUs through the "ID_"-prefixed
 * document id. Failures become text in each eAU's Fehler field rather than exceptions.
 */
using Prilaria.Common;
using Prilaria.Connect;
using Prilaria.Eau.Data;
using Prilaria.Eau.Dto;
using Prilaria.Eau.Helper;
using Prilaria.HzV.Haevg.Hpm;
using Prilaria.Logger;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Prilaria.Eau
{
    public class SignClient
    {
        Kontext _kontext;
        private ILogger _logger;

        /// <summary>
        /// Missing arguments fall back to the shared EauClient.Kontext and Logger.Instance.
        /// </summary>
        public SignClient(Kontext kontext = null, ILogger logger = null)
        {
            _kontext = kontext ?? EauClient.Kontext;
            _logger = logger ?? Logger.Instance;
        }

        /// <summary>
        /// Returns the same list it was given, changed in place: P7s on success, Fehler on failure.
        /// </summary>
        public List<SignedEau> SignEaus(List<SignedEau> eaus, Karte karte)
        {
            

            var tia = new TiAdapterClient(_kontext.ElPfad, _kontext.Station);
            try
            {
                // Initialisation is inside the try block, so its failure is reported through the
                // catch blocks like a signing error.
                tia.Init(_kontext.Mandant);
                var sigParams = new List<SignierenParameter>();
                foreach (var eau in eaus)
                {

                    SignierenParameter param = new SignierenParameter();
                    // The "ID_" prefix is how each result is matched to its eAU below. Two eAUs
                    // with the same Id would both match the first of them.
                    param.DokumentId = "ID_" + eau.Id;
                    param.DokumentBeschreibung = "Eau_" + eau.Id;
                    param.DokumentMimeTyp = "text/plain; charset=utf-8";
                    param.EinfuegenDokumentInSignatur = true;
                    // Revocation information is embedded only when signing with an SMC-B card.
                    param.EinfuegenSperrinformation = karte.Typ == KarteTyp.Smcb;
                    param.SignaturTyp = SignaturTypTyp.Cms;
                    // The XML is signed as UTF-8 bytes, matching the declared MIME type, and the
                    // document is embedded in the CMS signature.
                    param.EingabeDaten = Encoding.UTF8.GetBytes(eau.Xml);
                    param.DokumentTyp = "eAU";
                    param.DokumentBeschreibungProtokoll = "eAU mit der ID  " + eau.Id;

                    sigParams.Add(param);

                }
                string pinCode = null;
                if (karte.Typ == KarteTyp.Smcb)
                {
                    // For SMC-B cards the value returned by GibUserIdZumHandle is passed in the
                    // PIN argument. For other cards the argument stays null.
                    pinCode = tia.GibUserIdZumHandle(karte.Handle);
                }
                KomfortSignaturModus sigModus = tia.GibKomfortSignaturModus(karte.Handle, pinCode);
                // When no mode is returned, nothing is signed and no error is set, so every eAU
                // comes back without P7s and without Fehler.
                if (sigModus != null)
                {
                    if (sigModus.IstKomfortSignaturMoeglich)
                    {
                        // The final flag tells the adapter whether comfort signature is used. The
                        // two branches differ only in this argument.
                        var sigantwort = tia.SignierenDokument(sigParams, karte.Handle, SignaturCryptTyp.NichtGesetzt,
                            pinCode, true);
                        foreach (var ergebnis in sigantwort)
                        {
                            var eau = eaus.Where(e => "ID_" + e.Id == ergebnis.DokumentId).FirstOrDefault();
                            if (ergebnis.WarSignierungErfolgreich)
                            {
                                eau.P7s = ergebnis.SignierteDaten;
                            }
                            else
                            {
                                eau.Fehler = ergebnis.Fehlermeldung;
                            }
                        }
                    }
                    else
                    {
                        var sigantwort = tia.SignierenDokument(sigParams, karte.Handle, SignaturCryptTyp.NichtGesetzt,
                            pinCode, false);
                        foreach (var ergebnis in sigantwort)
                        {
                            var eau = eaus.Where(e => "ID_" + e.Id == ergebnis.DokumentId).FirstOrDefault();
                            if (ergebnis.WarSignierungErfolgreich)
                            {
                                eau.P7s = ergebnis.SignierteDaten;
                            }
                            else
                            {
                                eau.Fehler = ergebnis.Fehlermeldung;
                            }
                        }
                        
                    }
                }
            }
            catch (TiAdapterException tex)
            {
                _logger.Error(tex, "Fehler bei Signatur");
                foreach (var eau in eaus)
                {
                    eau.Fehler = tex.Meldung;
                    if ((tex.Meldung ?? "").Contains("Error 4049"))
                    {
                        eau.Fehler = "Abbruch der Signatur durch Benutzer";
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Signatur");
                if (eaus != null)
                {
                    foreach (var eau in eaus)
                    {
                        if (eau != null && eau.P7s == null)
                        {
                            eau.Fehler = ex.Message;
                        }
                    }
                }
            }
            return eaus;
            

        }
    }
}
