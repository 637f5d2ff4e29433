/*
 * Dialog for assigning to a patient. The caller passes a starting patient, the ZuordnenViewModel
 * is loaded on the Loaded event, and the chosen Patient plus a description are handed back through
 * public properties once DialogResult is set to true. Both the button and a double-click on a data
 * row finish the dialog this way, but they read the description from different places.
 */
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.ViewModels;
using Prilaria.Logger;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Interaktionslogik für Zuordnen.xaml
    /// </summary>
    public partial class Zuordnen : Prilaria.Common.Wpf.WindowBase
    {
        public Patient Patient { get; set; }
        public ZuordnenViewModel ViewModel { get; set; }
        public string Beschreibung { get; set; }
        private IKontext _kontext;
        private ILogger _logger;
        public Zuordnen(Patient patient, IKontext kontext, ILogger logger)
        {
            InitializeComponent();
            _kontext = kontext;
            _logger = logger;
            ViewModel = new ZuordnenViewModel(patient, _kontext, _logger);
            DataContext = ViewModel;
        }

        private void dgPatienten_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Resolves the row container of the clicked element, so double-clicks outside a data
            // row do nothing.
            DependencyObject dep = e.OriginalSource as DependencyObject;

            if (ItemsControl.ContainerFromElement((DataGrid)sender, dep) is DataGridRow)
            {
                if (dgPatienten.SelectedItem is Patient patient)
                {
                    Patient = patient;
                    // Takes the description from the view model here, whereas the button reads the
                    // text box directly.
                    Beschreibung = ViewModel.Beschreibung;
                    this.DialogResult = true;
                }
            }
        }

        private void btnZuordnen_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no patient is selected, and the dialog stays open.
            if (dgPatienten.SelectedItem is Patient patient)
            {
                Patient = patient;
                Beschreibung = txtBeschreibung.Text;
                this.DialogResult = true;
            }
        }

        private void zuordnen_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.Loaded();
        }
    }
}
