/*
 * Implements a COM-visible client that host applications use to send, show and receive eAU
 * documents and to run a background fetch. The property setters copy each value into one static
 * Kontext shared by every instance in the process and clear _initialisiert. Each public operation
 * first calls Initialisierung, which loads the connector data and the client certificate into
 * Kontext and creates the local table if needed. Twenty seconds after construction a one-shot
 * timer checks the stored configuration and may start a watch timer. Each watch tick fetches
 * messages and raises TimerFired on the dispatcher of the thread that created the client.
 */
using Hl7.Fhir.Model;
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Windows;
using Prilaria.Common;
using Prilaria.Eau.Data;
using Prilaria.Eau.Dto;
using Prilaria.Eau.Helper;
using Prilaria.Connect.Helper;
using Prilaria.Logger;
using Prilaria.Style.Wpf.SkinOrganization;
using System.Windows.Threading;
using System.Collections.Generic;

namespace Prilaria.Eau
{

    //https://learn.microsoft.com/en-us/cpp/dotnet/how-to-implement-com-connection-points-in-dotnet-clients
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("FA540694-8D5D-4E1C-B748-612CDE782794")]
    [ComSourceInterfaces(typeof(IEauEvents))]
    [ProgId("Prilaria.Eau.EauClient")]
    public class EauClient : IEauClient
    {
        /// <summary>
        /// Initialisierung runs its setup whenever this is false, and every setter below sets it
        /// back to false.
        /// </summary>
        private bool _initialisiert = false;
        /// <summary>
        /// Makes sure the skin is read from the ini only once, as soon as both ElPfad and Station
        /// are known, whichever of them is set first.
        /// </summary>
        private bool _skinGesetzt = false;

        private string _elPfad;
        public string ElPfad
        {
            get => _elPfad;
            set
            {
                _elPfad = value;
                Kontext.ElPfad = _elPfad;
                _initialisiert = false;
                if (!string.IsNullOrEmpty(_station) && !string.IsNullOrEmpty(_elPfad) && !_skinGesetzt)
                {
                    SkinOrganizer.ReadSkinValueFromIni(ElPfad, Station);
                    _skinGesetzt = true;
                }
            }
        }

        private string _station;

        public string Station
        {
            get => _station;
            set
            {
                _station = value;
                Kontext.Station = _station;
                _initialisiert = false;
                if (!string.IsNullOrEmpty(_station) && !string.IsNullOrEmpty(_elPfad) && !_skinGesetzt)
                {
                    SkinOrganizer.ReadSkinValueFromIni(ElPfad, Station);
                    _skinGesetzt = true;
                }
            }
        }

        private string _mandant;
        public string Mandant
        {
            get => _mandant;
            set
            {
                _mandant = value;
                Kontext.Mandant = _mandant;
                _initialisiert = false;
            }
        }

        private bool _istNebenstelle;
        public bool IstNebenstelle
        {
            get => _istNebenstelle;
            set
            {
                _istNebenstelle = value;
                Kontext.IstNebenstelle = _istNebenstelle;
                _initialisiert = false;
            }
        }

        private bool _istTestModus;
        public bool IstTestModus
        {
            get => _istTestModus;
            set
            {
                _istTestModus = value;
                Kontext.IstTestModus = _istTestModus;
                _initialisiert = false;
            }
        }

        private string _login;
        public string Login
        {
            get => _login;
            set
            {
                _login = value;
                Kontext.Login = _login;
                _initialisiert = false;
            }
        }

        private static readonly object _creationLock = new object();

        /// <summary>
        /// Shared by all EauClient instances and by EauHelper through the static Kontext property.
        /// </summary>
        private static Kontext _kontext;

        public static Kontext Kontext
        {
            get
            {
                // Uses a lock for thread safety
                if (_kontext == null)
                {
                    // Double-checked locking: the second null test stops two threads that both saw
                    // null from creating two Kontext objects.
                    lock (_creationLock)
                    {
                        if (_kontext == null)
                        {
                            _kontext = new Kontext();
                        }
                    }
                }
                return _kontext;
            }
        }



        public delegate void ParamEventHandler(string param);
        public event ParamEventHandler TimerFired;

        /// <summary>
        /// Timer interval in milliseconds. The default applies until CheckAbruf reads eauIntervall
        /// as minutes and overwrites it.
        /// </summary>
        private int _intervall = 60005; //einmal pro Minute

        private Timer _timer;

        private Dispatcher _dispatcher;

        private bool IsRunning;

        public EauClient()
        {
            // This sets TLS 1.2 for the whole process, not only for this client.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Logger.Instance.Debug("=======================");
            Logger.Instance.Debug("Instanzierung EauClient");
            Logger.Instance.Debug("=======================");

            Logger.Instance.Debug("Thread ctor: " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());

            // Captures the dispatcher of the creating thread, usually the host's UI thread, so
            // that timer results can be marshalled back to it.
            _dispatcher = Dispatcher.CurrentDispatcher;

            //Timer zur Abfrage, ob Abruf-Watcher Timer eingeschaltet wurde
            var startTimer = new System.Timers.Timer(20000);
            startTimer.Elapsed += StartTimer_Elapsed;
            startTimer.AutoReset = false;
            startTimer.Start();
        }

        private void RunOnUiThread(Action action)
        {
            Logger.Instance.Debug("RunOnUiThreadThread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
            Logger.Instance.Debug("RunOnUiThreadDispatcher " + _dispatcher.Thread.ManagedThreadId.ToString());

            //https://stackoverflow.com/a/1978689
            if (_dispatcher?.CheckAccess() ?? false)
            {
                // we are already on the correct thread
                action?.Invoke();
                return;
            }

            _dispatcher?.Invoke(action);
        }

        /// <summary>
        /// Prüft, ob der Abruf-Watcher Timer aktiv ist.
        /// </summary>
        /// <returns></returns>
        bool CheckAbruf()
        {
            try
            {
                var ds = new Prilaria.Connect.Data.DataService(_kontext, Logger.Instance);
                // Config keys carry the Kontext suffix, so each setting is looked up per suffix.
                var station = ds.GetConfig("eauStation" + _kontext.GetSuffix());
                //Abruf muss aktiv sein
                //und Station muss auch aktiv sein
                if (ds.GetConfig("eauAbruf" + _kontext.GetSuffix())?.Value == "J"
                    && station != null
                    && station.Value == _kontext.Station)
                {
                    var intervall = ds.GetConfig("eauIntervall" + _kontext.GetSuffix());
                    if (intervall != null && int.TryParse(intervall.Value, out var i))
                    {
                        // Minutes are converted to milliseconds; for example, "5" gives 300000. A
                        // value that does not parse keeps the previous interval.
                        _intervall = i * 1000 * 60;
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Instance?.Error(e, "Fehler bei Checkabruf()");
            }

            return false;
        }

        //Startet den Watchtimer, wenn in eKonfigExt die Konfiguration hinterlegt ist, dass es automatisch abgerufen werden soll
        private void StartTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Console.WriteLine(sender);
            if (sender is Timer timer)
            {
                // Unsubscribes so the one-shot start check cannot run a second time.
                timer.Elapsed -= StartTimer_Elapsed;
            }

            if (CheckAbruf())
            {
                _timer = new System.Timers.Timer(_intervall);
                _timer.Elapsed += _timer_Elapsed;
                // AutoReset is false, so the timer fires once and is restarted in the finally
                // block of _timer_Elapsed. A slow fetch therefore never overlaps the next tick.
                _timer.AutoReset = false;
                _timer.Start();
            }
            

        }

        //Event-Handler für den Watch-Timer, der die Elemente abruft
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The configuration is checked again on every tick. Returning here skips the restart,
            // so polling stops until StartTimer is called.
            if (!CheckAbruf())
            {
                return;
            }

            if (_kontext != null)
            {
                Initialisierung();
                // Skips this tick if a previous fetch is still running.
                if (IsRunning)
                {
                    return;
                }

                try
                {
                    IsRunning = true;
                    var receiveVm = new ReceiveViewModel(_kontext, null);
                    // The asynchronous fetch is awaited synchronously on the timer thread.
                    var ids = receiveVm.Receive("").GetAwaiter().GetResult();
                    // A null result means the fetch did not succeed. The view model's Rueckmeldung
                    // is then passed on to the host as it stands.
                    if(ids == null)
                    {
                        Logger.Instance.Debug("TimerFired " + receiveVm.Rueckmeldung);
                        //als Rückgabe des Events immer json-Serialisiertes Properties-Objekte zurück geben
                        RunOnUiThread(() =>
                        {
                            TimerFired?.Invoke(receiveVm.Rueckmeldung);
                        });
                        return;
                    }
                    
                    var props = new Properties();
                    props["Erfolgreich"] = "J";
                    // Received ids are joined with semicolons; for example, ids a and b give
                    // "a;b".
                    props["Ids"] = string.Join(";", ids);
                    Logger.Instance.Debug("TimerFired " + props.Store());
                    //als Rückgabe des Events immer json-Serialisiertes Properties-Objekte zurück geben
                    RunOnUiThread(() =>
                    {
                        TimerFired?.Invoke(props.Store());
                    });

                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                    var props = new Properties();
                    props["Erfolgreich"] = "N";
                    // Any exception becomes a failure payload with Erfolgreich "N" and the
                    // exception message, so the host always gets an event.
                    props["Fehler"] = ex.Message;
                    Logger.Instance.Debug("TimerFired " + props.Store());
                    //als Rückgabe des Events immer json-Serialisiertes Properties-Objekte zurück geben
                    RunOnUiThread(() =>
                    {
                        TimerFired?.Invoke(props.Store());
                    });
                }
                finally
                {
                    IsRunning = false;
                    // Restarts the one-shot timer after success, a null result or an exception
                    // alike.
                    _timer.Start();
                }
            }
        }

        private void Initialisierung()
        {
            if (!_initialisiert)
            {
                Logger.Init(ElPfad, Station);
                var ds = new DataService(Kontext, null);
                try
                {
                    var konnetkor = ds.SelectKonnektor();
                    Kontext.KonnektorDaten = konnetkor;
                    // The certificate is reset first, so if loading fails below, Kontext is left
                    // without a certificate rather than with an old one.
                    Kontext.KonnektorCert = null;
                    if (!string.IsNullOrEmpty(konnetkor.CertPath))
                    {
                        var password = konnetkor.CertPass;
                        if (!string.IsNullOrWhiteSpace(password))
                        {
                            // A stored password is decrypted before use. An empty or blank
                            // password is passed on unchanged.
                            password = CryptoHelper.EntschluesselnPasswort(password);
                        }
                        // CertPath is taken as relative to ElPfad.
                        var file = System.IO.Path.Combine(Kontext.ElPfad, konnetkor.CertPath);
                        var cert = new X509Certificate2(file, password);
                        Logger.Instance.Debug("Clientzertifikat Konnektor");
                        Logger.Instance.Debug(cert.ToString());
                        Kontext.KonnektorCert = cert;
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.Error(e);
                    Logger.Instance.Error(e, "Fehler bei Öffnen des Zertifikatscontainers");
                }
                // The eAU table is created only when its dbf file is missing under
                // ElPfad\eForm<suffix>\eAU.
                if (!System.IO.File.Exists(System.IO.Path.Combine(Kontext.ElPfad, "eForm" + Kontext.GetSuffix(), "eAU", "eau.dbf")))
                {
                    ds.CreateEauTable();
                }
            }
        }


        public string SendEaus(string ids)
        {
            Initialisierung();

            var senden = new EauViewModel(_kontext, Logger.Instance);
            senden.LadeEaus(ids);
            var win = new EauView(senden);
            // The dialog is modal, so the result is read only after the user closes it.
            win.ShowDialog();

            return senden.Result;
        }

        public string SendEauStornos(string ids)
        {
            //Aktuell wird gleiche WPF-Oberfläche geladen wie für das Senden der EaUs
            //für zukünftige Anpassungen extra Methode
            return SendEaus(ids);
        }

        /// <summary>
        /// Opens a non-modal viewer for the stored eAU. The returned payload always has Erfolgreich
        /// "J", even when no record matches the id.
        /// </summary>
        public string ShowEau(string id)
        {
            Initialisierung();

            var ds = new DataService(Kontext, null);
            var dto = ds.SelectEaus(new List<string> { id }).FirstOrDefault();
            if (dto != null)
            {
                var eauHelper = new EauHelper(_kontext);
                var (xml, _) = eauHelper.GetEauXml(dto);

                var showStyler = new StylesheetView() { Xml = xml };
                showStyler.Show();
            }

            //als Rückgabe des Events immer json-Serialisiertes Properties-Objekte zurück geben
            var props = new Properties();
            props.SetProperty("Erfolgreich", "J");
            return props.Store();
        }

        public string ShowEauStorno(string id)
        {
            Initialisierung();

            var ds = new DataService(Kontext, null);
            var dto = ds.SelectEaus(new List<string> { id }).FirstOrDefault();
            if (dto != null)
            {
                var eauHelper = new EauHelper(_kontext);
                var (xml, _) = eauHelper.GetEauXml(dto);

                // IstStorno takes the record's Storniert flag, so the viewer can show a
                // cancellation.
                var showStyler = new StylesheetView() { Xml = xml, IstStorno = dto.Storniert };
                showStyler.Show();
            }

            //als Rückgabe des Events immer json-Serialisiertes Properties-Objekte zurück geben
            var props = new Properties();
            props.SetProperty("Erfolgreich", "J");
            return props.Store();
        }

        public string Receive(string ids)
        {
            Initialisierung();
            var receiveVm = new ReceiveViewModel(_kontext, null);
            receiveVm.Ids = ids;
            var receive = new ReceiveView(receiveVm);
            receive.ShowDialog();

            var receiveResult = receiveVm.Result;
            // A null Result means no ids were received, and the view model's Rueckmeldung is
            // returned as it stands.
            if (receiveResult == null)
            {
                return receiveVm.Rueckmeldung;
            }
            return new Properties()
            {
                ["Erfolgreich"] = "J",
                ["Ids"] = string.Join(";", receiveResult)
            }.Store();
        }

        /// <summary>
        /// Replaces any running watch timer. The new timer uses _intervall as CheckAbruf leaves it,
        /// not the intervall argument, and it is only started when the configuration allows
        /// fetching.
        /// </summary>
        public void StartTimer(int intervall)
        {
            Logger.Instance.Debug("StartTimerMethod");
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            if (CheckAbruf())
            {
                _timer = new System.Timers.Timer(_intervall);
                _timer.Elapsed += _timer_Elapsed;
                _timer.AutoReset = false;
                _timer.Start();
            }
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}
