using System;
using System.Net;
using ServiceProvider.Common;
using ServiceProvider.Common.Enums;

namespace ServiceProvider.Management.BusinessObjects;

/// <summary>
/// A plain data holder with no validation; any property, including ServerIP and PluginVersion, may
/// be null when the service omits it.
/// </summary>
public class PluginInformation
{
    /// <summary>
    /// Gets or sets the name des Plugins.
    /// </summary>
    public string PluginName { get; set; }

    /// <summary>
    /// Gets or sets the Status ob Plugin gestartet wird.
    /// </summary>
    public bool IsPluginActive { get; set; }

    /// <summary>
    /// Gets or sets the the Status des Plugins.
    /// </summary>
    public State PluginStatus { get; set; }

    /// <summary>
    /// Gets or sets the the Context des Plugins.
    /// </summary>
    public string PluginContext { get; set; }

    /// <summary>
    /// Gets or sets the the Version des Plugins.
    /// </summary>
    public Version PluginVersion { get; set; }

    /// <summary>
    /// Gets or sets the the Konfiguration des Plugins.
    /// </summary>
    public string PluginConfiguration { get; set; }

    /// <summary>
    /// Gets or sets the the IP-Address für Plugin-Kommunikation.
    /// </summary>
    public IPAddress ServerIP { get; set; }
}
