/*
 * Holds the IDP endpoint URLs, a token key and a query time. The strings start empty and
 * AbfrageZeit starts null; DatenManager reads and writes them per environment.
 */
using System;

namespace Prilaria.ERezept.Daten
{
    class IdpUrl
    {
        public IdpUrl()
        {
            AutorisierungUrl = "";
            TokenUrl = "";
            TokenSchluessel = "";
            ChallengeZertifikatUrl = "";
            AbfrageZeit = null;
        }

        public string AutorisierungUrl { get; set; }

        public string TokenUrl { get; set; }

        public string TokenSchluessel { get; set; }

        public string ChallengeZertifikatUrl { get; set; }

        public DateTime? AbfrageZeit { get; set; }
    }
}
