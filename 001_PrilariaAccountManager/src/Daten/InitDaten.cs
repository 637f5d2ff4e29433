using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;
using Prilaria.TiAdapter;

namespace Prilaria.AccountManager.Daten
{
    /// <summary>
    /// Daten der Initialisierung: TI-Status von Mandant und Arbeitsplatz aus dem TiAdapter und der Aktionsmanager
    /// </summary>
    internal class InitDaten
    {
        public InitDaten(string elMandant, string elWinPfad, string platz, bool istNebenstelle, string elLokal, IAccountLogger logger)
        {
            InitFehler = "";
            logger.Logeintrag(" Nebenstelle: " + istNebenstelle);
            Status = new AccountManagerStatus();
            var tiAdapter = new TiAdapterClient(elWinPfad, platz);
            try
            {
                tiAdapter.Init(elMandant);
                var tiStatus = tiAdapter.GibTiStatus();
                Status.MandantInTi = tiStatus.MandantInTi;
                Status.PlatzInTi = tiStatus.PlatzInTi;
                Status.LokaleIpAdresse = tiAdapter.KonnektorDaten.CetpDaten.FirstOrDefault(c => c.Arbeitsplatz == platz)?.ArbeitsplatzIpv4 ?? "";
                if (string.IsNullOrEmpty(Status.LokaleIpAdresse))
                    Status.LokaleIpAdresse = ErmittelnLokaleIp(tiAdapter.KonnektorDaten.Url, logger);
            }
            catch (Exception ex)
            {
                logger.Logeintrag("Ausnahme bei der Initialisierung des TiAdapters", ex);
                InitFehler = "Die TI-Daten des Mandanten " + elMandant + " konnten nicht gelesen werden: " + ex.Message;
            }
            // Der Aktionsmanager liest seine Daten erst beim Gebrauch und wird auch nach einem Fehler angelegt
            AktionsManager = new Aktionen(tiAdapter, elWinPfad, platz, elLokal, logger);
            if (InitFehler == "" && Status.MandantInTi && Status.PlatzInTi)
                Status.SindRoutenGesetzt = AktionsManager.SindFdRoutenGesetzt();
        }

        /// <summary>
        /// "" oder der Fehlertext der Initialisierung
        /// </summary>
        public string InitFehler { get; private set; }

        public AccountManagerStatus Status { get; private set; }

        public Aktionen AktionsManager { get; private set; }

        /// <summary>
        /// lokale IPv4-Adresse wie im TiAdapter: die einzige des Rechners, sonst die der Verbindung zum Konnektor
        /// </summary>
        private static string ErmittelnLokaleIp(string konnektorUrl, IAccountLogger logger)
        {
            try
            {
                var adressen = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToList();
                if (adressen.Count == 1)
                    return adressen[0].ToString();
                // ein verbundener UDP-Socket sendet nichts, das System wählt aber die lokale Adresse der Route
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    socket.Connect(konnektorUrl, 8500);
                    return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Logeintrag("Die lokale IP-Adresse konnte nicht ermittelt werden", ex);
                return "";
            }
        }
    }
}
