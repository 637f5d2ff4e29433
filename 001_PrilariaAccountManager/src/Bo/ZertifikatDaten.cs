/*
 * Holds a certificate's common name and Telematik ID, both starting as empty strings.
 */
using Prilaria.AccountManager.Helper;

namespace Prilaria.AccountManager.Bo
{
    class ZertifikatDaten
    {
        public ZertifikatDaten()
        {
            CommonName = "";
            TelematikId = "";
        }



        #region Public-Properties
        public string CommonName { get; set; }
        public string TelematikId { get; set; }
        #endregion
    }
}
