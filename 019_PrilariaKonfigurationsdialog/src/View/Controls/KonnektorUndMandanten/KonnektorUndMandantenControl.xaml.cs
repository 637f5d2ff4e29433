/*
 * Code-behind for a WPF user control that turns button clicks, radio-button changes, key presses
 * and password edits into calls on a KonnektorUndMandantenViewModel for connectors, clients, SMCB
 * assignment and management login. The constructor keeps a DataManager and
 * Verbindungsinformationen, and the Initialized handler later takes the view model from the
 * DataContext and passes both objects to it. Most handlers wrap the view-model call in a catch-all
 * block and show an info or error message box. The view-model field is null until initialization
 * succeeds, so every handler except PasswordBox_PasswordChanged depends on it being set first.
 */
using Hilfen;
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.MessageBoxen;
using Prilaria.Konfigurationsdialog.Validations;
using Prilaria.Logger;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten
{
    /// <summary>
    /// Interaktionslogik für KonnektorUndMandantenControl.xaml
    /// </summary>
    public partial class KonnektorUndMandantenControl : UserControl
    {
        /// <summary>
        /// Set only in UserControl_Initialized, and only when the DataContext is this view-model
        /// type; otherwise it stays null.
        /// </summary>
        internal KonnektorUndMandantenViewModel KonnektorUndMandantViewModel;
        private readonly DataManager _datamanager;
        private readonly Verbindungsinformationen _verbindungsinformationen;

        internal KonnektorUndMandantenControl(DataManager dataManager, Verbindungsinformationen verbindungsinformationen)
        {
            // Both fields are assigned before InitializeComponent, so they are already set if the
            // Initialized handler runs during it and forwards them to the view model.
            _datamanager = dataManager;
            _verbindungsinformationen = verbindungsinformationen;
            InitializeComponent();
        }

        private void LoeschenKonnektor(object sender, RoutedEventArgs e)
        {
            // Nothing is deleted unless the user answers Yes; any other result leaves the method
            // without action.
            MessageBoxResult dr = XceedMessagebox.MessageboxMitEntscheidung("Sind Sie sicher, dass Sie den gewählten Konnektor löschen möchten?", "Achtung! Wirklich löschen?");

            if (dr == MessageBoxResult.Yes)
            {
                // The bare catch turns every exception into the same database-related message, and
                // the exception object is not passed on or logged here.
                try
                {
                    KonnektorUndMandantViewModel.LoescheKonnektor();
                    XceedMessagebox.NeueInfoMessagebox("Der gewählte Konnektor wurde erfolgreich gelöscht.", "Löschen erfolgreich");
                }
                catch
                {
                    XceedMessagebox.NeueFehlerMessagebox("Fehler beim Löschen des Konnektors. Möglicherweise konnte keine Verbindung mit der Datenbank aufgebaut werden.", "Fehler beim Löschen");
                }
            }

        }

        

        private void SichernKonnektordaten(object sender, RoutedEventArgs e)
        {
            try
            {
                // The success message only appears if SpeichernKonnektordaten returns without
                // throwing.
                KonnektorUndMandantViewModel.SpeichernKonnektordaten();
                XceedMessagebox.NeueInfoMessagebox("Die Daten für den Konnektor wurden erfolgreich gesichert.", "Speichern erfolgreich");
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Speichern der Konnektordaten ist ein Fehler aufgetreten. Möglicherweise konnte nicht auf die Datenbank zugegriffen werden.", "Fehler beim Speichern der Daten");
            }
        }

        private void HinzufuegenKonnektor(object sender, RoutedEventArgs e)
        {
            try
            {
                // The control passes itself to the view model, and only an error box is shown
                // here, with no success message.
                KonnektorUndMandantViewModel.HinzufuegenKonnektor(this);
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Hinzufügen des Konnektors ist ein Fehler aufgetreten", "Fehler beim Hinzufügen");
            }

        }

        private void AbfragenKonnektoren(object sender, RoutedEventArgs e)
        {
            try
            {
                KonnektorUndMandantViewModel.AbfragenKonnektor();
                XceedMessagebox.NeueInfoMessagebox("Konnektor wurde erfolgreich abgefragt.", "");
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Aktualisieren der Konnektoransicht ist ein Fehler aufgetreten. Möglicherweise konnte nicht auf die Datenbank zugegriffen werden.", "Fehler beim Aktualisieren");
            }
        }

        private void SpeichernMandantdaten(object sender, RoutedEventArgs e)
        {

            try
            {
                KonnektorUndMandantViewModel.SpeichernMandantDaten();
                // After a successful save, the result of ClientmodulZertifikatSchonEingetragen
                // picks the message; a false result adds a reminder to enter the client
                // certificate path and password in the 'Ereignisse Einstellungen' tab.
                if (KonnektorUndMandantViewModel.ClientmodulZertifikatSchonEingetragen() == true)
                {
                    XceedMessagebox.NeueInfoMessagebox("Die Mandantdaten wurden erfolgreich gespeichert.", "");
                }
                else
                {
                    XceedMessagebox.NeueInfoMessagebox("Die Mandantdaten wurden erfolgreich gespeichert.\nBitte vergessen Sie auf keinen Fall im Reiter 'Ereignisse Einstellungen' einen Pfad und Passwort für das Clientzertifikat zu hinterlegen.", "");
                }
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Speichern der Mandantdaten ist ein Fehler aufgetreten", "Fehler beim Speichern");
            }

        }

        private void LoeschenMandant(object sender, RoutedEventArgs e)
        {
            // The client name is read from VerbundenerMandant before the try block, so it is built
            // outside the error handling.
            MessageBoxResult dr = XceedMessagebox.MessageboxMitEntscheidung($"Sind Sie sicher, dass Sie die Daten vom derzeitigen EL-Mandanten ({KonnektorUndMandantViewModel.VerbundenerMandant.Mandant_EL}) löschen möchten?", "Mandant löschen?");

            if (dr == MessageBoxResult.Yes)
            {
                try
                {
                    // A successful delete gives no confirmation message; only failures are
                    // reported.
                    KonnektorUndMandantViewModel.LoescheMandanten();
                }
                catch
                {
                    XceedMessagebox.NeueFehlerMessagebox("Beim Löschen des gewählten Mandanten ist ein Fehler aufgetreten", "Fehler beim Löschen");
                }
            }
        }

        /// <summary>
        /// Öffnet das Managementdialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OeffneManagementDialog(object sender, RoutedEventArgs e)
        {
            try
            {
                KonnektorUndMandantViewModel.OeffneManagementDialog();
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Öffnen des Managementdialoges ist ein Fehler aufgetreten.", "Fehler beim Managementdialog");
            }
        }

        private void NurZahlenInTextbox(object sender, TextCompositionEventArgs e)
        {
            // Input filtering is delegated to the shared helper, which works on the same sender
            // and composition arguments.
            Hilfsmethoden.NurZahlenInTextbox(sender, e);
        }

        private void RadioButtonVerbindungsdatenAuthentisierungTLSServerUndPasswortClient_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void RadioButtonVerbindungsdatenAuthentisierungTLSServerUndPasswortClient_Unchecked(object sender, RoutedEventArgs e)
        {
            // Leaving this authentication mode clears the server certificate text box, so its
            // value does not carry over to another mode.
            TextboxServerzertifikat.Text = "";
        }

        private void RadiobuttonServiceAuthentifizierung_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void RadiobuttonServiceAuthentifizierung_Unchecked(object sender, RoutedEventArgs e)
        {
            // Leaving service authentication clears both the HTTP and HTTPS text boxes.
            TextboxHTTP.Text = "";
            TextboxHTTPS.Text = "";
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            try
            {
                // The pattern match assigns the view model only when the DataContext already holds
                // this type at initialization; otherwise nothing happens and no message is shown.
                if (DataContext is KonnektorUndMandantenViewModel viewModel)
                {
                    this.KonnektorUndMandantViewModel = viewModel;
                    this.KonnektorUndMandantViewModel.Initialisieren(_datamanager, _verbindungsinformationen);
                    // Setting the password box raises PasswordChanged, which writes the same value
                    // back because the view-model field is already assigned at this point.
                    this.PasswordboxManagement.Password = this.KonnektorUndMandantViewModel.ManagementPasswort;
                }
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Abrufen der Konnektor und Mandanten ist ein Fehler aufgetreten", "Fehler beim Abruf der Konnektoren und Mandanten");
            }
        }

        private void SuchenNeuenZertifikatPfad(object sender, RoutedEventArgs e)
        {
            try
            {
                KonnektorUndMandantViewModel.AendernServerzertifikatPfad();
                // The info box is shown only when the path is non-empty after the call; an empty
                // path returns silently.
                if(KonnektorUndMandantViewModel.ServerZertifikatPfad != string.Empty)
                {
                    XceedMessagebox.NeueInfoMessagebox("Der Zertifikatspfad wurde erfolgreich gespeichert.", "");
                }

            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Speichern des Zertifikatspfades ist ein Fehler aufgetreten", "");
            }
        }

        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The cast assumes the handler is attached only to a ComboBox.
            ComboBox cb = (ComboBox)sender;
            SmcbValidation validate = new SmcbValidation();

            // Both conditions must hold: the key is Return, and SmcbValidation accepts the current
            // text under the thread culture. Any other key, or invalid text, does nothing, and the
            // key event is not marked handled.
            if (e.Key == Key.Return && (validate.Validate(cb.Text, Thread.CurrentThread.CurrentCulture) == ValidationResult.ValidResult))
            {
                // Adding the SMCB still needs a Yes answer, so a valid entry alone does not change
                // the assignment.
                MessageBoxResult dr = XceedMessagebox.MessageboxMitEntscheidung("Wollen Sie die eingetragene SMCB dem Mandanten zuordnen?", "SMCB zuordnen?");

                if (dr == MessageBoxResult.Yes)
                {
                    try
                    {
                        KonnektorUndMandantViewModel.FuegeSmcbHinzu();
                        XceedMessagebox.NeueInfoMessagebox("Eingetragene SMCB wurde dem Mandanten zugeordnet", "Zuordnung erfolgreich");
                    }
                    catch
                    {
                        XceedMessagebox.NeueFehlerMessagebox("Beim Zuordnen der SMCB ist ein Fehler aufgetreten", "");
                    }
                }
            }
        }

        /// <summary>
        /// kein Paste-Event auf die Portbox erlauben
        /// </summary>
        /// <param name="sender">Textbox</param>
        /// <param name="e">Paste-Event</param>
        private void KeinPasteInPortBox(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the Paste command is stopped by marking it handled; every other command
            // continues to run.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {   
            // The guard covers password changes that occur before initialization has assigned the
            // view model.
            if (KonnektorUndMandantViewModel != null)
            {
                // The password box text is copied into the view model on each change, because this
                // control has no binding that does it.
                this.KonnektorUndMandantViewModel.ManagementPasswort = ((PasswordBox)sender).Password;
            }
        }

        private void ManagementLoginClick(object sender, RoutedEventArgs e)
        {
            // No try block surrounds this call, and the returned bool alone selects the success or
            // the failure message.
            if(KonnektorUndMandantViewModel.UeberpruefeManagementDaten())
            {
                XceedMessagebox.NeueInfoMessagebox("Die eingegebenen Daten wurden überprüft und sind korrekt.\nDie Daten wurden bereits für Sie gespeichert.", "Korrekte Daten");
            }
            else
            {
                XceedMessagebox.NeueFehlerMessagebox("Die eingegebenen Daten sind anscheinend nicht korrekt.", "Falsche Daten eingegeben");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
