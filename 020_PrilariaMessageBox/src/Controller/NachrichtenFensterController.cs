/*
 * Shows a modal message dialog with an icon, a set of buttons and a default answer, and returns
 * the chosen button. Show maps the WPF message box types to the dialog's own answer and image
 * types, then hands a one-entry message list to ShowCore. ShowCore checks the message and buttons,
 * opens a NachrichtenFenster on a NachrichtenDialog model and reads the answer back from the
 * model. Unlike the error dialog, bad input is never replaced by defaults: each check logs and
 * throws a MessageBoxException with its own error code. While the dialog is open, the controller
 * logs unhandled exceptions of the application domain.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Prilaria.Logger;
using Prilaria.Logger.Enum;
using Prilaria.MessageBox.Gui;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Kontrakt.Ausnahmen;
using Prilaria.MessageBox.Model;

namespace Prilaria.MessageBox.Controller
{
    internal class NachrichtenFensterController
    {
        private ILogger _logger;

        internal NachrichtenFensterController(ILogger logger)
        {
            _logger = logger;
        }

        internal MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten,
            MessageBoxImage icon, int tastenFreischaltenZeit, MessageBoxResult defaultAntwort, string elPfad, string arbeitsPlatz)
        {
            DialogAntwortTyp antwort;
            // Cancel is only a placeholder; every path either overwrites it or throws.
            MessageBoxResult result = MessageBoxResult.Cancel;


            // A null, empty or whitespace-only message is rejected here with MeldungIstNull,
            // before any conversion.
            if (!string.IsNullOrWhiteSpace(meldung))
            {
                // The message goes in as one entry with its line breaks included. It is not split
                // into lines as in the error dialog.
                var nachrichtenListe = new List<string>() { meldung };
                var tastenPaare = Umwandlung.WandelMbbInListeUm(antwortMoeglichkeiten);
                var bildArt = Umwandlung.WandelMessageBoxImageInDialogBildArtUm(icon);
                // A default answer other than OK, Yes, No and Cancel, such as
                // MessageBoxResult.None, becomes DialogAntwortTyp.None.
                var defaultDialogAntwort = Umwandlung.WandelMbrInDatUm(defaultAntwort);

                antwort = ShowCore(owner, nachrichtenListe, titel, tastenPaare, bildArt, tastenFreischaltenZeit, defaultDialogAntwort,
                     elPfad, arbeitsPlatz);

                result = Umwandlung.WandelDatInMbrUm(antwort);
            }
            else
            {
                _logger.Log(LogStufe.Meldung, "Es wurde versucht ein Nachrichten-Fenster ohne Nachrichtentext zu erstellen.");
                throw new MessageBoxException("Es wurde versucht ein Nachrichten-Fenster ohne Nachrichtentext zu erstellen.",
                     MessageBoxFehlerCode.MeldungIstNull);
            }
            

            return result;
        }

        internal DialogAntwortTyp ShowCore(Window owner, List<string> meldung, string titel, List<TastenPaar> tastenPaare,
            DialogBildArt icon, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort, string elPfad, string arbeitsPlatz)
        {
            // Same subscription pattern as the error controller; the removal below uses an equal
            // delegate.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            DialogAntwortTyp result = DialogAntwortTyp.None;

            if (titel == null) titel = string.Empty;

            // An empty list is rejected here as well, for callers that use ShowCore directly. A
            // null list throws a NullReferenceException at Count.
            if (meldung.Count != 0)
            {
                // Throws on invalid buttons, so the window is only built for one to four distinct
                // answers, none of them None.
                ValidiereListe(tastenPaare);

                var model = new NachrichtenDialog(owner, titel, icon, meldung, tastenPaare, defaultAntwort, DialogAntwortTyp.Abbrechen, tastenFreischaltenZeit);
                var wnd = new NachrichtenFenster(model, elPfad, arbeitsPlatz);
                wnd.Owner = model.Owner;
                wnd.ShowDialog();

                result = model.DialogAntwort;
            }
            else
            {
                _logger.Log(LogStufe.Meldung, "Es wurde versucht ein Nachrichten-Fenster ohne Nachrichtentext zu erstellen.");
                throw new MessageBoxException("Es wurde versucht ein Nachrichten-Fenster ohne Nachrichtentext zu erstellen.",
                     MessageBoxFehlerCode.MeldungIstNull);
            }

            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(OnUnhandledException);
            return result;
        }

        /// <summary>
        /// The checks run in a fixed order, and the first failure wins: null, empty, five or more,
        /// a None answer, then duplicates. Each failure logs a short note and throws a
        /// MessageBoxException with its own code. A list that passes is used unchanged.
        /// </summary>
        private void ValidiereListe(List<TastenPaar> tastenPaare)
        {
            if (tastenPaare == null)
            {
                _logger.Log(LogStufe.Meldung, "List<tastenPaar> ist null.");
                throw new MessageBoxException("Es wurde versucht ein Nachrichten-Fenster ohne Buttons zu öffnen.",
                   MessageBoxFehlerCode.TastenPaareNull);
            }
            if (tastenPaare.Count == 0)
            {
                _logger.Log(LogStufe.Meldung, "List<tastenPaar> ist leer.");
                throw new MessageBoxException("Es wurde versucht ein Nachrichten-Fenster ohne Buttons zu öffnen.",
                   MessageBoxFehlerCode.TastenPaareLeer);
            }
            // Because of this limit, the duplicate check below compares at most six pairs.
            if (tastenPaare.Count >= 5)
            {
                _logger.Log(LogStufe.Meldung, "List<tastenPaar> enthält mehr als vier Einträge.");
                throw new MessageBoxException("Es wurde versucht ein Nachrichten-Fenster mit mehr als vier Buttons zu öffnen. Es können aber maximal vier angezeigt werden.",
                   MessageBoxFehlerCode.ZuVieleTastenPaare);
            }
            if (this.EnthaeltDialogAntwortTypNone(tastenPaare))
            {
                _logger.Log(LogStufe.Meldung, "List<tastenPaar> enthält DialogAntwortTyp.None. Dies ist keine gültige Antwort.");
                throw new MessageBoxException("Es wurde versucht ein Nachrichten-Fenster mit einer ungültigen Antwort zu erstellen.",
                   MessageBoxFehlerCode.VerwendungDialogAntwortTypNone);
            }
            if (this.EnthaeltListeGleicheAntworten(tastenPaare))
            {
                _logger.Log(LogStufe.Meldung, "List<tastenPaar> enthält mindestens zwei gleiche DialogAntwortTypen.");
                throw new MessageBoxException("Es wurde versucht ein Nachrichten-Fenster mit mindestens zwei gleichen Antwortmöglichkeiten zu erzeugen.",
                   MessageBoxFehlerCode.GleicherDialogAntwortTypInTastenPaare);
            }
        }

        private bool EnthaeltDialogAntwortTypNone(List<TastenPaar> liste)
        {
            foreach (var item in liste)
            {
                if (item.Antwort == DialogAntwortTyp.None) return true;
            }
            return false;
        }

        /// <summary>
        /// Compares every pair once and returns at the first repeated answer.
        /// </summary>
        private bool EnthaeltListeGleicheAntworten(List<TastenPaar> liste)
        {
            for (var i = 0; i < liste.Count - 1; i++)
            {
                for (var j = i + 1; j < liste.Count; j++)
                {
                    if (liste[i].Antwort == liste[j].Antwort) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Logs the exception and its stack trace as two entries for any unhandled exception in the
        /// domain while the handler is subscribed.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.Error(e.ExceptionObject as Exception,"Unbehandelte Ausnahme für NachrichtenFensterController: ");
            _logger.Log(LogStufe.Meldung, ((Exception)e.ExceptionObject).StackTrace);
        }
    }
}
