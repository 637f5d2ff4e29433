/*
 * Narrows a caller-owned document list in place, with one criterion per method, by deleting the
 * entries that fail that criterion. Each list-based method gathers, from the full unfiltered set,
 * the documents that match at least one filter whose Gesetzt is true. It then removes from
 * listeZumAuslesen every entry missing from that match set; if no filter is set, the list is left
 * untouched. Set filters within one method combine as OR, while calling several methods in turn on
 * the same listeZumAuslesen combines the criteria as AND, because each call can only remove.
 * Removals are collected before they are applied, so no list is changed while it is being
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DTO;
using Prilaria.Dokumentverwaltung.Logic.Contract;

namespace Prilaria.Dokumentverwaltung.Logic
{
    public class FilterListenSortierer : IFilterListenSortierer
    {
        /// <summary>
        /// Keeps only documents whose Speicherort contains the value of at least one set location
        /// filter. Example: with filter A set and filter B not set, a document whose Speicherort
        /// contains A survives, and one containing only B is removed.
        /// </summary>
        public void NachOrtAussortieren(List<Dokument> listeZumAuslesen,
            List<Dokument> alleDokumenteUngefiltert, IEnumerable<Filter<SpeicherortTyp>> ortFilterListe)
        {
            // A null or empty filter list, or one where no filter is set, returns without touching
            // listeZumAuslesen, so an unused category never hides documents.
            if (ortFilterListe != null && ortFilterListe.Count() > 0)
            {
                if (ortFilterListe.Count(f => f.Gesetzt) > 0)
                {
                    // Matches are taken from alleDokumenteUngefiltert, not from listeZumAuslesen.
                    // A document matching two set filters is added twice, which does not change
                    // the later Contains check.
                    var gefilterteListe = new List<Dokument>();
                    foreach (var dokument in alleDokumenteUngefiltert)
                    {
                        foreach (var ortFilter in ortFilterListe)
                        {
                            // Unset filters are skipped rather than counted as a mismatch, so they
                            // neither add nor exclude documents.
                            if (!ortFilter.Gesetzt)
                            {
                                continue;
                            }

                            if (dokument.Speicherort.Contains(ortFilter.Inhalt))
                            {
                                gefilterteListe.Add(dokument);
                            }
                        }
                    }

                    // Documents to drop are first copied into a separate list, because removing
                    // from listeZumAuslesen inside the foreach over it would throw
                    // InvalidOperationException.
                    var rausfindenTemp = new List<Dokument>();
                    foreach (var dokument in listeZumAuslesen)
                    {
                        // Membership is decided by List.Contains, that is, by the equality
                        // Dokument provides through Equals.
                        if (!gefilterteListe.Contains(dokument))
                        {
                            rausfindenTemp.Add(dokument);
                        }
                    }

                    foreach (var dokument in rausfindenTemp)
                    {
                        // Every occurrence in listeZumAuslesen was collected above, so a document
                        // listed twice is removed twice and disappears completely.
                        listeZumAuslesen.Remove(dokument);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other methods, this one takes a single filter and ignores Gesetzt: any
        /// non-null filter applies. A document is kept only if ContainerEpaDokument.CreationTime
        /// lies between Item1 and Item2, with both ends inclusive. If Item1 is later than Item2,
        /// every document fails and is removed.
        /// </summary>
        public void NachDatumAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> _alleDokumenteUngefiltert,
            Filter<Tuple<DateTime, DateTime>> datumFilter)
        {
            if (datumFilter != null)
            {
                var raussortierenTemp = new List<Dokument>();
                // Rejects are collected from _alleDokumenteUngefiltert directly. Removing a
                // document that is not in listeZumAuslesen does nothing, because List.Remove
                // simply returns false.
                foreach (var dokument in _alleDokumenteUngefiltert)
                {
                    // Example: if Item1 is midnight of one day and Item2 is midnight of the next,
                    // a document created at noon on the second day falls outside and is removed,
                    // because Item2 is compared exactly and not stretched to the end of its day.
                    if (dokument.ContainerEpaDokument.CreationTime <= datumFilter.Inhalt.Item2 &&
                        dokument.ContainerEpaDokument.CreationTime >= datumFilter.Inhalt.Item1)
                    {
                        continue;
                    }

                    raussortierenTemp.Add(dokument);
                }

                foreach (var dokument in raussortierenTemp)
                {
                    listeZumAuslesen.Remove(dokument);
                }
            }
        }

        /// <summary>
        /// Keeps documents whose ContainerEpaDokument.Fachrichtung equals, by the == operator, the
        /// value of any set specialty filter.
        /// </summary>
        public void NachFachrichtungAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert,
            IEnumerable<Filter<Prilaria.TI.Ihe.IHEXDSpracticeSettingCode>> fachrichtungFilterListe)
        {
            if (fachrichtungFilterListe != null && fachrichtungFilterListe.Count() > 0)
            {
                if (fachrichtungFilterListe.Count(f => f.Gesetzt) > 0)
                {
                    var gefilterteListe = new List<Dokument>();
                    foreach (var dokument in alleDokumenteUngefiltert)
                    {
                        foreach (var fachrichtungFilter in fachrichtungFilterListe)
                        {
                            if (!fachrichtungFilter.Gesetzt)
                            {
                                continue;
                            }

                            if (dokument.ContainerEpaDokument.Fachrichtung == fachrichtungFilter.Inhalt)
                            {
                                gefilterteListe.Add(dokument);
                            }
                        }
                    }

                    var rausfindenTemp = new List<Dokument>();
                    foreach (var dokument in listeZumAuslesen)
                    {
                        if (!gefilterteListe.Contains(dokument))
                        {
                            rausfindenTemp.Add(dokument);
                        }
                    }

                    foreach (var dokument in rausfindenTemp)
                    {
                        listeZumAuslesen.Remove(dokument);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the other list filters, comparing ContainerEpaDokument.Typ with ==
        /// against each set type filter.
        /// </summary>
        public void NachTypAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert,
            IEnumerable<Filter<Prilaria.TI.Ihe.IHEXDSclassCode>> typFilterListe)
        {
            if (typFilterListe != null && typFilterListe.Count() > 0)
            {
                if (typFilterListe.Count(f => f.Gesetzt) > 0)
                {
                    var gefilterteListe = new List<Dokument>();
                    foreach (var dokument in alleDokumenteUngefiltert)
                    {
                        foreach (var typFilter in typFilterListe)
                        {
                            if (!typFilter.Gesetzt)
                            {
                                continue;
                            }

                            if (dokument.ContainerEpaDokument.Typ == typFilter.Inhalt)
                            {
                                gefilterteListe.Add(dokument);
                            }
                        }
                    }

                    var rausfindenTemp = new List<Dokument>();
                    foreach (var dokument in listeZumAuslesen)
                    {
                        if (!gefilterteListe.Contains(dokument))
                        {
                            rausfindenTemp.Add(dokument);
                        }
                    }

                    foreach (var dokument in rausfindenTemp)
                    {
                        listeZumAuslesen.Remove(dokument);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the documents named by set filters. Each filter's Inhalt is itself a Dokument
        /// and is compared with ==, which for a class without an overloaded operator means the same
        /// instance, not an equal copy.
        /// </summary>
        public void NachDokumentAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert,
            IEnumerable<Filter<Dokument>> dokumentFilterListe)
        {
            if (dokumentFilterListe != null && dokumentFilterListe.Count() > 0)
            {
                if (dokumentFilterListe.Count(f => f.Gesetzt) > 0)
                {
                    var gefilterteListe = new List<Dokument>();
                    foreach (var dokument in alleDokumenteUngefiltert)
                    {
                        foreach (var dokumentFilter in dokumentFilterListe)
                        {
                            if (!dokumentFilter.Gesetzt)
                            {
                                continue;
                            }

                            if (dokument == dokumentFilter.Inhalt)
                            {
                                gefilterteListe.Add(dokument);
                            }
                        }
                    }

                    var rausfindenTemp = new List<Dokument>();
                    foreach (var dokument in listeZumAuslesen)
                    {
                        if (!gefilterteListe.Contains(dokument))
                        {
                            rausfindenTemp.Add(dokument);
                        }
                    }

                    foreach (var dokument in rausfindenTemp)
                    {
                        listeZumAuslesen.Remove(dokument);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, comparing ContainerEpaDokument.Art with == against each set filter.
        /// </summary>
        public void NachArtAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert,
            IEnumerable<Filter<Prilaria.TI.Ihe.IHEXDStypeCode>> artFilterListe)
        {
            if (artFilterListe != null && artFilterListe.Count() > 0)
            {
                if (artFilterListe.Count(f => f.Gesetzt) > 0)
                {
                    var gefilterteListe = new List<Dokument>();
                    foreach (var dokument in alleDokumenteUngefiltert)
                    {
                        foreach (var artFilter in artFilterListe)
                        {
                            if (!artFilter.Gesetzt)
                            {
                                continue;
                            }

                            if (dokument.ContainerEpaDokument.Art == artFilter.Inhalt)
                            {
                                gefilterteListe.Add(dokument);
                            }
                        }
                    }

                    var rausfindenTemp = new List<Dokument>();
                    foreach (var dokument in listeZumAuslesen)
                    {
                        if (!gefilterteListe.Contains(dokument))
                        {
                            rausfindenTemp.Add(dokument);
                        }
                    }

                    foreach (var dokument in rausfindenTemp)
                    {
                        listeZumAuslesen.Remove(dokument);
                    }
                }
            }
        }

        /// <summary>
        /// A document matches when any of its authors has a VollerName equal to the filter author's
        /// VollerName, so two different author objects with the same full name count as one author.
        /// Example: a filter author named X matches a document with authors [Y, X] but not one with
        /// only [Y].
        /// </summary>
        public void NachAutorAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert,
            IEnumerable<Filter<Prilaria.TI.Ihe.IheAutor>> autorFilterListe)
        {
            if (autorFilterListe != null && autorFilterListe.Count() > 0)
            {
                if (autorFilterListe.Count(f => f.Gesetzt) > 0)
                {
                    var gefilterteListe = new List<Dokument>();
                    foreach (var dokument in alleDokumenteUngefiltert)
                    {
                        foreach (var autorFilter in autorFilterListe)
                        {
                            if (!autorFilter.Gesetzt)
                            {
                                continue;
                            }

                            if (dokument.ContainerEpaDokument.Autor.Count(x => x.VollerName == autorFilter.Inhalt.VollerName) > 0)
                            {
                                gefilterteListe.Add(dokument);
                            }
                        }
                    }

                    var rausfindenTemp = new List<Dokument>();
                    foreach (var dokument in listeZumAuslesen)
                    {
                        if (!gefilterteListe.Contains(dokument))
                        {
                            rausfindenTemp.Add(dokument);
                        }
                    }

                    foreach (var dokument in rausfindenTemp)
                    {
                        listeZumAuslesen.Remove(dokument);
                    }
                }
            }
        }

        /// <summary>
        /// Matches on text: a document qualifies if the filter's string occurs as a substring of
        /// DokBed or of DokSave.
        /// </summary>
        public void NachElTypAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert,
            IEnumerable<Filter<string>> elTypFilterListe)
        {
            if (elTypFilterListe != null && elTypFilterListe.Count() > 0)
            {
                if (elTypFilterListe.Count(f => f.Gesetzt) > 0)
                {
                    var gefilterteListe = new List<Dokument>();
                    foreach (var dokument in alleDokumenteUngefiltert)
                    {
                        foreach (var elTypFilter in elTypFilterListe)
                        {
                            if (!elTypFilter.Gesetzt)
                            {
                                continue;
                            }

                            // && binds tighter than ||, so this reads as (DokBed non-empty and
                            // containing the value) or (DokSave non-empty and containing it). The
                            // emptiness checks keep Contains from being called on a null field.
                            // string.Contains is ordinal and case-sensitive: "pdf" matches a
                            // DokSave of "brief.pdf" even when DokBed is empty, but "PDF" does
                            // not.
                            if (!string.IsNullOrEmpty(dokument.DokBed) && dokument.DokBed.Contains(elTypFilter.Inhalt) || !string.IsNullOrEmpty(dokument.DokSave) && dokument.DokSave.Contains(elTypFilter.Inhalt))
                            {
                                gefilterteListe.Add(dokument);
                            }
                        }
                    }

                    var rausfindenTemp = new List<Dokument>();
                    foreach (var dokument in listeZumAuslesen)
                    {
                        if (!gefilterteListe.Contains(dokument))
                        {
                            rausfindenTemp.Add(dokument);
                        }
                    }

                    foreach (var dokument in rausfindenTemp)
                    {
                        listeZumAuslesen.Remove(dokument);
                    }
                }
            }
        }
    }
}
