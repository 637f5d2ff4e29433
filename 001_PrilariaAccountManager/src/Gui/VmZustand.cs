using System;
using System.ComponentModel;
using System.Windows;
using Prilaria.AccountManager.Ausnahmen;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// Basis der Viewmodels für die Zustände eines Kontos
    /// </summary>
    internal abstract class VmZustand : INotifyPropertyChanged
    {
        protected VmZustand(ViewZustandParameter parameter, IAccountLogger logger)
        {
            Logger = logger;
            AktuellesKonto = parameter.AktuellesKonto;
            AktionManager = parameter.AktionManager;
            AktionErgebnis = parameter.AktionErgebnis;
            StartenClientmodul = parameter.StartenClientmodul;
            HauptFenster = parameter.Hauptfenster;
        }

        protected VmZustand(Aktionen aktionen)
        {
            AktionManager = aktionen;
            AktuellesKonto = new KimAccount();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public KimAccount AktuellesKonto { get; private set; }

        public Aktionen AktionManager { get; private set; }

        /// <summary>
        /// meldet das Ergebnis einer Aktion an das Hauptfenster
        /// </summary>
        public Action<AktionErgebnisArgs> AktionErgebnis { get; private set; }

        /// <summary>
        /// startet das Clientmodul vor Aktionen, die es benötigen
        /// </summary>
        public Action StartenClientmodul { get; private set; }

        public DependencyObject HauptFenster { get; set; }

        public IAccountLogger Logger { get; private set; }

        public string KimAdresse => AktuellesKonto.Email;

        /// <summary>
        /// Abfrage des Kontostatus beim Clientmodul
        /// </summary>
        public void AbfragenKontoStatus()
        {
            var alterStatus = AktuellesKonto.Status;
            Ausfuehren("Abfrage des Kontostatus", aErgebnis =>
            {
                var status = AktionManager.AbfragenKontoStatus(AktuellesKonto);
                aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " hat den Status " + new KontoItem(AktuellesKonto).Status + ".";
                aErgebnis.IstOk = true;
                aErgebnis.IstKontoaenderung = status != alterStatus;
            });
        }

        /// <summary>
        /// Löschen des Kontos in EL
        /// </summary>
        public void LoeschenKonto()
        {
            var erg = NachrichtAnzeige.ShowMessagebox("Wollen Sie das Konto " + AktuellesKonto.Email + " wirklich löschen?",
                "Konto löschen", MessageBoxButton.YesNo, MessageBoxImage.Question, HauptFenster);
            if (erg != MessageBoxResult.Yes)
                return;
            Ausfuehren("Löschen des Kontos", aErgebnis =>
            {
                AktionManager.LoeschenKonto(AktuellesKonto);
                aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " wurde in EL gelöscht.";
                aErgebnis.IstOk = true;
                aErgebnis.IstKontoaenderung = true;
            });
        }

        /// <summary>
        /// führt eine Aktion aus und meldet ihr Ergebnis; eine AccountManagerException wird als Ergebnis gemeldet
        /// </summary>
        protected void Ausfuehren(string aktion, Action<AktionErgebnisArgs> ausfuehren, bool mitClientmodul = true)
        {
            var aErgebnis = new AktionErgebnisArgs();
            try
            {
                if (mitClientmodul)
                    StartenClientmodul?.Invoke();
                ausfuehren(aErgebnis);
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme bei " + aktion + ": " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                aErgebnis.Meldung = "Bei der " + aktion + " für " + AktuellesKonto.Email + " ist folgende Ausnahme aufgetreten:" +
                                    Environment.NewLine + aex.KundenAnzeige();
                aErgebnis.WarAusnahme = true;
            }
            AktionErgebnis?.Invoke(aErgebnis);
        }
    }
}
