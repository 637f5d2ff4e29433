/*
 * Runs a card-to-card transfer of a consent record and an eMP as a state machine held in Status,
 * moving from the old eGK to a new eGK with the same KV number and finally deleting the consent on
 * the old card. The caller drives it with StartenUebertragung, then KartenLesen each time cards
 * are inserted, and the read, write and delete methods in the order their statuses allow. Each
 * step sets Status and, through GibHinweis, a text in Hinweis; StatusHandler and HinweisHandler
 * report these to listeners. Results and errors come from the shared KarteDaten instance, whose
 * Fehler and Fehlercode are copied here before Status becomes Fehler.
 */
using Prilaria.Amts.Daten;
using Prilaria.Amts.Helper;
using Prilaria.TiAdapter;
using System;
using System.Linq;
using System.Windows;

namespace Prilaria.Amts.Bo
{
    internal class DatenUebertrag
    {
        /// <summary>
        /// Card access object for the whole transfer. After each awaited call its Fehler text is
        /// checked: an empty text counts as success.
        /// </summary>
        private KarteDaten _kartenDaten;
        private String? _kvnr;
        private UebertragungStatus _status;
        private String? _hinweis;
        /// <summary>
        /// Counts failed card detections in KartenLesen. It is reset in StartenUebertragung and
        /// when the old card is first recognised, and compared against 3 to allow retries before
        /// aborting.
        /// </summary>
        private int _leseVersuche;
        /// <summary>
        /// Public delegate fields that listeners assign. Both are null-checked before they are
        /// invoked.
        /// </summary>
        public EventHandler<UebertragungStatusEventArgs>? StatusHandler;
        public EventHandler<UebertragungHinweisEventArgs>? HinweisHandler;

        /// <summary>
        /// Starts in NochNichtGestartet with empty card, consent and eMP objects, so the public
        /// properties are usable before any card is read.
        /// </summary>
        public DatenUebertrag(String kvNr, IAmtsClientKontext kontext, TiVerwaltung tiVerwaltung, Interface.Logging.IAmtsLogger logger)
        {
            Fehler = "";
            Fehlercode = 0;
            _status = UebertragungStatus.NochNichtGestartet;
            EinwilligungKarte = new Einwilligung();
            EmpKarte = new Emp();
            KarteAlt = new Karte();
            _kartenDaten = new KarteDaten(kontext, tiVerwaltung, logger);
            _kvnr = kvNr;
            _hinweis = "";
            _leseVersuche = 0;
        }

        public String Fehler { get; private set; }

        public int Fehlercode { get; private set; }

        public String? Hinweis
        {
            get
            {
                return _hinweis;
            }
            private set
            {
                _hinweis = value;
                // Raised on every assignment, even with the same text. The += in KartenLesen
                // therefore raises two events, first with the short text and then with the
                // extended text.
                HinweisHandler?.Invoke(this, new UebertragungHinweisEventArgs(_hinweis));
            }
        }

        public UebertragungStatus Status
        {
            get
            {
                return _status;
            }
            private set
            {
                // Only a real change raises the event. The event args take Fehler and Fehlercode
                // as they are at this moment, so callers must set those before assigning Fehler
                // status.
                if (value != _status)
                {
                    _status = value;
                    StatusHandler?.Invoke(this, new UebertragungStatusEventArgs(_status, Fehler, Fehlercode));
                }
            }
        }

        public Einwilligung EinwilligungKarte { get; private set; }

        public Emp EmpKarte { get; private set; }

        public Karte KarteAlt { get; private set; }

        public void StartenUebertragung(DependencyObject window)
        {
            // Only a Cancel result aborts. Any other result of the dialog continues with the
            // transfer.
            if (NachrichtAnzeige.ShowMessagebox("Die Datenübetragung des eMP erfolgt in mehreren Schritten, die nicht unterbrochen werden dürfen." +
                                       "\n" + "1. Einstecken der alten eGK" +
                                       "\n" + "2. Lesen der Einwilligung und des eMPs von der alten Karte" +
                                       "\n" + "3. Wechsel auf die aktuelle eGK" +
                                       "\n" + "4. Schreiben der Einwilligung und des eMPs auf die aktuelle Karte" +
                                       "\n" + "5. Wechsel auf die alte eGK" +
                                       "\n" + "6. Löschen der Einwilligung auf der alten eGK" +
                                       "\n" + "\n" + "Während des Einlesens und auch für das Löschen der Einwilligung sind PIN-Eingaben des Versicherten notwendig." +
                                       "\n" + "\n" + "Wollen Sie den Datenaustausch beginnen?",
                                       "Start Datenaustausch", MessageBoxButton.OKCancel, MessageBoxImage.Question, window) == MessageBoxResult.Cancel)
            {
                // The text is set before the status, so HinweisHandler fires before StatusHandler.
                // GibHinweis is not called here, because it leaves Hinweis untouched for Abbruch.
                Hinweis = "Der Datenaustausch wurde abgebrochen.";
                Status = UebertragungStatus.Abbruch;
                return;
            }
            // Clears attempts left over from an earlier run on the same instance.
            _leseVersuche = 0;
            // erster Schritt 2.2.1
            Status = UebertragungStatus.Start;
            GibHinweis();
        }

        /// <summary>
        /// Serves all three points where cards are inserted, and the current Status chooses the
        /// branch: Start identifies the old card, EmpAltGelesen looks for the new card, and
        /// EmpNeuGeschrieben looks for the old card again. The checks are separate ifs, but each
        /// successful branch moves Status past the later checks, so at most one branch acts per
        /// call. In any other status, finding cards changes nothing.
        /// </summary>
        public void KartenLesen()
        {
            var karten = _kartenDaten.GibEgks(_kvnr); // 2.2.1.2.1, 2.2.3.2.1
            // An empty result counts as a failed attempt in every status. Traced: calls one to
            // three leave 2, 1 and 0 attempts in the text and keep going, and the fourth empty
            // read sets Abbruch.
            if (karten.Count == 0)
            {
                _leseVersuche++;
                Hinweis = "Es wurde keine eGk mit der KV-Nummer " + _kvnr + " gefunden.";
                if (_leseVersuche <= 3)
                {
                    Hinweis += "\nStecken sie die alte eGK in ein Kartenterminal und drücken Sie anschließend " +
                                        "die Schaltfläche 'Karten einlesen'. (noch " + (3 - _leseVersuche) + " Versuche)";
                }
                else
                {
                    // Replaces the whole text rather than appending to it, so the not-found
                    // message is overwritten.
                    Hinweis = "\nDer Datenaustausch wird abgebrochen.";
                    Status = UebertragungStatus.Abbruch;
                }
                return;
            }
            if (Status == UebertragungStatus.Start)
            {
                // Two or more cards with the same KV number make the source ambiguous. This only
                // asks the user to remove cards and does not count as an attempt.
                if (karten.Count > 1) // 2.2.1.2.2
                {
                    Hinweis = "Es sind mehrere Karten mit der KV-Nummer " + _kvnr + " in den Terminals gesteckt." +
                                        "\nBitte entfernen Sie alle Karten, bis auf die eGK, von der die Daten übertragen werden soll (alte Karte)." +
                                        "\nDrücken Sie anschließend die Schaltfläche 'Karten einlesen'.";
                    return;
                }

                // 2.2.1.2.3
                _leseVersuche = 0;
                // The ICCSN of the remembered card identifies the source card in both later
                // phases.
                KarteAlt = karten[0];
                // The returned value is discarded; the call is made only for the side effect named
                // in the comment.
                _ = _kartenDaten.AuswertenKarten(); // Terminalname in der TiVerwaltung eintragen
                Status = UebertragungStatus.KarteAltGelesen;
                GibHinweis();
            }
            if (Status == UebertragungStatus.EmpAltGelesen)
            {
                // Any found card whose ICCSN differs from the old card's counts as the new card.
                // If both cards are inserted, the first other card is taken.
                var neueKarte = karten.FirstOrDefault(k => k.Iccsn != KarteAlt.Iccsn);  // 2.2.2.2.1
                if (neueKarte == null) // 2.2.2.2.2
                {
                    _leseVersuche++;
                    if (_leseVersuche <= 3)
                    {
                        Hinweis = "Die Karte (KV-Nummer " + _kvnr + ") auf die der eMP übertragen werden soll, ist identisch mit der alten Karte (Quelle)." +
                                          "\nBitte stecken Sie die neue eGK, auf der die gelesenen Daten geschrieben werden sollen," +
                                          "\nin ein Kartenterminal und drücken Sie anschließend die Schaltfläche 'Karten einlesen' " +
                                          "(noch " + (3 - _leseVersuche) + " Versuche)";
                    }
                    else
                    {
                        Hinweis = "\nDer Datenaustausch wird abgebrochen.";
                        Status = UebertragungStatus.Abbruch;
                    }
                }
                else // 2.2.2.2.3
                {
                    // The retry counter is not reset here, unlike in the Start branch.
                    _ = _kartenDaten.AuswertenKarten(); // Terminalname in der TiVerwaltung eintragen
                    Status = UebertragungStatus.EgkGewechseltAufNeu;
                    GibHinweis();
                }
            }
            if (Status == UebertragungStatus.EmpNeuGeschrieben)
            {
                // Here the card must match the old card's ICCSN, the reverse of the test in the
                // EmpAltGelesen branch.
                var alteKarte = karten.FirstOrDefault(k => k.Iccsn == KarteAlt.Iccsn);  // 2.2.3.2.3
                if (alteKarte == null) // 2.2.3.2.4
                {
                    _leseVersuche++;
                    if (_leseVersuche <= 3)
                    {
                        Hinweis = "Die Karte (KV-Nummer " + _kvnr + ") auf die der eMP gelöscht werde soll, ist nicht identisch mit der alten Karte (Quelle)." +
                                          "\nBitte stecken Sie die alte eGK, von der die Daten gelesen wurden," +
                                          "\nin ein Kartenterminal und drücken Sie anschließend die Schaltfläche 'Karten einlesen' " +
                                          "(Noch " + (3 - _leseVersuche) + " Versuche)";
                    }
                    else
                    {
                        Hinweis = "\nDer Datenaustausch wird abgebrochen.";
                        Status = UebertragungStatus.Abbruch;
                    }
                }
                else // 2.2.3.2.5
                {
                    _ = _kartenDaten.AuswertenKarten(); // Terminalname in der TiVerwaltung eintragen
                    Status = UebertragungStatus.EgkGewechseltAufAlt;
                    GibHinweis();
                }
            }
        }

        /// <summary>
        /// The method is async void, so callers cannot await it, and completion is visible only
        /// through StatusHandler and HinweisHandler. Success is judged only by an empty
        /// KarteDaten.Fehler, and the returned consent is stored even when an error occurred.
        /// </summary>
        public async void EinlesenEinwilligung()
        {
            EinwilligungKarte = await _kartenDaten.LesenEinwilligung();
            if (_kartenDaten.Fehler != "")
            {
                Fehler = _kartenDaten.Fehler;
                Fehlercode = _kartenDaten.Fehlercode;
                Status = UebertragungStatus.Fehler;
            }
            else
            {
                Status = UebertragungStatus.EinwilligungAltGelesen;
            }
            // Called after every outcome. For Fehler it builds the restart message that includes
            // the copied code and text.
            GibHinweis();
        }

        /// <summary>
        /// Follows the same pattern as EinlesenEinwilligung. The istVertreter flag is passed
        /// through unchanged to the card read.
        /// </summary>
        public async void EinlesenEmp(Boolean istVertreter)
        {
            EmpKarte = await _kartenDaten.LesenEmp(istVertreter);
            if (_kartenDaten.Fehler != "")
            {
                Fehler = _kartenDaten.Fehler;
                Fehlercode = _kartenDaten.Fehlercode;
                Status = UebertragungStatus.Fehler;
            }
            else
            {
                Status = UebertragungStatus.EmpAltGelesen;
            }
            GibHinweis();
        }

        public async void SchreibenEinwilligung()
        {
            // A write fails if either Fehler is set or the returned flag is false. A false flag
            // with an empty Fehler still leads to Fehler status, with an empty error text and the
            // last code.
            var erfolg = await _kartenDaten.SchreibenEinwilligung(EinwilligungKarte);
            if (_kartenDaten.Fehler != "" || erfolg == false)
            {
                Fehler = _kartenDaten.Fehler;
                Fehlercode = _kartenDaten.Fehlercode;
                Status = UebertragungStatus.Fehler;
            }
            else
            {
                Status = UebertragungStatus.EinwilligungNeuGeschrieben;
            }
            GibHinweis();
        }

        public async void SchreibenEmp(Boolean istVertreter)
        {
            // Writes the eMP read from the old card, together with the same istVertreter flag the
            // caller supplies.
            var erfolg = await _kartenDaten.SchreibenEmp(EmpKarte, istVertreter);
            if (_kartenDaten.Fehler != "" || erfolg == false)
            {
                Fehler = _kartenDaten.Fehler;
                Fehlercode = _kartenDaten.Fehlercode;
                Status = UebertragungStatus.Fehler;
            }
            else
            {
                Status = UebertragungStatus.EmpNeuGeschrieben;
            }
            GibHinweis();
        }

        public async void LoeschenEinwilligung()
        {
            // This is the last step: success sets Ende, which GibHinweis reports as completion of
            // the whole transfer.
            var erfolg = await _kartenDaten.LoeschenEinwilligung();
            if (_kartenDaten.Fehler != "" || erfolg == false)
            {
                Fehler = _kartenDaten.Fehler;
                Fehlercode = _kartenDaten.Fehlercode;
                Status = UebertragungStatus.Fehler;
            }
            else
            {
                Status = UebertragungStatus.Ende;
            }
            GibHinweis();
        }

        /// <summary>
        /// Maps the current Status to the matching instruction text. Abbruch and any unlisted
        /// status, including NochNichtGestartet, leave Hinweis as it was, which keeps the abort
        /// text that was set before.
        /// </summary>
        private void GibHinweis()
        {
            switch (Status)
            {
                case UebertragungStatus.Start: // 2.2.1.2.0
                    Hinweis = "Stecken Sie die eGK, von welcher die Daten übernommen werden sollen, in ein Kartenterminal." +
                                        "\nDrücken Sie anschließend die Schaltfläche 'Karten einlesen'.";
                    break;
                case UebertragungStatus.KarteAltGelesen: // 2.2.1.2.4
                    Hinweis = "Die Einwilligung wird von der alten Karte gelesen." +
                                        "\nAchten Sie auf die Anzeige in diesem Terminal. Eventuell ist eine PIN-Eingabe notwendig.";
                    break;
                case UebertragungStatus.EinwilligungAltGelesen: // 2.2.1.2.5
                    Hinweis = "Die Einwilligung wurde von der alten eGK gelesen, es folgt der eMP." +
                                        "\nAchten Sie auf die Anzeige im Kartenterminal. Eventuell ist eine PIN-Eingabe notwendig.";
                    break;
                case UebertragungStatus.EmpAltGelesen: // 2.2.1.2.6
                    Hinweis = "Der eMP wurde von der alten Karte gelesen." +
                                        "\nBitte entfernen Sie die alte eGK und stecken Sie die neue Karte, auf welche der eMP übetragen werden soll, in ein Kartenterminal.";
                    break;
                case UebertragungStatus.EgkGewechseltAufNeu: // 2.2.2.2.4
                    Hinweis = "Es wird die Einwilligung auf die neue eGk geschrieben." +
                                        "\nAchten Sie auf die Anzeige im Kartenterminal. Eventuell ist eine PIN-Eingabe notwendig.";
                    break;
                case UebertragungStatus.EinwilligungNeuGeschrieben: // 2.2.2.2.5
                    Hinweis = "Die Einwilligung wurde auf die neue eGk geschrieben. Jetzt wird der eMP übetragen." +
                                        "\nAchten Sie auf die Anzeige im Kartenterminal. Eventuell ist eine PIN-Eingabe notwendig.";
                    break;
                case UebertragungStatus.EmpNeuGeschrieben: // 2.2.2.2.6
                    Hinweis = "Der eMP wurde auf die neue eGk geschrieben." +
                                        "\nBitte entfernen Sie die neue eGK und stecken Sie die alte Karte in ein Kartenterminal.";
                    break;
                case UebertragungStatus.EgkGewechseltAufAlt: // 2.2.3.2.6
                    Hinweis = "Es wird die Einwilligung und damit auch der eMP auf der alten eGk gelöscht." +
                                        "\nAchten Sie auf die Anzeige im Kartenterminal. Eventuell ist eine PIN-Eingabe notwendig.";
                    break;
                case UebertragungStatus.Ende: // 2.2.3.2.7
                    Hinweis = "Die Einwilligung auf der alten eGk wurde gelöscht. Damit wurde auch der eMP von der alten Karte entfernt." +
                                        "\nDie Datenübetragung der Einwilligung und des eMPs wurde erfolgreich abgeschlossen.";
                    break;
                case UebertragungStatus.Fehler:
                    // Uses the Fehler and Fehlercode copied from KarteDaten just before the status
                    // changed.
                    Hinweis = "Die Datenübetragung  muss neu gestartet werden da folgender Fehler (Fehlercode: " + Fehlercode + ") aufgetreten ist:\n" + Fehler;
                    break;
                case UebertragungStatus.Abbruch:
                    break;
                default:
                    break;
            }
        }
    }
}
