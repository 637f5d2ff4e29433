/*
 * Tests the RPC layer, where two RpcConnection instances talk over an in-memory duplex pipe:
 * notifications, requests, unknown request names, a closed pipe and a handler timeout. It also
 * tests loading configuration from environment variables. ConnectionAdapter is run against a local
 * HttpListener that serves paths under /Inst/serviceprovider/. Each Pipe writes into its Peer's
 * byte queue and reads by blocking on its own queue, so both Peer fields must be set before a
 * connection is created.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ServiceProvider.Common;
using ServiceProvider.Common.Configuration;
using ServiceProvider.Common.Enums;
using ServiceProvider.Common.Hosting;
using ServiceProvider.Common.Interfaces;
using ServiceProvider.Common.Rpc;
using ServiceProvider.Management.BusinessObjects;
using ServiceProvider.Management.Connectivity;
using Xunit;

namespace Backend.Tests
{
    public class ServiceProviderTests
    {
        // Kernel32 (SepMmf, INIFileAccess, Logger) is absent under Mono: the RPC runs here over an in-memory pipe.
        sealed class Pipe : IDuplexPipe
        {
            /// <summary>
            /// Holds the bytes the peer wrote; Take blocks until a byte arrives, the token is
            /// cancelled or adding has been completed.
            /// </summary>
            readonly BlockingCollection<byte> _in = new BlockingCollection<byte>();
            public Pipe Peer;
            /// <summary>
            /// Copies the segment from its Offset into the peer's queue byte by byte and completes
            /// at once, without looking at the token.
            /// </summary>
            public Task WriteAsync(ArraySegment<byte> s, CancellationToken ct) { for (int i = 0; i < s.Count; i++) Peer._in.Add(s.Array[s.Offset + i]); return Task.CompletedTask; }
            /// <summary>
            /// Runs the blocking Takes on the thread pool and fills exactly Count bytes, so the
            /// read finishes only once that many bytes have arrived.
            /// </summary>
            public Task ReadExactlyAsync(ArraySegment<byte> s, CancellationToken ct) => Task.Run(() => { for (int i = 0; i < s.Count; i++) s.Array[s.Offset + i] = _in.Take(ct); });
            // The peer's end closes: a read waiting on this end fails.
            public void Schliessen() => Peer._in.CompleteAdding();
        }

        sealed class Log : ILogger
        {
            /// <summary>
            /// Additions are locked because both connections share this logger and may log
            /// concurrently.
            /// </summary>
            public List<string> Lines = new List<string>();
            public LogEntryType LoggingLevel { get; set; }
            public string LogFilePath => null;
            public void LogMessage(string message, LogEntryType level) { lock (Lines) Lines.Add(message); }
        }

        sealed class Plugin : IHasContext
        {
            /// <summary>
            /// Answers every context request with a fixed string, so the caller's decoded reply can
            /// be compared exactly.
            /// </summary>
            public Task<string> GetContextAsync(CancellationToken ct) => Task.FromResult("Patient 4711");
        }

        [Fact]
        public async Task Rpc_StatusNotifyAndContextRequest_CrossBothEnds()
        {
            // The two ends are wired crosswise, so each one reads what the other writes.
            var a = new Pipe(); var b = new Pipe(); a.Peer = b; b.Peer = a;
            var log = new Log();
            var status = new TaskCompletionSource<State>();
            Action<State> onStatus = s => status.TrySetResult(s);
            // ToNotificationHandler adapts the typed status callback into a byte[] handler, and
            // TrySetResult keeps a repeated notification from throwing.
            var sepNotify = new Dictionary<string, Action<byte[]>> { { "status", onStatus.ToNotificationHandler(log) } };
            var pluginRequests = new Dictionary<string, Func<byte[], CancellationToken, Task<byte[]>>> { { "context", new ContextHandler(new Plugin()).HandleContextRequestAsync } };
            // Only the plugin end handles requests and only the sep end handles notifications, so
            // status flows from plugin to sep and context requests from sep to plugin.
            using var sep = new RpcConnection(a, log, sepNotify, new Dictionary<string, Func<byte[], CancellationToken, Task<byte[]>>>());
            using var plugin = new RpcConnection(b, log, new Dictionary<string, Action<byte[]>>(), pluginRequests);

            plugin.NotifyStatus(State.Running);
            Assert.Equal(State.Running, await status.Task);
            Assert.Equal("Patient 4711", Encoding.UTF8.GetString(await sep.Request("context", new byte[0], CancellationToken.None)));
            // An unknown request name is answered with an error, which the caller receives as an
            // Exception whose text contains "Unbekannter Request".
            var ex = await Assert.ThrowsAsync<Exception>(() => sep.Request("gibtsnicht", new byte[3], CancellationToken.None));
            Assert.Contains("Unbekannter Request", ex.Message);
        }

        // The peer closes the pipe while a request waits for its reply: the request fails instead of waiting forever.
        [Fact]
        public async Task Rpc_PipeGeschlossen_WartendeAnfrageEndet()
        {
            var a = new Pipe(); var b = new Pipe(); a.Peer = b; b.Peer = a;
            using var sep = new RpcConnection(a, new Log(), new Dictionary<string, Action<byte[]>>(), new Dictionary<string, Func<byte[], CancellationToken, Task<byte[]>>>());
            // No connection listens on b, so this request is never answered.
            var anfrage = sep.Request("context", new byte[0], CancellationToken.None);
            // Completing a's queue makes the sep end's pending read fail, and the 10-second
            // WhenAny turns a hang into a test failure.
            b.Schliessen();
            Assert.Same(anfrage, await Task.WhenAny(anfrage, Task.Delay(10000)));
            // The waiting request ends with ObjectDisposedException.
            await Assert.ThrowsAsync<ObjectDisposedException>(() => anfrage);
        }

        // A handler whose own timeout fires (nobody cancelled the request) answers the caller with an error.
        [Fact]
        public async Task Rpc_HandlerZeitueberschreitung_AntwortetMitFehler()
        {
            var a = new Pipe(); var b = new Pipe(); a.Peer = b; b.Peer = a;
            var log = new Log();
            Func<byte[], CancellationToken, Task<byte[]>> langsam = async (p, ct) =>
            {
                // The handler's own 50 ms token fires, not the request's token, and the plugin end
                // answers with "Anfrage abgebrochen.".
                using (var zeit = new CancellationTokenSource(50)) await Task.Delay(Timeout.Infinite, zeit.Token);
                return new byte[0];
            };
            using var sep = new RpcConnection(a, log, new Dictionary<string, Action<byte[]>>(), new Dictionary<string, Func<byte[], CancellationToken, Task<byte[]>>>());
            using var plugin = new RpcConnection(b, log, new Dictionary<string, Action<byte[]>>(), new Dictionary<string, Func<byte[], CancellationToken, Task<byte[]>>> { { "context", langsam } });
            var anfrage = sep.Request("context", new byte[0], CancellationToken.None);
            Assert.Same(anfrage, await Task.WhenAny(anfrage, Task.Delay(10000)));
            var ex = await Assert.ThrowsAsync<Exception>(() => anfrage);
            Assert.Equal("Anfrage abgebrochen.", ex.Message);
        }

        [Fact]
        public void Config_FromSePEnvironment()
        {
            // Only keys prefixed SeP_ are taken and the prefix is dropped, so "Path" is absent and
            // "ConnectionStrings:Main" is found as "main".
            var config = DictConfig.LoadFromEnvironmentVariables(new System.Collections.Hashtable
            {
                { "SeP_PVS", "el" }, { "SeP_HttpSysPrefixes", "http://+:8080/sp/;nix" },
                { "SeP_ConnectionStrings:Main", "Data Source=x" }, { "Path", "/bin" }
            });
            Assert.Equal(PVS.EL, config.GetPvs());
            Assert.Equal(new[] { new Uri("http://localhost:8080/sp/") }, config.GetNancyHostBaseUris());
            Assert.Equal("Data Source=x", config.GetConnectionString("main"));
            Assert.Null(config["Path"]);
        }

        [Fact]
        public async Task ConnectionAdapter_TalksToServiceProvider()
        {
            // Random.Next's upper bound is exclusive, so ports 20000–48999 are tried until Start
            // succeeds.
            HttpListener listener = null; int port = 0;
            for (var rnd = new Random(); listener == null; )
            {
                port = rnd.Next(20000, 49000);
                try { listener = new HttpListener(); listener.Prefixes.Add($"http://127.0.0.1:{port}/"); listener.Start(); }
                catch (HttpListenerException) { listener = null; }
            }
            // Keys are request paths with /Inst/serviceprovider/ removed, matching the instance
            // name "Inst" passed to ConnectionInformation.
            var answers = new Dictionary<string, string>
            {
                { "status", "Running" }, { "plugins", "XArchiv" }, { "plugins/XArchiv/version", "2.1.0" },
                { "plugins/XArchiv/status", "Broken" }, { "plugins/XArchiv/activated", "False" }, { "plugins/XArchiv/config", "a=1" }
            };
            var puts = new ConcurrentQueue<string>();
            // The background loop records each PUT as path=body and always answers 200, while a
            // GET to an unknown path gets 404 with an empty body.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var c = await listener.GetContextAsync();
                    var path = c.Request.Url.AbsolutePath.Substring("/Inst/serviceprovider/".Length);
                    if (c.Request.HttpMethod == "PUT") puts.Enqueue(path + "=" + new System.IO.StreamReader(c.Request.InputStream).ReadToEnd());
                    c.Response.StatusCode = answers.ContainsKey(path) || c.Request.HttpMethod == "PUT" ? 200 : 404;
                    var body = Encoding.UTF8.GetBytes(answers.TryGetValue(path, out var v) ? v : "");
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });
            // Stopping the listener in finally sets IsListening to false, which ends the server
            // loop.
            try
            {
                var adapter = new ConnectionAdapter();
                adapter.InitHttpConnection(new ConnectionInformation("127.0.0.1", port, "Inst"));
                Assert.True(await adapter.GetServiceProviderReadyStatusAsync());
                var plugin = Assert.Single(await adapter.GetPluginListAsync());
                // The plain-text answers are parsed: "2.1.0" as a Version, "Broken" as
                // State.Broken and "False" as inactive.
                Assert.Equal(new Version(2, 1, 0), plugin.PluginVersion);
                Assert.Equal(State.Broken, plugin.PluginStatus);
                Assert.False(plugin.IsPluginActive);
                Assert.Equal("a=1", plugin.PluginConfiguration);
                await adapter.ActivatePluginAsync("XArchiv");
                // Activation is sent as a PUT of "true" to plugins/XArchiv/activated.
                Assert.Contains("plugins/XArchiv/activated=true", puts);
            }
            finally { listener.Stop(); }
        }
    }
}
