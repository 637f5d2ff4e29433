/*
 * Provides one shared instance with conversion helpers for prescription data. It maps countries to
 * vehicle registration codes and builds compact codes for dosage forms, package sizes and
 * insurance kinds. It also maps short key strings to DMP, person-group and insured-status enums,
 * turns a SecureString into plain text, and derives a Guid string from a text template. The
 * country table is filled once in the private constructor and only read afterwards. Most mappers
 * return an empty or "not set" value for unknown input rather than throwing.
 */
using Prilaria.ERezept.Bo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Prilaria.ERezept.Helfer
{
    internal class Hilfsfunktion
    {
        /// <summary>
        /// Initialised once when the type is first used; the private constructor keeps this the
        /// only instance, so the table below is built a single time.
        /// </summary>
        private static readonly Hilfsfunktion _instance = new Hilfsfunktion();
        /// <summary>
        /// Keys are uppercase registration codes and values are German country names.
        /// GibKennzeichen relies on the keys being uppercase when it tests a normalised input
        /// directly against them.
        /// </summary>
        private Dictionary<string, string> _kennzeichen;

        private Hilfsfunktion()
        {
            _kennzeichen = new Dictionary<string, string>();
            _kennzeichen.Add("D", "Deutschland");
            _kennzeichen.Add("AFG", "Afghanistan");
            _kennzeichen.Add("ET", "Ägypten");
            _kennzeichen.Add("AL", "Albanien");
            _kennzeichen.Add("DZ", "Algerien");
            _kennzeichen.Add("AJ", "Amerik.-Jungferninseln");
            _kennzeichen.Add("AS", "Amerik.-Samoa");
            _kennzeichen.Add("AND", "Andorra");
            _kennzeichen.Add("AGO", "Angola");
            _kennzeichen.Add("ANG", "Anguilla");
            _kennzeichen.Add("ANT", "Antigua und Barbuda");
            _kennzeichen.Add("AQU", "Äquatorialguinea");
            _kennzeichen.Add("RA", "Argentinien");
            _kennzeichen.Add("ARM", "Armenien");
            _kennzeichen.Add("ASE", "Aserbaidschan");
            _kennzeichen.Add("ETH", "Äthiopien");
            _kennzeichen.Add("AUS", "Australien");
            _kennzeichen.Add("BS", "Bahamas");
            _kennzeichen.Add("BRN", "Bahrain");
            _kennzeichen.Add("BD", "Bangladesch");
            _kennzeichen.Add("BDS", "Barbados");
            _kennzeichen.Add("B", "Belgien");
            _kennzeichen.Add("BH", "Belize");
            _kennzeichen.Add("DY", "Benin");
            _kennzeichen.Add("BER", "Bermuda");
            _kennzeichen.Add("BHT", "Bhutan");
            _kennzeichen.Add("BOL", "Bolivien");
            _kennzeichen.Add("BIH", "Bosnien und Herzegowina");
            _kennzeichen.Add("RB", "Botsuana");
            _kennzeichen.Add("BR", "Brasilien");
            _kennzeichen.Add("BJ", "Brit.-Jungferninseln");
            _kennzeichen.Add("BRU", "Brunei Darussalam");
            _kennzeichen.Add("BG", "Bulgarien");
            _kennzeichen.Add("HV", "Burkina Faso");
            _kennzeichen.Add("RU", "Burundi");
            _kennzeichen.Add("RCH", "Chile");
            _kennzeichen.Add("TJ", "China");
            _kennzeichen.Add("COI", "Cookinseln");
            _kennzeichen.Add("CR", "Costa Rica");
            _kennzeichen.Add("CI", "Cote d ́Ivoire");
            _kennzeichen.Add("DK", "Dänemark");
            _kennzeichen.Add("WD", "Dominica");
            _kennzeichen.Add("DOM", "Dominikanische Republik");
            _kennzeichen.Add("DSC", "Dschibuti");
            _kennzeichen.Add("EC", "Ecuador");
            _kennzeichen.Add("ES", "El Salvador");
            _kennzeichen.Add("ERI", "Eritrea");
            _kennzeichen.Add("EST", "Estland");
            _kennzeichen.Add("FAL", "Falklandinseln");
            _kennzeichen.Add("FR", "Färöer");
            _kennzeichen.Add("FJI", "Fidschi");
            _kennzeichen.Add("FIN", "Finnland");
            _kennzeichen.Add("F", "Frankreich");
            _kennzeichen.Add("FG", "Franz.-Guayana");
            _kennzeichen.Add("FP", "Franz.-Polynesien");
            _kennzeichen.Add("GAB", "Gabun");
            _kennzeichen.Add("WAG", "Gambia");
            _kennzeichen.Add("GEO", "Georgien");
            _kennzeichen.Add("GH", "Ghana");
            _kennzeichen.Add("GIB", "Gibraltar");
            _kennzeichen.Add("WG", "Grenada");
            _kennzeichen.Add("GR", "Griechenland");
            _kennzeichen.Add("GRO", "Grönland");
            _kennzeichen.Add("GB", "Großbritannien und Nordirland");
            _kennzeichen.Add("GUA", "Guadeloupe");
            _kennzeichen.Add("GUM", "Guam");
            _kennzeichen.Add("GCA", "Guatemala");
            _kennzeichen.Add("RG", "Guinea");
            _kennzeichen.Add("GUB", "Guinea-Bissau");
            _kennzeichen.Add("GUY", "Guyana");
            _kennzeichen.Add("RH", "Haiti");
            _kennzeichen.Add("HCA", "Honduras");
            _kennzeichen.Add("HKG", "Hongkong");
            _kennzeichen.Add("IND", "Indien");
            _kennzeichen.Add("RI", "Indonesien");
            _kennzeichen.Add("MAN", "Insel Man");
            _kennzeichen.Add("IRQ", "Irak");
            _kennzeichen.Add("IR", "Iran, Islamische Republik");
            _kennzeichen.Add("IRL", "Irland");
            _kennzeichen.Add("IS", "Island");
            _kennzeichen.Add("IL", "Israel");
            _kennzeichen.Add("I", "Italien");
            _kennzeichen.Add("JA", "Jamaika");
            _kennzeichen.Add("J", "Japan");
            _kennzeichen.Add("YEM", "Jemen");
            _kennzeichen.Add("JOR", "Jordanien");
            _kennzeichen.Add("YU", "Jugoslawien");
            _kennzeichen.Add("KAI", "Kaimaninseln");
            _kennzeichen.Add("K", "Kambodscha");
            _kennzeichen.Add("CAM", "Kamerun");
            _kennzeichen.Add("CDN", "Kanada");
            _kennzeichen.Add("KAN", "Kanalinseln");
            _kennzeichen.Add("CV", "Kap Verde");
            _kennzeichen.Add("KAS", "Kasachstan");
            _kennzeichen.Add("QAT", "Katar/Qatar");
            _kennzeichen.Add("EAK", "Kenia");
            _kennzeichen.Add("KIS", "Kirgisistan");
            _kennzeichen.Add("KIB", "Kiribati");
            _kennzeichen.Add("CO", "Kolumbien");
            _kennzeichen.Add("KOM", "Komoren");
            _kennzeichen.Add("RCB", "Kongo");
            _kennzeichen.Add("ZRE", "Kongo, Dem. Republik");
            _kennzeichen.Add("KOR", "Korea, Dem. Volksrepublik");
            _kennzeichen.Add("ROK", "Korea, Republik");
            _kennzeichen.Add("KOS", "Kosovo");
            _kennzeichen.Add("HR", "Kroatien");
            _kennzeichen.Add("C", "Kuba");
            _kennzeichen.Add("KWT", "Kuwait");
            _kennzeichen.Add("LAO", "Laos, Dem. Volksrepublik");
            _kennzeichen.Add("LS", "Lesotho");
            _kennzeichen.Add("LV", "Lettland");
            _kennzeichen.Add("RL", "Libanon");
            _kennzeichen.Add("LB", "Liberia");
            _kennzeichen.Add("LAR", "Libyen");
            _kennzeichen.Add("FL", "Liechtenstein");
            _kennzeichen.Add("LT", "Litauen");
            _kennzeichen.Add("L", "Luxemburg");
            _kennzeichen.Add("MAC", "Macau");
            _kennzeichen.Add("RM", "Madagaskar");
            _kennzeichen.Add("MK", "Makedonien / Mazedonien");
            _kennzeichen.Add("MW", "Malawi");
            _kennzeichen.Add("MAL", "Malaysia");
            _kennzeichen.Add("BIO", "Malediven");
            _kennzeichen.Add("RMM", "Mali");
            _kennzeichen.Add("M", "Malta");
            _kennzeichen.Add("MA", "Marokko");
            _kennzeichen.Add("MAR", "Marshallinseln");
            _kennzeichen.Add("MAT", "Martinique");
            _kennzeichen.Add("RIM", "Mauretanien");
            _kennzeichen.Add("MS", "Mauritius");
            _kennzeichen.Add("MAY", "Mayotte");
            _kennzeichen.Add("MEX", "Mexiko");
            _kennzeichen.Add("MIK", "Mikronesien, Föderierte Staaten von");
            _kennzeichen.Add("MD", "Moldau");
            _kennzeichen.Add("MC", "Monaco");
            _kennzeichen.Add("MON", "Mongolei");
            _kennzeichen.Add("MNE", "Montenegro");
            _kennzeichen.Add("MOT", "Montserrat");
            _kennzeichen.Add("MOZ", "Mosambik");
            _kennzeichen.Add("MYA", "Myanmar");
            _kennzeichen.Add("SWA", "Namibia");
            _kennzeichen.Add("NAU", "Nauru");
            _kennzeichen.Add("NEP", "Nepal");
            _kennzeichen.Add("NKA", "Neukaledonien");
            _kennzeichen.Add("NZ", "Neuseeland");
            _kennzeichen.Add("NIC", "Nicaragua");
            _kennzeichen.Add("NL", "Niederlande");
            _kennzeichen.Add("NLA", "Niederländische Antillen");
            _kennzeichen.Add("RN", "Niger");
            _kennzeichen.Add("WAN", "Nigeria");
            _kennzeichen.Add("NIU", "Niue");
            _kennzeichen.Add("NMA", "Nördliche Marianen");
            _kennzeichen.Add("N", "Norwegen");
            _kennzeichen.Add("MAO", "Oman");
            _kennzeichen.Add("A", "Österreich");
            _kennzeichen.Add("PK", "Pakistan");
            _kennzeichen.Add("PSE", "Palästinensische Gebiete");
            _kennzeichen.Add("PAL", "Palau");
            _kennzeichen.Add("PA", "Panama");
            _kennzeichen.Add("PNG", "Papua-Neugiunea");
            _kennzeichen.Add("PY", "Paraguay");
            _kennzeichen.Add("PIN", "Pazifische Inseln (Marianen- und Karolineninseln)");
            _kennzeichen.Add("PE", "Peru");
            _kennzeichen.Add("RP", "Philippinen");
            _kennzeichen.Add("PIT", "Pitcairn-Insel");
            _kennzeichen.Add("PL", "Polen");
            _kennzeichen.Add("P", "Portugal");
            _kennzeichen.Add("PRI", "Puerto Rico");
            _kennzeichen.Add("REU", "Réunion");
            _kennzeichen.Add("RWA", "Ruanda");
            _kennzeichen.Add("RO", "Rumänien");
            _kennzeichen.Add("RUS", "Russische Föderation");
            _kennzeichen.Add("PIE", "Saint Pierre und Miquelon");
            _kennzeichen.Add("SOL", "Salomonen");
            _kennzeichen.Add("Z", "Sambia");
            _kennzeichen.Add("WS", "Samoa");
            _kennzeichen.Add("RSM", "San Marino");
            _kennzeichen.Add("STP", "Sao Tomé und Principe");
            _kennzeichen.Add("SAU", "Saudi-Arabien");
            _kennzeichen.Add("S", "Schweden");
            _kennzeichen.Add("CH", "Schweiz");
            _kennzeichen.Add("SN", "Senegal");
            _kennzeichen.Add("SRB", "Serbien (einschl. Kosovo)");
            _kennzeichen.Add("SCG", "Serbien und Montenegro");
            _kennzeichen.Add("SY", "Seychellen");
            _kennzeichen.Add("WAL", "Sierra Leone");
            _kennzeichen.Add("ZW", "Simbabwe");
            _kennzeichen.Add("SGP", "Singapur");
            _kennzeichen.Add("SK", "Slowakei");
            _kennzeichen.Add("SLO", "Slowenien");
            _kennzeichen.Add("SP", "Somalia");
            _kennzeichen.Add("E", "Spanien");
            _kennzeichen.Add("CL", "Sri Lanka");
            _kennzeichen.Add("HEL", "St. Helena einschl. Ascension");
            _kennzeichen.Add("SCN", "St. Kitts und Nevis");
            _kennzeichen.Add("WL", "St. Lucia");
            _kennzeichen.Add("WV", "St. Vincent und die Grenadinen");
            _kennzeichen.Add("ZA", "Südafrika");
            _kennzeichen.Add("SUD", "Sudan");
            _kennzeichen.Add("SDN", "Republik Sudan (ohne Südsudan)");
            _kennzeichen.Add("SSD", "Südsudan (Republik Südsudan)");
            _kennzeichen.Add("SME", "Suriname");
            _kennzeichen.Add("SD", "Swasiland");
            _kennzeichen.Add("SYR", "Syrien, Arabische Republik");
            _kennzeichen.Add("TAD", "Tadschikistan");
            _kennzeichen.Add("TWN", "Taiwan");
            _kennzeichen.Add("EAT", "Tansania, Vereinigte Republik");
            _kennzeichen.Add("T", "Thailand");
            _kennzeichen.Add("OTI", "Timor-Leste");
            _kennzeichen.Add("TG", "Togo");
            _kennzeichen.Add("TOK", "Tokelau-Inseln");
            _kennzeichen.Add("TON", "Tonga");
            _kennzeichen.Add("TT", "Trinidad und Tobago");
            _kennzeichen.Add("CHD", "Tschad");
            _kennzeichen.Add("CZ", "Tschechische Republik");
            _kennzeichen.Add("TN", "Tunesien");
            _kennzeichen.Add("TR", "Türkei");
            _kennzeichen.Add("TUR", "Turkmenistan");
            _kennzeichen.Add("TUC", "Turks- und Caicosinseln");
            _kennzeichen.Add("TUV", "Tuvalu");
            _kennzeichen.Add("EAU", "Uganda");
            _kennzeichen.Add("UA", "Ukraine");
            _kennzeichen.Add("H", "Ungarn");
            _kennzeichen.Add("ROU", "Uruguay");
            _kennzeichen.Add("USB", "Usbekistan");
            _kennzeichen.Add("VAN", "Vanuatu");
            _kennzeichen.Add("V", "Vatikanstadt");
            _kennzeichen.Add("YV", "Venezuela");
            _kennzeichen.Add("UAE", "Vereinigte Arabische Emirate");
            _kennzeichen.Add("USA", "Vereinigte Staaten");
            _kennzeichen.Add("VN", "Vietnam");
            _kennzeichen.Add("BY", "Weißrußland (Belarus)");
            _kennzeichen.Add("RCA", "Zentralafrikanische Republik");
            _kennzeichen.Add("CY", "Zypern");
        }

        /// <summary>
        /// The only way to reach the helpers, since every method is an instance member on this
        /// singleton.
        /// </summary>
        public static Hilfsfunktion Instanz
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gibt eine Zeichenkette zurück die nur die Nummern von einem Eingabetext enthält
        /// </summary>
        public string GibNurZahlen(string zahlen)
        {
            // The result is built by string concatenation, one character per digit found.
            // char.IsDigit also accepts Unicode decimal digits beyond 0 to 9. For example,
            // "0171/123-45" gives "017112345", and input with no digits gives "".
            string ret = "";

            foreach (char buchstabe in zahlen)
            {
                if (char.IsDigit(buchstabe))
                    ret += buchstabe.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Prüft eine IK-Nummer auf Korrektheit.
        /// Die Rückgabe ist true oder false
        /// </summary>
        public bool TestIkNummer(string nummer)
        {
            if (nummer != null)
            {
                // An empty number counts as valid, so callers can leave the field blank.
                if (nummer == "")
                    return true;

                // Any other value must have exactly nine characters that int.TryParse accepts; a
                // null input and every other length return false.
                if (nummer.Length == 9)
                {
                    int tmp = 0;
                    return int.TryParse(nummer, out tmp);
                }
            }

            return false;
        }

        /// <summary>
        /// Gibt zu einem in texteingegebenen Land das Kennzeichen zurück 
        /// </summary>
        /// <param name="land">Gewünschtes Land</param>
        public string GibKennzeichen(string land)
        {
            // Normalising to uppercase and trimming lets " d " match the key "D".
            land = land.ToUpper().Trim();

            // An input that already is a known code is returned unchanged, in its normalised
            // uppercase form.
            if (_kennzeichen.ContainsKey(land))
                return land;

            // Otherwise the input is compared with the uppercased country names, so "österreich"
            // finds "Österreich" and returns "A".
            var suchergebnis = _kennzeichen.FirstOrDefault(k => k.Value.ToUpper() == land);
            // FirstOrDefault on a dictionary yields a default key-value pair whose Key is null
            // when nothing matches, so a null key means not found and the method returns "".
            if (suchergebnis.Key != null)
                return suchergebnis.Key;

            return "";
        }

        /// <summary>
        /// Gibt die Darreichung als Code zurück
        /// </summary>
        /// <param name="darreichung"> Code der Darreichung</param>
        /// <returns> Gibt aktuell nur den Code zurück</returns>
        public string GibDarreichung(string darreichung)
        {
            // Null and empty input give the placeholder "---" rather than an empty string.
            if (string.IsNullOrEmpty(darreichung))
                return "---";

            darreichung = darreichung.ToUpper().Trim();

            // After trimming and uppercasing, only three-character codes pass. " tab " becomes
            // "TAB", while "TABL" gives "---".
            if (darreichung.Length != 3)
                return "---";

            return darreichung;
        }

        /// <summary>
        /// Gibt die kompakte Normgröße zurück
        /// </summary>
        public string GibNormgroesse(NormgroesseTyp groesse)
        {
            string ret = "";

            // Each named size maps to a short code. Any enum value without a case here leaves the
            // result as "".
            switch (groesse)
            {
                case NormgroesseTyp.KeineAngabe:
                    ret = "KA";
                    break;
                case NormgroesseTyp.NichtTherapiegerecht:
                    ret = "KTP";
                    break;
                case NormgroesseTyp.N1:
                    ret = "N1";
                    break;
                case NormgroesseTyp.N2:
                    ret = "N2";
                    break;
                case NormgroesseTyp.N3:
                    ret = "N3";
                    break;
                case NormgroesseTyp.NichtBetroffen:
                    ret = "NB";
                    break;
                case NormgroesseTyp.Sonstiges:
                    ret = "Sonstiges";
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Gibt die kompakte Version von der Versichertenart
        /// </summary>
        public string GibVersichertenArt(VersichertenArtTyp art)
        {
            string ret = "";

            switch (art)
            {
                // An unset kind is reported as GKV, the same as statutory insurance.
                case VersichertenArtTyp.NichtGesetzt:
                case VersichertenArtTyp.Gkv:
                    ret = "GKV";
                    break;
                case VersichertenArtTyp.Pkv:
                    ret = "PKV";
                    break;
                case VersichertenArtTyp.Bg:
                    ret = "BG";
                    break;
                case VersichertenArtTyp.Selbstzahler:
                // Both self-payer kinds share the code "SEL".
                case VersichertenArtTyp.GkvSelbstzahler:
                    ret = "SEL";
                    break;
                case VersichertenArtTyp.Sozialamt:
                    ret = "SOZ";
                    break;
                case VersichertenArtTyp.GesetztlichPflegeversicherung:
                    ret = "GPV";
                    break;
                case VersichertenArtTyp.PrivatePflegeversicherung:
                    ret = "PPV";
                    break;
                case VersichertenArtTyp.Beihilfe:
                    ret = "BEI";
                    break;
            }

            return ret;
        }

        public DmpTyp GibDmpTyp(string kennzeichen)
        {
            // The result stays NichtGesetzt for any key outside "01" to "11".
            DmpTyp dmp = DmpTyp.NichtGesetzt;

            // A one-character key gets a leading zero, so "1" and "01" both map to DM2. Longer
            // keys are compared unchanged, so "011" does not match.
            if (kennzeichen.Length == 1)
                kennzeichen = "0" + kennzeichen;

            switch (kennzeichen)
            {
                case "01":
                    dmp = DmpTyp.DM2;
                    break;
                case "02":
                    dmp = DmpTyp.BRK;
                    break;
                case "03":
                    dmp = DmpTyp.KHK;
                    break;
                case "04":
                    dmp = DmpTyp.DM1;
                    break;
                case "05":
                    dmp = DmpTyp.Asthma;
                    break;
                case "06":
                    dmp = DmpTyp.COPD;
                    break;
                case "07":
                    dmp = DmpTyp.HI;
                    break;
                case "08":
                    dmp = DmpTyp.Depression;
                    break;
                case "09":
                    dmp = DmpTyp.Ruckenschmerz;
                    break;
                case "10":
                    dmp = DmpTyp.Rheuma;
                    break;
                case "11":
                    dmp = DmpTyp.Osteoporose;
                    break;
            }

            return dmp;
        }

        public PersonengruppeTyp GibPersonengruppeTyp(string gruppe)
        {
            // Only "04" and "06" to "09" have a group; every other key stays NichtGesetzt.
            PersonengruppeTyp person = PersonengruppeTyp.NichtGesetzt;

            // A single digit is zero-padded as in GibDmpTyp, so "4" gives SOZ.
            if (gruppe.Length == 1)
                gruppe = "0" + gruppe;

            switch (gruppe)
            {
                case "04":
                    person = PersonengruppeTyp.SOZ;
                    break;
                case "06":
                    person = PersonengruppeTyp.BVG;
                    break;
                case "07":
                    person = PersonengruppeTyp.SVA1;
                    break;
                case "08":
                    person = PersonengruppeTyp.SVA2;
                    break;
                case "09":
                    person = PersonengruppeTyp.ASY;
                    break;
            }

            return person;
        }

        public VersichertenStatusTyp GibVersichertenstatusTyp(string gruppe)
        {
            VersichertenStatusTyp status = VersichertenStatusTyp.NichtGesetzt;

            // Each status accepts either a letter or a digit: M or 1, F or 3, R or 5. No padding
            // is done here, so "01" stays NichtGesetzt.
            switch (gruppe)
            {
                case "M":
                case "1":
                    status = VersichertenStatusTyp.Mitglied;
                    break;
                case "F":
                case "3":
                    status = VersichertenStatusTyp.Familie;
                    break;
                case "R":
                case "5":
                    status = VersichertenStatusTyp.Rentner;
                    break;
            }

            return status;
        }

        /// <summary>
        /// Wandelt einen SecureString in einen normalen String um
        /// </summary>
        public string SecureNachString(SecureString secstrPassword)
        {
            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                // Copies the secure content into an unmanaged Unicode buffer, from which a managed
                // string is then read.
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secstrPassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs even if reading the string throws, so the unmanaged buffer is zeroed and
                // freed on every path that allocated it. The returned string is an ordinary
                // managed copy.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// Erstellt aus einer Vorlage eine 16Zeichen lange Guid
        /// </summary>
        public string ErstellenGuid(string vorlage, bool istKk = false)
        {
            // The "KK" prefix makes the template, and so the result, differ from the same template
            // without the flag.
            if (istKk)
                vorlage = "KK" + vorlage;

            int wofuer = 0;

            // Short templates are filled with consecutive capital letters from A upward until they
            // reach 16 characters. "123" becomes "123ABCDEFGHIJKLM". With the KK flag, "KK123"
            // gets A to K.
            while (vorlage.Length < 16)
                vorlage += (char)(65 + wofuer++);

            // The loop above already makes the text at least 16 characters long, so this padding
            // does not change it.
            var convertString = vorlage.PadRight(16, '0');

            // Only the first 16 UTF-8 bytes are used, so characters past that point do not affect
            // the result. Each character yields at least one byte, so the copy always has 16 bytes
            // available.
            var bytes = Encoding.UTF8.GetBytes(convertString);
            var uuidOrdered = new byte[16];
            Array.Copy(bytes, uuidOrdered, 16);

            int n = 16;
            // A fixed seed makes the shuffle below pick the same swaps on every call, so the same
            // template yields the same Guid.
            Random rnd = new Random(11);

            // This is a Fisher-Yates shuffle: n counts down from 16, and each step swaps position
            // n-1 with a random index below n, reordering all 16 bytes.
            while (n > 1)
            {
                int k = rnd.Next(n--);

                var temp = uuidOrdered[n];
                uuidOrdered[n] = uuidOrdered[k];
                uuidOrdered[k] = temp;
            }

            // The Guid is built straight from the shuffled bytes, and ToString returns it in the
            // usual hyphenated 36-character form.
            var ret = new Guid(uuidOrdered);

            return ret.ToString();
        }
    }
}
