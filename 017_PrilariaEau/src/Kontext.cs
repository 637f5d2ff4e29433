/*
 * Carries per-session settings such as base paths, Mandant, station, login, connection data and
 * certificate, plus the test-mode flag. The path helpers in KomExtensions read it.
 */
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;
using System.Security.Cryptography.X509Certificates;

namespace Prilaria.Eau
{
    public class Kontext: IKontext
    {
        public string ElPfad { get; set; }
        public string Mandant { get; set; }
        public string Station { get; set; }
        public string Login { get; set; }
        public string ElLocalDir { get; set; }

        public bool IstNebenstelle { get; set; }
        //wird aus dem mandanten ermittelt
        public string GetSuffix()
        {
            // Mandant "A" maps to an empty suffix and any other Mandant to itself, so "B" gives
            // "B".
            return Mandant == "A" ? "" : Mandant;
        }
        
        public Konnektordaten KonnektorDaten { get; set; }

        public X509Certificate2 KonnektorCert { get; set; }
        public bool IstTestModus { get; set; }
        public string Lanr { get; set; }

        public string ElLokalPfad { get; set; }

        public Kontext()
        {

        }
    }
}
