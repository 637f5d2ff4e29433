/*
 * Describes one card seen in a terminal: handle, ICCSN, holder, slot, card type, KVNR, terminal
 * id, PIN state and insertion time. The constructor sets strings to empty, slot to 0, the type to
 * KarteTyp.Egk and the insertion time to null.
 */
using Prilaria.TiAdapter;
using System;

namespace Prilaria.Konfigurationsdialog.Model
{
    public class KarteModel
    {
        public KarteModel()
        {
            Handle = string.Empty;
            Iccsn = string.Empty;
            Halter = string.Empty;
            Slot = 0;
            Typ = KarteTyp.Egk;
            Kvnr = string.Empty;
            TerminalId = string.Empty;
            PinStatus = new PinStatus();
            Einsteckzeit = null;
        }

        public string Handle { get; set; }
        public string Iccsn { get; set; }
        public string Halter { get; set; }
        public int Slot { get; set; }
        public KarteTyp Typ { get; set; }
        public string Kvnr { get; set; }
        public string TerminalId { get; set; }
        public PinStatus PinStatus { get; set; }
        /// <summary>
        /// Falls back to 0 when PinStatus has been set to null, so readers of PinVersuche never
        /// have to check PinStatus first.
        /// </summary>
        public int PinVersuche => PinStatus?.VerbleibendeVersuche ?? 0;
        public DateTime? Einsteckzeit { get; set; }
    }
}
