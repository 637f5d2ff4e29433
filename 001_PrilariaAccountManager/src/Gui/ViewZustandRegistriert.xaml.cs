/*
 * Shows a registered account and its actions. Most buttons forward directly to
 * VmZustandRegistriert. Deregistering and changing the password first ask an OK/Cancel question
 * naming the account email, and only OK reaches the view model. The large-email checkbox is
 * handled in its preview mouse handler, which asks for confirmation and then hands the new value
 * to the view model. All these dialogs use the view model's HauptFenster as the sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    public partial class ViewZustandRegistriert : UserControl
    {
        internal ViewZustandRegistriert(ViewZustandParameter parameter, IAccountLogger logger)
        {
            // IstInit is true only while the constructor runs, from before InitializeComponent
            // until the view model and Email are set.
            IstInit = true;
            InitializeComponent();
            Vm = new VmZustandRegistriert(parameter, logger);
            this.DataContext = Vm;
            // The address is copied once here, so later changes to the account's Email do not
            // reach the confirmation texts below.
            Email = parameter.AktuellesKonto.Email;
            IstInit = false;
        }

        private bool IstInit { get; set; }

        private string Email { get; set; }


        private VmZustandRegistriert Vm { get; set; }

        private void AbfragenAbwesenheit_Click(object sender, RoutedEventArgs e)
        {
            Vm.GibAbwesenheitNotiz();
        }

        private void AbfragenStatus_Click(object sender, RoutedEventArgs e)
        {
            Vm.AbfragenKontoStatus();
        }

        private void EintragenAbwesenheit_Click(object sender, RoutedEventArgs e)
        {
            Vm.EintragenAbwesenheitNotiz();
        }

        private void DegregistrierenKonto_Click(object sender, RoutedEventArgs e)
        {
            string text = "Nach der Deregistrierung kann das " + " Konto nicht mehr verwendet werden.";
            text += System.Environment.NewLine;
            text += "Das Senden oder Empfangen von Emails über die Adresse " + Email + " ist dann NICHT mehr möglich!";
            text += System.Environment.NewLine;
            text += "Wollen Sie das Konto wirklich deregistrieren?";
            // Only OK calls DeregistrierenKonto; Cancel, or closing the box, leaves the account
            // untouched.
            if (NachrichtAnzeige.ShowMessagebox(text, "Deregistrierung des Kontos", MessageBoxButton.OKCancel, MessageBoxImage.Question, Vm.HauptFenster) == MessageBoxResult.OK)
            {
                Vm.DeregistrierenKonto();
            }
        }

        private void PasswortAendern_Click(object sender, RoutedEventArgs e)
        {
            string text = "Es wird das Passwort für das Konto " + Email + " geändert.";
            text += System.Environment.NewLine;
            text += "Ohne Passwort ist ein Zugriff auf das Konto nicht möglich.";
            text += System.Environment.NewLine;
            text += "Notieren Sie sich das neue Passwort!";
            text += System.Environment.NewLine;
            text += "Wollen Sie das Passwort für das Konto wirklich ändern?";
            // Works like deregistration: the password change runs only after OK.
            if (NachrichtAnzeige.ShowMessagebox(text, "Passwortänderung für das Konto", MessageBoxButton.OKCancel, MessageBoxImage.Question, Vm.HauptFenster) == MessageBoxResult.OK)
            {
                Vm.AenderPasswort();
            }
        }

        private void EinlesenKarten_Click(object sender, RoutedEventArgs e)
        {
            Vm.EinlesenKarten();
        }

        private void ZuweisenKarte_Click(object sender, RoutedEventArgs e)
        {
            Vm.AendernKarteZumKonto();
        }

        /// <summary>
        /// The check is done in PreviewMouseLeftButtonDown, before the CheckBox toggles itself.
        /// Marking the event handled after OK stops the click from toggling it again, so the view
        /// model changes the value through the binding. After Cancel, the event is also marked
        /// handled, so the box keeps its state.
        /// </summary>
        private void Check_KimVersionMouse(object sender, MouseButtonEventArgs e)
        {
            CheckBox callback = sender as CheckBox;
            if (callback != null)
            {
                AbfrageAenderungKimVersion(callback);
                e.Handled = true;
            }
        }

        private bool AbfrageAenderungKimVersion(CheckBox box)
        {
            string titel;
            string text;
            // The current state of the box decides the question. A checked box asks about
            // switching large emails off; an unchecked or undetermined box asks about switching
            // them on.
            if (box.IsChecked == true)
            {
                titel = "Deaktivierung großer Emails";
                text = "Nach der Deaktivierung können nur Emails bis maximal 15 MB empfangen werden.";
                text += System.Environment.NewLine;
                text += "Wollen Sie die Unterstützung großer Emails wieder abschalten?";
            }
            else
            {
                titel = "Aktivierung großer Emails";
                text = "Große Emails können viel Zeit für Empfang und Versand benötigen!";
                text += System.Environment.NewLine;
                text += "Wollen Sie die Unterstützung großer Emails wirklich aktivieren?";
            }
            if (NachrichtAnzeige.ShowMessagebox(text, titel, MessageBoxButton.OKCancel, MessageBoxImage.Question, Vm.HauptFenster) == MessageBoxResult.OK)
            {
                // The inverted state is passed on. For example, a checked box with OK gives
                // SetzenKimVersion(false). The method returns true only after OK and false after
                // Cancel.
                Vm.SetzenKimVersion(!(bool)box.IsChecked);
                return true;
            }
            return false;
        }
    }
}
