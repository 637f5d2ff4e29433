/*
 * View model for the add-connector dialog. It holds the entered name and hostname and works out
 * from them whether the add button may be used. On request it writes both values into the
 * connector model it was given and passes that same object to the data manager, so the caller's
 * reference sees the change.
 */
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.TiAdapter;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten.Konnektor
{
    public class KonnektorHinzufuegenViewModel : INotifyPropertyChanged
    {
        private DataManager _dataManager;
        private KonnektorModel _verbundenerKonnektor;

        /// <summary>
        /// True only when both fields are non-empty. The getters turn null into an empty string, so
        /// a field that was never set counts as empty.
        /// </summary>
        public bool DarfButtonBetaetigtWerden => !string.IsNullOrEmpty(Hostname) && !string.IsNullOrEmpty(Konnektorname);

        private string _konnektorName;
        /// <summary>
        /// The setter raises a change only for DarfButtonBetaetigtWerden, not for its own name, so
        /// only bindings to the button state are refreshed.
        /// </summary>
        public string Konnektorname { get => _konnektorName ?? string.Empty; set { _konnektorName = value; OnPropertyChanged(nameof(DarfButtonBetaetigtWerden)); } }

        private string _hostname;
        public string Hostname { get => _hostname ?? string.Empty; set { _hostname = value; OnPropertyChanged(nameof(DarfButtonBetaetigtWerden)); } }

        internal KonnektorHinzufuegenViewModel(DataManager dataManager, KonnektorModel konnektorModel)
        {
            _dataManager = dataManager;
            _verbundenerKonnektor = konnektorModel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void HinzufuegenKonnektor()
        {
            _verbundenerKonnektor.Hostname = Hostname;
            // Reads the raw field, so a name that was never set is passed on as null. Hostname
            // goes through its getter and is never null.
            _verbundenerKonnektor.Name = _konnektorName;

            _dataManager.HinzufuegenKonnektor(_verbundenerKonnektor);
        }



    }
}
