/*
 * Mutable data holder for one Mandant entry in the dialog. The constructor sets every string to
 * empty rather than null and sets KonID to 0.
 */
using Prilaria.TiAdapter;

namespace Prilaria.Konfigurationsdialog.Model
{
    internal class MandantenModel
    {
        public MandantenModel()
        {
            Id = string.Empty;
            Smcbiccsn = string.Empty;
            Mandant_EL = string.Empty;
            KonID = 0;
            Arbeitsplatz = string.Empty;
        }

        public string Id { get; set; }
        public string Smcbiccsn { get; set; }
        public string Mandant_EL { get; set; }
        /// <summary>
        /// Starts at 0, the same default KonnektorModel uses for KonnektorID.
        /// </summary>
        public int KonID { get; set; }
        public string Arbeitsplatz { get; set; }
    }
}
