/*
 * Collects the outcome of a conversion run in two parts, one for the client module table and one
 * for the account table. Each part has an error flag, an exception text and data lines.
 * ErstellenRueckgabeMeldung turns the flags into a single German result message, and ToString
 * writes out every field as multi-line text.
 */
using System;

namespace Prilaria.AccountManager.Bo
{
    public class KonvertierungErgebnis
    {
        public KonvertierungErgebnis()
        {
            IstClientmodulFehler = false;
            AusnahmeClientmodul = "";
            KeineKimDaten = "";
            ClientmodulDaten = new string[] { };
            IstAccountFehler = false;
            AusnahmeAccount = "";
            AccountDaten = new string[] { };
        }

        #region Öffentliche Propperties
        public bool IstClientmodulFehler { get; set; }
        public string AusnahmeClientmodul { get; set; }
        public string KeineKimDaten { get; set; }
        public string[] ClientmodulDaten { get; set; }

        public bool IstAccountFehler { get; set; }
        public string AusnahmeAccount { get; set; }
        public string[] AccountDaten { get; set; }

        #endregion

        #region ErstellenRueckgabeMeldung
        /// <summary>
        /// erstellt die Erstellung der Rückgabemeldung für diese Lib.
        /// @param
        /// @returns      : die erstellte Rückgabemeldung
        /// </summary>
        public string ErstellenRueckgabeMeldung()
        {
            string result = "";
            // The result is "OK" only when both flags are false. A client module error takes
            // precedence, so when both flags are set only the ti_cm message is returned.
            if (!this.IstAccountFehler && !this.IstClientmodulFehler)
            {
                result = "OK";
            }
            else if (this.IstClientmodulFehler)
            {
                result = "Die neue Tabelle ti_cm konnte nicht erstellt werden";
                // An exception text takes precedence over KeineKimDaten. With no exception text
                // and KeineKimDaten set to any non-empty value, the message ends with " keine
                // KIM-Daten gefunden wurden.".
                if (this.AusnahmeClientmodul != "")
                {
                    // The exception text follows on its own line after the fixed sentence.
                    result = result + " weil folgende Ausnahme aufgetreten ist:" + Environment.NewLine + AusnahmeClientmodul;
                }
                else if (this.KeineKimDaten != "")
                {
                    result = result +" keine KIM-Daten gefunden wurden.";

                }
                else
                {
                    result = result + ".";
                }
            }
            else if (this.IstAccountFehler)
            {
                // This branch runs only when the client module flag is false.
                result = "Die Tabelle kom_acc konnte nicht erweitert werden";
                if (this.AusnahmeAccount != "")
                {
                    result = result + " weil folgende Ausnahme aufgetreten ist:" + Environment.NewLine + AusnahmeAccount;
                }
                else
                {
                    result = result + ".";
                }
            }

            return result;
        }
        #endregion

        public override string ToString()
        {
            string ergString;
            // Each field goes on its own line. Entries of the two arrays are indented by three
            // spaces under their heading, and an empty array leaves only the heading.
            ergString = "IstClientmodulFehler: " + IstClientmodulFehler.ToString() + Environment.NewLine;
            ergString = ergString + "AusnahmeClientmodul : " + AusnahmeClientmodul + Environment.NewLine;
            ergString = ergString + "KeineKimDaten       : " + KeineKimDaten + Environment.NewLine;
            ergString = ergString + "CLIENTMODULDATEN" + Environment.NewLine;
            foreach (string erg in ClientmodulDaten)
            {    
                ergString = ergString + "   " + erg + Environment.NewLine;
            }
            ergString = ergString + "IstAccountFehler    : " + IstAccountFehler.ToString() + Environment.NewLine;
            ergString = ergString + "AusnahmeAccount     : " + AusnahmeAccount + Environment.NewLine; 
            ergString = ergString + "ACCOUNTDATEN" + Environment.NewLine;
            foreach (string erg in AccountDaten)
            {
                ergString = ergString + "   " + erg + Environment.NewLine;
            }
            return ergString;
        }

    }
}
