/*
 * Fetches card terminals through the TiAdapter client and maps each to a TerminalModel. Instead of
 * throwing, it logs a failure and reports it through the public IstFehlerfrei flag, which callers
 * must read after each GibAlleKartenterminals call. Initialisieren must run first.
 */
using Prilaria.Konfigurationsdialog.Exceptions;
using Prilaria.Konfigurationsdialog.Logging;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;

namespace Prilaria.Konfigurationsdialog.Data
{
    class TerminalManager
    {
        private TiAdapterClient _tiAdapterClient;
        private IKonfigurationLogger _logger;
        /// <summary>
        /// False until the first fetch, reset to true at the start of each fetch and set false only
        /// when that fetch fails.
        /// </summary>
        public bool IstFehlerfrei = false;

        public TerminalManager()
        {

        }

        public void Initialisieren(TiAdapterClient tiAdapterClient, IKonfigurationLogger logger)
        {
            _tiAdapterClient = tiAdapterClient;
            _logger = logger;
        }

        internal List<TerminalModel> GibAlleKartenterminals()
        {
            List<TerminalModel> liste = new List<TerminalModel>();
            IstFehlerfrei = true;
            // This log call sits before the try, so an uninitialised manager throws
            // NullReferenceException here instead of clearing the flag.
            _logger.Info("Versuche Kartenterminals abzurufen");

            try
            {
                List<KartenTerminal> kartenterminals = _tiAdapterClient.GibAlleTerminals();
                if (kartenterminals != null)
                {
                    foreach (KartenTerminal terminal in kartenterminals)
                    {
                        liste.Add(new TerminalModel
                        {
                            TerminalID = terminal.TerminalId,
                            TerminalName = terminal.Name,
                            VerbundeneArbeitsplaetze = terminal.Arbeitspltaetze,
                            IstVerbunden = terminal.IstVerbunden,
                            IstPhysisch = terminal.IstPhysisch,
                            AlleKartenDesTerminals = new List<KarteModel>()
                        });
                    }
                }
                _logger.Info("Terminals erfolgreich abgerufen");
            }
            catch (Exception ex)
            {
                // The returned list then holds only terminals added before the failure, and is
                // empty when the adapter call itself failed.
                _logger.Fehler(ex, "Beim Abrufen der Kartenterminals ist ein Fehler aufgetreten.", false);
                IstFehlerfrei = false;
            }
            return liste;
        }
    }
}
