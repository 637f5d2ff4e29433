/*
 * Shows a dialog for picking documents and gives their file paths back to the caller. The
 * constructor builds the view model and closes the dialog with a true result when the view model
 * raises its end event. If the context has a patient number, it hides the search box and
 * preselects that patient. Otherwise it loads all patients once the window has loaded. After the
 * dialog closes, the caller reads GewaehlteDateiPfade.
 */
using DokumentZugriff.Model;
using DokumentZugriff.ViewModel;
using Prilaria.Common.Wpf;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ListBox = System.Windows.Controls.ListBox;

namespace DokumentZugriff.View
{
    /// <summary>
    /// Interaktionslogik für DokumentZugriffView.xaml
    /// </summary>
    public partial class DokumentZugriffView : WindowBase
    {
        private IKontext _kontext;
        private ILogger _logger;

        public DokumentZugriffView(IKontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
            var vm = new DokumentZugriffVM(kontext, logger);
            vm.BeendenEvent += (sender, e) =>
            {
                // Setting DialogResult closes a window opened with ShowDialog and returns true to
                // the caller.
                this.DialogResult = true;
            };
            this.DataContext = vm;
            // InitMitPatient must run after this call because it uses SuchBox, a named element
            // created here.
            InitializeComponent();

            if (!string.IsNullOrEmpty(kontext.ElNr))
            {
                //Pateinet selectieren
                InitMitPatient();
            }
            else
            {
                // All patients are loaded only when no patient number was given, and only once the
                // window is shown.
                this.Loaded += DokumentZugriffView_Loaded;
            }
        }

        private  async void DokumentZugriffView_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as DokumentZugriffVM;

            if (vm != null)
            {
                try
                {
                    Busy.IsBusy = true;

                    // LadePatienten runs on a thread-pool thread so the UI thread stays free. If
                    // it fails, the error is logged, the busy indicator is cleared and the dialog
                    // stays open.
                    await System.Threading.Tasks.Task.Run (() => vm.LadePatienten());
 
                   
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Fehler beim Lesen aller Patienten");
                }
                finally
                {
                    Busy.IsBusy = false;

                }
            }

        }

        /// <summary>
        /// Each selected document is mapped to its path through GibPfad, in the order they were
        /// selected. The list is empty when nothing is selected, and the property returns null if
        /// the DataContext is not a DokumentZugriffVM.
        /// </summary>
        public List<string> GewaehlteDateiPfade
        {
            get
            {
                var vm = this.DataContext as DokumentZugriffVM;

                if (vm != null)
                {
                    var gewaehlt = new List<string>();
                    foreach (var d in vm.SelectedDokumente)
                    {
                        gewaehlt.Add(vm.GibPfad(d));
                    }

                    return gewaehlt;
                }

                return null;
            }
        }

        private void InitMitPatient()
        {
            SuchBox.Visibility = Visibility.Collapsed;

            var vm = this.DataContext as DokumentZugriffVM;

            if (vm != null)
            {
                //Patient mitgeben
                var patient = new Patient() { ElNr = _kontext.ElNr};

                // Only ElNr is set on this Patient, and it goes into the view model's selection in
                // place of a user search.
                vm.SelectedPatienten.Add(patient);

            }
        }
    }
}
