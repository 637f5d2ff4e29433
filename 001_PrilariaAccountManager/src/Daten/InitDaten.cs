using System;
using System.Linq;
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
                    Status.LokaleIpAdresse = tiAdapter.DienstVerwaltung.ErmittelnLokaleIp();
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
    }
}
