/*
 * Wraps a KimAccount as a display row and turns its card flag, client module and creation status
 * into text; the card type is fixed when the row is built, and the other properties read the
 * account each time they are accessed.
 */
using Prilaria.AccountManager.Bo;

namespace Prilaria.AccountManager.Gui
{
    internal class KontoItem
    {
        public KontoItem(KimAccount account)
        {
            Konto = account;
            // The card type is set once here, so it keeps the value IstHbaAccount had at
            // construction.
            KartenTyp = account.IstHbaAccount ? "HBA" : "SMC-B";
        }

        public KimAccount Konto { get; private set; }
        public string Adresse { get => Konto.Email; }
        public string KartenTyp { get; private set; }
        public string Iccsn { get => Konto.Iccsn; }
        public string Clientmodul
        {
            get
            {
                // An id of zero counts as no client module and gives an empty string; name "Modul"
                // with id 7 gives "Modul (7)".
                if (Konto.ClientmodulId != 0)
                    return Konto.ClientmodulName + " (" + Konto.ClientmodulId.ToString() + ")";
                return "";
            }
        }
        public string Status
        {
            get
            {
                string ret = "";
                // Any status value without a case here falls through and returns the empty string.
                switch (Konto.Status)
                {
                    case ErstellungStatusTyp.Unbekannt:
                        ret = "unbekannt";
                        break;
                    case ErstellungStatusTyp.Angelegt:
                        ret = "angelegt";
                        break;
                    case ErstellungStatusTyp.Deregistriert:
                        ret = "deregistriert";
                        break;
                    case ErstellungStatusTyp.Gekuendigt:
                        ret = "gekündigt";
                        break;
                    case ErstellungStatusTyp.Gesperrt:
                        ret = "gesperrt";
                        break;
                    case ErstellungStatusTyp.Registriert:
                        ret = "registriert";
                        break;
                }
                return ret;
            }
        }
    }
}
