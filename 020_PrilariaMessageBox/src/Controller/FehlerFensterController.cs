/*
 * Shows a modal error dialog for an exception and returns which button the user chose. Show turns
 * the message text, the instruction text and the WPF button set into line lists and answer pairs.
 * ShowCore then fills in defaults, builds the exception tree, the message chain and the report
 * data, and opens a FehlerFenster window on a FehlerDialog model. After ShowDialog returns, the
 * chosen answer is read back from the model and mapped to a MessageBoxResult. While the dialog is
 * open, the controller is subscribed to the application domain's unhandled-exception event and
 * logs anything raised there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Prilaria.Logger;
using Prilaria.Logger.Enum;
using Prilaria.MessageBox.Gui;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Kontrakt.Ausnahmen;
using Prilaria.MessageBox.Kontrakt.DTOs;
using Prilaria.MessageBox.Model;
using System.Diagnostics;
using RtfModul;

namespace Prilaria.MessageBox.Controller
{
    internal class FehlerFensterController
    {
        /// <summary>
        /// Logger used for rejecting a missing exception and for unhandled exceptions that occur
        /// while a dialog is open.
        /// </summary>
        private ILogger _logger;

        internal FehlerFensterController(ILogger logger)
        {
            _logger = logger;
        }

        internal MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten,
            Exception fehler, string handlungsanweisung, string fehlercode, int tastenFreischaltenZeit, FehlerReportParameter fehlerReport, string elPfad, string arbeitsPlatz)
        {
            // Both texts are trimmed and cut at CRLF, CR or LF. A null text throws a
            // NullReferenceException from the Trim call before any other check runs.
            var meldungsListe = this.ZerlegtStringInListe(meldung);
            var handlungsanweisungsListe = this.ZerlegtStringInListe(handlungsanweisung);

            List<TastenPaar> tastenPaare = Umwandlung.WandelMbbInListeUm(antwortMoeglichkeiten);

            DialogAntwortTyp antwort = this.ShowCore(owner, meldungsListe, titel, tastenPaare, fehler,
                handlungsanweisungsListe, fehlercode, tastenFreischaltenZeit, fehlerReport, elPfad, arbeitsPlatz);

            return Umwandlung.WandelDatInMbrUm(antwort);
        }

        internal DialogAntwortTyp ShowCore(Window owner, List<string> meldung, string titel, List<TastenPaar> tastenPaare,
            Exception fehler, List<string> handlungsanweisung, string fehlercode, int tastenFreischaltenZeit, FehlerReportParameter reportParameter,
            string elPfad, string arbeitsPlatz)
        {
            
            // Subscribing before the dialog opens lets exceptions that escape anywhere in the
            // process during ShowDialog reach the logger. The removal further down uses a new
            // delegate with the same target and method, which delegate equality treats as the same
            // handler.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            DialogAntwortTyp result = DialogAntwortTyp.None;


            // An unusable button list is replaced rather than rejected; see ValidiereListe.
            var validiereTastenPaare = this.ValidiereListe(tastenPaare);

            // Null title and error code become empty strings, so the model never receives null for
            // them.
            if (titel == null) titel = string.Empty;
            if (fehlercode == null) fehlercode = string.Empty;

            // The button list is validated before this check, but a null exception still ends in a
            // MessageBoxException with FehlerIstNull, and no window is shown.
            if (fehler != null)
            {
                List<FehlerInfo> fehlerInfos = this.SammelAlleFehlerInfos(fehler);
                List<string> fehlerNachrichten = this.SammelAlleFehlerNachrichten(fehler);


                var fehlerReportDatenStruct = Umwandlung.WandelFRParameterInFRDatenUm(reportParameter, fehler, fehlerNachrichten);

                var model = new FehlerDialog(owner, titel, meldung, validiereTastenPaare, fehlerNachrichten, handlungsanweisung,
                    fehlerInfos, fehlercode, DialogAntwortTyp.None, tastenFreischaltenZeit, fehlerReportDatenStruct);

                var wnd = new FehlerFenster(model, elPfad, arbeitsPlatz);
                wnd.Owner = model.Owner;
                wnd.ShowDialog();
                // The answer is read from the model after ShowDialog returns, so whatever the
                // window stored there becomes the result.
                result = model.DialogAntwort;
            }
            else
            {
                _logger.Log(LogStufe.Meldung, "Es wurde versucht ein Fehler-Fenster ohne Fehler (Fehler == null) zu erstellen.");
                throw new MessageBoxException("Es wurde versucht ein Fehler-Fenster ohne Fehler zu erstellen.",
                     MessageBoxFehlerCode.FehlerIstNull);
            }
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(OnUnhandledException);
            return result;
        }
        
        /// <summary>
        /// Builds a chain of FehlerInfo nodes, one per exception from the outermost to the
        /// innermost, each holding its type name, message and stack frames. Every inner exception
        /// becomes the only entry in the InnererFehler list of the node before it. The returned
        /// list holds only the outermost node.
        /// </summary>
        private List<FehlerInfo> SammelAlleFehlerInfos(Exception fehler)
        {
            var fehlerInfoListe = new List<FehlerInfo>();

            var aktuellerFehler = fehler;
            var aktuelleFehlerInfo = new FehlerInfo(aktuellerFehler.GetType().Name, aktuellerFehler.Message);

            var stackTrace = new StackTrace(aktuellerFehler, true);
            // A null frame array is treated as having no frames.
            foreach (var frame in stackTrace.GetFrames() ?? new StackFrame[0])
            {
                aktuelleFehlerInfo.Verlauf.Add(this.SammelFehlerUrsprung(frame));
            }

            fehlerInfoListe.Add(aktuelleFehlerInfo);


            aktuellerFehler = aktuellerFehler.InnerException;

            while (aktuellerFehler != null)
            {
                var fehlerInfo = new FehlerInfo(aktuellerFehler.GetType().Name, aktuellerFehler.Message);

                stackTrace = new StackTrace(aktuellerFehler, true);
                foreach (var frame in stackTrace.GetFrames() ?? new StackFrame[0])
                {
                    fehlerInfo.Verlauf.Add(this.SammelFehlerUrsprung(frame));
                }

                // Appending to the previous node instead of to the list keeps the chain one node
                // wide. That is why the walk below, which only follows InnererFehler[0], reaches
                // every node.
                aktuelleFehlerInfo.InnererFehler.Add(fehlerInfo);
                aktuelleFehlerInfo = fehlerInfo;

                aktuellerFehler = aktuellerFehler.InnerException;
            }


            // Sort each part of tree correctly
            var currentFehlerInfo = fehlerInfoListe[0];
            while (currentFehlerInfo != null)
            {
                // Moving each element from index i to the front reverses Verlauf. For example, [a,
                // b, c] becomes [b, a, c] and then [c, b, a]. The frame where the exception was
                // thrown, index 0 in the stack trace, ends up last, and the outermost caller comes
                // first.
                for (int i = 1; i < currentFehlerInfo.Verlauf.Count; i++)
                {
                    var temp = currentFehlerInfo.Verlauf[i];
                    currentFehlerInfo.Verlauf.RemoveAt(i);
                    currentFehlerInfo.Verlauf.Insert(0, temp);

                }
                if (currentFehlerInfo.InnererFehler.Count != 0)
                {
                    currentFehlerInfo = currentFehlerInfo.InnererFehler[0];
                }
                else
                {
                    currentFehlerInfo = null;
                }

            }
            return fehlerInfoListe;
        }

        /// <summary>
        /// The file name is null and the line number is 0 when the frame carries no debug symbols.
        /// The line number is stored as text, so it becomes "0" in that case.
        /// </summary>
        private FehlerQuelle SammelFehlerUrsprung(StackFrame frame)
        {
            string dateiPfad = frame.GetFileName();
            string methodenName = frame.GetMethod().Name;
            string fehlerZeile = frame.GetFileLineNumber().ToString();

            return new FehlerQuelle(dateiPfad, methodenName, fehlerZeile);

        }

        /// <summary>
        /// Returns one text per exception in the chain, outermost first, and always at least one.
        /// Each exception that has an inner one contributes its trimmed message with one trailing
        /// period removed and ", weil" appended, and is skipped if that message is blank. The
        /// innermost contributes its message unchanged, or an empty string if blank. Example:
        /// "Speichern fehlgeschlagen." wrapping "Datei fehlt." gives ["Speichern fehlgeschlagen,
        /// weil", "Datei fehlt."].
        /// </summary>
        internal List<string> SammelAlleFehlerNachrichten(Exception fehler)
        {
            var fehlerNachrichtenListe = new List<string>();

            Exception innerFehler = fehler;

            do
            {
                if (innerFehler.InnerException != null)
                {
                    var fehlerNachricht = innerFehler.Message.Trim();
                    if (!string.IsNullOrWhiteSpace(fehlerNachricht))
                    {
                        if (fehlerNachricht.EndsWith("."))
                        {
                            fehlerNachricht = fehlerNachricht.Remove(fehlerNachricht.Length - 1);
                        }
                        fehlerNachrichtenListe.Add(fehlerNachricht + ", weil");
                    }
                }
                else
                {
                    fehlerNachrichtenListe.Add(string.IsNullOrWhiteSpace(innerFehler.Message) ? string.Empty : innerFehler.Message);
                }

                innerFehler = innerFehler.InnerException;
            }
            while (innerFehler != null);

            return fehlerNachrichtenListe;
        }

        /// <summary>
        /// An unusable list does not throw here. It falls back to a single OK button labelled "_OK"
        /// when the list is null, empty, has five or more entries, contains a None answer or
        /// repeats an answer. A valid list is returned as the same instance.
        /// </summary>
        private List<TastenPaar> ValidiereListe(List<TastenPaar> tastenPaare)
        {
            var neuToolTip = "_OK";
            var defaultAntwort = DialogAntwortTyp.OK;
            var defaultTastenPaar = new TastenPaar(defaultAntwort, neuToolTip);

            var tastenPaarResult = new List<TastenPaar>();
            tastenPaarResult.Add(defaultTastenPaar);

            if (tastenPaare == null) return tastenPaarResult;

            if (tastenPaare.Count == 0) return tastenPaarResult;

            // The count is checked before the duplicate check, so the pairwise comparison only
            // ever runs on at most four entries.
            if (tastenPaare.Count >= 5) return tastenPaarResult;

            if (this.EnthaeltDialogAntwortTypNone(tastenPaare)) return tastenPaarResult;

            if (this.EnthaeltListeGleicheAntworten(tastenPaare)) return tastenPaarResult;

            return tastenPaare;
        }
        
        private List<string> ZerlegtStringInListe(string textBlock)
        {
            var result = new List<string>();

            textBlock = textBlock.Trim();
        
            // Empty lines inside the text are kept as empty entries; only the ends of the whole
            // block were trimmed.
            string[] teilWorte = textBlock.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            foreach (var teilWort in teilWorte)
            {
                result.Add(teilWort);
            }

            return result;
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
        /// Compares every pair once, with i before j, and stops at the first repeated answer.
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
        /// Logs the exception and then its stack trace as a separate entry, for unhandled
        /// exceptions from any thread while the handler is subscribed.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.Error(e.ExceptionObject as Exception, "Unbehandelte Ausnahme für FehlerFensterController: ");
            _logger.Log(LogStufe.Meldung, ((Exception)e.ExceptionObject).StackTrace);
        }
    }
}
