/*
 * Plain context holder. GetSuffix returns Mandant unless it is "A", so "A" maps to an empty suffix
 * and a null Mandant returns null.
 */
using DokumentZugriff.Model;

namespace DokumentZugriff.Model
{
    public class Kontext : IKontext
    {
        public string ElPfad { get; set; }
        public string Station { get; set; }
        public string Mandant { get; set; }
        public bool IstNebenstelle { get; set; }
        public string ElNr { get; set; }

        public string GetSuffix()
        {
            var retval = "";
            if (this.Mandant != "A")
            {
                retval = this.Mandant;
            }
            return retval;
        }
    }
}
