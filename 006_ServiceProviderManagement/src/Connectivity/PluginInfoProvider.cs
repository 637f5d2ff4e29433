/*
 * Looks up one plugin's information from the service provider over HTTP. The constructor reads
 * host, port and instance from the ini file under the data path and sets up the connection; both
 * lookup methods then pass through to the adapter. The adapter's HttpClient is static, so its base
 * address comes from the first successful initialization in the process.
 */
using ServiceProvider.Management.BusinessObjects;
using System;
using System.Threading.Tasks;

namespace ServiceProvider.Management.Connectivity
{
    public class PluginInfoProvider
    {
        #region Felder

        private readonly ConnectionAdapter _connection;
        private readonly string _pvsDataPath;
        #endregion

        #region Konstruktor
        public PluginInfoProvider(string pvsDataPath)
        {
            _pvsDataPath = pvsDataPath ?? throw new ArgumentNullException(nameof(pvsDataPath));
            _connection = new ConnectionAdapter();

            // If reading fails, no base address is set here, so requests work only if another
            // instance already set one.
            if (ConfigurationReader.TryRead(pvsDataPath, out var connectionInformation))
            {
                _connection.InitHttpConnection(connectionInformation);
            }
        }
        #endregion

        #region Methoden

        /// <summary>
        /// Liefert die Plugin-Infos
        /// </summary>
        /// <param name="pluginName">Den Plugin-Name</param>
        /// <returns>Die Plugin-Infos</returns>
        [Obsolete("Async Funktion verwenden.")]
        public PluginInformation GetPluginInfo(string pluginName)
        {
            // Blocks the caller until the thread-pool task finishes.
            return _connection.GetPluginConfiguration(pluginName);
        }

        public Task<PluginInformation> GetPluginInfoAsync(string pluginName)
        {
            return _connection.GetPluginConfigurationAsync(pluginName);
        }
        #endregion
    }
}
