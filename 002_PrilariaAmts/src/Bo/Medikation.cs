/*
 * Holds one medication entry: prescription date, PZN, four dosage strings for morning, midday,
 * evening and night, a dosage unit, an intake hint and a reason. It is filled either empty or by
 * copying a DauerMedikation. PznToInt and DosisToNumber turn the stored text into numbers, with 0
 * as the result for empty or unreadable input.
 */
using Prilaria.ModulDm;

namespace Prilaria.Amts.Bo
{
    /// <summary>
    /// Eine Medikationsinstanz aus DM-Datenbank gefüllt, aus TI ausgelesen oder auf TI bereitgestellt
    /// </summary>
    class Medikation
    {
        //--------------------------------------------------------------------------------
        public Medikation()
        {
            // DateTime.MinValue stands for "no prescription date"; all text fields start as empty
            // strings rather than null.
            Verordnungsdatum = System.DateTime.MinValue;
            Pzn = "";
            DosierungMorgens = "";
            DosierungMittags = "";
            DosierungAbends = "";
            DosierungNachts = "";
            DosierungEinheit = "";
            Hinweis = "";
            Grund = "";
        }

        /// <summary>
        /// Verordnungsdatum is not set here, so it keeps default(DateTime), which is the same
        /// MinValue the parameterless constructor uses. The unit and reason come from the source's
        /// DosiereinheitText and Verordungsgrund.
        /// </summary>
        public Medikation(DauerMedikation dm)
        {
            Pzn = dm.Pzn;
            DosierungMorgens = dm.DosierungMorgens;
            DosierungMittags = dm.DosierungMittags;
            DosierungAbends = dm.DosierungAbends;
            DosierungNachts = dm.DosierungNachts;
            DosierungEinheit = dm.DosiereinheitText;
            Hinweis = dm.Hinweis;
            Grund = dm.Verordungsgrund;
        }
        //--------------------------------------------------------------------------------


        /// <summary>
        /// Das Datum der Verordnung
        /// </summary>
        public System.DateTime Verordnungsdatum { get; set; }

        /// <summary>
        /// Die PZN
        /// </summary>
        public string Pzn { get; set; }

        /// <summary>
        /// Die Dosierung morgens
        /// </summary>
        public string DosierungMorgens { get; set; }

        /// <summary>
        /// Die Dosierung mittags
        /// </summary>
        public string DosierungMittags { get; set; }

        /// <summary>
        /// Die Dosierung abends
        /// </summary>
        public string DosierungAbends { get; set; }

        /// <summary>
        /// Die Dosierung nachts
        /// </summary>
        public string DosierungNachts { get; set; }

        /// <summary>
        /// Die Dosiereinheit 
        /// </summary>
        public string DosierungEinheit { get; set; }

        /// <summary>
        /// Der Hinweis zur Einnahme
        /// </summary>
        public string Hinweis { get; set; }

        /// <summary>
        /// Der Grund zur Verordnung
        /// </summary>
        public string Grund { get; set; }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Gibt den int32 des PZNs zurück
        /// </summary>
        /// <returns></returns>
        public int PznToInt()
        {
            // Null, empty and non-numeric text all give 0, because TryParse writes 0 on failure;
            // "01234567" gives 1234567, losing the leading zero.
            if (string.IsNullOrEmpty(Pzn)) return 0;
            int pzn;
            int.TryParse(Pzn, out pzn);
            return pzn;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Wandelt die Dosisangabe in eine ganzzahlige oder eine Fließkommazahl um
        /// </summary>
        /// <param name="dosis">Die Dosisangabe</param>
        /// <returns>Die Zahl, ansonsten 0</returns>
        public double DosisToNumber(string dosis)
        {
            // dosis must not be null, since Trim runs before the empty check.
            dosis = dosis.Trim();

            if (string.IsNullOrEmpty(dosis)) return 0;

            double fzahl = 0;

            // Drittelangaben: 1D (ein Drittel) bis 6D (sechs Drittel)
            if (dosis.IndexOf("D") >= 0)
            {
                // Only the exact strings "1D" to "6D" are counted in thirds, e.g. "4D" is 4/3; any
                // other text containing "D", such as "7D", returns 0 at once.
                switch (dosis)
                {
                    case "1D":
                        fzahl = 1.0/3.0;
                        break;
                    case "2D":
                        fzahl = 2.0/3.0;
                        break;
                    case "3D":
                        fzahl = 1.0;
                        break;
                    case "4D":
                        fzahl = 4.0 / 3.0;
                        break;
                    case "5D":
                        fzahl = 5.0 / 3.0;
                        break;
                    case "6D":
                        fzahl = 2.0;
                        break;
                    default:
                        fzahl = 0.0;
                        break;
                }
                return fzahl;
            }
            
            // The leading space splits a mixed value into whole part and fraction, so "1½" becomes
            // "1 1/2".
            dosis = dosis.Replace("¼", " 1/4");
            dosis = dosis.Replace("½", " 1/2");
            dosis = dosis.Replace("¾", " 3/4");
            
            string dosisVor = dosis.Trim();
            string dosisBruch = "";

            // A slash in the first position is not handled as a fraction; "/2" then fails to parse
            // and gives 0.
            if (dosis.IndexOf("/") > 0)
            {
                string dosisNeu = dosis;
                // One field is a bare fraction, so "1/2" gets whole part 0; with more fields only
                // the first two are used, so "1 1/2" splits into "1" and "1/2".
                string[] felder = dosisNeu.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);
                if (felder.Length == 1)
                {
                    dosisVor = "0";
                    dosisBruch = felder[0];
                }
                else
                {
                    dosisVor = felder[0];
                    dosisBruch = felder[1];
                }
            }
            double fval;
            // Parsing uses the current culture; if it fails the whole part stays 0.
            if (double.TryParse(dosisVor, out fval))
            {
                fzahl = fval; 
            }

            if (dosisBruch != "")
            {
                // "1 1/2" gives 1 + 1/2 = 1.5. A missing denominator or unparsable number is
                // swallowed by the catch, leaving just the whole part.
                string[] vals = dosisBruch.Split(new[] {'/'}, System.StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    double zaeh = double.Parse(vals[0]);
                    double nenn = double.Parse(vals[1]);
                    fzahl = fzahl + (zaeh/nenn);
                }
                catch
                {
                }
            }

            return fzahl;
        }
    }
}
