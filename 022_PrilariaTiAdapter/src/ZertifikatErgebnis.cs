using System.Collections.Generic;

namespace Prilaria.TiAdapter
{
    /// <summary>
    /// Ergebnis der Zertifikatsprüfung
    /// </summary>
    public class ZertifikatErgebnis
    {
        public ZertifikatErgebnis()
        {
            Ergebnis = ZertifikatErgebnisTyp.Unbekannt;
            Fehler = "";
            // RollenOid has a public setter. ToString requires it to be non-null, because
            // string.Join throws on a null list.
            RollenOid = new List<string>();
        }

        /// <summary>
        /// Ergebnis der Pürfung
        /// </summary>
        public ZertifikatErgebnisTyp Ergebnis { get; set; }

        /// <summary>
        /// ggf. Fehlermeldung als Text
        /// </summary>
        public string Fehler { get; set; }

        /// <summary>
        /// Liste der geprüften Rollen-OID.
        /// </summary>
        public List<string> RollenOid { get; set; }

        /// <summary>
        /// Ausgabe der Werte als Text.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A blank line follows Ergebnis. An empty list prints "Rollen-OID = " with nothing
            // after it.
            return "Ergebnis = " + Ergebnis + System.Environment.NewLine + System.Environment.NewLine +
                   "Rollen-OID = " + string.Join(", ", RollenOid) + System.Environment.NewLine +
                   "Fehler = " + Fehler;
        }
    }
}
