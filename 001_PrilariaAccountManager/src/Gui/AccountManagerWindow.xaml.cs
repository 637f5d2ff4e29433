/*
 * Hosts the main account-management window. The constructor applies the skin read from the ini
 * file under the given path, creates a VmAccountManager as DataContext and binds Ctrl+Alt+O to the
 * options toggle. Every button handler forwards straight to one view-model method, so this window
 * itself only adds the close confirmation and the 64-bit check. On closing, an unfinished account
 * action (Vm.IstInArbeit) triggers a Yes/No prompt that can cancel the close; otherwise the end is
 * logged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;
using Prilaria.AccountManager.Bo;
using Prilaria.Common.Wpf;
using Prilaria.Style.Wpf.SkinOrganization;
using System.Windows.Controls;

namespace Prilaria.AccountManager.Gui
{
    public partial class AccountManagerWindow : WindowBase
    {
        internal AccountManagerWindow(InitDaten initDaten, string arbeitsPlatz, string elWinPfad, IAccountLogger logger)
        {
            // Logger is assigned first because it is handed to VmAccountManager below and is used
            // again by the Closing handler.
            Logger = logger;
            InitializeComponent();
            // Den Dialog direkt in der Mitte vom Desktop laden; da die Fensterhöhe
            // (auch durch Bezeichner bzw Pfade) nicht vorher bekannt ist.
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SkinOrganizer.ReadSkinValueFromIni(elWinPfad, arbeitsPlatz);
            // The window passes itself to the view model, which therefore keeps a reference to it.
            // DataContext is set only after the view model exists, so bindings resolve against the
            // finished object.
            Vm = new VmAccountManager(initDaten, elWinPfad, Logger, this);
            DataContext = Vm;
            // This binds the static command to this window's handlers. CanExecute is false while
            // Vm is null, and the constructor has already set Vm by this point.
            CommandBinding cb = new CommandBinding(AnzeigenOptionen, AnzeigenOptionenExecute, AnzeigenOptionenCanExecute);
            CommandBindings.Add(cb);
            // Ctrl+Alt+O raises the same command as any element bound to AnzeigenOptionen, so the
            // shortcut also ends in SchaltenAnzeigeOptionen.
            KeyGesture ksOptionen = new KeyGesture(Key.O, ModifierKeys.Alt | ModifierKeys.Control);
            InputBinding ibCmdN = new InputBinding(AnzeigenOptionen, ksOptionen);
            InputBindings.Add(ibCmdN);
        }

        /// <summary>
        /// The field is static, so all window instances share one command object. Each instance
        /// still adds its own CommandBinding, so the command runs the handlers of the window it is
        /// raised in.
        /// </summary>
        public static RoutedCommand AnzeigenOptionen = new RoutedCommand();

        private void AnzeigenOptionenCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Vm != null;
        }

        private void AnzeigenOptionenExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Vm.SchaltenAnzeigeOptionen();
        }

        private IAccountLogger Logger { get; set; }

        private VmAccountManager Vm { get; set; }

        private void AccountManager_Closing(object sender, CancelEventArgs e)
        {
            // A No answer sets e.Cancel and returns before logging, so the end entry is written
            // only when the window really closes.
            if (Vm.IstInArbeit)
            {
                string text = "Es wurden noch Aktionen für die Kontoerstellung ausgeführt.";
                text += Environment.NewLine + "Wollen Sie den Dialog wirklich verlassen?";
                if (NachrichtAnzeige.ShowMessagebox(text, "Kontoemanagement beenden", MessageBoxButton.YesNo, MessageBoxImage.Question, this) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            Logger.Logeintrag("Ende AccountManager");
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Calling Close here also raises Closing, so on a 32-bit system the close confirmation
            // and the end log entry still run.
            if (!Environment.Is64BitOperatingSystem)
            {
                System.Windows.MessageBox.Show("Auf einem Betriebssystem mit 32bit ist der Einsatz des IBM-Clientmoduls nicht möglich.", "Achtung", MessageBoxButton.OK, MessageBoxImage.Warning);
                Close();
            }
        }

        private void Ende_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Registrieren_Click(object sender, RoutedEventArgs e)
        {
            Vm.AnlegenKonto();
        }

        private void CmStart_Click(object sender, RoutedEventArgs e)
        {
            Vm.StartenClientModul();
        }

        private void CmStop_Click(object sender, RoutedEventArgs e)
        {
            Vm.StoppenClientModul();
        }

        private void KuendigenKonto_Click(object sender, RoutedEventArgs e)
        {
            Vm.KuendigenKonto();
        }

        private void Dokumentation_Click(object sender, RoutedEventArgs e)
        {
            Vm.AnzeigenIformation();
        }

        private void NeuesKonto_Click(object sender, RoutedEventArgs e)
        {
            Vm.NeuesKonto();
        }

        private void EintragenBezeichnung_Click(object sender, RoutedEventArgs e)
        {
            Vm.EintragenBezeichnug();
        }

        private void AbfragenVzd_Click(object sender, RoutedEventArgs e)
        {
            Vm.AbfragenVzd();
        }

        private void AendernKonto_Click(object sender, RoutedEventArgs e)
        {
            Vm.AendernKonto();
        }
    }
}
