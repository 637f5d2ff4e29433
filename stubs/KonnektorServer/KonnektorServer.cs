// Stand-in for the TI Konnektor, a device that is not here: a plain HttpListener on 127.0.0.1 only that answers
// 004's KonnektorClient (service directory, SOAP services, CETP events, ePA) from state it keeps in memory.
// Every service is served at http://127.0.0.1:{Port}/{ServiceName}; the ePA services are in EpaDienste.cs.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace KonnektorServer
{
    public sealed partial class KonnektorServer : IDisposable
    {
        /// <summary>
        /// Each request is handled on its own task. The ePA paths are tried first, then the other
        /// services, and any other path gets a 404 with the path as text.
        /// </summary>
        private HttpListener _listener;

        public int Port { get; private set; }

        /// <summary>Starts listening on http://127.0.0.1:{port}/.</summary>
        public void Starten(int port)
        {
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Annehmen);
        }

        public void Beenden()
        {
            _listener?.Close();
            _listener = null;
        }

        public void Dispose() => Beenden();

        private async Task Annehmen()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync();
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
                var pfad = ctx.Request.Url.AbsolutePath.Trim('/');
                byte[] anfrage;
                using (var ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    anfrage = ms.ToArray();
                }

                if (BeantworteEpa(ctx, pfad, anfrage))
                {
                    return;
                }

                if (Beantworte(ctx, pfad, anfrage))
                {
                    return;
                }

                Antworten(ctx, HttpStatusCode.NotFound, "text/plain", Encoding.UTF8.GetBytes(pfad));
            }
            catch (Exception e)
            {
                try { Antworten(ctx, HttpStatusCode.InternalServerError, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
                catch (Exception) { /* the client has gone */ }
            }
        }

        private static void Antworten(HttpListenerContext ctx, HttpStatusCode status, string contentType, byte[] inhalt)
        {
            ctx.Response.StatusCode = (int)status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = inhalt.Length;
            ctx.Response.OutputStream.Write(inhalt, 0, inhalt.Length);
            ctx.Response.Close();
        }
    }
}
