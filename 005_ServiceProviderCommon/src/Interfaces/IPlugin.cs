using System;
using ServiceProvider.Common.Enums;

namespace ServiceProvider.Common.Interfaces
{
    /// <summary>
    ///     Schnittstelle, durch SvcController verwendet
    /// </summary>
    [Obsolete("IHostedService und ProcessHost.RunAsync verwenden")]
    public interface IPlugin
    {
        /// <summary>
        ///     SvcController-Status
        /// </summary>
        State Status { get; }

        /// <summary>
        /// A plain string, unlike IHasContext.GetContextAsync, which is asynchronous and may return
        /// null.
        /// </summary>
        string PluginContext { get; }

        /// <summary>
        ///     Dienst starten
        /// </summary>
        /// <param name="serviceContext">hier rein kommen die StartParameter: Pfad für Konfig, Plugin-Pfad, Entry-Assembly Pfad, Version</param>
        void Start(ServiceContext serviceContext);

        /// <summary>
        ///     Dienst anhalten und freigeben
        /// </summary>
        void Stop();

        /// <summary>
        ///     Neu Laden der Konfiguration zur Laufzeit.
        /// </summary>
        bool ReloadConfig();

        /// <summary>
        ///     Ändert die Logging-Stufe des Plugins zur Laufzeit.
        /// </summary>
        /// <param name="level">Neue Logging-Stufe</param>
        void SetLoggingLevel(LogEntryType level);
    }
}
