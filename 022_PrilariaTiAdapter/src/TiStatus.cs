using System;

namespace Prilaria.TiAdapter
{
    /// <summary>
    /// Status der Partner-/Arbeitsplatz-Einrichtung im Konnektor
    /// </summary>
    public class TiStatus
    {
        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public TiStatus()
        {
            // A new instance reports neither client nor workplace as present until the flags are
            // set.
            MandantInTi = false;
            PlatzInTi = false;
        }

        /// <summary>
        /// Flag, ob der Mandant im Konnektor vorhanden ist.
        /// </summary>
        public bool MandantInTi { get; set; }

        /// <summary>
        /// Flag, ob der Platz im Konnektor vorhanden ist.
        /// </summary>
        public bool PlatzInTi { get; set; }

        /// <summary>
        /// Ausgabe der Werte als Text.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Example output: "MandantInTi = True", then on a new line "PlatzInTi = False".
            return "MandantInTi = " + MandantInTi + Environment.NewLine +
                   "PlatzInTi = " + PlatzInTi;
        }
    }
}
