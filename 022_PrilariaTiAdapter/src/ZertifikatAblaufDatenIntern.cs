using System.Collections.Generic;

namespace Prilaria.TiAdapter
{
    /// <summary>
    /// Ablaufdatum eines Kartenzertifikats + den Daten der Karte
    /// </summary>
    internal class ZertifikatAblaufDatenIntern
    {
        public ZertifikatAblaufDatenIntern()
        {
            // Both lists are created here and have private setters, so callers fill them and never
            // see null.
            ZertfikatNichtVorhanden = new List<string>();
            AblaufDaten = new List<ZertifikatAblaufDaten>();
        }

        /// <summary>
        /// Liste, der ICCSN von Karten, bei denen Zertifikate nicht vorhanden sind.
        /// </summary>
        public List<string> ZertfikatNichtVorhanden { get; private set; }

        /// <summary>
        /// gefundene Ablaufdaten
        /// </summary>
        public List<ZertifikatAblaufDaten> AblaufDaten { get; private set; }
    }
}
