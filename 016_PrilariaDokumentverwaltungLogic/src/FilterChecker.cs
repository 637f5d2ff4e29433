/*
 * Decides, one document at a time, whether the document passes each of several independent
 * filters: free text, storage location, date range, specialty, kind, type, author, document
 * identity, linked ids and entry type. Every check returns true when its filter input is null,
 * empty or has no entries with Gesetzt set, so an unused filter never excludes a document. The
 * list filters keep only the set entries, and the document passes when its value matches at least
 * one of them. The class holds no state, and IsElTyp is its only helper, used by ElTypFilterCheck.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DTO;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using Prilaria.TI.Ihe;

namespace Prilaria.Dokumentverwaltung.Logic
{
    /// <summary>
    /// Hilft beim Überprüfen, ob ein Dokument durch einen bestimmten Filter gefiltert wird.
    /// </summary>
    public class FilterChecker : IFilterChecker
    {
        /// <summary>
        /// Returns true as soon as the search text is found in any field, so the order of the
        /// checks below only affects speed, not the result.
        /// </summary>
        public bool TextFilterCheck(Dokument dokument, string suchText)
        {
            if (!String.IsNullOrWhiteSpace(suchText))
            {
                // The input is lowercased with the current culture and trimmed, so "  Röntgen "
                // becomes "röntgen" and matches a title such as "Röntgenbefund".
                string text = suchText.ToLower().Trim();

                // The comparison with true turns the null from a missing field into false, so a
                // missing value counts as no match instead of an error.
                if (
                    dokument.ContainerEpaDokument.Art?.ToString().ToLower().Contains(text) == true ||
                    dokument.ContainerEpaDokument.Titel?.ToString().ToLower().Contains(text) == true ||
                    dokument.ContainerEpaDokument.MimeType?.ToString().ToLower().Contains(text) == true ||
                    dokument.ContainerEpaDokument.Typ?.ToString().ToLower().Contains(text) == true ||
                    dokument.ContainerEpaDokument.Fachrichtung?.ToString().ToLower().Contains(text) == true ||
                    dokument.ContainerEpaDokument.Einrichtungsart?.ToString().ToLower().Contains(text) == true)
                {
                    return true;
                }

                // Null authors are skipped. The first author with a matching name field or list
                // entry ends the search with true.
                foreach (IheAutor autor in dokument.ContainerEpaDokument.Autor)            
                {
                    if (autor == null) continue;

                    if (autor.Vorname?.ToLower().Contains(text) == true || autor.Nachname?.ToLower().Contains(text) == true ||
                        autor.Institution?.ToLower().Contains(text) == true || autor.Namenszusatz?.ToLower().Contains(text) == true ||
                        autor.Namensvorsatz?.ToLower().Contains(text) == true || autor.VollerName?.ToLower().Contains(text) == true)
                    {
                        return true;
                    }
                    //Andere Liste von IHEX Objekten
                    if (!(autor.Spezialisierung?.Count(x => x?.ToString().ToLower().Contains(text) == true) > 0 ||
                        autor.Telekommunikation?.Count(x => x?.ToString().ToLower().Contains(text) == true) > 0 ||
                        autor.Rolle?.Count(x => x?.ToString().ToLower().Contains(text) == true) > 0))
                    {
                        //weiter zu nächstem Autor
                        continue;
                    }
                    // This is reached only when an entry in Spezialisierung, Telekommunikation or
                    // Rolle contains the text. Otherwise the continue above moves on to the next
                    // author.
                    return true;
                }

                // On a null list, Count gives null and null > 0 is false, so a missing list is
                // treated as no match.
                if (dokument.ContainerEpaDokument.Ereignis?.Count(x => x?.ToString().ToLower().Contains(text) == true) > 0)
                {
                    return true;
                }

                if (dokument.Speicherort?.Count(x => x.ToString().ToLower().Contains(text)) > 0)
                {
                    return true;
                }

                if (dokument.ContainerEpaDokument.ConfidentialityCode?.Count(x => x?.ToString().ToLower().Contains(text) == true) > 0)
                {
                    return true;
                }

                if (dokument.ContainerEpaDokument != null)
                {
                    if (dokument.ContainerEpaDokument.CreationTime != null)
                    {
                        // Builds the month name from the current culture plus the year. For
                        // example, month 3 and year 2021 under a German culture give "märz 2021",
                        // so "märz" or "2021" match. The value's own string form is compared as it
                        // is, without lowercasing.
                        if ((dokument.ContainerEpaDokument.CreationTime.Value.Monat != null &&
                            (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(
                            dokument.ContainerEpaDokument.CreationTime.Value.Monat.Value) + " " +
                            dokument.ContainerEpaDokument.CreationTime.Value.Jahr.ToString()).ToLower()
                                .Contains(text)) ||
                            dokument.ContainerEpaDokument.CreationTime.Value.ToString().Contains(text))
                        {
                            return true;
                        }
                    }
                }
                // The text is set but was found nowhere, so the document is filtered out.
                return false;
            }
            // Empty or whitespace-only search text applies no filter.
            return true;
        }

        /// <summary>
        /// Passes when any of the document's storage locations equals the content of any set
        /// filter. A document with no locations fails once at least one filter is set.
        /// </summary>
        public bool OrtFilterCheck(Dokument dokument, IEnumerable<Filter<SpeicherortTyp>> ortFilterListe)
        {
            if (ortFilterListe?.Count() > 0)
            {
                // Where is lazy, so the Gesetzt check runs again on every Count and on every loop
                // pass below.
                var selectedOrtFilterListe = ortFilterListe.Where(f => f.Gesetzt == true);
                if (selectedOrtFilterListe != null && selectedOrtFilterListe.Count() > 0)
                {
                    bool found = false;
                    foreach (var ort in dokument.Speicherort)
                    {
                        // The loop does not stop at the first hit. found only ever changes from
                        // false to true, so the result is the same either way.
                        if (selectedOrtFilterListe.Where(f => f.Inhalt == ort).Count() > 0) found = true;
                    }
                    return found;
                }
            }
            return true;
        }

        /// <summary>
        /// Both bounds are inclusive. If CreationTime is null, both lifted comparisons are false,
        /// so a document without a creation time fails whenever a range is given.
        /// </summary>
        public bool DatumFilterCheck(Dokument dokument, Tuple<DateTime, DateTime> selectedZeitspanne)
        {
            //wenn keine Filter gesetzt sind, sind alle selectedZeitspannen null
            if (selectedZeitspanne != null)
            {
                (DateTime von, DateTime bis) = selectedZeitspanne;

                if (dokument.ContainerEpaDokument.CreationTime >= von && dokument.ContainerEpaDokument.CreationTime <= bis)
                    return true;

                return false;
            }
            return true;
        }

        /// <summary>
        /// The document's Fachrichtung must equal, by ==, the content of at least one set filter.
        /// ArtFilterCheck and TypFilterCheck below apply the same rule to Art and Typ.
        /// </summary>
        public bool FachrichtungFilterCheck(Dokument dokument, IEnumerable<Filter<IHEXDSpracticeSettingCode>> fachrichtungFilterListe)
        {
            if (fachrichtungFilterListe?.Count() > 0)
            {
                var selectedFachrichtungFilterListe = fachrichtungFilterListe.Where(f => f.Gesetzt == true);
                if (selectedFachrichtungFilterListe != null && selectedFachrichtungFilterListe.Count() > 0)
                {
                    if (selectedFachrichtungFilterListe.Where(f => f.Inhalt == dokument.ContainerEpaDokument.Fachrichtung).Count() < 1)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same pattern as the specialty check, using the document's Art.
        /// </summary>
        public bool ArtFilterCheck(Dokument dokument, IEnumerable<Filter<IHEXDStypeCode>> artFilterListe)
        {
            if (artFilterListe?.Count() > 0)
            {
                var selectedArtFilterListe = artFilterListe.Where(f => f.Gesetzt == true);
                if (selectedArtFilterListe != null && selectedArtFilterListe.Count() > 0)
                {
                    if (selectedArtFilterListe.Where(f => f.Inhalt == dokument.ContainerEpaDokument.Art).Count() < 1)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same pattern, using the document's Typ.
        /// </summary>
        public bool TypFilterCheck(Dokument dokument, IEnumerable<Filter<IHEXDSclassCode>> typFilterListe)
        {
            if (typFilterListe?.Count() > 0)
            {
                var selectedTypFilterListe = typFilterListe.Where(f => f.Gesetzt == true);
                if (selectedTypFilterListe != null && selectedTypFilterListe.Count() > 0)
                {
                    if (selectedTypFilterListe.Where(f => f.Inhalt == dokument.ContainerEpaDokument.Typ).Count() < 1)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Authors are matched by VollerName, not by object. The document passes when any of its
        /// authors has the same full name as any set filter author.
        /// </summary>
        public bool AutorFilterCheck(Dokument dokument, IEnumerable<Filter<IheAutor>> autorFilterListe)
        {
            if (autorFilterListe?.Count() > 0)
            {
                var selectedAutorFilterListe = autorFilterListe.Where(f => f.Gesetzt == true);
                if (selectedAutorFilterListe != null && selectedAutorFilterListe.Count() > 0)
                {
                    bool found = false;
                    foreach (var autor in dokument.ContainerEpaDokument.Autor)
                    {
                        if (selectedAutorFilterListe.Where(f => f.Inhalt.VollerName == autor.VollerName).Count() > 0)
                            found = true;                     
                    }
                    return found;
                }
            }
            return true;
        }

        /// <summary>
        /// Passes only when the document itself equals, by ==, the content of a set filter.
        /// </summary>
        public bool DokumentFilterCheck(Dokument dokument, IEnumerable<Filter<Dokument>> dokumentFilterListe)
        {
            if (dokumentFilterListe?.Count() > 0)
            {
                var selectedDokumentFilterListe = dokumentFilterListe.Where(f => f.Gesetzt == true);
                if (selectedDokumentFilterListe != null && selectedDokumentFilterListe.Count() > 0)
                {
                    if (selectedDokumentFilterListe.Where(x => x.Inhalt == dokument).Count() < 1)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One filter holding a list of unique ids. It is active only when it is set and the list
        /// is non-empty, and then the document's DocumentEntryUniqueId must be in the list,
        /// compared as exact, case-sensitive strings.
        /// </summary>
        public bool LinkFilterCheck(Dokument dokument, Filter<List<string>> linkFilter)
        {
            if (linkFilter != null && linkFilter.Inhalt.Count > 0 && linkFilter.Gesetzt == true)
            {
                if (!linkFilter.Inhalt.Contains(dokument.ContainerEpaDokument.DocumentEntryUniqueId))
                    return false;
            }
            return true;
        }

        public bool ElTypFilterCheck(Dokument dokument, IEnumerable<Filter<string>> elTypFilter)
        {
            if (elTypFilter is null || elTypFilter?.Count() < 0)
            {
                return true;
            }

            var selectedElTypFilterListe = elTypFilter.Where(f => f.Gesetzt == true);
            if (selectedElTypFilterListe != null && selectedElTypFilterListe.Count() > 0)
            {
                // The document passes when at least one set filter value is accepted by IsElTyp.
                if (selectedElTypFilterListe.Where(x => IsElTyp(dokument, x.Inhalt)).Count() < 1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A filter value of EintragTyp.Befund matches only through DokSave. Any other value
        /// matches when it equals either DokBed or DokSave, so a value "X" accepts a document whose
        /// DokBed or DokSave is "X".
        /// </summary>
        private bool IsElTyp(Dokument dok, string filterInhalt)
        {
            if (filterInhalt == EintragTyp.Befund)
            {
                if (dok.DokSave == EintragTyp.Befund)
                {
                    return true;
                }
                return false;
            }

            if (filterInhalt == dok.DokBed)
            {
                return true;
            }

            if (filterInhalt == dok.DokSave)
            {
                return true;
            }

            return false;
        }
    }
}
