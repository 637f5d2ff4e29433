using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prilaria.AccountManager.Ausnahmen;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// Gui Element für das Ändern der Daten (Bezeichnung, Karte, Clientmodul) eines Kontos
    /// </summary>
    internal class VmZustandAendern : VmZustand
    {
        private readonly ErstellungStatusTyp _status;
        private readonly string _name;
        private readonly string _iccsn;
        private readonly bool _istHba;
        private readonly int _clientmodulId;
        private List<AccountKarte> _karten;

        public VmZustandAendern(ViewZustandParameter parameter, IAccountLogger logger, DependencyObject hauptFenster) : base(parameter, logger)
        {
            // die bisherigen Werte werden für den Abbruch gemerkt
            _status = AktuellesKonto.Status;
            _name = AktuellesKonto.Name;
            _iccsn = AktuellesKonto.Iccsn;
            _istHba = AktuellesKonto.IstHbaAccount;
            _clientmodulId = AktuellesKonto.ClientmodulId;
            AktuellesKonto.Status = ErstellungStatusTyp.Aendern;
            HauptFenster = hauptFenster;
            DialogStatus = parameter.Status;
            AlleClientmodule = AktionManager.ClientModule;
            EinlesenKarten();
        }

        private AccountManagerStatus DialogStatus { get; set; }

        public string KontoName
        {
            get { return AktuellesKonto.Name; }
            set { AktuellesKonto.Name = value; }
        }

        public List<AccountKarte> AlleKarten => _karten;

        /// <summary>
        /// die gewählte Karte; vorbelegt mit der Karte des Kontos
        /// </summary>
        public AccountKarte AktuelleKarte { get; set; }

        public List<ClientModulDaten> AlleClientmodule { get; private set; }

        public ClientModulDaten AktuellesClientmodul
        {
            get { return AlleClientmodule.FirstOrDefault(c => c.Id == AktuellesKonto.ClientmodulId); }
            set
            {
                if (value != null)
                    AktuellesKonto.ClientmodulId = value.Id;
            }
        }

        /// <summary>
        /// Karten vom Kartenterminal einlesen
        /// </summary>
        public void EinlesenKarten()
        {
            try
            {
                _karten = DialogStatus.IstKonnektorErreichbar ? AktionManager.GibAlleKarten() : new List<AccountKarte>();
                AktuelleKarte = _karten.FirstOrDefault(k => k.Iccsn == AktuellesKonto.Iccsn);
                OnPropertyChanged("AlleKarten");
                OnPropertyChanged("AktuelleKarte");
            }
            catch (AccountManagerException aex)
            {
                _karten = new List<AccountKarte>();
                Logger.Logeintrag("Ausnahme beim Lesen aller Karten -", aex);
            }
        }

        /// <summary>
        /// Speichern der geänderten Kontodaten in EL
        /// </summary>
        public void SpeichernKonto()
        {
            if (string.IsNullOrEmpty(AktuellesKonto.Name))
            {
                NachrichtAnzeige.ShowMessagebox("Es ist keine Bezeichnung für das Konto vorhanden.", "Fehler bei den Eingaben für das Konto",
                    MessageBoxButton.OK, MessageBoxImage.Error, HauptFenster);
                return;
            }
            if (AktuelleKarte != null)
            {
                AktuellesKonto.Iccsn = AktuelleKarte.Iccsn;
                AktuellesKonto.IstHbaAccount = AktuelleKarte.Typ == KarteTyp.HBA;
            }
            AktuellesKonto.Status = _status;
            Ausfuehren("Änderung des Kontos", aErgebnis =>
            {
                AktionManager.SpeichernKonto(AktuellesKonto);
                aErgebnis.Meldung = "Die Daten des Kontos " + AktuellesKonto.Email + " wurden geändert.";
                aErgebnis.IstOk = true;
                aErgebnis.IstKontoaenderung = true;
            }, false);
        }

        /// <summary>
        /// Änderung abbrechen, die bisherigen Werte gelten wieder
        /// </summary>
        public void AbbrechenAendernKonto()
        {
            AktuellesKonto.Status = _status;
            AktuellesKonto.Name = _name;
            AktuellesKonto.Iccsn = _iccsn;
            AktuellesKonto.IstHbaAccount = _istHba;
            AktuellesKonto.ClientmodulId = _clientmodulId;
            AktionErgebnis?.Invoke(new AktionErgebnisArgs("Die Änderung des Kontos " + AktuellesKonto.Email + " wurde abgebrochen.", false) { IstAbbruch = true });
        }
    }
}
