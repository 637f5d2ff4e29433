/*
 * Reads, adds and deletes Mandant records for a connector through the TiAdapter client, copying
 * five fields to and from MandantenModel, and lists the ICCSNs of cards of type KarteTyp.Smcb.
 * Initialisieren must run first to set the shared client and logger. Every adapter call except
 * GibAktivenElMandanten is guarded: any exception is logged as non-fatal and rethrown as
 * KonfigurationsdialogException.
 */
using Prilaria.Konfigurationsdialog.Exceptions;
using Prilaria.Konfigurationsdialog.Logging;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;

namespace Prilaria.Konfigurationsdialog.Data
{
    class MandantManager
    {
        private TiAdapterClient _tiAdapterClient;
        private IKonfigurationLogger _logger;

        public MandantManager()
        {

        }

        public void Initialisieren(TiAdapterClient tiAdapterClient, IKonfigurationLogger logger)
        {
            _tiAdapterClient = tiAdapterClient;
            _logger = logger;
        }

        /// <summary>
        /// Returns models only for the given connector ID, in the adapter's order. A null result
        /// from the adapter fails in the loop and is reported like any other error.
        /// </summary>
        internal List<MandantenModel> GibAlleMandanten(int gewaehleKonID)
        {
            List<MandantenModel> liste = new List<MandantenModel>();

            try
            {
                List<Mandant> abgerufeneMandanten = _tiAdapterClient.GibAlleMandantenZumKonnektor(gewaehleKonID);

                foreach (var mand in abgerufeneMandanten)
                {
                    liste.Add(new MandantenModel
                    {
                        Id = mand.TiMandant,
                        Smcbiccsn = mand.SmcbIccsn,
                        Mandant_EL = mand.ElMandant,
                        Arbeitsplatz = mand.Stammarbeitsplatz,
                        KonID = mand.KonnektorId
                    });
                }
            }
            catch (Exception ex)
            {
                _logger.Fehler(ex, "Fehler beim Abrufen der Mandanten über den TiAdapter", false);
                throw new KonfigurationsdialogException("Fehler beim Abrufen der Mandanten über den Ti-Adapter", ex);
            }
            
            return liste;
        }

        internal void Hinzufuegenmandant(MandantenModel mandantenModel)
        {
            // The adapter object is built before the try, so a null model throws
            // NullReferenceException here, unlogged and unwrapped; only the insert itself is
            // guarded.
            Mandant mandant = new Mandant
            {
                KonnektorId = mandantenModel.KonID,
                ElMandant = mandantenModel.Mandant_EL,
                SmcbIccsn = mandantenModel.Smcbiccsn,
                Stammarbeitsplatz = mandantenModel.Arbeitsplatz,
                TiMandant = mandantenModel.Id
            };

            try
            {
                _tiAdapterClient.EinfuegenMandant(mandant);
            }
            catch(Exception ex) {
                _logger.Fehler(ex, "Beim Hinzufügen eines Mandanten ist ein Fehler aufgetreten.", false);
                throw new KonfigurationsdialogException("Beim Hinzufügen eines Mandanten ist ein Fehler aufgetreten.", ex);
            }
        }

        internal string GibAktivenElMandanten()
        {
            // Reads the adapter property without a try, so any error reaches the caller unlogged
            // and unwrapped.
            return _tiAdapterClient.ELMandant;
        }

        internal void LoeschenMandanten(MandantenModel loeschenMandant)
        {
            // Rebuilds the same five-field Mandant as Hinzufuegenmandant, so a model read by
            // GibAlleMandanten can be passed back unchanged for deletion.
            var loeschenMandantenObjekt = new Mandant
            {
                ElMandant = loeschenMandant.Mandant_EL,
                KonnektorId = loeschenMandant.KonID,
                SmcbIccsn = loeschenMandant.Smcbiccsn,
                Stammarbeitsplatz = loeschenMandant.Arbeitsplatz,
                TiMandant = loeschenMandant.Id
            };

            try
            {
                _tiAdapterClient.LoeschenMandant(loeschenMandantenObjekt);
            }
            catch (Exception ex)
            {
                _logger.Fehler(ex, "Beim Löschen eines Mandanten über den TI-Adapter ist ein Fehler aufgetreten", false);
                throw new KonfigurationsdialogException("Beim Löschen eines Mandanten über den TI-Adapter ist ein Fehler aufgetreten", ex);
            }
        }

        internal List<string> SucheSMCBs()
        {
            List<string> liste = new List<string>();

            try
            {
                List<Karte> alleKarten = _tiAdapterClient.GibAlleKarten();
                foreach (var karte in alleKarten)
                {
                    // Keeps only SMC-B cards and returns their ICCSNs in adapter order, duplicates
                    // included; with no such cards the list is empty.
                    if (karte.Typ == KarteTyp.Smcb)
                    {
                        liste.Add(karte.Iccsn);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Fehler(ex, "Beim Abrufen der Karten über den Ti-Adapter ist ein Fehler aufgetreten", false);
                throw new KonfigurationsdialogException("Beim Abrufen der Karten über den Ti-Adapter ist ein Fehler aufgetreten", ex);
            }

            return liste;
        }
    }
}
