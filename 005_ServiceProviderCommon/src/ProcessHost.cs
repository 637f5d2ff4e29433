/*
 * Runs a plugin process that the service provider has started. It reads a hex pointer from the
 * SeP_MMF environment variable, opens the shared memory at that address and builds an RPC
 * connection on it. It then creates the service with the supplied factory, starts it and waits for
 * the host's "shutdown" notification before stopping and disposing it. Each phase reports a State
 * to the host. The logger and configuration are built before the factory runs and are passed to
 * it, and the "loglevel" notification can change the logger's level later.
 */
using ServiceProvider.Common.Configuration;
using ServiceProvider.Common.Enums;
using ServiceProvider.Common.Hosting;
using ServiceProvider.Common.Interfaces;
using ServiceProvider.Common.Proxy;
using ServiceProvider.Common.Rpc;

namespace ServiceProvider.Common
{
    public static class ProcessHost
    {
        public static async Task RunAsync(Func<ILogger, IConfiguration, IHostedService> serviceFactory)
        {
            var mmfNameValue = Environment.GetEnvironmentVariable("SeP_MMF");
            if (string.IsNullOrEmpty(mmfNameValue))
            {
                Console.WriteLine("Service-Provider-Plugins müssen vom Service-Provider gestartet werden.");
                return;
            }

            // The value must be hex without a prefix, for example "1A2B" parses to 6699. A missing
            // or non-hex value prints the message and returns without starting anything.
            if (!long.TryParse(mmfNameValue, System.Globalization.NumberStyles.HexNumber, null, out var mmfPointer))
            {
                Console.WriteLine("Service-Provider-Plugins müssen vom Service-Provider gestartet werden.");
                return;
            }

            var mmfPointerPointer = new IntPtr(mmfPointer);

            var configuration = DictConfig.LoadFromEnvironmentVariables();

            var logger = new Logger(configuration.GetLogPath());
            // The level is matched against LogEntryType, for example "Info". If the key is missing
            // or unknown, the logger keeps its own default level.
            if (Enum.TryParse(configuration["Logging:LogLevel:Default"], out LogEntryType minimalLogLevel))
            {
                logger.LoggingLevel = minimalLogLevel;
            }
            // The handler is kept in a variable so the same delegate can be removed at the end of
            // a normal run.
            UnhandledExceptionEventHandler unhandledExceptionHandler = (o, e) => UnhandledException(logger, e);
            AppDomain.CurrentDomain.UnhandledException += unhandledExceptionHandler;

            // Completed by the "shutdown" notification. TrySetResult makes a repeated notification
            // harmless.
            var shutdownTcs = new TaskCompletionSource<bool>();

            using var stopStartingCts = new CancellationTokenSource();

            // Created before the RPC connection so its method can be registered as the "context"
            // request handler. It gets the plugin only after the factory succeeds.
            var contextHandler = new global::ServiceProvider.Common.Hosting.ContextHandler();

            Action<LogEntryType> logLevelChanged = logLevel =>
            {
                logger.LoggingLevel = logLevel;
            };
            var notificationHandler = new Dictionary<string, Action<byte[]>>
            {
                { "shutdown", _ => shutdownTcs.TrySetResult(true) },
                { "loglevel", Rpc.RpcExtensions.ToNotificationHandler(logLevelChanged, logger) },
            };
            var requestHandler = new Dictionary<string, Func<byte[], CancellationToken, Task<byte[]>>>
            {
                { "context", contextHandler.HandleContextRequestAsync },
            };

            // The memory mapping is opened before the connection that uses it. Because of using,
            // the connection is disposed first.
            using var mmf = global::ServiceProvider.Common.Rpc.SepMmf.Open(mmfPointerPointer);

            using var rpc = new global::ServiceProvider.Common.Rpc.RpcConnection(
                mmf, logger, notificationHandler, requestHandler);

            // A version mismatch is only logged as a warning, and startup continues.
            if (mmf.ServiceProviderVersion != ServiceProviderCommonVersion.FileVersion)
            {
                logger.LogWarning("ServiceProvider.Common Version des Service-Providers "
                    + $"({mmf.ServiceProviderVersion}) stimmt nicht mit Version des Plugins "
                    + $"({ServiceProviderCommonVersion.FileVersion}) überein.");
            }

            var proxyHelper = new ProxyHelper(logger);
            if (proxyHelper.IsProxyConfigured())
            {
                // The proxy is set before the factory runs, so web requests made by the plugin use
                // it.
                System.Net.WebRequest.DefaultWebProxy = proxyHelper.GetWebProxy();
            }

            IHostedService service;
            try
            {
                service = serviceFactory(logger, configuration);
            }
            catch (Exception ex)
            {
                logger.LogError("Fehler beim Erzeugen der Plugin-Instanz", ex);
                ServiceProviderRequests.NotifyStatus(rpc, Enums.State.Broken);

                
                // Verhindern das der Service-Provider die Komponente neu startet.
                await shutdownTcs.Task;


                return;
            }

            // This is null if the service does not implement IHasContext.
            contextHandler.PluginWithContext = service as IHasContext;

            logger.LogInfo("Starte Plugin.");
            ServiceProviderRequests.NotifyStatus(rpc, Enums.State.Starting);
            try
            {
                await service.StartAsync(stopStartingCts.Token);

                logger.LogInfo("Plugin gestartet.");
                ServiceProviderRequests.NotifyStatus(rpc, Enums.State.Running);
            }
            catch (TaskCanceledException) when (stopStartingCts.IsCancellationRequested)
            {
                // This path is taken only when stopStartingCts itself was cancelled. Any other
                // TaskCanceledException falls through to the general catch and reports Broken.
                return;
            }
            catch (Exception ex)
            {
                logger.LogError("Fehler beim Starten des Plugins", ex);
                // After a failed start, the process still waits for shutdown and runs the normal
                // stop sequence.
                ServiceProviderRequests.NotifyStatus(rpc, Enums.State.Broken);
            }

            await shutdownTcs.Task;

            logger.LogInfo("Stoppe Plugin.");
            ServiceProviderRequests.NotifyStatus(rpc, Enums.State.Stopping);
            try
            {
                // Stop gets no cancellation. A failure is only logged, so Dispose and the Inactive
                // report still happen.
                await service.StopAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                logger.LogError("Fehler beim Stoppen des Plugins", ex);
            }
            (service as IDisposable)?.Dispose();

            logger.LogInfo("Plugin gestoppt.");
            ServiceProviderRequests.NotifyStatus(rpc, Enums.State.Inactive);

            AppDomain.CurrentDomain.UnhandledException -= unhandledExceptionHandler;
        }

        /// <summary>
        /// Kanonische Ausgabe eines Plugin-Crashs in einer AppDomain mit nur einem
        /// Logger, so dass der Service-Provider an den Crash nur einen Log-Eintrag anhängt.
        /// </summary>
        private static void UnhandledException(ILogger logger, UnhandledExceptionEventArgs e)
        {
            logger.LogError("Unbehandelte Exception.", (Exception)e.ExceptionObject);
            // Etwas Zeit für die Ausgabe geben. Der UnhandledException-Event wird synchron in
            // einem Threadpool-Thread ausgeführt, siehe die Dokumentation:
            // https://msdn.microsoft.com/en-us/library/system.appdomain.unhandledexception.aspx
            System.Threading.Thread.Sleep(100);
        }

        public static void Run(Func<ILogger, IConfiguration, IHostedService> serviceFactory)
        {
            // This blocks the calling thread until RunAsync has finished.
            RunAsync(serviceFactory).GetAwaiter().GetResult();
        }
    }
}
