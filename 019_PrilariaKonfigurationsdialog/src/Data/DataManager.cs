using Prilaria.Common.Database;
using Prilaria.Konfigurationsdialog.Logging;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace Prilaria.Konfigurationsdialog.Data
{
    /// <summary>
    /// Facade of the dialog: one TiAdapterClient for ElPfad and workstation, shared by the managers.
    /// </summary>
    internal class DataManager
    {
        private readonly Verbindungsinformationen _verbindungsinformationen;
        private readonly IKonfigurationLogger _logger;
        private readonly TiAdapterClient _tiAdapterClient;
        private readonly KonnektorManager _konnektorManager = new KonnektorManager();
        private readonly MandantManager _mandantManager = new MandantManager();
        private readonly KonnektorAdminManager _konnektorAdminManager = new KonnektorAdminManager();

        internal KartenManager KartenManager { get; } = new KartenManager();
        internal TerminalManager TerminalManager { get; } = new TerminalManager();

        internal DataManager(Verbindungsinformationen verbindungsinformationen, IKonfigurationLogger logger)
        {
            _verbindungsinformationen = verbindungsinformationen;
            _logger = logger;
            _tiAdapterClient = new TiAdapterClient(verbindungsinformationen.ElPfad, verbindungsinformationen.Arbeitsplatz);
            _konnektorManager.Initialisieren(_tiAdapterClient, logger);
            _mandantManager.Initialisieren(_tiAdapterClient, logger);
            KartenManager.Initialisieren(_tiAdapterClient, logger);
            TerminalManager.Initialisieren(_tiAdapterClient, logger);
            VersucheTiAdapterClientZuInitialisieren();
        }

        /// <summary>
        /// Init reads the Mandant, its Konnektor and the services. It fails as long as no Mandant or
        /// Konnektor is stored; the dialog then goes on with the tables alone, so the failure is only
        /// logged. The admin data follow the Konnektor now connected.
        /// </summary>
        internal void VersucheTiAdapterClientZuInitialisieren()
        {
            try
            {
                _tiAdapterClient.Init(_verbindungsinformationen.Elmandant);
            }
            catch (Exception ex)
            {
                _logger.Fehler(ex, "Der TiAdapter konnte für den Mandanten " + _verbindungsinformationen.Elmandant + " nicht initialisiert werden.", false);
            }
            _konnektorAdminManager.Initialisieren(_tiAdapterClient, _logger);
        }

        #region Konnektor
        internal KonnektorModel GibVerbundenenKonnektor() => _konnektorManager.GibVerbundenenKonnektor();
        internal void HinzufuegenKonnektor(KonnektorModel konnektor) => _konnektorManager.HinzufuegenKonnektor(konnektor);
        internal void LoeschenKonnektor(int konnektorId) => _konnektorManager.LoeschenKonnektor(konnektorId);
        internal void AendernKonnektordaten(KonnektorModel konnektor) => _konnektorManager.AendernKonnektordaten(konnektor);
        #endregion

        #region Mandant
        /// <summary>
        /// The Konnektor's Mandant for the EL-Mandant of this start, or an empty one.
        /// </summary>
        internal MandantenModel GibVerbundenenMandant(int konnektorId)
        {
            return _mandantManager.GibAlleMandanten(konnektorId)
                .FirstOrDefault(x => string.Equals(x.Mandant_EL, _verbindungsinformationen.Elmandant, StringComparison.OrdinalIgnoreCase)) ?? new MandantenModel();
        }

        internal void HinzufuegenMandant(MandantenModel mandant) => _mandantManager.Hinzufuegenmandant(mandant);
        internal void LoeschenMandant(MandantenModel mandant) => _mandantManager.LoeschenMandanten(mandant);
        internal List<string> GibAlleSMCBs() => _mandantManager.SucheSMCBs();
        #endregion

        #region Konnektoradmin
        internal bool UeberpruefenAdminDaten(string nutzername, string passwort) => _konnektorAdminManager.UeberpruefenAdminDaten(nutzername, passwort);
        internal KonnektorAdmin GibKonnektorAdmin() => _konnektorAdminManager.GibAdminDaten();
        internal bool KorrekteAdmindatenEingetragen => _konnektorAdminManager.KorrekteAdmindatenEingetragen;
        #endregion

        #region Arbeitsplaetze und HBA
        /// <summary>
        /// The TI workstations of the EL-Mandant.
        /// </summary>
        internal List<ArbeitsplatzModel> GibAlleArbeitsplaetze()
        {
            return _tiAdapterClient.GibStationenInTi().Select(x => new ArbeitsplatzModel { ArbeitsplatzName = x }).ToList();
        }

        /// <summary>
        /// The TiAdapter writes CETP rows only by insert or update, so the row of the workstation is
        /// deleted here, in ElPfad\Ti like the TiAdapter's tables.
        /// </summary>
        internal bool LoeschenCetpKonfiguration(string platz)
        {
            try
            {
                using (var cnn = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + Path.Combine(_verbindungsinformationen.ElPfad, "Ti") + ";Collating Sequence=GENERAL;"))
                {
                    cnn.Open();
                    return cnn.ExecuteNonQueryWithParameters("DELETE FROM ti_cetp WHERE konid = ? AND platz = ?", _tiAdapterClient.KonnektorDaten.KonnektorId, platz) > 0;
                }
            }
            catch (Exception ex)
            {
                _logger.Fehler(ex, "Beim Löschen der CETP-Konfiguration für den Arbeitsplatz " + platz + " ist ein Fehler aufgetreten.", false);
                return false;
            }
        }

        internal List<HbaDaten> GibAlleHbaDaten() => KartenManager.GibAlleHbaDaten();
        internal void SpeichernHbaDaten(List<HbaDaten> alleHbaDaten) => KartenManager.SpeichernHbaDaten(alleHbaDaten);
        #endregion
    }
}
