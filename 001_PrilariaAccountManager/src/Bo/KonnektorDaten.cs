/*
 * Holds one connector's connection data: its id, address, client system id, server and client
 * certificates with the client certificate password, the TLS flag and an SDS port.
 */
namespace Prilaria.AccountManager.Bo
{
    class KonnektorDaten
    {
        public KonnektorDaten()
        {
            KonnektorId = 0;
            Url = "";
            ClientId = "";
            KonnektorZertifikat = "";
            ClientZertifikat = "";
            ClientZertifikatPasswort = new Passwort();
            IstTslVerbindung = false;
            SdsPort = 0;
        }

        #region Öffentliche Properties

        public int KonnektorId { get; set; }
        public string Url { get; set; }
        public string ClientId { get; set; }
        public string KonnektorZertifikat { get; set; }
        public string ClientZertifikat { get; set; }
        public Passwort ClientZertifikatPasswort { get; set; }
        /// <summary>
        /// ClientModulDaten.ErstellenCmYaml uses this flag to choose https or http for the SDS
        /// address.
        /// </summary>
        public bool IstTslVerbindung { get; set; }
        public int SdsPort { get; set; }

        #endregion


    }
}
