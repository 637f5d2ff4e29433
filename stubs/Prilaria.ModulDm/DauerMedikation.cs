// Stand-in for the host's permanent-medication module (Prilaria.ModulDm): one entry of a patient's
// permanent medication, with the fields the AMTS module reads.
namespace Prilaria.ModulDm
{
    public class DauerMedikation
    {
        public string Pzn { get; set; } = "";
        public string Handelsname { get; set; } = "";
        public string DosierungMorgens { get; set; } = "";
        public string DosierungMittags { get; set; } = "";
        public string DosierungAbends { get; set; } = "";
        public string DosierungNachts { get; set; } = "";
        public string DosiereinheitText { get; set; } = "";
        public string Hinweis { get; set; } = "";
        public string Verordungsgrund { get; set; } = "";
    }
}
