/*
 * Maps full practice setting code URNs to German display names through a lookup table that the
 * static constructor fills once. The table holds 92 entries in two groups: 77 codes under the
 * prefix ending in 5.4 with four-letter suffixes, and 15 under the prefix ending in 5.5 with
 * three-letter suffixes. GetPracticeSettingCode is the only public member; it reads the table and
 * turns any key it does not hold into an empty string. Nothing writes to the table after the
 * static constructor, so every call after initialization only reads.
 */
using System;
using System.Collections.Generic;

namespace Prilaria.Connect.Helper
{
    /// <summary>
    /// Being static with a static constructor, the class needs no instance; the private table
    /// behind it is filled before GetPracticeSettingCode first runs, so that method uses it without
    /// a null check.
    /// </summary>
    public static class PracticeSettingCode
    {
        // https://www.gematik.de/anwendungen/einrichtungen-(medizin)/psc
        static Dictionary<String, String> _dict = null;

        /// <summary>
        /// The runtime runs this type initializer once, before the first access to the class. Each
        /// Add throws ArgumentException on a key that is already present, and an exception here
        /// leaves the type unusable: every later call to GetPracticeSettingCode then fails with
        /// TypeInitializationException. A new entry must therefore carry a key not yet in the list.
        /// </summary>
        static PracticeSettingCode()
        {
            // No comparer is passed, so keys are compared with the default ordinal, case-sensitive
            // string equality: a lookup of the ALLG entry written with a lowercase suffix, or with
            // surrounding spaces, finds nothing and yields an empty string.
            _dict = new Dictionary<string, string>();

            // Keys are the whole URN, prefix included, not the short suffix. Passing only ALLG
            // misses every entry; the caller must pass the full string exactly as written here.
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:ALLG", "Allgemeinmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:ANAE", "Anästhesiologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:ARBE", "Arbeitsmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:AUGE", "Augenheilkunde");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:CHIR", "Chirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:ALCH", "Allgemeinchirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:GFCH", "Gefäßchirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:HZCH", "Herzchirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:KDCH", "Kinderchirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:ORTH", "Orthopädie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PLCH", "Plastische und Ästhetische Chirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:THCH", "Thoraxchirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:UNFC", "Unfallchirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:VICH", "Viszeralchirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:FRAU", "Frauenheilkunde und Geburtshilfe");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:GEND", "Gynäkologische Endokrinologie und Reproduktionsmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:GONK", "Gynäkologische Onkologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PERI", "Perinatalmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:GERI", "Geriatrie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:HNOH", "Hals-Nasen-Ohrenheilkunde");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:HRST", "Sprach-, Stimm- und kindliche Hörstörungen");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:HAUT", "Haut- und Geschlechtskrankheiten");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:HUMA", "Humangenetik");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:HYGI", "Hygiene und Umweltmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:INNE", "Innere Medizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:ANGI", "Angiologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:ENDO", "Endokrinologie und Diabetologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:GAST", "Gastroenterologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:HAEM", "Hämatologie und internistische Onkologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:KARD", "Kardiologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NEPH", "Nephrologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PNEU", "Pneumologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:RHEU", "Rheumatologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:INTM", "Intensivmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:INTZ", "Interdisziplinäre Zusammenarbeit");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:INTO", "Interdisziplinäre Onkologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:INTS", "Interdisziplinäre Schmerzmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:TRPL", "Transplantationsmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:SELT", "seltene Erkrankungen");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:KIJU", "Kinder- und Jugendmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:KONK", "Kinder-Hämatologie und -Onkologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:KKAR", "Kinder-Kardiologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NNAT", "Neonatologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NPAE", "Neuropädiatrie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:KPSY", "Kinder- und Jugendpsychiatrie und -psychotherapie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:LABO", "Laboratoriumsmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:MIKR", "Mikrobiologie, Virologie und Infektionsepidemiologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:MKGC", "Mund-Kiefer-Gesichtschirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NATU", "Naturheilverfahren und alternative Heilmethoden");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NOTF", "Notfallmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NRCH", "Neurochirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NEUR", "Neurologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NUKL", "Nuklearmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:GESU", "Öffentliches Gesundheitswesen");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PALL", "Palliativmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PATH", "Pathologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NPAT", "Neuropathologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PHAR", "Pharmakologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:TOXI", "Toxikologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:REHA", "Physikalische und Rehabilitative Medizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PSYC", "Psychiatrie und Psychotherapie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:FPSY", "Forensische Psychiatrie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PSYM", "Psychosomatische Medizin und Psychotherapie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:RADI", "Radiologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:KRAD", "Kinderradiologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:NRAD", "Neuroradiologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:RECH", "Rechtsmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:SCHL", "Schlafmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:SPOR", "Sport- und Bewegungsmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:STRA", "Strahlentherapie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:TRAN", "Transfusionsmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:TROP", "Tropen-/Reisemedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:UROL", "Urologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:MZKH", "Zahnmedizin");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:ORAL", "Oralchirurgie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:KIEF", "Kieferorthopädie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.4:PARO", "Parodontologie");
            // From here the prefix ends in 5.5 instead of 5.4 and the suffixes have three letters.
            // Because the prefix is part of each key, a suffix reused across the two groups would
            // still give two distinct keys and no duplicate-key exception.
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:ERG", "Ergotherapie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:ERN", "Ernährung und Diätetik");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:FOR", "Forschung");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:PFL", "Pflege und Betreuung");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:ALT", "Altenpflege");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:KIN", "Kinderpflege");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:PAT", "Patient außerhalb der Betreuung");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:PHZ", "Pharmazeutik");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:POD", "Podologie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:PRV", "Prävention");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:SOZ", "Sozialwesen");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:SPR", "Sprachtherapie");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:VKO", "Versorgungskoordination");
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:VER", "Verwaltung");
            // The order of the Add calls has no effect on lookups, since a Dictionary finds keys
            // by hash, so new entries may go anywhere in the list.
            _dict.Add("urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:PST", "Psychotherapie");
        }

        /// <summary>
        /// Gibt den deutschen Namen eines URN-PSC Wertes zurück
        /// siehe: https://www.gematik.de/anwendungen/einrichtungen-(medizin)/psc
        /// </summary>
        /// <param name="urnPsc">urn:psc:1.3.6.1.4.1.19376.3.276.1.5.5:ERN</param>
        /// <returns>Name des Praxissettings</returns>
        public static String GetPracticeSettingCode(string urnPsc)
        {
            // Receives the name when the key is found; TryGetValue sets it to null otherwise, and
            // that null is never returned.
            string name;

            // TryGetValue does the check and the fetch in one hash lookup. A null urnPsc makes it
            // throw ArgumentNullException, so null input never reaches the empty-string fallback.
            // Example: the key ending in 5.5:ERN hits and returns Ernährung und Diätetik.
            if (_dict.TryGetValue(urnPsc, out name))
            {
                return name;
            }

            // Reached for any key not in the table, such as an empty string or a code with a
            // trailing space. Every stored name is non-empty, so an empty result can only mean the
            // code was not found.
            return "";
        }
    }
}
