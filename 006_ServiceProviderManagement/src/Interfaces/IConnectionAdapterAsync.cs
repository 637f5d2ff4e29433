using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ServiceProvider.Common;
using ServiceProvider.Common.Enums;
using ServiceProvider.Management.BusinessObjects;
using ServiceProvider.Management.Connectivity;

namespace ServiceProvider.Management.Interfaces;

/// <summary>
/// Http-Schnittstelle des Diensteanbieters.
/// </summary>
public interface IConnectionAdapterAsync
{
    /// <summary>
    /// Fragt die Version der SP.
    /// </summary>
    /// <returns>Version der SP if ok, ansonsten new Version()<version>.
    /// </returns>
    Task<Version> GetServiceProviderVersionAsync();

    /// <summary>
    /// Fragt Informationen über die OS ab.
    /// </summary>
    /// <returns>new OsVersionInfo().
    /// </returns>
    Task<OperationSystemInformationDto> GetOSVersionInfoAsync();

    /// <summary>
    /// Fragt die Kundennummer.
    /// </summary>
    /// <returns>Kundennummer.
    /// </returns>
    Task<string> GetKundennummerAsync();

    /// <summary>
    /// Setzt die neue Kundennummer.
    /// </summary>
    /// <param name="kundennummer">Die neue Kundennummer.</param>
    Task PutKundennummerAsync(string kundennummer);

    /// <summary>
    /// Abfrage des Clients was als Verwaltung-Software fungiert.
    /// </summary>
    /// <returns>die client PVS-Type.
    /// </returns>
    Task<PVS> GetPVSTypAsync();

    /// <summary>
    /// Liefert die alle ipv4 Addressen, ohne Loopback-Adresse.
    /// </summary>
    /// <returns>empty if open communication error.</returns>
    Task<IEnumerable<IPAddress>> GetServiceProviderIPAdressenAsync();

    /// <summary>
    /// Plugin-Liste abfragen.
    /// </summary>
    /// <returns>Plugin-Liste.</returns>
    Task<IEnumerable<PluginInformation>> GetPluginListAsync();

    /// <summary>
    /// Async counterpart of PluginNeedsRestart; the result refers to the named plugin on the
    /// connected service.
    /// </summary>
    Task<bool> PluginNeedsRestartAsync(string pluginName);

    /// <summary>
    /// Fragt Status ab ob ServiceProvider bereit ist.
    /// </summary>
    /// <returns>true wenn SP betriebsbereit ist.</returns>
    Task<bool> GetServiceProviderReadyStatusAsync();

    /// <summary>
    /// Restarts the whole service host; later calls may fail until
    /// GetServiceProviderReadyStatusAsync reports true again.
    /// </summary>
    Task ReStartServiceAsync();

    /// <summary>
    /// Partneranwendung neuzustarten.
    /// </summary>
    /// <param name="pluginName">Name der Partneranwendung.</param>
    Task ReStartPluginAsync(string pluginName);

    /// <summary>
    /// Starts only plugins whose activation flag is set; deactivated plugins are left stopped.
    /// </summary>
    Task StartAllPluginsActivatedAsync();

    /// <summary>
    /// Stops running plugins without clearing their activation flags, so
    /// StartAllPluginsActivatedAsync can restart the same set.
    /// </summary>
    Task StopAllPluginsRunningAsync();

    /// <summary>
    /// Plugin aktivieren, wird gestartet.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    Task ActivatePluginAsync(string pluginName);

    /// <summary>
    /// Plugin deaktivieren, wird gestoppt.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    Task DeActivatePluginAsync(string pluginName);

    /// <summary>
    /// Plugin Log-Level setzen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <param name="level">Log2Net-Level 'z.B. anhand von log4net.Core.Level'.</param>
    Task PutPluginLoggingLevelAsync(string pluginName, string level);

    /// <summary>
    /// Plugin Log-Level einholen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <returns>Log2Net-Level 'z.B. anhand von log4net.Core.Level'.</returns>
    Task<string> GetPluginLoggingLevelAsync(string pluginName);

    /// <summary>
    /// Plugin-Log einholen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <returns>enthät das Log, oder null falls Plugin nicht vorhanden ist.</returns>
    Task<string> GetPluginLogAsync(string pluginName);

    /// <summary>
    /// Log-Level des PVS-SP setzen.
    /// </summary>
    /// <param name="level">Log2Net-Level 'z.B. anhand von log4net.Core.Level'.</param>
    Task PutLoggingLevelAsync(string level);

    /// <summary>
    /// Log-Level des PVS-SP einholen.
    /// </summary>
    /// <returns>Log2Net-Level 'z.B. anhand von log4net.Core.Level'.</returns>
    Task<string> GetLoggingLevelAsync();

    /// <summary>
    /// LogDatei des PVS-SP einholen.
    /// </summary>
    /// <returns>Log des SPs.</returns>
    Task<string> GetLogAsync();

    /// <summary>
    /// Plugin-Konfiguration setzen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <param name="pluginActivated">Activierungsstatus ob das Plugin gestartet werden soll. Gilt beim nächsten Starten des Service Providers.</param>
    /// <param name="pluginConfiguration">Konfiguration als Zeichenkette.</param>
    /// <returns>wurde die Aktion erfolgreich ausgeführt, ansonsten false.</returns>
    Task<bool> PutPluginConfigurationAsync(string pluginName, bool pluginActivated, string pluginConfiguration);

    /// <summary>
    /// Plugin-Konfiguration abfragen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <returns>Plugin-Konfiguration.</returns>
    Task<PluginInformation> GetPluginConfigurationAsync(string pluginName);

    /// <summary>
    /// Übertragt ein UpdatePaket an den Service Provider.
    /// </summary>
    /// <param name="updatePackagePath">Der lokale Pfad zum Paket.</param>
    /// <returns>Den Erfolg der Operation (ob Paket installiert werden kann).</returns>
    Task<bool> SendUpdatePackageAsync(string updatePackagePath);

    /// <summary>
    /// Übertragt ein UpdatePaket an den Service Provider.
    /// </summary>
    /// <param name="updatePackagePath">Der lokale Pfad zum Paket.</param>
    /// <param name="options">Weitere Sendeoptionen.</param>
    /// <returns>Den Erfolg der Operation (ob Paket installiert werden kann).</returns>
    Task<bool> SendUpdatePackageAsync(string updatePackagePath, SendUpdatePackageOptions options);

    /// <summary>
    /// Fordert den Connection String aus der config an.
    /// </summary>
    /// <param name="name">Der Connection String Key.</param>
    /// <returns>Der Connection String (Wert).</returns>
    Task<string> GetConnectionStringAsync(string name, CancellationToken cancellationToken);

    /// <summary>
    /// Setzt den Connection String in der config.
    /// </summary>
    /// <param name="name">Der Connection String Key.</param>
    /// <param name="value">Der neue Connection String (Wert).</param>
    Task SetConnectionStringAsync(string name, string value, CancellationToken cancellationToken);
}
