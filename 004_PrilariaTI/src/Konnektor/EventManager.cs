/*
 * Runs a TCP server that receives CETP event messages, optionally over TLS, and raises them as
 * .NET events. Start resolves the host to an address and refuses to bind if the port already shows
 * up among the machine's active TCP listeners or connections. It then starts a background accept
 * loop that gives each client its own worker task. Each worker reads a four-byte "CETP" header, a
 * four-byte big-endian length and that many bytes of XML, deserializes an Event, converts it to a
 * KonEreignis and raises KonnektorEventOccured. Stop and Dispose rely on the token source and
 * listener that a successful Start creates.
 */
using Prilaria.Common;
using Prilaria.Logger;
using Prilaria.TI.OPB4;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Prilaria.TI.Konnektor
{
    public class EventManager : IDisposable
    {
        /// <summary>
        /// ASCII marker that the worker compares against the first four bytes it reads from a
        /// connection.
        /// </summary>
        private const string CETPHEADER = "CETP";
        private string _url;
        private System.Net.Sockets.TcpListener _tcpListener;
        public string _host { get; private set; }
        public int _port { get; private set; }
        public EventServiceBinding evtService { get; set; }
        /// <summary>
        /// Server certificate presented in the TLS handshake when _useTls is set, so it has to be
        /// assigned before clients connect.
        /// </summary>
        public X509Certificate2 _zertifikat { get; set; }

        private bool disposed;
        /// <summary>
        /// One task per accepted connection; tasks that ran to completion are pruned after each
        /// accept, and Stop awaits whatever remains.
        /// </summary>
        private List<Task> _workerTasks;
        private Task _listenerTask;
        /// <summary>
        /// Created in Start; cancelling it ends the accept loop and, through the registration in
        /// each worker, closes open client sockets.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private bool _useTls;
        
        public EventManager(string host, int port, bool tlUseTls = false)
        {
            _url = string.Format("cetp://{0}", host);
            _host = host;
            _port = port;
            _workerTasks = new List<Task>();
            _useTls = tlUseTls;
        }

        /// <summary>
        /// Returns 0 once the listener is started and -1 on any failure (port in use, socket error,
        /// name resolution error); failures are logged rather than thrown.
        /// </summary>
        public int Start()
        {
            int rc = -1;

            try
            {
                IPAddress localAddress = IPAddress.Loopback;
                if (!IPAddress.TryParse(_host, out localAddress))
                {
                    IPHostEntry host = Dns.GetHostEntry(_host);
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            localAddress = ip;
                            break;
                        }
                    }
                }

                // The port counts as taken whatever local address uses it, e.g. an outgoing
                // connection whose local port is 8080 blocks a start on 8080.
                bool portIsEmpty = true;
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                IPEndPoint[] endPoints = ipGlobalProperties.GetActiveTcpListeners();
                foreach (TcpConnectionInformation info in ipGlobalProperties.GetActiveTcpConnections())
                {
                    if (info.LocalEndPoint.Port == _port)
                    {
                        portIsEmpty = false;
                        break;
                    }
                }
                foreach (IPEndPoint item in endPoints)
                {
                    if (item.Port == _port)
                    {
                        portIsEmpty = false;
                        break;
                    }
                }

                if (portIsEmpty == true)
                {
                    try
                    {
                        _tcpListener = new TcpListener(localAddress, _port);
                        _tcpListener.Start();
                        rc = 0; //OK

                        _cancellationTokenSource = new CancellationTokenSource();
                        // The accept loop runs on a thread-pool task, so Start returns right away
                        // with rc already set to 0.
                        _listenerTask = Task.Run(async () =>
                        {
                            await StartListenerAndWorkerTasks(_cancellationTokenSource.Token);
                        });

                        Logger.Write("EventManager (CETP-Server) gestartet an " + localAddress +
                          ":" + _port + " ...", LogLevel.Info);
                    }
                    catch (SocketException ex)
                    {
                        Logger.Write("Start des CETP-Lauschers gescheitert.", ex, LogLevel.Fehler);
                    }
                }
                else
                {
                    Logger.Write("Start des CETP-Lauschers gescheitert, da Port " + _port +
                      " bereits belegt ist.", LogLevel.Fehler);
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Start des CETP-Lauschers gescheitert, unbekannter Fehler.", ex,
                  LogLevel.Fehler);
            }
            return rc;
        }

        /// <summary>
        /// The token is only checked between accepts, so Stop also stops the listener to make the
        /// pending accept fail; that exception is logged like any other and the loop then sees the
        /// cancellation and exits.
        /// </summary>
        private async Task StartListenerAndWorkerTasks(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var client = await _tcpListener.AcceptTcpClientAsync().ConfigureAwait(false);

                    Logger.Write("Verbindungsanfrage vom CETP-Server akzeptiert " +
                        _tcpListener.Server.LocalEndPoint.ToString() + ", erwarte TLS " + _useTls.ToString(), LogLevel.Info);

                    _workerTasks.Add(Task.Run(async () =>
                    {
                        // If cancellation arrives while the worker is still reading, the
                        // registration closes the client and unblocks the read; disposing the
                        // registration detaches it once the worker ends.
                        using (ct.Register(() => client.Close()))
                        {
                            await StartWorkerTaskAsync(client).ConfigureAwait(false);
                        }
                    }));
                    // Only tasks in state RanToCompletion are removed; workers catch their own
                    // exceptions, so they normally end in that state.
                    _workerTasks.RemoveAll(task => task.Status == TaskStatus.RanToCompletion);
                }
                catch (Exception ex)
                {
                    Logger.Write("Verbindungsanfrage an CETP-Lauschers gescheitert.", ex, LogLevel.Fehler);
                }
            }
            _tcpListener.Stop();
        }

        /// <summary>
        /// Order matters: cancel first, then stop the listener so the pending accept returns, then
        /// wait for the loop and finally for all workers.
        /// </summary>
        public async Task Stop()
        {
            try
            {
                _cancellationTokenSource.Cancel();
                _tcpListener.Stop();
                await _listenerTask;
                await Task.WhenAll(_workerTasks);
                Logger.Write("EventManager (CETP-Server) erfolgreich gestoppt an " +
                    _host + ":" + _port + " ...", LogLevel.Info);
            }
            catch (Exception ex)
            {
                Logger.Write("Start des CETP-Lauschers gescheitert, unbekannter Fehler.", ex, LogLevel.Fehler);
            }
        }

        #region Ausloesungsnah
        /// <summary>
        /// With TLS the stream authenticates as server, asks for a client certificate, allows TLS
        /// 1.1 or 1.2 and skips revocation checks; the peer certificate is judged by
        /// Krypto.RemoteCertificateValidationCallback.
        /// </summary>
        private Stream CreateStream(TcpClient client)
        {
            if (_useTls)
            {
                var sslStream = new SslStream(client.GetStream(), false,
                  new RemoteCertificateValidationCallback(Krypto.RemoteCertificateValidationCallback));
                try
                {
                    sslStream.AuthenticateAsServer(_zertifikat, true, SslProtocols.Tls11 | SslProtocols.Tls12, false);                    
                }
                catch (AuthenticationException ex)
                {
                    Logger.Write(string.Concat("Kann SSL-Stream zum Empfang einer CETP-Nachricht nicht erstellen."), ex, LogLevel.Fehler);
                }
                catch (IOException ex)
                {
                    Logger.Write(string.Concat("Kann SSL-Stream zum Empfang einer CETP-Nachricht nicht erstellen."), ex, LogLevel.Fehler);
                }
                return sslStream;
            }
            return client.GetStream();
        }

        /// <summary>
        /// Handles exactly one frame per connection: "CETP", a 4-byte length, then the XML body;
        /// the client is closed in finally whatever happens.
        /// </summary>
        private async Task StartWorkerTaskAsync(TcpClient client)
        {            
            // The 20000-byte buffer first holds the header and is then reused for each chunk of
            // the body.
            byte[] buffer = new byte[20000];
            byte[] xmlLenBuffer = new byte[4];
            int i = 1;
            uint xmlLen = 0;
            try
            {
                using (Stream stream = CreateStream(client))
                {
                    Logger.Write("EventManager.StartWorkerTaskAsync()", LogLevel.Info);
                    for (i = 0; i < 4; i++)
                    {
                        byte b = (byte)stream.ReadByte();
                        buffer[i] = b;
                    }

                    if (i == 4 && Encoding.ASCII.GetString(buffer, 0, 4) == CETPHEADER)
                    {
                        for (i = 0; i < 4; i++)
                        {
                            byte b = (byte)stream.ReadByte();
                            xmlLenBuffer[i] = b;
                        }

                        // The length arrives most significant byte first, so on little-endian
                        // hosts it is reversed before conversion, e.g. bytes 00 00 01 2C give 300.
                        if (BitConverter.IsLittleEndian)
                        {
                            xmlLenBuffer = xmlLenBuffer.Reverse().ToArray();
                        }

                        xmlLen = BitConverter.ToUInt32(xmlLenBuffer, 0);

                        byte[] xmlBytes;
                        long xmlRead = 0;
                        using (MemoryStream xmlData = new MemoryStream())
                        {
                            // Each read asks for at most the smaller of buffer size and bytes
                            // left, e.g. a length of 45000 is read in requests of 20000, 20000 and
                            // 5000; end of stream stops the loop early with a shorter body.
                            while (xmlRead < xmlLen)
                            {
                                int toRead = (int)Math.Min((long)buffer.Length, (long)xmlLen - xmlRead);
                                i = await stream.ReadAsync(buffer, 0, toRead).ConfigureAwait(false);
                                if (i > 0)
                                {
                                    xmlData.Write(buffer, 0, i);
                                    xmlRead += i;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            xmlBytes = xmlData.ToArray();
                        }
                        // Logs the complete XML payload at Info level.
                        Logger.Write(Encoding.UTF8.GetString(xmlBytes), LogLevel.Info);

                        var serializer = new XmlSerializer(typeof(Event));
                        // A deserialization error is caught below, so no event is raised for that
                        // connection.
                        Event evt = (Event)serializer.Deserialize(new MemoryStream(xmlBytes));
                        
                        KonEreignis kevt = ConvertEvent(evt);

                        OnCardEventOccured(kevt);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Fehler beim Socket-Auslesen (CETP-Event).", ex, LogLevel.Fehler);            
            }
            finally
            {
                if (client != null)
                {
                    client.Close();
                }
            }
        }

        /// <summary>
        /// Copies the Message key/value pairs into SlProperties and keeps its stored form as
        /// Parameter; Severity and Type are cast by numeric value, which relies on the two enums
        /// having matching underlying values.
        /// </summary>
        private KonEreignis ConvertEvent(Event evt)
        {
            KonEreignis result = new KonEreignis();
                SlProperties properties = new SlProperties();
                foreach (Event.EventParameter p in evt.Message)
                {
                properties.SetProperty(p.Key, p.Value);
                }
            result.Parameter = properties.Store();
            result.Severity = (KonEreignis.SeverityType)evt.Severity;
            result.SubscriptionID = evt.SubscriptionID;
            result.Topic = evt.Topic;
            result.Type = (KonEreignis.EventType)evt.Type;

            return result;
        }

        #endregion
        #region Events
        public event EventHandler<KonnektorEventArgs> KonnektorEventOccured;
        /// <summary>
        /// Runs on the worker's task, so handlers execute synchronously there and any exception
        /// they throw is caught and logged by the worker.
        /// </summary>
        private void OnCardEventOccured(KonEreignis data)
        {
            if (KonnektorEventOccured != null)
            {
                Logger.Write("KonEreignis empfangen, löse EventHandler im Eventmanager aus...", LogLevel.Info);
                KonnektorEventOccured(this, new KonnektorEventArgs(data));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the server only if Start created a token source that is not yet cancelled,
        /// blocking on Stop; the disposed flag turns repeated calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;            

            if (disposing)
            {
                if (_cancellationTokenSource != null && !_cancellationTokenSource.Token.IsCancellationRequested)
                {   
                    Stop().GetAwaiter().GetResult();                    
                }               
            }

            disposed = true;
        }
        #endregion
    }
}
