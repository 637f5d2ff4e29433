using Prilaria.Common.Wpf;
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.MessageBoxen;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.Konfigurationsdialog.View.Controls.EreignisseArbeitsplaetze;
using Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten;
using Prilaria.Konfigurationsdialog.View.Controls.TerminalsUndKarten;
using System.Collections.Generic;
using System.Windows.Data;

namespace Prilaria.Konfigurationsdialog.View
{
    /// <summary>
    /// The dialog: one tab per TabControlModel. The tabs after the first work on the Konnektor and
    /// Mandant of the first and are enabled once a TI-Mandant is stored.
    /// </summary>
    public partial class KonfigurationsdialogWindow : WindowBase
    {
        internal KonfigurationsdialogWindow(DataManager dataManager, Verbindungsinformationen verbindungsinformationen)
        {
            InitializeComponent();
            // A message box can own the window only once it has a handle; boxes shown while the
            // controls are built have no owner.
            SourceInitialized += (s, e) => XceedMessagebox.ParentWindow = this;

            var konnektorUndMandanten = new KonnektorUndMandantenControl(dataManager, verbindungsinformationen);
            var konUndManVm = konnektorUndMandanten.KonnektorUndMandantViewModel;
            var terminalsUndKarten = new TerminalsUndKartenUserControl(konUndManVm, dataManager);
            var ereignisseArbeitsplaetze = new EreignisseArbeitsplaetzeControl(konUndManVm);
            var freigabe = new Binding(nameof(KonnektorUndMandantenViewModel.DarfNutzerMitAllenTabsInteragieren)) { Source = konUndManVm };
            terminalsUndKarten.SetBinding(IsEnabledProperty, freigabe);
            ereignisseArbeitsplaetze.SetBinding(IsEnabledProperty, freigabe);

            TabControlKonfiguration.ItemsSource = new List<TabControlModel>
            {
                new TabControlModel { HeaderName = "Konnektor und Mandanten", TheUserControl = konnektorUndMandanten },
                new TabControlModel { HeaderName = "Terminals und Karten", TheUserControl = terminalsUndKarten },
                new TabControlModel { HeaderName = "Ereignisse Einstellungen", TheUserControl = ereignisseArbeitsplaetze },
            };
        }
    }
}
