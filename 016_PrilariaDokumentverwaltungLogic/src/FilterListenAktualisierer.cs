/*
 * Rebuilds filter lists from a list of documents, one list per document attribute: Fachrichtung,
 * Art, Typ, storage location, author and entry type. Every method follows the same path. It
 * snapshots the previous filters and creates a fresh filter for each value found in the documents,
 * carrying over that value's Gesetzt state. It then appends previously set filters that are
 * missing, and finally removes duplicates and sorts. The caller's handler is attached to each
 * fresh filter, and the methods share no state, so they may be called in any order.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DTO;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.TI.Ihe;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Prilaria.Dokumentverwaltung.Logic
{
    /// <summary>
    /// Holds no fields, so each result is built only from the arguments of that call.
    /// </summary>
    public class FilterListenAktualisierer : IFilterListenAktualisierer
    {
        /// <summary>
        /// Precondition: listeZumAuslesen and each document's ContainerEpaDokument must be
        /// non-null. If fachrichtungFilterListe is null, every filter starts unset and nothing is
        /// carried over. The returned sequence is deferred: grouping and sorting run only when it
        /// is enumerated, and each enumeration yields the same filter instances.
        /// </summary>
        public IEnumerable<Filter<IHEXDSpracticeSettingCode>> AktualisiereFachrichtungListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<IHEXDSpracticeSettingCode>> fachrichtungFilterListe, List<Dokument> listeZumAuslesen)
        {
            List<Filter<IHEXDSpracticeSettingCode>> aktuelleFachrichtungFilterListe = new List<Filter<IHEXDSpracticeSettingCode>>();
            List<Filter<IHEXDSpracticeSettingCode>> bisherigeFachrichtungFilterListe = null;
            if (fachrichtungFilterListe != null)
            {
                // Copying into a list enumerates the previous filters once, so both the
                // per-document lookups and the carry-over loop below see the same instances.
                bisherigeFachrichtungFilterListe = new List<Filter<IHEXDSpracticeSettingCode>>(fachrichtungFilterListe);
            }

            foreach (var kb in listeZumAuslesen)
            {
                IHEXDSpracticeSettingCode fachrichtung = kb.ContainerEpaDokument.Fachrichtung;
                if (fachrichtung != null)
                {
                    // A document whose value matches a previous filter takes that filter's state;
                    // if the previous list held duplicates, the first match wins.
                    Filter<IHEXDSpracticeSettingCode> bisherigerFilter = bisherigeFachrichtungFilterListe != null ? bisherigeFachrichtungFilterListe.Where(x => x.Inhalt == fachrichtung).FirstOrDefault() : null;
                    Filter<IHEXDSpracticeSettingCode> neuerFilter = new Filter<IHEXDSpracticeSettingCode>();

                    neuerFilter.Inhalt = fachrichtung;
                    // Gesetzt is assigned before gesetztChanged is attached, so any event raised
                    // by this initial assignment does not reach the caller's handler.
                    neuerFilter.Gesetzt = bisherigerFilter != null ? bisherigerFilter.Gesetzt : false;

                    neuerFilter.GesetztChanged += gesetztChanged;
                    // One filter is added per document, not per distinct value: three documents
                    // with the same Fachrichtung give three filters here, collapsed to one at the
                    // end.
                    aktuelleFachrichtungFilterListe.Add(neuerFilter);
                }
            }

            // In die neue Liste kopieren, falls der Wert noch nicht enthalten, aber gesetzt ist
            if (bisherigeFachrichtungFilterListe != null)
            {
                foreach (var bisherigerFilter in bisherigeFachrichtungFilterListe)
                {
                    // A previous filter that is not set is dropped here, so an unset value that no
                    // document carries any more disappears from the list.
                    if (bisherigerFilter.Gesetzt && !aktuelleFachrichtungFilterListe.Contains(bisherigerFilter))
                    {
                        aktuelleFachrichtungFilterListe.Add(bisherigerFilter);
                    }
                }
            }

            // GroupBy keeps groups in order of first appearance and First takes the earliest
            // filter. So when a value is both found in the documents and carried over, the fresh
            // filter from the first loop wins over the old one. A set value that no document has
            // any more survives as its old filter object. The result is sorted with the default
            // comparer of the content type.
            return aktuelleFachrichtungFilterListe.GroupBy(f => f.Inhalt).Select(group => group.First()).OrderBy(f => f.Inhalt);
        }

        /// <summary>
        /// Same steps as AktualisiereFachrichtungListe, applied to each document's Art.
        /// </summary>
        public IEnumerable<Filter<IHEXDStypeCode>> AktualisiereArtListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<IHEXDStypeCode>> artFilterListe, List<Dokument> listeZumAuslesen)
        {
            List<Filter<IHEXDStypeCode>> aktuelleArtFilterListe = new List<Filter<IHEXDStypeCode>>();
            List<Filter<IHEXDStypeCode>> bisherigeArtFilterListe = null;
            if (artFilterListe != null)
            {
                bisherigeArtFilterListe = new List<Filter<IHEXDStypeCode>>(artFilterListe);
            }

            foreach (var kb in listeZumAuslesen)
            {
                IHEXDStypeCode art = kb.ContainerEpaDokument.Art;
                if (art != null)
                {
                    Filter<IHEXDStypeCode> bisherigerFilter = bisherigeArtFilterListe != null ? bisherigeArtFilterListe.Where(x => x.Inhalt == art).FirstOrDefault() : null;
                    Filter<IHEXDStypeCode> neuerFilter = new Filter<IHEXDStypeCode>();

                    neuerFilter.Inhalt = art;
                    neuerFilter.Gesetzt = bisherigerFilter != null ? bisherigerFilter.Gesetzt : false;

                    neuerFilter.GesetztChanged += gesetztChanged;
                    aktuelleArtFilterListe.Add(neuerFilter);
                }
            }

            // In die neue Liste kopieren, falls der Wert noch nicht enthalten, aber gesetzt ist
            if (bisherigeArtFilterListe != null)
            {
                foreach (var bisherigerFilter in bisherigeArtFilterListe)
                {
                    if (bisherigerFilter.Gesetzt && !aktuelleArtFilterListe.Contains(bisherigerFilter))
                    {
                        aktuelleArtFilterListe.Add(bisherigerFilter);
                    }
                }
            }

            return aktuelleArtFilterListe.GroupBy(f => f.Inhalt).Select(group => group.First()).OrderBy(f => f.Inhalt);
        }


        /// <summary>
        /// Same steps as AktualisiereFachrichtungListe, applied to each document's Typ.
        /// </summary>
        public IEnumerable<Filter<IHEXDSclassCode>> AktualisiereTypListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<IHEXDSclassCode>> typFilterListe, List<Dokument> listeZumAuslesen)
        {
            List<Filter<IHEXDSclassCode>> aktuelleTypFilterListe = new List<Filter<IHEXDSclassCode>>();
            List<Filter<IHEXDSclassCode>> bisherigeTypFilterListe = null;
            if (typFilterListe != null)
            {
                bisherigeTypFilterListe = new List<Filter<IHEXDSclassCode>>(typFilterListe);
            }

            foreach (var kb in listeZumAuslesen)
            {
                IHEXDSclassCode typ = kb.ContainerEpaDokument.Typ;
                if (typ != null)
                {
                    Filter<IHEXDSclassCode> bisherigerFilter = bisherigeTypFilterListe != null ? bisherigeTypFilterListe.Where(x => x.Inhalt == typ).FirstOrDefault() : null;
                    Filter<IHEXDSclassCode> neuerFilter = new Filter<IHEXDSclassCode>();

                    neuerFilter.Inhalt = typ;
                    neuerFilter.Gesetzt = bisherigerFilter != null ? bisherigerFilter.Gesetzt : false;

                    neuerFilter.GesetztChanged += gesetztChanged;
                    aktuelleTypFilterListe.Add(neuerFilter);
                }
            }

            // In die neue Liste kopieren, falls der Wert noch nicht enthalten, aber gesetzt ist
            if (bisherigeTypFilterListe != null)
            {
                foreach (var bisherigerFilter in bisherigeTypFilterListe)
                {
                    if (bisherigerFilter.Gesetzt && !aktuelleTypFilterListe.Contains(bisherigerFilter))
                    {
                        aktuelleTypFilterListe.Add(bisherigerFilter);
                    }
                }
            }

            return aktuelleTypFilterListe.GroupBy(f => f.Inhalt).Select(group => group.First()).OrderBy(f => f.Inhalt);
        }

        /// <summary>
        /// Same steps, except that one document can add several filters, one for each entry of its
        /// Speicherort; documents whose Speicherort is null add none.
        /// </summary>
        public IEnumerable<Filter<SpeicherortTyp>> AktualisiereOrtListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<SpeicherortTyp>> ortFilterListe, List<Dokument> listeZumAuslesen)
        {
            List<Filter<SpeicherortTyp>> aktuelleOrtFilterListe = new List<Filter<SpeicherortTyp>>();
            List<Filter<SpeicherortTyp>> bisherigeOrtFilterListe = null;
            if (ortFilterListe != null)
            {
                bisherigeOrtFilterListe = new List<Filter<SpeicherortTyp>>(ortFilterListe);
            }

            foreach (var kb in listeZumAuslesen)
            {
                if (kb.Speicherort != null)
                {
                    // Example: two documents with locations {A, B} and {B} give three filters here
                    // (A, B, B), which the final grouping reduces to A and B.
                    foreach (var ort in kb.Speicherort)
                    {
                        Filter<SpeicherortTyp> bisherigerFilter = bisherigeOrtFilterListe != null ? bisherigeOrtFilterListe.Where(x => x.Inhalt == ort).FirstOrDefault() : null;
                        Filter<SpeicherortTyp> neuerFilter = new Filter<SpeicherortTyp>();

                        neuerFilter.Inhalt = ort;
                        neuerFilter.Gesetzt = bisherigerFilter != null ? bisherigerFilter.Gesetzt : false;

                        neuerFilter.GesetztChanged += gesetztChanged;
                        aktuelleOrtFilterListe.Add(neuerFilter);
                    }
                }
            }

            // In die neue Liste kopieren, falls der Wert noch nicht enthalten, aber gesetzt ist
            if (bisherigeOrtFilterListe != null)
            {
                foreach (var bisherigerFilter in bisherigeOrtFilterListe)
                {
                    if (bisherigerFilter.Gesetzt && !aktuelleOrtFilterListe.Contains(bisherigerFilter))
                    {
                        aktuelleOrtFilterListe.Add(bisherigerFilter);
                    }
                }
            }

            return aktuelleOrtFilterListe.GroupBy(f => f.Inhalt).Select(group => group.First()).OrderBy(f => f.Inhalt);
        }

        /// <summary>
        /// Authors are matched and grouped by VollerName rather than by the author object. Autor of
        /// each ContainerEpaDokument must be non-null, while null entries inside it are skipped.
        /// </summary>
        public IEnumerable<Filter<IheAutor>> AktualisiereAutorListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<IheAutor>> autorFilterListe, List<Dokument> listeZumAuslesen)
        {
            List<Filter<IheAutor>> aktuelleAutorFilterListe = new List<Filter<IheAutor>>();
            List<Filter<IheAutor>> bisherigeAutorFilterListe = null;
            if (autorFilterListe != null)
            {
                bisherigeAutorFilterListe = new List<Filter<IheAutor>>(autorFilterListe);
            }

            foreach (var kb in listeZumAuslesen)
            {
                // Each author entry of each document gets its own filter, so an author named on
                // five documents yields five filters before grouping.
                foreach(var autor in kb.ContainerEpaDokument.Autor)
                {
                    if (autor != null)
                    {
                        // Matched by full name, as the list groups them: each load reads new author objects.
                        Filter<IheAutor> bisherigerFilter = bisherigeAutorFilterListe != null ? bisherigeAutorFilterListe.Where(x => x.Inhalt.VollerName == autor.VollerName).FirstOrDefault() : null;
                        Filter<IheAutor> neuerFilter = new Filter<IheAutor>();

                        neuerFilter.Inhalt = autor;
                        neuerFilter.Gesetzt = bisherigerFilter != null ? bisherigerFilter.Gesetzt : false;

                        neuerFilter.GesetztChanged += gesetztChanged;
                        aktuelleAutorFilterListe.Add(neuerFilter);
                    }
                }
            }

            // In die neue Liste kopieren, falls der Wert noch nicht enthalten, aber gesetzt ist
            if (bisherigeAutorFilterListe != null)
            {
                foreach (var bisherigerFilter in bisherigeAutorFilterListe)
                {
                    if (bisherigerFilter.Gesetzt && !aktuelleAutorFilterListe.Contains(bisherigerFilter))
                    {
                        aktuelleAutorFilterListe.Add(bisherigerFilter);
                    }
                }
            }

            // Grouping by VollerName keeps the first author object seen for a name, so the
            // returned Inhalt is the author object from the earliest matching document. Filters
            // are then sorted by that name with the default string comparer.
            return aktuelleAutorFilterListe.GroupBy(f => f.Inhalt.VollerName).Select(group => group.First()).OrderBy(f => f.Inhalt.VollerName);
        }

        /// <summary>
        /// Entry types are strings derived from each document's DokBed and DokSave. Unlike the
        /// other lists, every document contributes a value, falling back to "Dokument".
        /// </summary>
        public IEnumerable<Filter<string>> AktualisiereElTypListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<string>> elTypFilterListe, List<Dokument> listeZumAuslesen)
        {
            List<Filter<string>> aktuelleElTypFilterListe = new List<Filter<string>>();
            List<Filter<string>> bisherigeElTypFilterListe = null;
            if (elTypFilterListe != null)
            {
                bisherigeElTypFilterListe = new List<Filter<string>>(elTypFilterListe);
            }

            foreach (var kb in listeZumAuslesen)
            {
                // If DokBed equals EintragTyp.Befund, the result is DokSave when that is not
                // blank, else EintragTyp.Befund. Any other non-blank DokBed is used as it stands,
                // and a null or blank DokBed leaves "Dokument". Example: DokBed =
                // EintragTyp.Befund with DokSave = "" gives EintragTyp.Befund.
                string typ = "Dokument";
                if(kb.DokBed == EintragTyp.Befund)
                {
                    if (!String.IsNullOrWhiteSpace(kb.DokSave))
                    {
                        typ = kb.DokSave;
                    }
                    else
                    {
                        typ = EintragTyp.Befund;
                    }
                }
                else if(!String.IsNullOrWhiteSpace(kb.DokBed))
                {
                    typ = kb.DokBed;
                }
                

                if (!String.IsNullOrWhiteSpace(typ))
                {
                    // String content compares by value, so a previous filter matches whenever its
                    // text is equal, including case.
                    Filter<string> bisherigerFilter = bisherigeElTypFilterListe != null ? bisherigeElTypFilterListe.Where(x => x.Inhalt == typ).FirstOrDefault() : null;
                    Filter<string> neuerFilter = new Filter<string>();

                    neuerFilter.Inhalt = typ;
                    neuerFilter.Gesetzt = bisherigerFilter != null ? bisherigerFilter.Gesetzt : false;

                    neuerFilter.GesetztChanged += gesetztChanged;
                    aktuelleElTypFilterListe.Add(neuerFilter);
                }
                
                    
            }

            // In die neue Liste kopieren, falls der Wert noch nicht enthalten, aber gesetzt ist
            if (bisherigeElTypFilterListe != null)
            {
                foreach (var bisherigerFilter in bisherigeElTypFilterListe)
                {
                    if (bisherigerFilter.Gesetzt && !aktuelleElTypFilterListe.Contains(bisherigerFilter))
                    {
                        aktuelleElTypFilterListe.Add(bisherigerFilter);
                    }
                }
            }

            // Grouping uses ordinal string equality, while OrderBy uses the current culture's
            // string comparison, so the order of the returned texts can depend on the culture
            // setting.
            return aktuelleElTypFilterListe.GroupBy(f => f.Inhalt).Select(group => group.First()).OrderBy(f => f.Inhalt);
        }


    }
}
