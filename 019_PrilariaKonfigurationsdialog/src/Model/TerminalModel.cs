/*
 * Describes one card terminal: its cards as KarteModel objects, the names of the workplaces linked
 * to it, id, name and two state flags. The constructor creates both lists empty, so callers can
 * add to them without a null check, and sets both flags to false.
 */
using System.Collections.Generic;

namespace Prilaria.Konfigurationsdialog.Model
{
    internal class TerminalModel
    {
        public TerminalModel()
        {
            AlleKartenDesTerminals = new List<KarteModel>();
            VerbundeneArbeitsplaetze = new List<string>();
            TerminalID = string.Empty;
            TerminalName = string.Empty;
            IstVerbunden = false;
            IstPhysisch = false;
        }

        public List<KarteModel> AlleKartenDesTerminals { get; set; }
        public List<string> VerbundeneArbeitsplaetze { get; set; }
        public string TerminalID { get; set; }
        public string TerminalName { get; set; }
        public bool IstVerbunden { get; set; }
        public bool IstPhysisch { get; set; }
    }
}
