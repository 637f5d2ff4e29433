using System;

namespace Prilaria.TiAdapter
{
    /// <summary>
    /// Ablaufdatum eines Kartenzertifikats + den Daten der Karte
    /// </summary>
    public class ZertifikatAblaufDaten
    {
        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public ZertifikatAblaufDaten()
        {
            // Defaults: Unbekannt types, empty strings, and false, so no property is null.
            CryptTyp = ZertifikatCryptTyp.Unbekannt;
            Iccsn = "";
            Seriennummer = "";
            Bezeichnung = "";
            // DateTime.MinValue means that no expiry date is known.
            Ablaufdatum = DateTime.MinValue;
            IstSmcK = false;
            Kartentyp = KarteTyp.Unbekannt;
        }

        /// <summary>
        /// Typ des Zertifikats, C.AUT, C.ENC oder C.SIG
        /// </summary>
        public ZertifikatCryptTyp CryptTyp { get; set; }

        /// <summary>
        /// Kartennummer der Karte
        /// </summary>
        public string Iccsn { get; set; }

        /// <summary>
        /// Seriennummer vom Zertifikat
        /// </summary>
        public string Seriennummer { get; set; }

        /// <summary>
        /// Bezeichnung der Karte
        /// </summary>
        public string Bezeichnung { get; set; }

        /// <summary>
        /// Datum in UTC, wann das Zertifikat abläuft
        /// </summary>
        public DateTime Ablaufdatum { get; set; }

        /// <summary>
        /// Kennzeichen, ob es eine SMC-K-Karte ist
        /// </summary>
        public bool IstSmcK { get; set; }

        /// <summary>
        /// Typ der Kartenvariante
        /// </summary>
        public KarteTyp Kartentyp { get; set; }

        /// <summary>
        /// Text der Objekteigenschaften
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Bezeichnung is printed under the label "Common Name". The expiry date is formatted
            // with the current culture.
            return "ICCSN = " + Iccsn + Environment.NewLine +
                   "Seriennummer = " + Seriennummer + Environment.NewLine +
                   "Common Name = " + Bezeichnung + Environment.NewLine +
                   "CryptTyp = " + CryptTyp + Environment.NewLine +
                   "Ist SMC-K = " + IstSmcK + Environment.NewLine +
                   "Ablaufdatum = " + Ablaufdatum + Environment.NewLine +
                   "Kartentyp = " + Kartentyp;
        }
    }
}
