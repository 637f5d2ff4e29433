using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Prilaria.TiAdapter
{
    /// <summary>
    /// Result of a verification. A new instance reports "not performed" and Unbekannt.
    /// </summary>
    public class VerifizierungErgebnis
    {
        public VerifizierungErgebnis()
        {
            VerifizierungWurdeDurchgefuehrt = false;
            Ergebnis = ZertifikatErgebnisTyp.Unbekannt;
            // The setter is private and the list is created here, so callers add to it instead of
            // replacing it, and it is never null.
            Pruefzertifikate = new List<X509Certificate2>();
        }

        /// <summary>
        /// Flag, ob die Verifizierung überhaupt durchgeführt wurde.
        /// </summary>
        public bool VerifizierungWurdeDurchgefuehrt { get; set; }

        /// <summary>
        /// Ergebnis der Verifizierung
        /// </summary>
        public ZertifikatErgebnisTyp Ergebnis { get; set; }

        /// <summary>
        /// Liste von Zertifikaten mit denen der Vorgang geprüft werden soll.
        /// </summary>
        public List<X509Certificate2> Pruefzertifikate { get; private set; }

        /// <summary>
        /// Text der Objekteigenschaften
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The count is printed first, followed by one line per certificate subject.
            string text = "WurdeDurchgefuehrt = " + VerifizierungWurdeDurchgefuehrt + System.Environment.NewLine +
                          "Ergebnis = " + Ergebnis + System.Environment.NewLine +
                          "Pruefzertifikate = " + Pruefzertifikate.Count;
            if (Pruefzertifikate.Count > 0)
            {
                foreach (X509Certificate2 zert in Pruefzertifikate)
                {
                    text += System.Environment.NewLine + "[Zertifikat] " + zert.Subject;
                }
            }
            return text;
        }
    }
}
