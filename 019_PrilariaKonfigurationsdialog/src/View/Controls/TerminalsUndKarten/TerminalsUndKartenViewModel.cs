using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten;
using Prilaria.TiAdapter;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;

namespace Prilaria.Konfigurationsdialog.View.Controls.TerminalsUndKarten
{
    /// <summary>
    /// Card terminals with their cards, and the PIN operations on the selected card. Created by the
    /// XAML; Initialisieren gives it the DataManager.
    /// </summary>
    internal class TerminalsUndKartenViewModel : INotifyPropertyChanged
    {
        private DataManager _dataManager;
        private bool _fehlerfreiAbgerufen;

        public TerminalsUndKartenViewModel()
        {
            Terminals = new List<TerminalModel>();
        }

        public List<TerminalModel> Terminals { get; private set; }
        public KarteModel AusgewaehlteKarte { get; set; }

        public void Initialisieren(KonnektorUndMandantenViewModel konUndManVm, DataManager dataManager)
        {
            _dataManager = dataManager;
            FrageKartenErneutAb();
        }

        /// <summary>
        /// Reads terminals and cards again and puts each card under its terminal. A failure is kept
        /// for KonnteKartenterminalsFehlerfreiAbrufen instead of thrown.
        /// </summary>
        public void FrageKartenErneutAb()
        {
            var terminals = _dataManager.TerminalManager.GibAlleKartenterminals();
            _fehlerfreiAbgerufen = _dataManager.TerminalManager.IstFehlerfrei;
            try
            {
                var karten = _dataManager.KartenManager.GibAlleKarten();
                foreach (var terminal in terminals)
                    terminal.AlleKartenDesTerminals = karten.Where(x => x.TerminalId == terminal.TerminalID).OrderBy(x => x.Slot).ToList();
            }
            catch
            {
                _fehlerfreiAbgerufen = false;
            }
            Terminals = terminals;
            AusgewaehlteKarte = null;
            OnPropertyChanged(nameof(Terminals));
        }

        public bool KonnteKartenterminalsFehlerfreiAbrufen() => _fehlerfreiAbgerufen;

        /// <summary>
        /// The card grid of a terminal row shows the cards of the row's terminal.
        /// </summary>
        public void FuegeKartenGridHinzu(DataGrid kartenGrid)
        {
            kartenGrid?.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(TerminalModel.AlleKartenDesTerminals)));
        }

        /// <summary>
        /// Another terminal was chosen: the card chosen before no longer counts.
        /// </summary>
        public void AnsichtAktualisieren(SelectionChangedEventArgs e)
        {
            AusgewaehlteKarte = null;
        }

        public PinAenderung AendernPin() => _dataManager.KartenManager.AendernKartePin(AusgewaehlteKarte.Handle, AusgewaehlteKarte.Typ);
        public PinAenderung AendernPin(PinArtTyp pinArt) => _dataManager.KartenManager.AendernKartePin(AusgewaehlteKarte.Handle, pinArt);
        public PinAenderung AendernPinHba(PinArtTyp pinArt) => _dataManager.KartenManager.AendernKartePinHba(AusgewaehlteKarte.Handle, pinArt);
        public PinAenderung ErhoeheSicherheitszustand() => _dataManager.KartenManager.ErhoeheSicherheitszustand(AusgewaehlteKarte.Handle, AusgewaehlteKarte.Typ);

        public PinErgebnisTyp EntsperrenKarte(PinArtTyp pinArt, bool pinImAnschlussAendern)
        {
            var ergebnis = _dataManager.KartenManager.EntsperrenKarte(AusgewaehlteKarte.Handle, pinArt, pinImAnschlussAendern).Ergebnis;
            FrageKartenErneutAb();
            return ergebnis;
        }

        public void InitialisierePinEgk()
        {
            _dataManager.KartenManager.AktivierenPinEgk(AusgewaehlteKarte.Handle);
            FrageKartenErneutAb();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
