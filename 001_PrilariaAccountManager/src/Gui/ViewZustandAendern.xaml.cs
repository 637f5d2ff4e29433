/*
 * Provides the view for changing an existing account. The constructor builds a VmZustandAendern
 * from the parameter bundle and binds it, and the three buttons forward to re-reading cards,
 * cancelling and saving. ViewZustandParameter is the bundle each state view hands to its view
 * model: the current account, the Aktionen manager, a callback that starts the client module, a
 * callback receiving an AktionErgebnisArgs result, the status object and the main window.
 */
using System.Windows;
using System.Windows.Controls;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    public partial class ViewZustandAendern : UserControl
    {
        internal ViewZustandAendern(ViewZustandParameter parameter, IAccountLogger logger, DependencyObject hauptFenster)
        {
            InitializeComponent();
            Vm = new VmZustandAendern(parameter, logger, hauptFenster);
            this.DataContext = Vm;
        }

        private VmZustandAendern Vm { get; set; }

        private void EinlesenKartenNeu_Click(object sender, RoutedEventArgs e)
        {
            Vm.EinlesenKarten();
        }

        private void KontoAendernAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Vm.AbbrechenAendernKonto();
        }

        private void KontoAendernSpeichern_Click(object sender, RoutedEventArgs e)
        {
            Vm.SpeichernKonto();
        }
    }

    internal class ViewZustandParameter
    {
        /// <summary>
        /// The default bundle has no callbacks, and Hauptfenster stays null. It does get fresh
        /// account and status objects, so those two are never null.
        /// </summary>
        public ViewZustandParameter()
        {
            StartenClientmodul = null;
            AktionErgebnis = null;
            AktionManager = null;
            AktuellesKonto = new KimAccount();
            Status = new AccountManagerStatus();
        }

        /// <summary>
        /// Every value is stored exactly as passed, so nulls given here stay null.
        /// </summary>
        public ViewZustandParameter(KimAccount aktuellesKonto, Aktionen aktionManager, System.Action startenClientmodul, System.Action<AktionErgebnisArgs> aktionErgebnis, AccountManagerStatus status, DependencyObject hauptfenster)
        {
            StartenClientmodul = startenClientmodul;
            AktionErgebnis = aktionErgebnis;
            AktionManager = aktionManager;
            AktuellesKonto = aktuellesKonto;
            Hauptfenster = hauptfenster;
            Status = status;
        }

        public System.Action StartenClientmodul { get; set; }

        public System.Action<AktionErgebnisArgs> AktionErgebnis { get; set; }

        public KimAccount AktuellesKonto { get; set; }

        public Aktionen AktionManager { get; set; }

        public DependencyObject Hauptfenster { get; set; }

        public AccountManagerStatus Status { get; set; }
    }
}
