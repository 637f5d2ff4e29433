/*
 * Holds one event subscription as plain settable data. The constructor sets every string to empty
 * and leaves the expiry time Ablaufzeit null until it is known.
 */
using System;

namespace Prilaria.Konfigurationsdialog.Model
{
    internal class AbonniertesEreignisModel
    {
        public AbonniertesEreignisModel()
        {
            Topic = string.Empty;
            Filter = string.Empty;
            EmpfaengerUrl = string.Empty;
            AboId = string.Empty;
            Ablaufzeit = null;
        }

        public string Topic { get; set; }
        public string Filter { get; set; }
        public string EmpfaengerUrl { get; set; }
        public string AboId { get; set; }
        public DateTime? Ablaufzeit { get; set; }
    }
}
