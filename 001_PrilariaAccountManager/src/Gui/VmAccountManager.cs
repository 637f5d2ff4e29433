using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Prilaria.AccountManager.Ausnahmen;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// Viewmodel des AccountManager-Fensters: Kontenliste, Clientmodul und die Ansicht zum Zustand des gewählten Kontos
    /// </summary>
    internal class VmAccountManager : INotifyPropertyChanged
    {
        private KontoItem _aktuellesKontoItem;

        public VmAccountManager(InitDaten initDaten, string elWinPfad, IAccountLogger logger, Window fenster)
        {
            InitDaten = initDaten;
            AktionManager = initDaten.AktionsManager;
            Logger = logger;
            Fenster = fenster;
            Meldung = "";
            CmLogStufe = CmLoggingSufe.Fehler;
            LadenKonten();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Properties
        private InitDaten InitDaten { get; set; }
        private Aktionen AktionManager { get; set; }
        private IAccountLogger Logger { get; set; }
        private Window Fenster { get; set; }

        public List<KontoItem> Konten { get; private set; }

        public KontoItem AktuellesKontoItem
        {
            get { return _aktuellesKontoItem; }
            set
            {
                _aktuellesKontoItem = value;
                AnzeigenZustand();
                OnPropertyChanged("AktuellesKontoItem");
            }
        }

        /// <summary>
        /// die Ansicht zum Zustand des Kontos (ViewZustand*)
        /// </summary>
        public object AktuelleAnsicht { get; private set; }

        public string Meldung { get; private set; }

        /// <summary>
        /// es wird gerade ein Konto erstellt oder geändert
        /// </summary>
        public bool IstInArbeit { get; private set; }

        public bool IstOptionenSichtbar { get; private set; }

        public CmLoggingSufe CmLogStufe { get; set; }

        public bool LoggingPerformance { get; set; }

        public string ClientmodulStatus => AktionManager.IstClientmodulAktiv ? "Das Clientmodul ist aktiv." : "Das Clientmodul ist NICHT aktiv.";
        #endregion

        #region Aktionen des Fensters
        public void SchaltenAnzeigeOptionen()
        {
            IstOptionenSichtbar = !IstOptionenSichtbar;
            OnPropertyChanged("IstOptionenSichtbar");
        }

        public void StartenClientModul()
        {
            var antwort = AktionManager.StartenClientModul(CmLogStufe, LoggingPerformance, true);
            SetzenMeldung(antwort == "" ? "Das Clientmodul wurde gestartet." : antwort);
        }

        public void StoppenClientModul()
        {
            var antwort = AktionManager.StoppenClientModul();
            SetzenMeldung(antwort == "" ? "Das Clientmodul wurde beendet." : antwort);
        }

        public void NeuesKonto()
        {
            IstInArbeit = true;
            ZeigenAnsicht(new ViewZustandNeu(GibParameter(new KimAccount()), Logger, Fenster));
        }

        /// <summary>
        /// zeigt zum gewählten Konto die Ansicht seines Zustands, z.B. Registrieren eines angelegten Kontos
        /// </summary>
        public void AnlegenKonto()
        {
            if (TestenKontoAuswahl())
                AnzeigenZustand();
        }

        public void AendernKonto()
        {
            if (!TestenKontoAuswahl())
                return;
            IstInArbeit = true;
            ZeigenAnsicht(new ViewZustandAendern(GibParameter(AktuellesKontoItem.Konto), Logger, Fenster));
        }

        public void EintragenBezeichnug()
        {
            AendernKonto();
        }

        public void AbfragenVzd()
        {
            if (TestenKontoAuswahl())
                ZeigenAnsicht(new ViewZustandVzd(GibParameter(AktuellesKontoItem.Konto), Logger));
        }

        /// <summary>
        /// Kündigen des Kontos: ein registriertes Konto wird deregistriert, das Konto erhält den Status gekündigt
        /// </summary>
        public void KuendigenKonto()
        {
            if (!TestenKontoAuswahl())
                return;
            var konto = AktuellesKontoItem.Konto;
            if (NachrichtAnzeige.ShowMessagebox("Wollen Sie das Konto " + konto.Email + " wirklich kündigen?", "Konto kündigen",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, Fenster) != MessageBoxResult.Yes)
                return;
            try
            {
                if (konto.Status == ErstellungStatusTyp.Registriert)
                {
                    StartenClientmodulBeiBedarf();
                    AktionManager.DeregistrierenKimKonto(konto);
                }
                konto.Status = ErstellungStatusTyp.Gekuendigt;
                AktionManager.SpeichernKonto(konto);
                SetzenMeldung("Das Konto " + konto.Email + " wurde gekündigt.");
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme beim Kündigen des Kontos: " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                SetzenMeldung("Beim Kündigen des Kontos " + konto.Email + " ist folgende Ausnahme aufgetreten:" + Environment.NewLine + aex.KundenAnzeige());
            }
            LadenKonten();
        }

        public void AnzeigenIformation()
        {
            var text = "Clientmodul-Version: " + AktionManager.GibManagerVersion() + Environment.NewLine +
                       ClientmodulStatus + Environment.NewLine +
                       "Routen zum Fachdienst gesetzt: " + (InitDaten.Status.SindRoutenGesetzt ? "ja" : "nein") + Environment.NewLine +
                       "Konnektor erreichbar: " + (InitDaten.Status.IstKonnektorErreichbar ? "ja" : "nein") + Environment.NewLine +
                       "IP-Adresse des Arbeitsplatzes: " + InitDaten.Status.LokaleIpAdresse;
            NachrichtAnzeige.ShowMessagebox(text, "Information zum KIM-Kontomanagement", MessageBoxButton.OK, MessageBoxImage.Information, Fenster);
        }
        #endregion

        #region private Methoden
        private void LadenKonten()
        {
            try
            {
                Konten = AktionManager.GibAlleKonten().Select(k => new KontoItem(k)).ToList();
            }
            catch (AccountManagerException aex)
            {
                Konten = new List<KontoItem>();
                SetzenMeldung(aex.KundenAnzeige());
            }
            OnPropertyChanged("Konten");
        }

        private bool TestenKontoAuswahl()
        {
            if (AktuellesKontoItem != null)
                return true;
            SetzenMeldung("Es wurde kein Konto ausgewählt.");
            return false;
        }

        private void AnzeigenZustand()
        {
            object ansicht = null;
            if (AktuellesKontoItem != null)
            {
                var parameter = GibParameter(AktuellesKontoItem.Konto);
                switch (AktuellesKontoItem.Konto.Status)
                {
                    case ErstellungStatusTyp.Angelegt:
                        ansicht = new ViewZustandAngelegt(parameter, Logger);
                        break;
                    case ErstellungStatusTyp.Registriert:
                        ansicht = new ViewZustandRegistriert(parameter, Logger);
                        break;
                    case ErstellungStatusTyp.Deregistriert:
                        ansicht = new ViewZustandDeregistriert(parameter, Logger);
                        break;
                }
            }
            ZeigenAnsicht(ansicht);
        }

        private void ZeigenAnsicht(object ansicht)
        {
            AktuelleAnsicht = ansicht;
            OnPropertyChanged("AktuelleAnsicht");
        }

        private ViewZustandParameter GibParameter(KimAccount konto)
        {
            return new ViewZustandParameter(konto, AktionManager, StartenClientmodulBeiBedarf, VerarbeitenErgebnis, InitDaten.Status, Fenster);
        }

        /// <summary>
        /// startet das Clientmodul, wenn es nicht läuft
        /// </summary>
        private void StartenClientmodulBeiBedarf()
        {
            var antwort = AktionManager.StartenClientModul(CmLogStufe, LoggingPerformance, false);
            if (antwort != "")
                throw new ClientModulException(antwort, null);
        }

        /// <summary>
        /// Ergebnis einer Aktion der Zustandsansicht
        /// </summary>
        private void VerarbeitenErgebnis(AktionErgebnisArgs ergebnis)
        {
            SetzenMeldung(ergebnis.Meldung);
            if (ergebnis.IstOk || ergebnis.IstAbbruch)
                IstInArbeit = false;
            if (ergebnis.IstKontoaenderung || ergebnis.IstAbbruch)
            {
                var email = AktuellesKontoItem?.Konto.Email;
                LadenKonten();
                _aktuellesKontoItem = Konten.FirstOrDefault(k => k.Adresse == email);
                OnPropertyChanged("AktuellesKontoItem");
                AnzeigenZustand();
            }
            else if (ergebnis.IstOk && AktuelleAnsicht is ViewZustandVzd)
                AnzeigenZustand();
        }

        private void SetzenMeldung(string meldung)
        {
            Meldung = meldung;
            OnPropertyChanged("Meldung");
            OnPropertyChanged("ClientmodulStatus");
        }
        #endregion
    }
}
