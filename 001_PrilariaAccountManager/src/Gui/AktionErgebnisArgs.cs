/*
 * Carries the outcome of an account action to a callback: the success flag, the message text,
 * whether an exception occurred, whether the action was cancelled and whether the account was
 * changed.
 */
using System;

namespace Prilaria.AccountManager.Gui
{
    internal class AktionErgebnisArgs : EventArgs
    {
        public AktionErgebnisArgs()
        {
            IstOk = false;
            WarAusnahme = false;
            Meldung = "";
            IstAbbruch = false;
            IstKontoaenderung = false;
        }

        /// <summary>
        /// IstAbbruch and IstKontoaenderung are not set here, so they keep the bool default false.
        /// </summary>
        public AktionErgebnisArgs(string meldung, bool istOk, bool warAusnahme = false)
        {
            IstOk = istOk;
            WarAusnahme = warAusnahme;
            Meldung = meldung;
        }

        public bool IstOk { get; set; }

        public bool IstAbbruch { get; set; }

        public bool WarAusnahme { get; set; }

        public string Meldung { get; set; }

        public bool IstKontoaenderung { get; set; }
    }
}
