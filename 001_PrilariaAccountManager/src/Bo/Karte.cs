/*
 * Holds the data of one card; the constructor sets Typ to Unbekannt, every string to empty and
 * ObjektVersion to 0.0.0, so no property starts out null.
 */
namespace Prilaria.AccountManager.Bo
{
    /// <summary>
    /// Informationen zu den zur Verfügung stehenden Karten
    /// </summary>
    internal class Karte
    {
        public Karte()
        {
            Typ = KarteTyp.Unbekannt;
            Iccsn = "";
            Handle = "";
            Inhaber = "";
            Kvnr = "";
            Terminal = "";
            Slot = "";
            // The three-argument Version constructor leaves Revision at -1, so ToString yields
            // "0.0.0".
            ObjektVersion = new System.Version( 0, 0, 0 );
        }
        public KarteTyp Typ { get; set; }
        public string Iccsn { get; set; }
        public string Handle { get; set; }
        public string Inhaber { get; set; }
        public string Kvnr { get; set; }
        public string Terminal { get; set; }
        public string Slot { get; set; }
        public System.Version ObjektVersion { get; set; }
    }
}
