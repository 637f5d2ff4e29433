/*
 * Holds one card's type, card number, handle and holder, and derives a display text that stays
 * empty until Iccsn is set and otherwise puts a card label before the holder.
 */
namespace Prilaria.AccountManager.Bo
{
    class AccountKarte
    {
        public AccountKarte()
        {
            Typ = KarteTyp.Unbekannt;
            Iccsn = "";
            Handle = "";
            Inhaber = "";
        }

        #region Public-Properties
        public KarteTyp Typ { get; set; }
        public string Iccsn { get; set; }
        public string Handle { get; set; }
        public string Inhaber { get; set; }
        public string Anzeige
        {
            get
            {
                if (this.Iccsn == "")
                {
                    return "";
                }
                // Any type other than HBA, including Unbekannt, is shown with the SMC-B label.
                if (Typ != KarteTyp.HBA)
                {
                    return "SMC-B  " + Inhaber;
                }
                return "eHBA   " + Inhaber;
            }
        }

        #endregion

    }
}
