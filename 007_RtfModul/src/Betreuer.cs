/*
 * Holds the supporter's name, fax, serial number and dealer flag; the constructor fills them so a
 * fresh instance holds no null values.
 */
namespace RtfModul
{
    class Betreuer
    {
        public Betreuer()
        {
            Name         = "";
            Fax          = "";
            IstHaendler  = false;
            Seriennummer = "";
        }

        public string Name { get; set; }

        public string Fax { get; set; }

        public bool IstHaendler { get; set; }

        public string Seriennummer { get; set; }
    }
}
