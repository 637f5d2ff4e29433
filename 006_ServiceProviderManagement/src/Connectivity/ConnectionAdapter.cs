using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;
using ServiceProvider.Common;
using ServiceProvider.Common.Enums;
using ServiceProvider.Management.BusinessObjects;
using ServiceProvider.Management.Interfaces;

// ReSharper disable InconsistentNaming

namespace ServiceProvider.Management.Connectivity
{
    /// <summary>
    /// Kommunikations-/Verbindungsschnittstelle mit dem ServicerProvider
    /// </summary>
    public class ConnectionAdapter : IConnectionAdapter, IConnectionAdapterAsync
    {
        #region Felder

        /// <summary>
        /// Separator
        /// </summary>
        private static readonly char _seperator = '\n';

        /// <summary>
        /// Die HttpClient-Klasse erleichtert das Senden von HTTP-Anforderungen und das Empfangen von HTTP-Antworten von einer URI-Ressource.
        /// Eine Instanz von HttpClient ist für die gesamte Lebensdauer einer Anwendung vorgesehen.
        /// 
        /// Siehe https://learn.microsoft.com/en-us/dotnet/api/system.net.http.httpclient?view=net-8.0
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        /// <summary>
        /// Die Verbindungsinformationen
        /// </summary>
        private ConnectionInformation? _connectionInformation;

        #endregion

        #region Konstruktor

        public ConnectionAdapter()
        {
        }

        #endregion

        #region Hilfsmethoden für asynchrones Handling

        /// <summary>
        /// Führt die angegebene Aktion mittels Task im Threadpool aus und blockiert bis zum Ende der Task.
        /// </summary>
        /// <param name="asyncAction">Die Action</param>
        private void OnTaskPool(Func<Task> asyncAction)
        {
            // Task.Run moves the async work off the caller's synchronization context, so blocking
            // here cannot deadlock a UI thread waiting for its own continuation.
            Task.Run(asyncAction).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Führt die angegebene Funktion mittels Task im Threadpool aus und blockiert bis zum Ergebnis der Task.
        /// Liefert dann das Ergebnis zurück.
        /// </summary>
        /// <param name="asyncFunc">Die Funktion</param>
        /// <returns>Funktionsergebnis</returns>
        private T OnTaskPool<T>(Func<Task<T>> asyncFunc)
        {
            // Exceptions surface unwrapped through GetAwaiter().GetResult(), not as an
            // AggregateException as .Result would give.
            return Task.Run(asyncFunc).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Liefert eine StreamContent zu einem Steam
        /// </summary>
        /// <param name="fileStream"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private StreamContent FileStreamContent(FileStream fileStream, string fileName)
        {
            // The name and file name are quoted by hand because ContentDispositionHeaderValue
            // writes them verbatim; "file" is the form field name the server reads.
            return new StreamContent(fileStream)
            {
                Headers =
                {
                    ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name="\"file\"",
                        FileName = $"\"{fileName}\""
                    }
                },
            };
        }

        #endregion

        #region Eigenschaften

        public async Task<Version> GetServiceProviderVersionAsync()
        {
            // Version.Parse throws on an empty or malformed reply, and GetStringAsync throws on
            // any non-success status.
            var serviceProviderVersion = Version.Parse(await _client.GetStringAsync("version")
                    .ConfigureAwait(false));

            return serviceProviderVersion;
        }

        /// <summary>
        /// Liefert die Version des ServiceProviders
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public Version ServiceProviderVersion => OnTaskPool(GetServiceProviderVersionAsync);

        public async Task<OperationSystemInformationDto> GetOSVersionInfoAsync()
        {
            OperationSystemInformationDto osInfo = new();
            // The reply is XML, not JSON, and is deserialized into OperationSystemInformationDto;
            // the initial new() only supplies the type.
            var sr = new StringReader(await _client.GetStringAsync("osversioninfo")
                .ConfigureAwait(false));
            var xmls = new XmlSerializer(osInfo.GetType());
            osInfo =
                (OperationSystemInformationDto)xmls.Deserialize(sr)!;

            return osInfo;
        }

        /// <summary>
        /// Liefert die OS-Version
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public OperationSystemInformationDto OSVersionInfo => OnTaskPool(GetOSVersionInfoAsync);

        public async Task<string> GetKundennummerAsync()
        {
            return await _client.GetStringAsync("kundennummer")
                .ConfigureAwait(false);
        }

        public async Task PutKundennummerAsync(string kundennummer)
        {
            await PutPropertyAsync(kundennummer, "kundennummer")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Liefert / setzt die Kundennummer
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public string Kundennummer
        {
            get => OnTaskPool(GetKundennummerAsync);
            set => OnTaskPool(() =>
            {
                return PutKundennummerAsync(value);
            });
        }

        public async Task<PVS> GetPVSTypAsync()
        {
            // Any unparsable reply, including the empty string GetPropertyAsync returns on an HTTP
            // error, maps to PVS.None instead of throwing.
            return Enum.TryParse(await GetPropertyAsync("pvstyp")
                                .ConfigureAwait(false),
                out PVS result)
                ? result
                : PVS.None;
        }

        /// <summary>
        /// Liefert den PVS-Typ
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public PVS PVSTyp => OnTaskPool(GetPVSTypAsync);

        /// <summary>
        /// Liefert die (externen) IP-Adressen des Servers
        /// </summary>
        public async Task<IEnumerable<IPAddress>> GetServiceProviderIPAdressenAsync()
        {
            var stringIPAdresses = await _client.GetStringAsync("ipaddresses")
                        .ConfigureAwait(false);

            List<IPAddress> result = new();
            // Addresses are separated by a single newline; an empty reply or a trailing newline
            // yields an empty item and IPAddress.Parse throws.
            foreach (var item in stringIPAdresses.Split(_seperator))
            {
                result.Add(IPAddress.Parse(item));
            }

            return result;
        }

        /// <summary>
        /// Liefert die (externen) IP-Adressen des Servers
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public IEnumerable<IPAddress> ServiceProviderIPAdressen => OnTaskPool(GetServiceProviderIPAdressenAsync);

        /// <summary>
        /// Liefert die erste ermittelbare IP-Adresse des Servers (bevorzugt IPv4)
        /// </summary>
        public IPAddress ServerIP { get; set; }

        public async Task<IEnumerable<PluginInformation>> GetPluginListAsync()
        {
            var pluginNamesAsString = await _client.GetStringAsync("plugins")
                .ConfigureAwait(false);

            // An empty reply means no plugins; without this check Split would yield one empty name
            // and a request for "plugins//".
            if (string.IsNullOrEmpty(pluginNamesAsString))
            {
                return Array.Empty<PluginInformation>();
            }

            var pluginNames = pluginNamesAsString.Split(_seperator);

            var tasks = new Task<PluginInformation>[pluginNames.Length];
            var pluginInformations = new PluginInformation[pluginNames.Length];

            // All plugin queries are started before any is awaited, so they run concurrently;
            // results keep the order of the name list.
            for (int i = 0; i < pluginNames.Length; i++)
            {
                tasks[i] = GetPluginConfigurationAsync(pluginNames[i]);
            }

            for (int i = 0; i < pluginNames.Length; i++)
            {
                // This await has no ConfigureAwait(false), unlike the rest of the class, so it
                // resumes on the caller's context when one exists.
                pluginInformations[i] = await tasks[i];
            }

            return pluginInformations;
        }

        /// <summary>
        /// Liefert die Pluginliste
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public IEnumerable<PluginInformation> PluginList => OnTaskPool(GetPluginListAsync);

        public async Task<bool> GetServiceProviderReadyStatusAsync()
        {
            var result = await GetPropertyAsync("status")
                        .ConfigureAwait(false);

            // An HTTP error gives an empty string, which fails to parse and counts as not ready.
            return Enum.TryParse<State>(result, out State state) && state == State.Running;
        }

        /// <summary>
        /// Liefert zurück, ob der ServiceProvider läuft und alle nötigen Operationsmodi und/oder Aktionen im Hintergrund laufen
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public bool IsServiceProviderReady => OnTaskPool(GetServiceProviderReadyStatusAsync);

        #region Plugins
        /// <summary>
        /// Setzt die Konfiguration des Plugin-Kerns um die des angegebenen Plugins
        /// </summary>
        /// <param name="pluginName">der Name des Plugins</param>
        /// <param name="pluginActivated">Ob das Plugin aktiviert ist</param>
        /// <param name="pluginConfiguration">Die Pluginkonfiguration</param>
        /// <returns></returns>
        public async Task<bool> PutPluginConfigurationAsync(string pluginName, bool pluginActivated, string pluginConfiguration)
        {
            // The plugin name is inserted into the path unescaped, so names with '/' or '?' change
            // the request URI.
            var pluginRequestUriBase = "plugins/" + pluginName + "/";

            //Plugin-Konfiguration setzen
            using var httpResponseMessage = await PutPropertyAsync(pluginConfiguration, pluginRequestUriBase + "config")
                .ConfigureAwait(false);

            // Only the config PUT decides the return value; activation changes below are not
            // reflected in it.
            var success = httpResponseMessage.IsSuccessStatusCode;

            //hat sich der aktiv-Status geändert wird das Plugin aktiviert bzw. deaktiviert
            //der ServiceProvider startet das Plugin dann neu bzw. fährt es herunter
            if (await GetPropertyAsync(pluginRequestUriBase + "activated")
                .ConfigureAwait(false) != pluginActivated.ToString())
            {
                if (pluginActivated)
                {
                    await ActivatePluginAsync(pluginName)
                            .ConfigureAwait(false);
                }
                else
                {
                    await DeActivatePluginAsync(pluginName)
                        .ConfigureAwait(false);
                }
            }

            return success;
        }

        /// <summary>
        /// Setzt die Konfiguration des Plugin-Kerns um die des angegebenen Plugins
        /// </summary>
        /// <param name="pluginName">der Name des Plugins</param>
        /// <param name="pluginActivated">Ob das Plugin aktiviert ist</param>
        /// <param name="pluginConfiguration">Die Pluginkonfiguration</param>
        /// <returns></returns>
        [Obsolete("Async Funktion verwenden.")]
        public bool PutPluginConfiguration(string pluginName, bool pluginActivated, string pluginConfiguration)
        {
            return OnTaskPool(() =>
            {
                return PutPluginConfigurationAsync(pluginName, pluginActivated, pluginConfiguration);
            });
        }

        /// <summary>
        /// Liefter die Pluginkonfiguration zum Plugin-Namen
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public async Task<PluginInformation> GetPluginConfigurationAsync(string pluginName)
        {
            var pluginRequestBaseUri = $"plugins/{pluginName}/";
            Trace.WriteLine($"{pluginRequestBaseUri} --> Infos ermitteln");

            // Each of the five properties is fetched sequentially; Version.Parse, Enum.Parse and
            // Boolean.Parse throw if a request fails and yields an empty string.
            var pluginInformation = new PluginInformation
            {
                PluginName = pluginName,
                PluginVersion = Version.Parse(await GetPropertyAsync(pluginRequestBaseUri + "version")
                        .ConfigureAwait(false)),
                PluginStatus = (State)Enum.Parse(typeof(State), await GetPropertyAsync(pluginRequestBaseUri + "status")
                        .ConfigureAwait(false)),
                IsPluginActive = Boolean.Parse(await GetPropertyAsync(pluginRequestBaseUri + "activated")
                        .ConfigureAwait(false)),
                PluginContext = await GetPropertyAsync(pluginRequestBaseUri + "context")
                        .ConfigureAwait(false),
                PluginConfiguration = await GetPropertyAsync(pluginRequestBaseUri + "config")
                        .ConfigureAwait(false),
                ServerIP = ServerIP
            };

            return pluginInformation;
        }

        /// <summary>
        /// Liefer die Pluginkonfiguration zu einem Plugin-Namen
        /// </summary>
        /// <param name="pluginName">der Name des Plugins</param>
        /// <returns>Die Pluginkonfiguration</returns>
        [Obsolete("Async Funktion verwenden.")]
        public PluginInformation GetPluginConfiguration(string pluginName)
        {
            return OnTaskPool(() =>
            {
                return GetPluginConfigurationAsync(pluginName);
            });
        }

        #endregion

        /// <summary>
        /// Startet den ServiceProvider neu
        /// </summary>
        public async Task ReStartServiceAsync()
        {
            await PostWithOutResultAsync("restart", null)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Startet den ServiceProvider neu
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public void ReStartService()
        {
            OnTaskPool(ReStartServiceAsync);
        }

        /// <summary>
        /// Startet alle geladenen Plugins neu
        /// </summary>
        public async Task StartAllPluginsActivatedAsync()
        {
            await PostWithOutResultAsync("plugins/startall", null)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Startet allle geladenen Pluings neu
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public void StartAllPluginsActivated()
        {
            OnTaskPool(StartAllPluginsActivatedAsync);
        }

        /// <summary>
        /// Stoppt alle laufenden Plugins
        /// </summary>
        public async Task StopAllPluginsRunningAsync()
        {
            await PostWithOutResultAsync("plugins/stopall", null)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Stoppt alle laufenden Plugins
        /// </summary>
        [Obsolete("Async Funktion verwenden.")]
        public void StopAllPluginsRunning()
        {
            OnTaskPool(StopAllPluginsRunningAsync);
        }

        /// <summary>
        /// Startet das angegebene Plugin neu
        /// </summary>
        /// <param name="pluginName"></param>
        public async Task ReStartPluginAsync(string pluginName)
        {
            await PostWithOutResultAsync($"plugins/{pluginName}/restart", null)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Startet das angegebene Plugin neu
        /// </summary>
        /// <param name="pluginName"></param>
        [Obsolete("Async Funktion verwenden.")]
        public void ReStartPlugin(string pluginName)
        {
            OnTaskPool(() =>
            {
                return ReStartPluginAsync(pluginName);
            });
        }

        /// <summary>
        /// Aktviert das angegebene Plugin
        /// </summary>
        /// <param name="pluginName"></param>
        public async Task ActivatePluginAsync(string pluginName)
        {
            await PutWithOutResultAsync($"plugins/{pluginName}/activated", new StringContent("true"))
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Aktviert das angegebene Plugin
        /// </summary>
        /// <param name="pluginName"></param>
        [Obsolete("Async Funktion verwenden.")]
        public void ActivatePlugin(string pluginName)
        {
            OnTaskPool(() =>
            {
                return ActivatePluginAsync(pluginName);
            });
        }

        /// <summary>
        /// Deaktiviert das angegebene Plugin
        /// </summary>
        /// <param name="pluginName"></param>
        public async Task DeActivatePluginAsync(string pluginName)
        {
            await PutWithOutResultAsync($"plugins/{pluginName}/activated", new StringContent("false"))
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Deaktiviert das angegebene Plugin
        /// </summary>
        /// <param name="pluginName"></param>
        [Obsolete("Async Funktion verwenden.")]
        public void DeActivatePlugin(string pluginName)
        {
            OnTaskPool(() =>
            {
                return DeActivatePluginAsync(pluginName);
            });
        }

        /// <summary>
        /// Liefert zurück, ob das angegebene Plugin neu gestartet werden muss, damit Änderungen in diesem greifen
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public async Task<bool> PluginNeedsRestartAsync(string pluginName)
        {
            // A failed request yields an empty string and bool.Parse throws FormatException.
            return bool.Parse(await GetPropertyAsync($"plugins/{pluginName}/needsrestart")
                    .ConfigureAwait(false));
        }

        /// <summary>
        /// Liefert zurück, ob das angegebene Plugin neu gestartet werden muss, damit Änderungen in diesem greifen
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        [Obsolete("Async Funktion verwenden.")]
        public bool PluginNeedsRestart(string pluginName)
        {
            return OnTaskPool(() =>
            {
                return PluginNeedsRestartAsync(pluginName);
            });
        }

        /// <summary>
        /// Setzt das Loglevel für das angegebene Plugin
        /// </summary>
        /// <param name="pluginName"></param>
        /// <param name="level"></param>
        public async Task PutPluginLoggingLevelAsync(string pluginName, string level)
        {
            await PutWithOutResultAsync($"plugins/{pluginName}/logginglevel", new StringContent(level))
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Setzt das Loglevel für das angegebene Plugin
        /// </summary>
        /// <param name="pluginName"></param>
        /// <param name="level"></param>
        [Obsolete("Async Funktion verwenden.")]
        public void PutPluginLoggingLevel(string pluginName, string level)
        {
            OnTaskPool(() =>
            {
                return PutPluginLoggingLevelAsync(pluginName, level);
            });
        }

        /// <summary>
        /// Liefert das Loglevel für das angegebene Plugin
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        public async Task<string> GetPluginLoggingLevelAsync(string pluginName)
        {
            return await GetPropertyAsync($"plugins/{pluginName}/logginglevel")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Liefert das Loglevel für das angegebene Plugin
        /// </summary>
        /// <param name="pluginName"></param>
        /// <returns></returns>
        [Obsolete("Async Funktion verwenden.")]
        public string GetPluginLoggingLevel(string pluginName)
        {
            return OnTaskPool(() =>
            {
                return GetPluginLoggingLevelAsync(pluginName);
            });
        }

        /// <summary>
        /// Liefert das Plugin-Log als Text zurück (tokenbasiert, d.h. es werden nicht die gesamte Logdatei übertragen, sondern nur das, was seit dem letzten Abruf neu ist)
        /// </summary>
        /// <param name="pluginName">Der Pluginname</param>
        /// <returns>Das Pluginlog</returns>
        public async Task<string> GetPluginLogAsync(string pluginName)
        {
            return await GetPropertyAsync($"plugins/{pluginName}/log")
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Liefert das Plugin-Log als Text zurück (tokenbasiert, d.h. es werden nicht die gesamte Logdatei übertragen, sondern nur das, was seit dem letzten Abruf neu ist)
        /// </summary>
        /// <param name="pluginName">Der Pluginname</param>
        /// <returns>Das Pluginlog</returns>
        [Obsolete("Async Funktion verwenden.")]
        public string GetPluginLog(string pluginName)
        {
            return OnTaskPool(() =>
            {
                return GetPluginLogAsync(pluginName);
            });
        }

        /// <summary>
        /// Setzt den Wert für das Logging für das Server
        /// </summary>
        /// <param name="level"></param>
        public async Task PutLoggingLevelAsync(string level)
        {
            // Unlike the other calls this await lacks ConfigureAwait(false), so under OnTaskPool
            // it continues on the thread pool anyway.
            await PutWithOutResultAsync("logginglevel", new StringContent(level));
        }

        /// <summary>
        /// Setzt den Wert für das Logging für das Server
        /// </summary>
        /// <param name="level"></param>
        [Obsolete("Async Funktion verwenden.")]
        public void PutLoggingLevel(string level)
        {
            OnTaskPool(() =>
            {
                return PutLoggingLevelAsync(level);
            });
        }

        /// <summary>
        /// Liefert das Logging-Level für den Server
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetLoggingLevelAsync()
        {
            return await GetPropertyAsync("logginglevel")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Liefert das Logging-Level für den Server
        /// </summary>
        /// <returns></returns>
        [Obsolete("Async Funktion verwenden.")]
        public string GetLoggingLevel()
        {
            return OnTaskPool(GetLoggingLevelAsync);
        }

        /// <summary>
        /// Liefert das ServiceProvider-Log als Text zurück (tokenbasiert, d.h. es werden nicht die gesamte Logdatei übertragen, sondern nur das, was seit dem letzten Abruf neu ist)
        /// </summary>
        /// <returns>Das ServiceProvider-Log</returns>
        public async Task<string> GetLogAsync()
        {
            return await GetPropertyAsync("log").ConfigureAwait(false);
        }

        /// <summary>
        /// Liefert das ServiceProvider-Log als Text zurück (tokenbasiert, d.h. es werden nicht die gesamte Logdatei übertragen, sondern nur das, was seit dem letzten Abruf neu ist)
        /// </summary>
        /// <returns>Das ServiceProvider-Log</returns>
        [Obsolete("Async Funktion verwenden.")]
        public string GetLog()
        {
            return OnTaskPool(GetLogAsync);
        }

        /// <summary>
        /// Liefert die letzten Statuseinträge, ausnehmen des letzten
        /// </summary>
        /// <returns></returns>
        public async Task<List<StatusEntry>> GetStatusEntriesAsync()
        {
            // An empty reply, including one from an HTTP error, gives an empty list instead of a
            // deserialization attempt.
            string? statusEntries = await GetPropertyAsync("statusentries")
                .ConfigureAwait(false);
            List<StatusEntry> list = new();
            if (!string.IsNullOrEmpty(statusEntries))
            {
                list = JsonConvert.DeserializeObject<List<StatusEntry>>(statusEntries)!;
            }

            return list;
        }

        /// <summary>
        /// Liefert die letzten Statuseinträge, ausnehmen des letzten
        /// </summary>
        /// <returns></returns>
        [Obsolete("Async Funktion verwenden.")]
        public List<StatusEntry> GetStatusEntries()
        {
            return OnTaskPool(GetStatusEntriesAsync);
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Versendet ein Updatepaket
        /// </summary>
        /// <param name="updatePackagePath">Der Pfad des Updatepakets</param>
        /// <param name="options">Die Optionen</param>
        /// <returns></returns>
        public async Task<bool> SendUpdatePackageAsync(string updatePackagePath, SendUpdatePackageOptions options)
        {
            var updatePackageSent = false;
            try
            {
                //FileStream ist in diesem Fall besser geeignet
                //https://docs.microsoft.com/en-us/previous-versions//system/53k8ybth(v%3dvs.110)
                using var fileStream = File.OpenRead(updatePackagePath);
                using var content = new MultipartFormDataContent();
                var fileName = Path.GetFileName(updatePackagePath);

                content.Add(FileStreamContent(fileStream, fileName));

                var api = "update";

                if (options.PassUniqueIdentifier.HasValue)
                {
                    // The option's value is appended through string interpolation, so a bool
                    // becomes "True" or "False" in the query.
                    api = "update?passUniqueIdentifier=" + options.PassUniqueIdentifier;
                }

                using var response = await _client.PostAsync(api, content)
                        .ConfigureAwait(false);
                updatePackageSent = response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }

            return updatePackageSent;
        }

        /// <summary>
        /// Versendet ein Updatepaket
        /// </summary>
        /// <param name="updatePackagePath">Der Pfad des Updatepakets</param>
        /// <returns><c>true</c> für eine erfolgreiche Übertragung</returns>
        public async Task<bool> SendUpdatePackageAsync(string updatePackagePath)
        {
            return await SendUpdatePackageAsync(updatePackagePath, new SendUpdatePackageOptions(null))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Versendet ein Updatepaket
        /// </summary>
        /// <param name="updatePackagePath">Der Pfad des Updatepakets</param>
        /// <returns><c>true</c> für eine erfolgreiche Übertragung</returns>
        [Obsolete("Async Funktion verwenden.")]
        public bool SendUpdatePackage(string updatePackagePath)
        {
            return OnTaskPool(() =>
            {
                return SendUpdatePackageAsync(updatePackagePath);
            });
        }

        /// <summary>
        /// Liefert den Connection-String mit dem angegebenen Namen
        /// </summary>
        /// <param name="name">Der Name des Connection-Strings</param>
        /// <param name="cancellationToken">Token zum Abbrechen</param>
        /// <returns>Den Connection-String oder <c>null</c>, wenn er nicht existiert</returns>
        public async Task<string?> GetConnectionStringAsync(string name, CancellationToken cancellationToken)
        {
            var requestUri = "configuration/connectionstrings/" + name;

            using var response = await _client.GetAsync(requestUri, cancellationToken)
                .ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync()
                    .ConfigureAwait(false);
            }

            // 404 is the only non-success status treated as "not present"; every other failure
            // throws with the response body as message.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }

            throw new HttpRequestException(await response.Content.ReadAsStringAsync()
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Setzt den Connection-String mit dem angegebenen Namen
        /// </summary>
        /// <param name="name">Der Name des Connection-Strings</param>
        /// <param name="value">Der Connection-String</param>
        /// <param name="cancellationToken">Token zum Abbrechen</param>
        public async Task SetConnectionStringAsync(string name, string value, CancellationToken cancellationToken)
        {
            var requestUri = "configuration/connectionstrings/" + name;

            using var response = await _client.PutAsync(requestUri, new StringContent(value), cancellationToken)
                .ConfigureAwait(false);

            // Any non-success status throws with the server's response body as the message.
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException(await response.Content.ReadAsStringAsync()
                    .ConfigureAwait(false));
            }
        }

        #endregion

        #region Kommunikation mit Web-API

        /// <summary>
        /// Holt einen bestimmten Wert aus der Web-API
        /// </summary>
        /// <param name="requestUri">Der Pfad zur Ressource</param>
        /// <returns>Den Wert</returns>
        private async Task<string> GetPropertyAsync(string requestUri)
        {
            // Non-success statuses are swallowed and return an empty string, which callers treat
            // as "no value" or fail to parse; network errors still throw.
            var result = string.Empty;

            using (var response = await _client.GetAsync(requestUri)
                .ConfigureAwait(false))
            {
                using (var content = response.Content)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        result = await content.ReadAsStringAsync()
                            .ConfigureAwait(false);
                    }
                }
            }

            Trace.WriteLine($"{requestUri} -> {result}");

            return result;
        }

        /// <summary>
        /// Setzt einen Wert per Web-API
        /// </summary>
        /// <param name="value">der zu setzende Wert</param>
        /// <param name="requestUri">Der Pfad zur Ressource</param>
        /// <returns>Ergenis des Http-Requests</returns>
        private async Task<HttpResponseMessage> PutPropertyAsync(string value, string requestUri)
        {
            StringContent stringContent = new(value);

            // The caller owns the returned response and must dispose it.
            return await _client.PutAsync(requestUri, stringContent)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Führt einen POST-Request ohne Ergebnis aus
        /// </summary>
        /// <param name="requestUri">Der Pfad zur Ressource</param>
        /// <param name="content">Ein Content</param>
        private async Task PostWithOutResultAsync(string requestUri, HttpContent content)
        {
            // The status code is ignored, so a failed POST goes unnoticed; only transport errors
            // throw.
            using var response = await _client.PostAsync(requestUri, content)
                .ConfigureAwait(false);
        }
        /// <summary>
        /// Führt einen PUT-Request ohne Ergebnis aus
        /// </summary>
        /// <param name="requestUri">Der Pfad zur Ressource</param>
        /// <param name="content">Ein Content</param>
        private async Task PutWithOutResultAsync(string requestUri, HttpContent content)
        {
            // The status code is ignored here as well.
            using var response = await _client.PutAsync(requestUri, content)
                .ConfigureAwait(false);
        }

        #endregion

        #region Verbindungs-Hilfsmethoden
        /// <summary>
        /// Hilfsklasse die Verbindung mit dem Webdienst aus 
        /// indem die BaseURI und die serverIP ermittelt wird.
        /// DIese wird nur ausgeführt, wenn noch keine BaseURI
        /// existiert.
        /// </summary>
        /// <param name="connectionInformation">Verbindungsinformationen</param>
        public void InitHttpConnection(ConnectionInformation connectionInformation)
        {
            // The HttpClient is static and BaseAddress can only be set before the first request,
            // so the first call fixes the target for every adapter in the process; later calls are
            // ignored.
            if (_client.BaseAddress == null)
            {
                _connectionInformation = connectionInformation;

                Uri baseUri = new($"http://{_connectionInformation.HostName}" +
                    $":{_connectionInformation.TCPPort}/" +
                    $"{_connectionInformation.InstanzName}/serviceprovider/",
                    UriKind.Absolute);

                _client.BaseAddress = baseUri;
                // First throws when the host resolves to no IPv4 address, after BaseAddress is
                // already set.
                ServerIP = Dns.GetHostEntry(_connectionInformation.HostName).AddressList.First(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            }
        }
        #endregion
    }
}
