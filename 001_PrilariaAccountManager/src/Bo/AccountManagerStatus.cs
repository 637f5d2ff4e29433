/*
 * Holds the account manager's state flags; a new instance starts with the TI and route flags
 * false, an empty local IP address, and the connector marked as reachable until a caller changes
 * it.
 */
using System.Net.NetworkInformation;
using Prilaria.AccountManager.Helper;


namespace Prilaria.AccountManager.Bo
{
    class AccountManagerStatus
    {
        public AccountManagerStatus()
        {
            MandantInTi = false;
            PlatzInTi = false;
            SindRoutenGesetzt = false;
            LokaleIpAdresse = "";
            IstKonnektorErreichbar = true;
        }

        #region Public-Properties
        public bool MandantInTi { get; set; }

        public bool PlatzInTi { get; set; }

        public bool SindRoutenGesetzt { get; set; }

        public string LokaleIpAdresse { get; set; }

        public bool IstKonnektorErreichbar { get; set; }
        #endregion
    }
}
