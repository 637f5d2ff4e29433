using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ServiceProvider.Common.Utils;
using ServiceProvider.Management.BusinessObjects;

namespace ServiceProvider.Management.Connectivity
{
    public static class ConfigurationReader
    {
        /// <summary>
        /// Liefert die Informationen zur Verbindung der ServiceProviders aus der Konfigurationsdatei
        /// </summary>
        /// <param name="pvsDataPath"></param>
        /// <returns></returns>
        [Obsolete("TryRead verwenden")]
        public static ConnectionInformation Read(string pvsDataPath)
        {
            // The file is looked up by this fixed name directly inside the given folder, so a null
            // path throws from Path.Combine rather than returning empty settings.
            var configurationFilePath = Path.Combine(pvsDataPath, "serviceprovider.ini");

            var hostName = INIFileAccess.GetPrivateProfileString("Install", "HostName", string.Empty, configurationFilePath);
            var instanceName = INIFileAccess.GetPrivateProfileString("Install", "UniqueIdentifier", string.Empty, configurationFilePath);
            // Every value is read as found; a missing file or key yields empty names and whatever
            // the INI helper returns for the port, and no check is made here.
            var tcpPort = INIFileAccess.GetPrivateProfileInt("Install", "TCPPort", configurationFilePath);

            var connectionInformation = new ConnectionInformation
            {
                HostName = hostName,
                InstanzName = instanceName,
                TCPPort = tcpPort
            };

            return connectionInformation;
        }

        /// <summary>
        /// Tries to read the connection information from the service provider configuration file
        /// </summary>
        /// <param name="pvsDataPath">The path of the service provider specific data</param>
        /// <param name="connectionInformation">The connection information</param>
        /// <returns>True if the connection information could be read</returns>
        public static bool TryRead(string pvsDataPath, [NotNullWhen(true)] out ConnectionInformation? connectionInformation)
        {
            // Unlike Read, a null path is rejected up front; a readable but incomplete file
            // instead makes the method return false.
            if (pvsDataPath == null)
            {
                throw new ArgumentNullException(nameof(pvsDataPath));
            }

            var configurationFilePath = Path.Combine(pvsDataPath, "serviceprovider.ini");

            var hostName = INIFileAccess.GetPrivateProfileString("Install", "HostName", string.Empty, configurationFilePath);
            var instanceName = INIFileAccess.GetPrivateProfileString("Install", "UniqueIdentifier", string.Empty, configurationFilePath);
            var tcpPort = INIFileAccess.GetPrivateProfileInt("Install", "TCPPort", configurationFilePath);

            // Validation of host, port and instance name is left entirely to
            // TryGetConnectionInformation, which decides when the result is true.
            return ConnectionInformation.TryGetConnectionInformation(hostName, tcpPort, instanceName, out connectionInformation);
        }
    }
}
