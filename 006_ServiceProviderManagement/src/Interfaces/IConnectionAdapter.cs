using System;
using System.Collections.Generic;
using System.Net;
using ServiceProvider.Common;
using ServiceProvider.Common.Enums;
using ServiceProvider.Management.BusinessObjects;
using ServiceProvider.Management.Connectivity;

namespace ServiceProvider.Management.Interfaces;

/// <summary>
/// Synchronous predecessor of IConnectionAdapterAsync; it lacks the customer number setter, the
/// update options overload and the connection string operations, so new features belong only on the
/// async interface.
/// </summary>
[Obsolete("IConnectionAdapterAsync verwenden.")]
public interface IConnectionAdapter
{
    /// <summary>
    /// Gets die Version der SP.
    /// </summary>
    /// <returns>Version der SP if ok, ansonsten new Version()<version>.
    /// </returns>
    Version ServiceProviderVersion { get; }

    /// <summary>
    /// Gets Informationen über die OS.
    /// </summary>
    /// <returns>new OsVersionInfo().
    /// </returns>
    OperationSystemInformationDto OSVersionInfo { get; }

    /// <summary>
    /// Gets die Kundennummer.
    /// </summary>
    /// <returns>Kundennummer.
    /// </returns>
    string Kundennummer { get; }

    /// <summary>
    /// Gets Abfrage des Clients was als Verwaltung-Software fungiert.
    /// </summary>
    /// <returns>die client PVS-Type.
    /// </returns>
    PVS PVSTyp { get; }

    /// <summary>
    /// Gets die alle ipv4 Addressen, ohne Loopback-Adresse.
    /// </summary>
    /// <returns>empty if open communication error.</returns>
    IEnumerable<IPAddress> ServiceProviderIPAdressen { get; }

    /// <summary>
    /// Gets the the IP-Address für Plugin-Kommunikation.
    /// </summary>
    IPAddress ServerIP { get; }

    /// <summary>
    /// Gets die Plugin-LListe.
    /// </summary>
    IEnumerable<PluginInformation> PluginList { get; }

    /// <summary>
    /// Asks the service whether the named plugin must be restarted, for example after its
    /// configuration has changed.
    /// </summary>
    bool PluginNeedsRestart(string pluginName);

    /// <summary>
    /// Gets Status ob ServiceProvider bereit ist.
    /// </summary>
    /// <returns>true wenn SP betriebsbereit ist.</returns>
    bool IsServiceProviderReady { get; }

    /// <summary>
    /// Restarts the whole service host, which also affects every plugin it runs.
    /// </summary>
    void ReStartService();

    /// <summary>
    /// Starten Plugin neuzustarten.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    void ReStartPlugin(string pluginName);

    /// <summary>
    /// Starts only those plugins whose activation flag is set; deactivated plugins stay stopped.
    /// </summary>
    void StartAllPluginsActivated();

    /// <summary>
    /// Stops only the plugins that are currently running, without changing their activation flags,
    /// so StartAllPluginsActivated can bring them back.
    /// </summary>
    void StopAllPluginsRunning();

    /// <summary>
    /// Plugin aktivieren, wird gestartet.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    void ActivatePlugin(string pluginName);

    /// <summary>
    /// Plugin deaktivieren, wird gestoppt.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    void DeActivatePlugin(string pluginName);

    /// <summary>
    /// Plugin Loglevel setzten.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <param name="level">Log2Net-Level z.B. anhand von log4net.Core.Level.</param>
    void PutPluginLoggingLevel(string pluginName, string level);

    /// <summary>
    /// Plugin Loglevel ansehen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <returns>Log2Net-Level z.B. anhand von log4net.Core.Level.</returns>
    string GetPluginLoggingLevel(string pluginName);

    /// <summary>
    /// Plugin-Log ansehen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <returns>enthät das Log, oder null falls Plugin nicht vorhanden ist.</returns>
    string GetPluginLog(string pluginName);

    /// <summary>
    /// PVS-SP Loglevel setzten.
    /// </summary>
    /// <param name="level">Log2Net-Level z.B. anhand von log4net.Core.Level.</param>
    void PutLoggingLevel(string level);

    /// <summary>
    /// PVS-SP Loglevel anfragen.
    /// </summary>
    /// <returns>Log2Net-Level z.B. anhand von log4net.Core.Level.</returns>
    string GetLoggingLevel();

    /// <summary>
    /// PVS-SP-Log anfragen.
    /// </summary>
    /// <returns>Log des SPs.</returns>
    string GetLog();

    /// <summary>
    /// Plugin-Konfiguration setzen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <param name="pluginActivated">Activierungsstatus ob das Plugin gestartet werden soll. Gilt beim naechsten Starten des PVS-SP..</param>
    /// <param name="pluginConfiguration">Konfiguration als Zeichenkette.</param>
    /// <returns>wurde die Aktion erfolgreich ausgefuehrt hat sonst false.</returns>
    bool PutPluginConfiguration(string pluginName, bool pluginActivated, string pluginConfiguration);

    /// <summary>
    /// Plugin-Konfiguration abfragen.
    /// </summary>
    /// <param name="pluginName">Name des Plugins.</param>
    /// <returns>Plugin-Konfiguration.</returns>
    PluginInformation GetPluginConfiguration(string pluginName);

    /// <summary>
    /// Übertragt ein UpdatePaket an den Service Provider.
    /// </summary>
    /// <param name="updatePackagePath">Der lokale Pfad zum Paket.</param>
    /// <returns>Den Erfolg der Operation (ob Paket installiert werden kann).</returns>
    bool SendUpdatePackage(string updatePackagePath);

    /// <summary>
    /// Validiert die <paramref name="connectionInformation"/> und initialisiert
    /// den Http-Dienst anhand dieser Information.
    /// </summary>
    /// <param name="connectionInformation">Informationen die Verbindung aufzubauen.</param>
    void InitHttpConnection(ConnectionInformation connectionInformation);
}
