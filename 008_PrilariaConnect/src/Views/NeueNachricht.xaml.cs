/*
 * Opens a window for composing a message, whose view model gets the caller's kontext, account and
 * a new AdressSuche, and closes the window through its CloseDialog callback. The attachment button
 * opens a DokumentZugriffView built from selected kontext fields and adds each file path chosen
 * there to the view model's Anhaenge.
 */
using System.Windows;

using DokumentZugriff.View;
using Prilaria.Common.Wpf;
using Prilaria.Connect.Common;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.Messaging;
using Prilaria.Connect.ViewModels;
using Prilaria.Controls.Wpf;
using Prilaria.Logger;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Interaction logic for NeueNachricht.xaml
    /// </summary>
    public partial class NeueNachricht : WindowBase
    {
        IKontext _kontext;
        ILogger _logger;

        public NeueNachricht(IKontext kontext, IKomAccount account, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
            InitializeComponent();
            var vm = new NeueNachrichtViewModel(kontext, account, new AdressSuche(logger, kontext), logger);
            // Lets the view model close this window by invoking CloseDialog.
            vm.CloseDialog = () => { Close(); };
            DataContext = vm;
        }

        private void KBlattAnhangButton_Click(object sender, RoutedEventArgs e)
        {

            // Only ElPfad, IstNebenstelle, Mandant and Station are copied into the DokumentZugriff
            // kontext; no other kontext values are passed on.
            var v = new DokumentZugriffView(
                 new DokumentZugriff.Model.Kontext() { ElPfad = _kontext.ElPfad, IstNebenstelle = _kontext.IstNebenstelle, Mandant = _kontext.Mandant, Station = _kontext.Station },
                 _logger);
            // ShowDialog returns a nullable bool, so a cancelled or unconfirmed dialog (false or
            // null) adds nothing.
            if (v.ShowDialog() == true)
            {
                var dateien = v.GewaehlteDateiPfade;
                var vm = DataContext as NeueNachrichtViewModel;
                // If DataContext is not a NeueNachrichtViewModel, the chosen paths are dropped.
                if (vm != null)
                {
                    // Each path becomes its own Datei, and no duplicate check is made here.
                    foreach (var item in dateien)
                    {
                        vm.Anhaenge.Add(new Datei() { KomplettPfad = item });
                    }
                }
            }
        }

    }

    /// <summary>
    /// Gives AutoCompleteBox&lt;Adresse&gt; a non-generic type name that XAML markup can reference
    /// directly.
    /// </summary>
    public class AdresseAutoCompleteBox : AutoCompleteBox<Adresse>
    {
    }


}
