/*
 * Exposes the account manager to COM callers through methods that all return strings.
 * Initialisierung must run first: it creates the logger and an InitDaten object, and the other
 * methods use that object's Status flags and AktionsManager. Most public methods first call
 * PruefenStartBedingung. It yields an empty string only when InitDaten exists and both the Mandant
 * and the Arbeitsplatz are in the TI; otherwise its German message goes back to the caller
 * unchanged. Most AktionsManager calls sit in try blocks that log exceptions rather than pass them
 * on, and the start and stop methods restore the process working directory afterwards.
 */
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Helper;
using Prilaria.AccountManager.Interface.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Gui;


namespace Prilaria.AccountManager
{
    //Nachstehende Guid wird benötigt, um bestehende COM Referenzen auf dieses Assemby zu wechseln
    //Beim Aktualisieren muss eine neue GUID vergeben werden und die Referenzen in allen aufrufenden
    //Programmen angepasst werden.
    [Guid("8FB228C8-E031-4D30-8B1B-AA2F80752092")]
    [ComVisible(true)]
    [ProgId("Prilaria.AccountManager")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AccountManagerClient : IAccountManagerClient
    {
        //*********************************************************
        #region Konstruktoren und Properties
        //*********************************************************

        public AccountManagerClient()
        {
            // Subscribes for the lifetime of the AppDomain, so exceptions that no code in this
            // domain catches are written to the log that Initialisierung creates.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            ElMandant = "";
        }

        /// <summary>
        /// Logger
        /// </summary>
        private AccountLogger Logger { get; set; }

        /// <summary>
        /// InitDaten
        /// </summary>
        private InitDaten InitDaten { get; set; }

        /// <summary>
        /// Mandant, mit dem in Elwin gerade gearbeitet wird
        /// (wird aus Elwin mit der Initialisierungsmethode gesetzt)
        /// </summary>
        private string ElMandant { get; set; }

        /// <summary>
        /// Arbeitsplatz, mit dem in Elwin gerade gearbeitet wird
        /// (wird aus Elwin mit der Initialisierungsmethode gesetzt)
        /// </summary>
        private string Arbeitsplatz { get; set; }

        /// <summary>
        /// Windows Pfad zur Elwin-Datei (ELWIN.INI)
        /// </summary>
        private string ElWinPfad { get; set; }

        #endregion


        //*********************************************************
        #region Öffentliche Methoden
        //*********************************************************

        public string Initialisierung(string elMandant, string elWinPfad, string arbeitsPlatz, bool istNebenstelle, string elLokal)
        {
            // Each call builds a new logger from the ELWIN path and workplace, so a repeated
            // Initialisierung replaces both the logger and, below, InitDaten.
            Logger = new AccountLogger(elWinPfad, arbeitsPlatz);
            Logger.Logeintrag("[START LOGGING ACCOUNTMANAGER]");
            // Reads the file version stored in the loaded assembly's file on disk.
            var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Logger.Logeintrag("AccountManager Version: " + fvi.FileVersion);
            Logger.Logeintrag("Initialisierung:");
            Logger.Logeintrag(" Mandant: " + elMandant);
            Logger.Logeintrag(" Platz: " + arbeitsPlatz);
            Logger.Logeintrag(" EL-Pfad: " + elWinPfad);
            Logger.Logeintrag(" EL-Pfad-Lokal: " + elLokal);

            // Anmeldedaten zwischenpspeichern
            ElMandant = elMandant;
            // Arbeitsplatz and ElWinPfad are passed on to the window that ErstellenKimAccount
            // opens, and ElMandant and Arbeitsplatz appear in the messages of
            // PruefenStartBedingung.
            Arbeitsplatz = arbeitsPlatz;
            ElWinPfad = elWinPfad;

            // InitDaten reports failure through InitFehler, where an empty string means success;
            // the object stays assigned either way, so later calls pass the null check in
            // PruefenStartBedingung and are decided by its Status flags.
            InitDaten = new InitDaten(elMandant, elWinPfad, arbeitsPlatz, istNebenstelle, elLokal, Logger);
            if (InitDaten.InitFehler != "")
            {
                Logger.Logeintrag("InitFehler:" + InitDaten.InitFehler);
                // The error text goes back to the caller instead of "OK", and the client module
                // version is not queried.
                return InitDaten.InitFehler;
            }

            Logger.Logeintrag(" Clientmodul Version: " + InitDaten.AktionsManager.GibManagerVersion());
            return "OK";
        }


        #endregion

        #region Öffentliche Methoden

        /// <summary>
        /// Öffnen des AccountManager-Fensters
        /// </summary>
        public string ErstellenKimAccount()
        {
            // Logger is null until Initialisierung has run, hence the null-conditional call at the
            // start.
            Logger?.LogeintragMethode(true);
            try
            {
                var antwort = PruefenStartBedingung();
                if (antwort != "")
                    return antwort;

                //LESEN DER KARTEN VOR ÖFFNEN DES FENSTERS
                try
                {
                    // The cards are read before the window opens; a failure here does not stop the
                    // method. It sets the connector to unreachable in the shared Status, which the
                    // window receives through InitDaten, and is logged only as a warning.
                    InitDaten.AktionsManager.GibAlleKarten();
                }
                catch (Exception ex)
                {
                    InitDaten.Status.IstKonnektorErreichbar = false;
                    Logger.Logeintrag("Keine Verbindung zum Konnektor: " + ex.Message, LoggingStufe.Warnung);
                }
                // ShowDialog blocks until the user closes the window, which works on the same
                // InitDaten and logger.
                var acw = new AccountManagerWindow(InitDaten, Arbeitsplatz, ElWinPfad, Logger);
                acw.ShowDialog();

            }
            catch (Exception ex)
            {
                // Exceptions from the window end here, and the method still returns "OK".
                Logger.Logeintrag("ErstellenKimAccount", ex);
            }
            Logger.LogeintragMethode(false);
            return "OK";
        }

        /// <summary>
        /// Prüft, ob der KIM Manager initialisiert und der Konnektor verbunden ist
        /// sonst ist das Clientmodul inaktiv
        /// </summary>
        public string IstClientmodulAktiv()
        {
            Logger?.LogeintragMethode(true);
            try
            {
                // A failed precondition returns its message rather than "INAKTIV", so the caller
                // learns why the module could not be checked.
                var antwort = PruefenStartBedingung();
                if (antwort != "")
                    return antwort;

                // Only a true flag gives "AKTIV"; a false flag or an exception falls through to
                // "INAKTIV".
                if (InitDaten.AktionsManager.IstClientmodulAktiv)
                    return "AKTIV";
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme im Client bei IstClientmodulAktiv", ex);
            }
            Logger.LogeintragMethode(false);
            return "INAKTIV";
        }

        /// <summary>
        /// Starten des Clientmoduls auf Benutzerwunsch, wenn das Modul beendet ist
        /// (Windows-Updatesteuerung)
        /// </summary>
        public string StartenClientModul()
        {
            Logger?.LogeintragMethode(true);
            var antwort = "";

            // The working directory is saved before the module starts and restored after the try
            // block, so the restore also happens after an exception; the directory found after the
            // call is logged for comparison.
            var quellOrdner = Directory.GetCurrentDirectory();
            Logger?.Logeintrag("Aktuelles Verzeichnis beim Start: " + quellOrdner, LoggingStufe.Fehler);
            try
            {


                antwort = PruefenStartBedingung();
                if (antwort == "")
                {
                    // The reply of the action manager is returned unchanged; if the call throws,
                    // antwort stays "" and the caller receives an empty string.
                    antwort = InitDaten.AktionsManager.StartenClientModul(CmLoggingSufe.Fehler, false, false);
                }

            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme im Client bei StartenClientModul", ex);
            }



            var zielOrdner = Directory.GetCurrentDirectory();
            Logger?.Logeintrag("Aktuelles Verzeichnis nach Ausführung: " + zielOrdner, LoggingStufe.Fehler);
            Directory.SetCurrentDirectory(quellOrdner);
            Logger?.Logeintrag("Meldung: " + antwort);
            Logger?.LogeintragMethode(false);
            return antwort;
        }

        /// <summary>
        /// Beenden des Clientmoduls auf Benutzerwunsch, wenn das Modul läuft
        /// (Windows-Steuerung)
        /// </summary>
        public string BeendenClientModul()
        {
            Logger?.LogeintragMethode(true);
            // Same save and restore of the working directory as in StartenClientModul, without
            // logging both paths.
            var quellOrdner = Directory.GetCurrentDirectory();
            var antwort = "";
            try
            {
                antwort = PruefenStartBedingung();
                if (antwort == "")
                {
                    Logger.Logeintrag("Starte Beenden");
                    // The reply of StoppenClientModul is returned as is; a failed precondition
                    // returns its message instead, and an exception returns the empty string.
                    antwort = InitDaten.AktionsManager.StoppenClientModul();
                }

            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme im Client bei BeendenClientModul", ex);
            }


            Directory.SetCurrentDirectory(quellOrdner);
            Logger?.Logeintrag("Meldung: " + antwort);
            Logger?.LogeintragMethode(false);
            return antwort;

        }

        public string SindRoutenGesetzt()
        {
            Logger?.LogeintragMethode(true);

            // Skips PruefenStartBedingung, so only a missing InitDaten or an unset route flag in
            // Status gives "NEIN", whatever the TI checks would say.
            if (InitDaten == null || !InitDaten.Status.SindRoutenGesetzt)
                return "NEIN";
            Logger.LogeintragMethode(false);
            return "OK";
        }

        public string SetztenRouten()
        {
            Logger?.LogeintragMethode(true);
            var antwort = "";
            try
            {
                antwort = PruefenStartBedingung();
                if (antwort != "")
                    return antwort;

                // Routes are set for the local IP address held in Status; an empty reply means
                // success and becomes "OK", and any other reply is returned as the error text.
                antwort = InitDaten.AktionsManager.SetztenFdRouten(InitDaten.Status.LokaleIpAdresse);
                if (antwort == "")
                    return "OK";
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme im Client bei SetztenRouten", ex);
            }
            Logger.LogeintragMethode(false);
            return antwort;
        }

        public string ErstellenClientmodulDaten(string updateOrdner)
        {
            Logger?.LogeintragMethode(true);
            var antwort = "";
            // Created before the try block so that the finally block can hand it to
            // AbschliessenKonvertierung on every path, even when it is untouched or only partly
            // filled.
            var konvertierungErgebnis = new KonvertierungErgebnis();
            try
            {
                // Only initialisation is checked here, not the TI flags that PruefenStartBedingung
                // tests.
                if (InitDaten == null)
                    antwort = "Der AccountManager ist noch nicht initialisiert, ein Update des Clientmoduls ist nicht möglich.";

                if (antwort == "")
                {
                    // On true the method reports existing data in ti_cm and aborts; on false it
                    // goes on with what the table creation recorded in konvertierungErgebnis.
                    if (!InitDaten.AktionsManager.ErzeugenCmTabelle(konvertierungErgebnis))
                    {
                        // The KomAcc table is extended only when the table creation recorded no
                        // client module error; in both cases the reply is built from the collected
                        // result.
                        if (!konvertierungErgebnis.IstClientmodulFehler)
                            InitDaten.AktionsManager.ErweiternKomAccTabelle(konvertierungErgebnis, updateOrdner);
                        antwort = konvertierungErgebnis.ErstellenRueckgabeMeldung();
                    }
                    else
                    {
                        antwort = "Es sind bereits Clientmoduldaten in ti_cm vorhanden. Abbruch der Konvertierung.";
                        Logger.Logeintrag(antwort);
                    }

                }
                else if (!antwort.Contains("initialisiert"))
                {
                    antwort = "Die Verwendung der TI-Funktionen ist aktuell nicht möglich.";
                }
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahme im Client bei ErstellenClientmodulDaten", ex);
                // The exception text replaces any earlier reply, so the finally block receives
                // this message.
                antwort = "Bei der Erstellung der Daten für das neue Clientmodul ist folgende Ausnahme aufgetreten:" + Environment.NewLine + ex.Message;
            }
            finally
            {
                // Runs on every path, exceptions included, with the final reply; the
                // null-conditional skips it when Initialisierung never ran.
                InitDaten?.AktionsManager.AbschliessenKonvertierung(konvertierungErgebnis, antwort, updateOrdner);
            }
            Logger?.LogeintragMethode(false);
            return antwort;
        }

        #endregion

        //*********************************************************
        #region private Methoden
        //*********************************************************

        /// <summary>
        /// Unhandled Ausnahmen werden in Log protokoiert
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Logs the exception at Fehler level, then its stack trace as a separate entry at the
            // logger's standard level.
            Logger.Logeintrag("Unbehandelte Ausnahme (Domaine): ", e.ExceptionObject as Exception);
            Logger.Logeintrag(((Exception)e.ExceptionObject).StackTrace);
        }

        /// <summary>
        /// The checks run in order (initialisation, then Mandant, then Arbeitsplatz), and the first
        /// failure decides the message; an empty string means all three passed.
        /// </summary>
        public string PruefenStartBedingung()
        {
            var antwort = "";
            if (InitDaten == null)
            {
                antwort = "Der AccountManager ist noch nicht initialisiert.";
            }
            else if (!InitDaten.Status.MandantInTi)
            {
                antwort = "Der Mandant " + ElMandant + " befindet sich nicht in der TI." + Environment.NewLine +
                          "Ein Verwaltung der KIM-Adressen ist somit nicht möglich!";
            }
            else if (!InitDaten.Status.PlatzInTi)
            {
                antwort = "Der Arbeitsplatz " + Arbeitsplatz + " befindet sich nicht in der TI." + Environment.NewLine +
                          "Ein Verwaltung der KIM-Adressen ist an diesem Platz nicht möglich." + Environment.NewLine + "Benutzen Sie einen TI-Arbeitsplatz für die Verwaltung.";
            }
            return antwort;
        }
    }
    #endregion
}
