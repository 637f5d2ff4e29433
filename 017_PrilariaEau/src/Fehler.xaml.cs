/*
 * A WPF window that binds to itself and, once loaded, shows a busy state with a status message for
 * a fixed five seconds and then clears it. Every property setter goes through SetProperty from
 * WindowBase, so the XAML bindings see the changes that the Loaded handler makes.
 */
using Prilaria.Common.Wpf;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Eau
{
    /// <summary>
    /// Interaction logic for Fehler.xaml
    /// </summary>
    public partial class Fehler : WindowBase
    {
        private string _arztpraxis;
        private string _datum;
        private string _patient;
        private string _krankenkasse;
        private string _id;
        private bool _isBusy;
        private bool _isBusy2;
        private string _busyMessage;

        public Fehler()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window's own properties.
            DataContext = this;
        }

        public string Arztpraxis { get => _arztpraxis; set => SetProperty(ref _arztpraxis, value); }
        public string Datum { get => _datum; set => SetProperty(ref _datum, value); }
        public string Patient { get => _patient; set => SetProperty(ref _patient, value); }
        public string Krankenkasse { get => _krankenkasse; set => SetProperty(ref _krankenkasse, value); }
        public string Id { get => _id; set => SetProperty(ref _id, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
        /// <summary>
        /// The getter returns the inverse of the stored flag. It reads true by default and false
        /// only between the two assignments in the Loaded handler.
        /// </summary>
        public bool IsBusy2 { get => !_isBusy2; set => SetProperty(ref _isBusy2, value); }
        public string BusyMessage { get => _busyMessage; set => SetProperty(ref _busyMessage, value); }

        private async void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            IsBusy = true;
            IsBusy2 = true;
            BusyMessage = "Rufe Zustellbestätigungen und Fehlermeldungen ab.";
            // This is only a fixed 5000 ms wait. The continuation resumes on the UI thread, so the
            // flags below are reset from there.
            await Task.Delay(5000);
            IsBusy = false;
            IsBusy2 = false;
        }
    }
}
