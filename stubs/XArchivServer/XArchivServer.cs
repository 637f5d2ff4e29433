// Stand-in for the xArchiv server, another vendor's server that is not part of this tree.
// It answers, on 127.0.0.1 only, the REST calls of 025's RestAdapter under /{Instanz}/xarchiv/rest/
// (apikey, echo, pingmedidok, ping, PerformMediDokFeature, OpenDocument, GetExaminationInformation,
// KarteiSettings, OthersSettings, GetCategoryList) and the ASP.NET SignalR 2 connection of
// 025's SignalRConnection under /{Instanz}/xArchiv/signalr/signalr/ (the hub URL plus the client's default
// "/signalr"; negotiate, connect/start/send/abort over server-sent events, hub "SessionHub"). Its data (pairing, examinations with their documents,
// settings) is held in memory; what the clients asked for is kept in lists for inspection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace XArchivServer
{
    /// <summary>An examination in the archive with the references of its documents.</summary>
    public class Untersuchung
    {
        public string PatientId { get; set; }
        public string Id { get; set; }
        public string Beschreibung { get; set; }
        public string Kategorie { get; set; }
        public DateTime Datum { get; set; }
        public DateTime Speicherdatum { get; set; }
        public List<string> Dokumente { get; } = new List<string>();
    }

    /// <summary>A request that was carried out for a client, with the client's XarchivContext header.</summary>
    public class Auftrag
    {
        public string Art { get; set; }
        public string PatientId { get; set; }
        public string Wert { get; set; }
        public string Kontext { get; set; }
    }

    public sealed class XArchivServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, SseVerbindung> _verbindungen = new Dictionary<string, SseVerbindung>();
        private readonly Dictionary<string, string> _einstellungen =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["KarteiSettings"] = "{}", ["OthersSettings"] = "{}" };
        private long _nachrichtId;

        public string Instanz { get; }
        public int Port { get; }

        /// <summary>The key from pairing with the practice system; null while not paired.</summary>
        public string ApiKey { get; set; }

        public List<Untersuchung> Untersuchungen { get; } = new List<Untersuchung>();
        public List<Auftrag> Auftraege { get; } = new List<Auftrag>();

        /// <summary>The ClientInstancesDto objects that clients sent to SessionHub.AddSessionContext.</summary>
        public List<JObject> Sitzungen { get; } = new List<JObject>();

        public XArchivServer(string instanz)
        {
            Instanz = instanz;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            Task.Run(Annehmen);
        }

        /// <summary>
        /// Writes serviceprovider.ini into the practice system's ServiceProvider folder, as the
        /// ServiceProvider installation does, pointing at this server.
        /// </summary>
        public void SchreibeServiceProviderIni(string ordner)
        {
            Directory.CreateDirectory(ordner);
            File.WriteAllText(Path.Combine(ordner, "serviceprovider.ini"),
                $"[Install]\r\nHostName=127.0.0.1\r\nTCPPort={Port}\r\nUniqueIdentifier={Instanz}\r\n");
        }

        /// <summary>Asks every connected client for its session contexts (SessionHub.UpdateSessionContext).</summary>
        public void FrageSitzungenAb()
        {
            lock (_verbindungen)
            {
                foreach (var v in _verbindungen.Values)
                {
                    Senden(v, new JArray(new JObject { ["H"] = "SessionHub", ["M"] = "UpdateSessionContext", ["A"] = new JArray() }));
                }
            }
        }

        private async Task Annehmen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Bearbeiten(ctx));
            }
        }

        private void Bearbeiten(HttpListenerContext ctx)
        {
            try
            {
                var teile = ctx.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                if (teile.Length < 3 || !string.Equals(teile[0], Instanz, StringComparison.OrdinalIgnoreCase)
                                     || !teile[1].Equals("xarchiv", StringComparison.OrdinalIgnoreCase))
                {
                    Antworten(ctx, HttpStatusCode.NotFound, null);
                }
                else if (teile[2].Equals("rest", StringComparison.OrdinalIgnoreCase))
                {
                    Rest(ctx, teile.Skip(3).ToArray());
                }
                else if (teile.Length == 5 && teile[2].Equals("signalr", StringComparison.OrdinalIgnoreCase)
                                          && teile[3].Equals("signalr", StringComparison.OrdinalIgnoreCase))
                {
                    SignalR(ctx, teile[4].ToLowerInvariant());
                }
                else
                {
                    Antworten(ctx, HttpStatusCode.NotFound, null);
                }
            }
            catch (Exception e)
            {
                try { Antworten(ctx, HttpStatusCode.InternalServerError, JsonConvert.SerializeObject(e.Message)); }
                catch (Exception) { /* the client has gone */ }
            }
        }

        private void Rest(HttpListenerContext ctx, string[] pfad)
        {
            var methode = ctx.Request.HttpMethod;
            var aktion = pfad.Length > 0 ? pfad[0] : string.Empty;
            var kontext = ctx.Request.Headers["XarchivContext"];

            switch (methode + " " + aktion.ToLowerInvariant())
            {
                case "GET apikey":
                    Antworten(ctx, HttpStatusCode.OK, JsonConvert.SerializeObject(!string.IsNullOrEmpty(ApiKey)));
                    return;
                case "GET echo" when pfad.Length == 2:
                    Antworten(ctx, HttpStatusCode.OK, JsonConvert.SerializeObject(pfad[1]));
                    return;
                case "GET pingmedidok":
                    Antworten(ctx, HttpStatusCode.OK, null);
                    return;
                case "GET ping" when pfad.Length == 2:
                    Antworten(ctx, IstErreichbar(pfad[1]) ? HttpStatusCode.OK : HttpStatusCode.ServiceUnavailable, null);
                    return;
                case "POST performmedidokfeature" when pfad.Length >= 3 && kontext != null:
                    lock (Auftraege) Auftraege.Add(new Auftrag { Art = aktion, PatientId = pfad[1], Wert = pfad[2], Kontext = kontext });
                    Antworten(ctx, HttpStatusCode.OK, null);
                    return;
                case "POST opendocument" when pfad.Length >= 3 && kontext != null:
                    if (!UntersuchungenVon(pfad[1]).Any(u => u.Dokumente.Contains(pfad[2])))
                    {
                        Antworten(ctx, HttpStatusCode.NotFound, null);
                        return;
                    }

                    lock (Auftraege) Auftraege.Add(new Auftrag { Art = aktion, PatientId = pfad[1], Wert = pfad[2], Kontext = kontext });
                    Antworten(ctx, HttpStatusCode.OK, null);
                    return;
                case "GET getexaminationinformation" when pfad.Length == 2:
                    // The query's paging: offset examinations skipped, then at most limit (0 or none: all).
                    int.TryParse(ctx.Request.QueryString["offset"], out var offset);
                    int.TryParse(ctx.Request.QueryString["limit"], out var limit);
                    var seite = UntersuchungenVon(pfad[1]).Skip(offset);
                    Antworten(ctx, HttpStatusCode.OK, JsonConvert.SerializeObject((limit > 0 ? seite.Take(limit) : seite).Select(u => new
                    {
                        u.Id, Description = u.Beschreibung, Category = u.Kategorie, CategoryToken = u.Kategorie,
                        ExaminationDate = u.Datum.ToString("yyyy-MM-dd"), SaveDate = u.Speicherdatum.ToString("yyyy-MM-dd"),
                        NumberOfDocuments = u.Dokumente.Count
                    })));
                    return;
                case "GET getcategorylist":
                    lock (Untersuchungen)
                        Antworten(ctx, HttpStatusCode.OK, JsonConvert.SerializeObject(Untersuchungen.Select(u => u.Kategorie).Distinct()));
                    return;
                case "GET karteisettings":
                case "GET otherssettings":
                    lock (_einstellungen) Antworten(ctx, HttpStatusCode.OK, _einstellungen[aktion]);
                    return;
                case "PUT karteisettings":
                case "PUT otherssettings":
                    var json = JObject.Parse(Lesen(ctx)).ToString(Formatting.None);
                    lock (_einstellungen) _einstellungen[aktion] = json;
                    Antworten(ctx, HttpStatusCode.NoContent, null);
                    return;
                default:
                    Antworten(ctx, kontext == null && methode == "POST" ? HttpStatusCode.BadRequest : HttpStatusCode.NotFound, null);
                    return;
            }
        }

        private List<Untersuchung> UntersuchungenVon(string patientId)
        {
            lock (Untersuchungen) return Untersuchungen.Where(u => u.PatientId == patientId).ToList();
        }

        /// <summary>"ip&amp;port": whether a TCP connection to that address opens within three seconds.</summary>
        private static bool IstErreichbar(string ziel)
        {
            var teile = ziel.Split('&');
            if (teile.Length != 2 || !int.TryParse(teile[1], out var port)) return false;

            using (var client = new TcpClient())
            {
                try { return client.ConnectAsync(teile[0], port).Wait(TimeSpan.FromSeconds(3)) && client.Connected; }
                catch (Exception) { return false; }
            }
        }

        private void SignalR(HttpListenerContext ctx, string aktion)
        {
            var query = ctx.Request.QueryString;
            var token = query["connectionToken"];
            SseVerbindung verbindung = null;
            if (token != null) lock (_verbindungen) _verbindungen.TryGetValue(token, out verbindung);

            switch (aktion)
            {
                case "negotiate":
                    var id = Guid.NewGuid().ToString();
                    lock (_verbindungen) _verbindungen[id] = new SseVerbindung();
                    // This stub hands out one plain GUID as both ConnectionToken and ConnectionId
                    // and offers no WebSockets. An ASP.NET SignalR 2 server issues a protected
                    // connection token that differs from the connection id.
                    Antworten(ctx, HttpStatusCode.OK, new JObject
                    {
                        ["Url"] = $"/{Instanz}/xArchiv/signalr/signalr", ["ConnectionToken"] = id, ["ConnectionId"] = id,
                        ["KeepAliveTimeout"] = null, ["DisconnectTimeout"] = 30.0, ["ConnectionTimeout"] = 110.0,
                        ["TryWebSockets"] = false, ["ProtocolVersion"] = query["clientProtocol"] ?? "1.5",
                        ["TransportConnectTimeout"] = 5.0, ["LongPollDelay"] = 0.0
                    }.ToString(Formatting.None));
                    return;
                // Only the serverSentEvents transport is served, and there is no reconnect action.
                // An ASP.NET SignalR 2 server also offers longPolling and handles reconnect; here
                // those requests fall through to BadRequest.
                case "connect" when verbindung != null && query["transport"] == "serverSentEvents":
                    var response = ctx.Response;
                    response.ContentType = "text/event-stream";
                    response.SendChunked = true;
                    lock (verbindung)
                    {
                        verbindung.Antwort = response;
                        Schreiben(verbindung, "data: initialized\n\n");
                    }

                    Senden(verbindung, new JArray(), init: true);
                    return;
                case "start" when verbindung?.Antwort != null:
                    Antworten(ctx, HttpStatusCode.OK, "{\"Response\":\"started\"}");
                    // As on connecting to the hub: the server asks the new client for its sessions.
                    Senden(verbindung, new JArray(new JObject { ["H"] = "SessionHub", ["M"] = "UpdateSessionContext", ["A"] = new JArray() }));
                    return;
                case "ping":
                    Antworten(ctx, HttpStatusCode.OK, "{\"Response\":\"pong\"}");
                    return;
                case "send" when verbindung != null:
                    Antworten(ctx, HttpStatusCode.OK, Aufruf(Lesen(ctx)).ToString(Formatting.None));
                    return;
                case "abort":
                    if (verbindung != null)
                    {
                        lock (_verbindungen) _verbindungen.Remove(token);
                        lock (verbindung) verbindung.Antwort?.Abort();
                    }

                    Antworten(ctx, HttpStatusCode.OK, null);
                    return;
                default:
                    Antworten(ctx, HttpStatusCode.BadRequest, null);
                    return;
            }
        }

        /// <summary>A hub call from a client ("data={H,M,A,I}" form body); returns the result message.</summary>
        private JObject Aufruf(string form)
        {
            var daten = form.StartsWith("data=") ? Uri.UnescapeDataString(form.Substring(5).Replace('+', ' ')) : form;
            var aufruf = JObject.Parse(daten);
            var ergebnis = new JObject { ["I"] = aufruf["I"] };

            if (string.Equals((string)aufruf["H"], "SessionHub", StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)aufruf["M"], "AddSessionContext", StringComparison.OrdinalIgnoreCase)
                && aufruf["A"] is JArray args && args.Count == 1 && args[0] is JObject sitzung)
            {
                lock (Sitzungen) Sitzungen.Add(sitzung);
            }
            else
            {
                ergebnis["E"] = $"'{aufruf["M"]}' method could not be resolved.";
            }

            return ergebnis;
        }

        private void Senden(SseVerbindung verbindung, JArray nachrichten, bool init = false)
        {
            var nachricht = new JObject { ["C"] = "s-0," + System.Threading.Interlocked.Increment(ref _nachrichtId), ["M"] = nachrichten };
            if (init) nachricht["S"] = 1;

            lock (verbindung)
            {
                if (verbindung.Antwort != null) Schreiben(verbindung, "data: " + nachricht.ToString(Formatting.None) + "\n\n");
            }
        }

        private static void Schreiben(SseVerbindung verbindung, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            try
            {
                verbindung.Antwort.OutputStream.Write(bytes, 0, bytes.Length);
                verbindung.Antwort.OutputStream.Flush();
            }
            catch (Exception)
            {
                verbindung.Antwort = null;
            }
        }

        private static string Lesen(HttpListenerContext ctx)
        {
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
        }

        private static void Antworten(HttpListenerContext ctx, HttpStatusCode status, string json)
        {
            ctx.Response.StatusCode = (int)status;
            if (json != null)
            {
                var bytes = Encoding.UTF8.GetBytes(json);
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            ctx.Response.Close();
        }

        public void Dispose()
        {
            lock (_verbindungen)
            {
                foreach (var v in _verbindungen.Values) lock (v) v.Antwort?.Abort();
                _verbindungen.Clear();
            }

            _listener.Close();
        }

        private sealed class SseVerbindung
        {
            public HttpListenerResponse Antwort;
        }
    }
}
