/*
 * Translates an author-speciality URN into a German display label by looking it up in one static
 * table. The static constructor fills a private Dictionary once, before the first call into the
 * class. After that, GetAuthorSpeciality only reads the table, using an exact, case-sensitive
 * match on the whole URN text. Keys fall under three URN prefixes, each ending in a code after the
 * last colon, and several keys carry the same label, so a label cannot be turned back into a
 * single key. A key that is not in the table yields an empty string, while a null key throws from
 * the dictionary lookup.
 */
using System.Collections.Generic;

namespace Prilaria.Connect.Helper
{
    /// <summary>
    /// All state is static, so every caller in the application domain shares the same table, and
    /// nothing needs to be constructed or disposed before calling GetAuthorSpeciality.
    /// </summary>
    public static class AuthorSpeciality
    {
        /// <summary>
        /// Holds the full URN text as the key and the display label as the value. It uses the
        /// default string comparer, which compares ordinally and case-sensitively, so a key in a
        /// different case or with surrounding whitespace is not found. No member writes to it after
        /// the static constructor finishes, so once the type is initialised the class only reads
        /// it.
        /// </summary>
        private static Dictionary<string, string> _dict;

        /// <summary>
        /// The runtime runs this constructor once, before the first use of the class, and other
        /// threads wait for it to finish, so GetAuthorSpeciality cannot see a half-filled table. If
        /// any Add below throws, for example because the same key is added twice, the failure
        /// becomes a TypeInitializationException and every later call into the class throws as
        /// well. A new key therefore has to be checked against the whole list before it is added
        /// with Add.
        /// </summary>
        static AuthorSpeciality()
        {
            // No initial capacity is given, so the dictionary resizes several times while the
            // entries below go in; this cost is paid once, during type initialisation, not on each
            // lookup.
            _dict = new Dictionary<string, string>();

            // Keys under this first prefix end in a six-digit code. Because matching is on the
            // text, leading zeros belong to the key: '...514:011001' finds 'FA Allgemeinmedizin',
            // whereas '...514:11001' finds nothing and the method returns an empty string.
            _dict.Add("urn:as:1.2.276.0.76.5.514:011001", "FA Allgemeinmedizin");
            // The same label is stored again under 142004, 142902, 222901 and 292901. A Dictionary
            // accepts equal values under different keys, so only the keys must be unique, and a
            // lookup of any of these five codes returns the identical text.
            _dict.Add("urn:as:1.2.276.0.76.5.514:012901", "SP Geriatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:021001", "FA Anästhesiologie");
            // This code and 021001 above are separate entries with different labels. There is no
            // fallback from one code to a neighbouring or shorter one, so every code string that
            // should resolve needs its own line in this table.
            _dict.Add("urn:as:1.2.276.0.76.5.514:021002", "FA Anästhesiologie und Intensivtherapie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:031001", "FA Anatomie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:041001", "FA Arbeitshygiene");
            _dict.Add("urn:as:1.2.276.0.76.5.514:041002", "FA Arbeitsmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:051001", "FA Augenheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:061001", "FA Biochemie");
            // The codes in this block are not added in numeric order, with 071107 coming before
            // 071101. Insertion order has no effect on lookups, so a new entry can go anywhere in
            // the list as long as its key is not already present.
            _dict.Add("urn:as:1.2.276.0.76.5.514:071107", "FA Allgemeinchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071101", "FA Allgemeine Chirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071001", "FA Chirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071102", "FA Gefäßchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071002", "FA Herzchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071202", "FA Kinder- und Jugendchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071003", "FA Kinderchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071004", "FA Orthopädie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071103", "FA Orthopädie und Unfallchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071005", "FA Plastische Chirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071106", "FA Plastische und Ästhetische Chirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071201", "FA Plastische; Rekonstruktive und Ästhetische Chirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071104", "FA Thoraxchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071105", "FA Visceralchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:071108", "FA Viszeralchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:072001", "SP Gefäßchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:072002", "SP Rheumatologie (Orthopädie)");
            _dict.Add("urn:as:1.2.276.0.76.5.514:072003", "SP Thoraxchirurgie in der Chirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:072004", "SP Thoraxchirurgie in der Herzchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:072005", "SP Unfallchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:072006", "SP Visceralchirurgie");
            // The 0730xx entries form an unbroken run from 073001 to 073009; a code beyond it,
            // such as 073010, is simply a miss.
            _dict.Add("urn:as:1.2.276.0.76.5.514:073001", "TG Echokardiologie herznaher Gefäße");
            _dict.Add("urn:as:1.2.276.0.76.5.514:073002", "TG Gefäßchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:073003", "TG Herz- und Gefäßchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:073004", "TG Kinderchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:073005", "TG Plastische Chirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:073006", "TG Rheumatologie (Orthopädie)");
            _dict.Add("urn:as:1.2.276.0.76.5.514:073007", "TG Thorax- und Kardiovaskularchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:073008", "TG Thoraxchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:073009", "TG Unfallchirurgie");
            // 081001 and 081002 return different labels even though the first label is the start
            // of the second, which shows that no partial or word-level matching takes place.
            _dict.Add("urn:as:1.2.276.0.76.5.514:081001", "FA Frauenheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:081002", "FA Frauenheilkunde und Geburtshilfe");
            _dict.Add("urn:as:1.2.276.0.76.5.514:081003", "FA Gynäkologie und Geburtshilfe");
            _dict.Add("urn:as:1.2.276.0.76.5.514:082101", "SP Gynäkologische Endokrinologie und Reproduktionsmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:082102", "SP Gynäkologische Onkologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:082103", "SP Spezielle Geburtshilfe und Perinatalmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:091001", "FA Hals-Nasen-Ohrenheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:091002", "FA Phoniatrie und Pädaudiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:091101", "FA Sprach-; Stimm- und kindliche Hörstörungen");
            _dict.Add("urn:as:1.2.276.0.76.5.514:093001", "TG Audiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:093002", "TG Phoniatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:093003", "TG Phoniatrie und Pädaudiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:101001", "FA Dermatologie und Venerologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:101002", "FA Haut- und Geschlechtskrankheiten");
            _dict.Add("urn:as:1.2.276.0.76.5.514:111001", "FA Humangenetik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:121001", "FA Hygiene");
            _dict.Add("urn:as:1.2.276.0.76.5.514:121002", "FA Hygiene und Umweltmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:131001", "FA Immunologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141002", "FA Innere Medizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141110", "FA Innere Medizin und Angiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141111", "FA Innere Medizin und Endokrinologie und Diabetologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141112", "FA Innere Medizin und Gastroenterologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141903", "FA Innere Medizin und Geriatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141113", "FA Innere Medizin und Hämatologie und Onkologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141904", "FA Innere Medizin und Infektiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141114", "FA Innere Medizin und Kardiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141115", "FA Innere Medizin und Nephrologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141116", "FA Innere Medizin und Pneumologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141117", "FA Innere Medizin und Rheumatologie");
            // Labels with and without 'Schwerpunkt' live under different codes (1411xx entries
            // from 141102 to 141109 here, 141110 to 141117 above). The method returns exactly the
            // label of the code it receives and does not map one form onto the other.
            _dict.Add("urn:as:1.2.276.0.76.5.514:141102", "FA Innere Medizin und Schwerpunkt Angiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141103", "FA Innere Medizin und Schwerpunkt Endokrinologie und Diabetologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141104", "FA Innere Medizin und Schwerpunkt Gastroenterologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141901", "FA Innere Medizin und Schwerpunkt Geriatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141902", "FA Innere Medizin und Schwerpunkt gesamte Innere Medizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141105", "FA Innere Medizin und Schwerpunkt Hämatologie und Onkologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141106", "FA Innere Medizin und Schwerpunkt Kardiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141107", "FA Innere Medizin und Schwerpunkt Nephrologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141108", "FA Innere Medizin und Schwerpunkt Pneumologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141109", "FA Innere Medizin und Schwerpunkt Rheumatologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141003", "FA Internist/Lungen- und Bronchialheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141005", "FA Lungen- und Bronchialheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:141004", "FA Lungenheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142001", "SP Angiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142002", "SP Endokrinologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142901", "SP Endokrinologie und Diabetologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142003", "SP Gastroenterologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142004", "SP Geriatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142005", "SP Hämatologie und Internistische Onkologie");
            // 'SP Infektiologie' is stored here under 142006 and again under 152001 in the block
            // below, and 'SP Nephrologie' under both 142008 and 152903. Since the method returns
            // only the label, a caller that needs to know which code was given must keep the URN
            // itself rather than compare labels.
            _dict.Add("urn:as:1.2.276.0.76.5.514:142006", "SP Infektiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142007", "SP Kardiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142008", "SP Nephrologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142009", "SP Pneumologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:142010", "SP Rheumatologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143001", "TG Diabetologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143002", "TG Endokrinologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143003", "TG Gastroenterologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143004", "TG Hämatologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143005", "TG Infektions- und Tropenmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143006", "TG Kardiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143901", "TG Kardiologie und Angiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143007", "TG Lungen- und Bronchialheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143008", "TG Nephrologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:143009", "TG Rheumatologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:151002", "FA Kinder- und Jugendmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:151001", "FA Kinderheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152901", "SP Endokrinologie und Diabetologie in der Kinder- und Jugendmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152902", "SP Gastroenterologie in der Kinder- und Jugendmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152001", "SP Infektiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152201", "SP Kinder- und Jugend-Hämatologie und -Onkologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152202", "SP Kinder- und Jugend-Kardiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152101", "SP Kinder-Hämatologie und -Onkologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152002", "SP Kinder-Kardiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152906", "SP Kinderpneumologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152003", "SP Neonatologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152903", "SP Nephrologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152102", "SP Neuropädiatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152904", "SP Pädiatrische Rheumatologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:152905", "SP Pulmologie in der Kinder- und Jugendmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:153001", "TG Kinderdiabetologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:153002", "TG Kindergastroenterologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:153003", "TG Kinderhämatologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:153004", "TG Kinderkardiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:153005", "TG Kinderlungen- und -bronchialheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:153006", "TG Kinderneonatologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:153007", "TG Kindernephrologie");
            // This label is stored again under 203001 further down, so both codes resolve to the
            // same text.
            _dict.Add("urn:as:1.2.276.0.76.5.514:153008", "TG Kinderneuropsychiatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:161001", "FA Kinder- und Jugendpsychiatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:161002", "FA Kinder- und Jugendpsychiatrie und -psychotherapie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:171001", "FA Laboratoriumsmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:173001", "TG Medizinische Mikrobiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:181001", "FA Mikrobiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:181002", "FA Mikrobiologie und Infektionsepidemiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:181101", "FA Mikrobiologie; Virologie und Infektionsepidemiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:191001", "FA Kieferchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:191002", "FA Mund-Kiefer-Gesichtschirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:191901", "FA Oralchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:201001", "FA Nervenheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.514:201002", "FA Nervenheilkunde (Neurologie und Psychiatrie)");
            _dict.Add("urn:as:1.2.276.0.76.5.514:201003", "FA Neurologie und Psychiatrie (Nervenarzt)");
            _dict.Add("urn:as:1.2.276.0.76.5.514:203001", "TG Kinderneuropsychiatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:211001", "FA Neurochirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:221001", "FA Neurologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:222901", "SP Geriatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:231001", "FA Nuklearmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:241001", "FA Öffentliches Gesundheitswesen");
            _dict.Add("urn:as:1.2.276.0.76.5.514:251001", "FA Neuropathologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:251002", "FA Pathobiochemie und Labordiagnostik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:251003", "FA Pathologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:251004", "FA Pathologische Anatomie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:251005", "FA Pathologische Physiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:253001", "TG Neuropathologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:261001", "FA Klinische Pharmakologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:261002", "FA Pharmakologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:261003", "FA Pharmakologie und Toxikologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:263001", "TG Klinische Pharmakologie");
            // This 381201 entry sits between the 26xxxx and 27xxxx entries, but position has no
            // effect, since the key is matched only by its full text. Its label matches those at
            // 091002 and 093003 except for their leading abbreviation, so the three keys return
            // three different strings.
            _dict.Add("urn:as:1.2.276.0.76.5.514:381201", "Phoniatrie und Pädaudiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:271001", "FA Physikalische und Rehabilitative Medizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:271002", "FA Physiotherapie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:281001", "FA Physiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:291001", "FA Psychiatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:291002", "FA Psychiatrie und Psychotherapie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:292101", "SP Forensische Psychiatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:292901", "SP Geriatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:301101", "FA Psychosomatische Medizin und Psychotherapie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:301001", "FA Psychotherapeutische Medizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:301002", "FA Psychotherapie");
            // The three radiology entries 311001 to 311003 return three different strings even
            // where the wording is close, so callers comparing labels must match them character
            // for character.
            _dict.Add("urn:as:1.2.276.0.76.5.514:311001", "FA Diagnostische Radiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:311002", "FA Radiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:311003", "FA Radiologische Diagnostik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:312201", "SP Kinder- und Jugendradiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:312001", "SP Kinderradiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:312002", "SP Neuroradiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:313001", "TG Kinderradiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:313002", "TG Neuroradiologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:313003", "TG Strahlentherapie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:321001", "FA Rechtsmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:351001", "FA Strahlentherapie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:361001", "FA Blutspende- und Transfusionswesen");
            _dict.Add("urn:as:1.2.276.0.76.5.514:361002", "FA Transfusionsmedizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:371001", "FA Urologie");
            // 011002 and 011101 belong numerically near the start of the table but are added here.
            // Lookup is unaffected; the only interaction with earlier lines is that a repeat of
            // either key above would make this Add throw.
            _dict.Add("urn:as:1.2.276.0.76.5.514:011002", "FA Praktischer Arzt");
            _dict.Add("urn:as:1.2.276.0.76.5.514:011101", "FA Innere und Allgemeinmedizin (Hausarzt)");
            // Unlike Add, the indexer does not throw when the key already exists. 131001 was added
            // earlier with this same label, so this assignment overwrites it with an equal string
            // and the table ends up unchanged. Using Add here would make the static constructor
            // throw on first use and leave the whole class unusable.
            _dict["urn:as:1.2.276.0.76.5.514:131001"] = "FA Immunologie";
            _dict.Add("urn:as:1.2.276.0.76.5.514:142902", "SP Geriatrie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:331001", "FA Sozialhygiene");
            _dict.Add("urn:as:1.2.276.0.76.5.514:341001", "FA Sportmedizin");
            // Unlike most entries under this prefix, the 5900xx labels carry no leading
            // abbreviation, so the returned text alone does not show which block a code came from.
            // 590005 'Kieferchirurgie' is a different key from 191001 'FA Kieferchirurgie' and
            // returns a different string.
            _dict.Add("urn:as:1.2.276.0.76.5.514:590001", "Biomathematik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590002", "Biophysik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590003", "Geschichte der Medizin");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590004", "Industrietoxikologie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590005", "Kieferchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590006", "Klinische Strahlenphysik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590007", "Medizinische Genetik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590008", "Medizinische Informatik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590009", "Medizinische Physik und Biophysik");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590010", "Medizinische Wissenschaftsinformation");
            _dict.Add("urn:as:1.2.276.0.76.5.514:590011", "Pathologische Biochemie");
            // Even these 0000xx codes need all six digits: '...514:000001' resolves, while
            // '...514:1' does not.
            _dict.Add("urn:as:1.2.276.0.76.5.514:000001", "Ärztin/Arzt");
            _dict.Add("urn:as:1.2.276.0.76.5.514:000011", "Praktische Ärztin/Praktischer Arzt (EWG-Recht ab 86/457/EWG)");
            // Under this second prefix the trailing code is written without padding, so '...492:1'
            // is the key and '...492:01' returns an empty string. Prefixes are part of the key, so
            // '...514:000001' and '...492:1' are unrelated entries with different labels.
            _dict.Add("urn:as:1.2.276.0.76.5.492:1", "Zahnarzt");
            _dict.Add("urn:as:1.2.276.0.76.5.492:2", "FZA Allgemeine Zahnheilkunde");
            _dict.Add("urn:as:1.2.276.0.76.5.492:3", "FZA Parodontologie");
            _dict.Add("urn:as:1.2.276.0.76.5.492:4", "FZA Oralchirurgie");
            _dict.Add("urn:as:1.2.276.0.76.5.492:5", "FZA Kieferorthopädie");
            _dict.Add("urn:as:1.2.276.0.76.5.492:6", "FZA öffentliches Gesundheitswesen");
            // Under this third prefix the codes are unpadded integers written as text, and they
            // are not added in numeric order: 179 comes right after 2. The numbering has gaps. For
            // example, ':5' is absent because the list jumps from 4 to 6, so GetAuthorSpeciality
            // returns an empty string for it.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:1", "Gesundheits- Sozial-, Sportmanagement");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:2", "Arzthilfe, Praxisorganisation, -verwaltung");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:179", "Physician Assistant");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:3", "Kaufmann/-frau - Gesundheitswesen");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:4", "Medizinischer Fachangestellter");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:6", "Zahnmedizinischer Fachangestellter");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:7", "Arztsekretär");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:8", "Sozial-, Gesundheitsmanagement");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:9", "Gesundheitsaufseher / Hygienekontrolleur");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:10", "Assistent Gesundheits- und Sozialwesen");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:11", "Beamte Sozialversicherung");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:12", "Beamte Sozialverwaltung");
            // Labels come back exactly as stored, spacing and punctuation included, so any
            // comparison against a returned label has to use the identical text.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:13", "Betriebswirt  Sozialversicherung");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:14", "Gesundheitsmanager");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:15", "Sozialökonom, -wirt");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:16", "Sozialversicherungsfachangestellte");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:17", "Sportmanagement");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:18", "Sportassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:19", "Fachwirt Fitness");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:20", "Sport- und Fitnesskaufmann");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:21", "Sportmanager, Sportökonom");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:22", "nichtärztliche medizinische Analyse, Beratung, Pflege, Therapie");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:23", "Gesundheitsberatung, -förderung");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:24", "Assistenten für Gesundheitstourismus,  -prophylaxe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:25", "Diätassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:26", "Gesundheitsförderer, -pädagoge");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:27", "Gesundheitswissenschaftler");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:28", "Oekotrophologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:29", "Tai-Chi-Chuan- und Qigong-Lehrer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:30", "Yogalehrer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:31", "Sportfachmann");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:32", "Sportwissenschaftler");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:33", "Kranken-, Altenpflege, Geburtshilfe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:34", "Altenpflegehelfer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:35", "Altenpfleger");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:36", "Fachkraft Pflegeassistenz");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:37", "Gesundheits- und Kinderkrankenpfleger");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:38", "Gesundheits- und Krankenpflegehelfer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:39", "Gesundheits- und Krankenpfleger");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:40", "Haus- und Familienpfleger");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:41", "Hebamme / Entbindungspfleger");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:42", "Heilerziehungspfleger");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:43", "Helfer Altenpflege");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:44", "Helfer stationäre Krankenpflege");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:45", "Heilerziehungspflegehelfer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:46", "Pflegewissenschaftler");
            // Codes 175 to 178 are listed between 46 and 47; as elsewhere, only the key text
            // matters, not where the line sits.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:175", "Fachkrankenpfleger für Intensivpflege und Anästhesie");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:176", "Fachkrankenpfleger im Operations-/Endoskopiedienst");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:177", "Fachkrankenpfleger für Hygiene");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:178", "Fachkrankenpfleger für Palliativ- und Hospizpflege");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:47", "Nichtärztliche Behandlung, Therapie (außer Psychotherapie)");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:48", "Akademischer Sprachtherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:49", "Atem-, Sprech- und Stimmlehrer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:50", "Ergotherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:51", "Fachangestellter für Bäderbetriebe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:52", "Heilpraktiker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:53", "Klinischer Linguist");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:54", "Kunsttherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:55", "Logopäde");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:56", "Masseur und medizinische Bademeister");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:57", "Motologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:58", "Musiktherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:59", "Orthoptist");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:60", "Physiotherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:61", "Podologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:62", "Sporttherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:63", "Sprechwissenschaftler");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:64", "Staatlich anerkannter Sprachtherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:65", "Stomatherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:66", "Tanz- und Bewegungstherapeut");
            // The list moves from 66 to 68, so ':67' under this prefix has no entry and resolves
            // to an empty string.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:68", "Sozialtherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:69", "Pharmazeutische Beratung, Pharmavertrieb");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:70", "Apotheker /Fachapotheker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:71", "Pharmazeut");
            // Labels such as this one contain non-ASCII characters like the dash and umlauts. They
            // are ordinary .NET strings and are returned unchanged, so their encoding is decided
            // wherever the result is written out.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:72", "Pharmazeutisch-technischer Assistent – PTA");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:73", "Pharmazeutisch-kaufmännischer Angestellter");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:180", "Pharmazieingenieur");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:181", "Apothekenassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:182", "Apothekerassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:74", "Psychologische Analyse, Beratung, Therapie");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:75", "Gesundheits- und Rehabilitationspsychologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:76", "Kinder- und Jugendlichenpsychotherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:77", "Klinischer Psychologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:78", "Kommunikationspsychologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:79", "Pädagogischer Psychologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:80", "Psychoanalytiker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:81", "Psychologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:82", "Psychologischer Psychotherapeut");
            // Codes 183 to 185 are inserted between 82 and 83 rather than in numeric position;
            // this does not affect lookup.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:183", "Psychotherapeut");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:184", "Fachpsychotherapeut für Kinder und Jugendliche");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:185", "Fachpsychotherapeut für Erwachsene");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:83", "Sportpsychologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:84", "Verkehrspsychologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:85", "Wirtschaftspsychologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:86", "Rettungsdienst");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:87", "Ingenieur Rettungswesen");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:88", "Notfallsanitäter");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:89", "Rettungsassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:90", "Rettungshelfer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:91", "Rettungssanitäter");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:92", "med. Datenverarbeitung");
            // 93 is skipped between 92 and 94, so that code is a miss as well.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:94", "Medizinischer Dokumentar");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:95", "Medizinischer Dokumentationsassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:173", "Fachangestellter f. Medien- und Informationsdienste - Medizinische Dokumentation");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:174", "Medizinischer Informationsmanager");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:96", "Soziales, Pädagogik");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:97", "Kinderbetreuung, -erziehung");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:98", "Pädagoge");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:99", "Kinderdorfmutter, -vater");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:100", "Kinderpfleger");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:101", "Erzieher");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:102", "Erzieher Jugend- und Heimerziehung");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:103", "Lehrer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:104", "Orientierungs- und Mobilitätslehrer");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:105", "Medien-, Kulturpädagogik");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:106", "Musikpädagoge");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:107", "Sozialberatung, -arbeit");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:108", "Sozialarbeiter / Sozialpädagoge");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:109", "Betreuungskraft / Alltagsbegleiter");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:110", "Gerontologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:111", "Psychosozialer Prozessbegleiter");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:112", "Rehabilitationspädagoge");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:113", "Sozialassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:114", "Seelsorge");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:115", "Religionspädagoge");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:116", "Gemeindehelfer, Gemeindediakon");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:117", "Theologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:118", "Medizintechnik, Laboranalyse");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:119", "Medizin-, Orthopädie- und Rehatechnik");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:120", "Assistent Medizinische Gerätetechnik");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:121", "Augenoptiker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:122", "Hörakustiker / Hörgeräteakustiker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:123", "Hörgeräteakustikermeister");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:124", "Ingenieur Augenoptik");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:125", "Ingenieur - Hörtechnik und Audiologie");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:126", "Ingenieur - Medizintechnik");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:127", "Ingenieur - Orthopädie- und Rehatechnik");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:128", "Medizinphysiker (z.B. in Strahlenmedizin)");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:129", "Orthopädieschuhmacher");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:130", "Orthopädietechnik-Mechaniker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:131", "Zahntechniker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:132", "Glasbläser (Fachrichtung Kunstaugen)");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:133", "staatlich geprüfter Techniker der Fachrichtung Medizintechnik");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:134", "Medizinisch-technische Assistenz");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:135", "Anästhesietechnischer Assistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:136", "HNO Audiologieassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:137", "Medizinisch-Technischer Assistent Funktionsdiagnostik – MTA-F");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:138", "Medizinisch-Technischer Laboratoriumsassistent – MTA-L");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:139", "Medizinisch-Technischer Radiologieassistent – MTA-R");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:140", "Operationstechnischer Angestellter");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:141", "Operationstechnischer Assistent");
            // 142 is skipped between 141 and 143, so a lookup of that code returns an empty
            // string.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:143", "Zytologieassistent");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:144", "Chemie, naturwissenschaftliche Laboranalyse (außer MTA)");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:145", "Biochemiker (z.B. klinische Chemie)");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:146", "Chemiker (z.B. klinische Chemie)");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:147", "Humangenetiker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:148", "Mikrobiologe");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:149", "Dienstleistungen am Menschen (außer medizinische)");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:150", "Körperpflege");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:151", "Fachkraft Beauty und Wellness");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:152", "Friseur");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:153", "Kosmetiker");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:154", "Bestattungswesen");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:155", "Bestattungsfachkraft");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:156", "Berufe aus sonstigen Berufsfeldern");
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:157", "Umwelt");
            // The list jumps from 157 to 165 and then to 169, so the codes in between are not in
            // the table.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:165", "Jurist");
            // This is the last entry. After it the table is complete and stays as it is for the
            // life of the type, because nothing else in the class writes to _dict.
            _dict.Add("urn:as:1.3.6.1.4.1.19376.3.276.1.5.11:169", "Taxifahrer bei Krankentransport");
        }

        /// <summary>
        /// Returns the label stored for a complete URN, or an empty string when the URN is not a
        /// key. For example, 'urn:as:1.2.276.0.76.5.514:051001' returns 'FA Augenheilkunde', while
        /// the bare code '051001' or the same URN in upper case returns an empty string. A null
        /// argument is not caught here: the dictionary lookup throws ArgumentNullException.
        /// </summary>
        public static string GetAuthorSpeciality(string urnAs)
        {
            // On a miss, TryGetValue sets this variable to default(string), which is null; that is
            // why the miss path returns a literal instead of this variable.
            string speciality;
            // TryGetValue performs one hash lookup instead of ContainsKey followed by the indexer,
            // and it reports a miss through its bool result rather than a KeyNotFoundException.
            if (_dict.TryGetValue(urnAs, out speciality))
            {
                // The stored string itself is returned; strings are immutable, so callers cannot
                // alter the table through it.
                return speciality;
            }
            // A miss returns an empty string rather than null, so callers can use the result as
            // text without a null check. Because every stored label is non-empty, an empty result
            // shows that the key was not found, which also covers empty or whitespace-only input.
            return "";
        }
    }
}
