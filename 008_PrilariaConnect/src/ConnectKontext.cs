/*
 * Holds the installation path, station, mandant, login, LANR and mandant info of the current
 * session as an IKontext, read by ConnectClient and the KomExtensions path helpers. The logger
 * defaults to Logger.Instance when none is passed in.
 */
using Prilaria.Common;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;

namespace Prilaria.Connect
{
    public class ConnectKontext : IKontext
    {
        #region Fields
        ILogger _logger;
        #endregion

        #region Constructor
        public ConnectKontext(ILogger logger = null)
        {
            _logger = logger ?? Logger.Instance;
        }
        #endregion

        #region Properties
        public string ElPfad { get; set; }
        public string Station { get; set; }
        public string Mandant { get; set; }
        public string Login { get; set; }
        public string Lanr { get; set; }
        public bool IstNebenstelle { get; set; }
        public string ElLokalPfad { get; set; }
        public MandantInfo MandantInfo { get; set; }
        #endregion

    }
}
