/*
 * Drives the terminal and card page: the card grid's selection is stored in a view model, and
 * buttons start PIN initialization, PIN change, PUK unblocking, raising the security state and HBA
 * assignment for that card. The view model is taken from DataContext in UserControl_Loaded, so the
 * handlers that use it expect that event to have run. Where a card type has several PINs, message
 * boxes ask which one to use. Each operation then calls the view model and turns its
 * PinErgebnisTyp result, or any exception, into a message for the user.
 */
using System.Windows;
using System.Windows.Controls;
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.Konfigurationsdialog.MessageBoxen;
using Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten;
using Prilaria.TiAdapter;
using System;

namespace Prilaria.Konfigurationsdialog.View.Controls.TerminalsUndKarten
{
    /// <summary>
    /// Interaktionslogik für TerminalsUndKartenUserControl.xaml
    /// </summary>
    public partial class TerminalsUndKartenUserControl

    {
        /// <summary>
        /// Null until UserControl_Loaded or KartenErneutAbfragen assigns it.
        /// </summary>
        private TerminalsUndKartenViewModel _terminalsUndKartenViewModel;
        /// <summary>
        /// Forwarded to the view model's Initialisieren and to each HbaArztZuordnungWindow opened
        /// from here.
        /// </summary>
        private readonly DataManager _dataManager;
        private readonly KonnektorUndMandantenViewModel _konUndManVm;
        internal TerminalsUndKartenUserControl(KonnektorUndMandantenViewModel konUndManVm, DataManager dataManager)
        {
            _dataManager = dataManager;
            _konUndManVm = konUndManVm;
            InitializeComponent();
        }

        private void DataGridKarten_Initialized(object sender, System.EventArgs e)
        {
            // Hands the card grid control itself to the view model.
            _terminalsUndKartenViewModel.FuegeKartenGridHinzu(sender as DataGrid);
        }

        private void DataGridTerminals_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The terminal selection change is forwarded to the view model unchanged.
            _terminalsUndKartenViewModel.AnsichtAktualisieren(e);
        }

        private void DataGridKarten_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared. That null is stored as well, and
            // PinInitialisieren, PinAendern and SicherheitszustandErhoehen check for it.
            var ausgewaehlteKarte = (KarteModel)((DataGrid)sender).SelectedItem;
            _terminalsUndKartenViewModel.AusgewaehlteKarte = ausgewaehlteKarte;
        }

        /// <summary>
        /// Like PinAendern, a click with no selected card does nothing.
        /// </summary>
        private void PinInitialisieren(object sender, RoutedEventArgs e)
        {
            if (_terminalsUndKartenViewModel.AusgewaehlteKarte == null)
            {
                return;
            }
            // A card type without a case here matches nothing, so the click has no effect.
            switch (_terminalsUndKartenViewModel.AusgewaehlteKarte.Typ)
            {
                case KarteTyp.Egk:
                    try
                    {
                        _terminalsUndKartenViewModel.InitialisierePinEgk();
                    }
                    catch
                    {
                        ErstelleFehlerMessagebox(AuswahlMoeglichkeitMessageBox.PinInitialisieren);
                    }
                    break;
                case KarteTyp.Hba:
                    try
                    {
                        ZeigeMessageBoxZurInitialisierungOderAenderungVonHbaPin();
                    }
                    catch
                    {
                        ErstelleFehlerMessagebox(AuswahlMoeglichkeitMessageBox.PinInitialisieren);
                    }
                    break;
                case KarteTyp.Smcb:
                    try
                    {
                        // For an SMC-B, initialization calls the same parameterless AendernPin
                        // that PinAendern uses. Only a wrong-PIN or blocked result produces a
                        // message here.
                        var neuePinErgebnis = _terminalsUndKartenViewModel.AendernPin();
                        if(neuePinErgebnis.Ergebnis == PinErgebnisTyp.PinFalsch)
                        {
                            XceedMessagebox.NeueFehlerMessagebox($"Anscheinend haben Sie eine falsche PIN eingegeben.\nSie haben noch {neuePinErgebnis.VerbleibendeVersuche} Versuche!", "PIN falsch", false);
                        }
                        else if (neuePinErgebnis.Ergebnis == PinErgebnisTyp.IstBlockiert)
                        {
                            XceedMessagebox.NeueFehlerMessagebox("Anscheinend haben Sie eine falsche PIN eingegeben.\nDie PIN ist nun für diese Karte gesperrt. Bitte entsperren Sie diese Karte Mithilfe Ihrer PUK.", "PIN falsch. Karte gesperrt", false);
                        }
                    }
                    catch
                    {
                        ErstelleFehlerMessagebox(AuswahlMoeglichkeitMessageBox.PinInitialisieren);
                    }
                    break;
            }
        }

        private void ZeigeMessageBoxZurInitialisierungOderAenderungVonHbaPin()
        {
            // The three buttons map to Yes for PIN.CH, No for PIN.QES, and Cancel.
            var auswahl = XceedMessagebox.MessageboxMitEntscheidung("Für welche PIN-Art soll eine PIN-Änderung vorgenommen werden?\nPIN.CH ist für die Freischaltung\nPIN.QES ist für die qualifizierte elektronische Signatur", "PIN-Art auswählen", "PIN.CH", "PIN.QES", "Abbrechen");
            PinAenderung neuePinErgebnis;
            // Computed before the Cancel check. It is used only in the blocked-PIN message, where
            // No gives "QES".
            var pinartName = auswahl == MessageBoxResult.Yes ? "CH" : "QES";
            if (auswahl != MessageBoxResult.Cancel)
            {
                // The reminder is shown before the view model call, which then waits for input at
                // the terminal.
                ErinnereNutzerAnPinEingabeAmTerminal();
                neuePinErgebnis = auswahl == MessageBoxResult.Yes ? _terminalsUndKartenViewModel.AendernPinHba(PinArtTyp.Ch) : auswahl == MessageBoxResult.No ? _terminalsUndKartenViewModel.AendernPinHba(PinArtTyp.Qes) : new PinAenderung();
                if (neuePinErgebnis.Ergebnis == PinErgebnisTyp.PinFalsch)
                {
                    XceedMessagebox.NeueFehlerMessagebox($"Anscheinend haben Sie eine falsche PIN eingegeben.\nSie haben noch {neuePinErgebnis.VerbleibendeVersuche} Versuche!", "PIN falsch", false);
                }
                else if (neuePinErgebnis.Ergebnis == PinErgebnisTyp.IstBlockiert)
                {
                    XceedMessagebox.NeueFehlerMessagebox($"Anscheinend haben Sie eine falsche PIN eingegeben.\nDie PIN.{pinartName} ist nun für diese Karte gesperrt. Bitte entsperren Sie diese Karte Mithilfe Ihrer PUK.", "PIN falsch. Karte gesperrt", false);
                }

                // The cards are re-queried after every non-cancelled attempt, successful or not,
                // so the grid shows the card's new PIN state. Exceptions from the view model are
                // not caught here; both callers wrap this method in try/catch.
                _terminalsUndKartenViewModel.FrageKartenErneutAb();
            }
        }

        private void KartenErneutAbfragen(object sender, RoutedEventArgs e)
        {
            // An existing view model re-reads the cards. Otherwise a new view model is created
            // without Initialisieren, and only the error check below runs on it.
            if (_terminalsUndKartenViewModel != null)
            {
                _terminalsUndKartenViewModel.FrageKartenErneutAb();
            }
            else
            {
                _terminalsUndKartenViewModel = new TerminalsUndKartenViewModel();
            }

            if (!_terminalsUndKartenViewModel.KonnteKartenterminalsFehlerfreiAbrufen())
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Abrufen der Karten und Terminals ist ein Fehler aufgetreten. Bitte überprüfen Sie, ob eine Verbindung zum Kartenterminal und dem Konnektor besteht, und versuchen Sie es erneut", "Fehler beim Abrufen der Karten und Terminals", false);
            }
        }

        private void PinAendern(object sender, RoutedEventArgs e)
        {
            if (_terminalsUndKartenViewModel.AusgewaehlteKarte != null)
            {
                try
                {
                    // Stays null on the HBA path, which shows its own result messages, and when
                    // the eGK choice is cancelled. In both cases the generic check below is
                    // skipped.
                    PinAenderung neuePinErgebnis = null;
                    if (_terminalsUndKartenViewModel.AusgewaehlteKarte.Typ == KarteTyp.Hba)
                    {
                        ZeigeMessageBoxZurInitialisierungOderAenderungVonHbaPin();
                    }
                    else if (_terminalsUndKartenViewModel.AusgewaehlteKarte.Typ == KarteTyp.Egk)
                    {
                        var pinArtBody = "Für welche PIN-Art möchten Sie eine Änderung vornehmen?\n";
                        var auswahl = XceedMessagebox.MessageboxMitEntscheidung(pinArtBody, "PIN-Art auswählen", "Patientenpin", "Vertreterpin", "Abbrechen");
                        ErinnereNutzerAnPinEingabeAmTerminal();
                        switch (auswahl)
                        {
                            case MessageBoxResult.Cancel:
                                break;
                            default:
                                // Patientenpin (Yes) maps to PinArtTyp.Ch; Vertreterpin (No) maps
                                // to PinArtTyp.AmtsRep.
                                var pinArt = auswahl == MessageBoxResult.Yes ? PinArtTyp.Ch : PinArtTyp.AmtsRep;
                                neuePinErgebnis = _terminalsUndKartenViewModel.AendernPin(pinArt);
                                break;
                        }
                    }
                    else
                    {
                        // Any other card type, for example an SMC-B, changes its single PIN
                        // through the parameterless overload.
                        ErinnereNutzerAnPinEingabeAmTerminal();
                        neuePinErgebnis = _terminalsUndKartenViewModel.AendernPin();
                    }

                    if (neuePinErgebnis != null)
                    {
                        // Every non-Ok result, wrong PIN or blocked alike, gets the same generic
                        // message here, unlike the separate messages in PinInitialisieren.
                        if (neuePinErgebnis.Ergebnis != PinErgebnisTyp.Ok)
                        {
                            XceedMessagebox.NeueFehlerMessagebox("Beim Ändern der PIN ist ein Fehler aufgetreten. Möglicherweise haben Sie die falsche PIN eingegeben.\nBitte beachten Sie die verbleibenden PIN-Versuche und versuchen Sie es erneut.", "Fehler bei PIN-Änderung", false);
                        }
                    }
                }
                catch
                {
                    ErstelleFehlerMessagebox(AuswahlMoeglichkeitMessageBox.PinAenderung);
                }
            }
        }

        private void KarteEntsperren(object sender, RoutedEventArgs e)
        {
            var auswahl = MessageBoxResult.None;
            // Starts as Fehler, so a path that never calls EntsperrenKarte reaches the error
            // message at the end. Examples are Cancel in the HBA or eGK dialogs, a card type
            // without a case, or a null selection throwing inside the try.
            PinErgebnisTyp pinErgebnis = PinErgebnisTyp.Fehler;
            try
            {
                switch (_terminalsUndKartenViewModel.AusgewaehlteKarte.Typ)
                {
                    case KarteTyp.Hba:
                        auswahl = XceedMessagebox.MessageboxMitEntscheidung("Für welche PIN-Art soll eine Entsperrung mittels PUK erfolgen?\nPIN.CH ist für die Freischaltung\nPIN.QES ist für die qualifizierte elektronische Signatur", "PIN-Art auswählen", "PIN.CH", "PIN.QES", "Abbrechen");
                        switch (auswahl)
                        {
                            case MessageBoxResult.Yes:
                                // Only PIN.CH offers setting a new PIN after unblocking; PIN.QES
                                // always passes false.
                                var frageNeuePin = XceedMessagebox.MessageboxMitEntscheidung("Möchten Sie im Anschluss gleich eine neue PIN vergeben?", "Entsperrungsvorgang", "Ja, neue PIN vergeben", "Nein, keine neue PIN vergeben", "Abbrechen");
                                switch (frageNeuePin)
                                {
                                    case MessageBoxResult.Yes:
                                        XceedMessagebox.NeueInfoMessagebox("Bitte entsperren Sie die Karte am Lesegerät und vergeben Sie anschließend die neue PIN.", "");
                                        pinErgebnis = _terminalsUndKartenViewModel.EntsperrenKarte(PinArtTyp.Ch, true);
                                        break;
                                    case MessageBoxResult.No:
                                        XceedMessagebox.NeueInfoMessagebox("Bitte entsperren Sie die Karte am Lesegerät.", "");
                                        pinErgebnis = _terminalsUndKartenViewModel.EntsperrenKarte(PinArtTyp.Ch, false);
                                        break;
                                }
                                break;
                            case MessageBoxResult.No:
                                XceedMessagebox.NeueInfoMessagebox("Bitte entsperren Sie die Karte am Lesegerät.", "");
                                pinErgebnis = _terminalsUndKartenViewModel.EntsperrenKarte(PinArtTyp.Qes, false);
                                break;
                        }
                        break;
                    case KarteTyp.Smcb:
                        var frageNeuePinSmcb = XceedMessagebox.MessageboxMitEntscheidung("Möchten Sie im Anschluss gleich eine neue PIN vergeben?", "Entsperrungsvorgang", "Ja, neue PIN vergeben", "Nein, keine neue PIN vergeben", "Abbrechen");
                        switch (frageNeuePinSmcb)
                        {
                            case MessageBoxResult.Yes:
                                XceedMessagebox.NeueInfoMessagebox("Bitte entsperren Sie die Karte am Lesegerät und vergeben Sie anschließend die neue PIN.", "");
                                pinErgebnis = _terminalsUndKartenViewModel.EntsperrenKarte(PinArtTyp.Smc, true);
                               break;
                            case MessageBoxResult.No:
                                XceedMessagebox.NeueInfoMessagebox("Bitte entsperren Sie die Karte am Lesegerät.", "");
                                pinErgebnis = _terminalsUndKartenViewModel.EntsperrenKarte(PinArtTyp.Smc, false);
                                break;
                            // Cancel for an SMC-B returns at once and skips the final result
                            // check, so no error box appears.
                            default: return;
                        }
                        break;
                    case KarteTyp.Egk:
                        auswahl = XceedMessagebox.MessageboxMitEntscheidung("Für welche PIN-Art soll eine Entsperrung mittels PUK erfolgen?\n", "PIN-Art auswählen", "Patientenpin", "Vertreterpin", "Abbrechen");
                        switch (auswahl)
                        {
                            case MessageBoxResult.Cancel:
                                {
                                    break;
                                }
                            default:
                                {
                                    // Yes (Patientenpin) unblocks PinArtTyp.Ch; No (Vertreterpin)
                                    // unblocks PinArtTyp.AmtsRep.
                                    var usedPinArt = auswahl == MessageBoxResult.Yes ? PinArtTyp.Ch : PinArtTyp.AmtsRep;
                                    var frageNeuePinEgk = XceedMessagebox.MessageboxMitEntscheidung("Möchten Sie im Anschluss gleich eine neue PIN vergeben?", "Entsperrungsvorgang", "Ja, neue PIN vergeben", "Nein, keine neue PIN vergeben", "Abbrechen");
                                    if (frageNeuePinEgk != MessageBoxResult.Cancel)
                                    {
                                        // The second answer becomes the flag: Yes passes true to
                                        // set a new PIN afterwards, No passes false.
                                        pinErgebnis = _terminalsUndKartenViewModel.EntsperrenKarte(usedPinArt, frageNeuePinEgk == MessageBoxResult.Yes);
                                    }
                                    break;
                                }
                        }
                        break;
                }
            }
            catch (Exception) //entweder wurde der Vorgang abgebrochen, oder beim Entsperren hat es einen Fehler gegeben
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Entsperren der Karte ist ein Fehler aufgetreten", "Fehler beim Entsperren", true);
            }
            // This check also runs after the catch. An exception therefore shows the error box
            // twice, once from the catch and once here, because pinErgebnis is still Fehler.
            if(pinErgebnis != PinErgebnisTyp.Ok)
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Entsperren der Karte ist ein Fehler aufgetreten", "Fehler beim Entsperren", true);
            }
        }

        private void SicherheitszustandErhoehen(object sender, RoutedEventArgs e)
        {
            // With no selected card the click does nothing.
            if (_terminalsUndKartenViewModel.AusgewaehlteKarte != null)
            {
                // The reminder appears before the try, so it is shown even if the view model call
                // then fails.
                ErinnereNutzerAnPinEingabeAmTerminal();

                try
                {
                    var resultat = _terminalsUndKartenViewModel.ErhoeheSicherheitszustand();
                    if (resultat.Ergebnis == PinErgebnisTyp.PinFalsch)
                    {
                        XceedMessagebox.NeueFehlerMessagebox($"Anscheinend haben Sie eine falsche PIN eingegeben\nSie haben noch {resultat.VerbleibendeVersuche} Versuche!", "PIN falsch", false);
                    }
                    else if (resultat.Ergebnis == PinErgebnisTyp.IstBlockiert)
                    {
                        // The blocked message always names PIN.CH, whatever the card type.
                        XceedMessagebox.NeueFehlerMessagebox("Anscheinend haben Sie eine falsche PIN eingegeben\nDie PIN.CH ist nun für diese Karte gesperrt. Bitte entsperren Sie diese Karte Mithilfe Ihrer PUK.", "PIN falsch. Karte gesperrt", false);
                    }
                    // Refreshes the card list after every outcome that did not throw, including
                    // wrong or blocked PINs.
                    _terminalsUndKartenViewModel.FrageKartenErneutAb();
                }
                catch
                {
                    ErstelleFehlerMessagebox(AuswahlMoeglichkeitMessageBox.Sicherheitszustand);
                }
            }
        }

        private void ErinnereNutzerAnPinEingabeAmTerminal()
        {
            XceedMessagebox.NeueInfoMessagebox("Die Eingabe der PIN erfolgt am Kartenterminal.", "PIN eingeben");
        }

        /// <summary>
        /// Maps each operation to its message text and title. Every case passes true as the last
        /// argument.
        /// </summary>
        private void ErstelleFehlerMessagebox(AuswahlMoeglichkeitMessageBox auswahl)
        {
            switch (auswahl)
            {
                case AuswahlMoeglichkeitMessageBox.PinAenderung:
                    XceedMessagebox.NeueFehlerMessagebox("Beim Ändern der Pin ist ein Fehler aufgetreten oder der Vorgang wurde abgebrochen.", "Fehler oder Abbruch", true);
                    break;
                case AuswahlMoeglichkeitMessageBox.Sicherheitszustand:
                    XceedMessagebox.NeueFehlerMessagebox("Beim Erhöhen des Sicherheitszustandes ist ein Fehler aufgetreten oder der Vorgang wurde abgebrochen.", "Fehler oder Abbruch", true);
                    break;
                case AuswahlMoeglichkeitMessageBox.PinInitialisieren:
                    XceedMessagebox.NeueFehlerMessagebox("Beim Initialisieren der PIN ist ein Fehler aufgetreten.", "Fehler beim Initialisieren", true);
                    break;
                case AuswahlMoeglichkeitMessageBox.KarteEntsperren:
                    XceedMessagebox.NeueFehlerMessagebox("Beim Entsperren der Karte ist ein Fehler aufgetreten.", "Fehler beim Initialisieren", true);
                    break;
                case AuswahlMoeglichkeitMessageBox.ControlInitialisierung:
                    XceedMessagebox.NeueFehlerMessagebox("Beim Abrufen der Terminals und der Karten ist ein Fehler aufgetreten.", "Fehler beim Abrufen der Terminals und Karten", true);
                    break;
            }
        }

        /// <summary>
        /// Selects which text ErstelleFehlerMessagebox shows.
        /// </summary>
        private enum AuswahlMoeglichkeitMessageBox
        {
            PinAenderung, Sicherheitszustand, PinInitialisieren, KarteEntsperren, ControlInitialisierung
        }

        private void ButtonHbaZuordnen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window receives the current selection, which may be null. ShowDialog blocks
                // until the window closes. Exceptions thrown while building or showing the window
                // end in the HBA retrieval message below.
                var hbaZuordnungWindow = new HbaArztZuordnungWindow(_dataManager, _terminalsUndKartenViewModel.AusgewaehlteKarte);
                hbaZuordnungWindow.ShowDialog();
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Abrufen der HBA-Daten ist ein Fehler aufgetreten", "Fehler bei HBA-Abruf", true);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // In WPF, Loaded can fire again when the control is re-added to the visual tree,
                // which runs Initialisieren again. A failed cast leaves the field as it was, so
                // the other handlers may still find no view model.
                _terminalsUndKartenViewModel = (TerminalsUndKartenViewModel)DataContext;
                _terminalsUndKartenViewModel.Initialisieren(_konUndManVm, _dataManager);
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Abrufen der Terminals und der Karten ist ein Fehler aufgetreten", "Fehler beim Abrufen der Terminals und Karten", true);
            }
        }
    }
}
