/*
 * View model for an already registered account: it shows which terminal card is linked and offers
 * actions that each validate locally, raise StartenClientmodul, call AktionManager and report an
 * AktionErgebnisArgs through AktionErgebnis. Reading and writing the out-of-office notice first
 * check the account's card with TestenKarte, and the notice dates pass through setters that widen
 * them to whole days. Other actions set the KIM version, deregister the account, change its
 * password after the same check used for new accounts, and relink it to another card after
 * confirmation. A caught AccountManagerException is logged and turned into a customer message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prilaria.AccountManager.Ausnahmen;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;


namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// Gui Element für den Zustand Registriert für ein Konto.
    /// </summary>
    internal class VmZustandRegistriert : VmZustand
    {
        /// <summary>
        /// Cards read from the terminal; null until EinlesenKarten has run without an exception.
        /// </summary>
        private List<AccountKarte> _karten;
        private DateTime? _abwesenheitEnde;
        private DateTime? _abwesenheitBeginn;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public VmZustandRegistriert(ViewZustandParameter parameter, IAccountLogger logger) : base(parameter, logger)
        {
            // The notice and password fields start with defined empty values until
            // GibAbwesenheitNotiz or the user fills them.
            AktuellesKonto.Status = ErstellungStatusTyp.Registriert;
            AbwesenheitText = "";
            AbwesenheitAktiv = false;
            AbwesenheitBeginn = null;
            _abwesenheitEnde = null;
            _abwesenheitBeginn = null;
            IstGrosseDateien = false;
            PasswortNeu = "";
            // A non-null placeholder card, because AendernKarteZumKonto reads AktuelleKarte.Iccsn
            // even when no card was read from the terminal.
            AktuelleKarte = new AccountKarte();
            // Must precede EinlesenKarten, which reads IstKonnektorErreichbar from DialogStatus.
            DialogStatus = parameter.Status;
            // The large-files flag comes from the client module whose Id matches the account's
            // ClientmodulId; with no match it stays false.
            var cm = AktionManager.ClientModule.FirstOrDefault(m => m.Id == AktuellesKonto.ClientmodulId);
            if (cm != null)
                IstGrosseDateien = cm.NutzenGrosseDateien;
            // If EinlesenKarten throws, _karten stays null and no linked card is found.
            EinlesenKarten();
            //Darstellung für die bereits verknüpfte Karte
            var karte = _karten?.FirstOrDefault(k => k.Iccsn == AktuellesKonto.Iccsn);
            // If the account's Iccsn matches a card just read, that card's display text is shown;
            // otherwise the user is asked to insert the card, naming its ICCSN.
            if (karte != null)
                TextAlteKarte = "Das Konto ist mit der Karte " + karte.Anzeige + " verknüpft.";
            else
                TextAlteKarte = "Stecken Sie die mit dem Konto verknüpfte Karte (ICCSN " + AktuellesKonto.Iccsn + ") in das Kartenterminal!";
        }

        /// <summary>
        /// Dialogstatus
        /// </summary>
        private AccountManagerStatus DialogStatus { get; set; }
        /// <summary>
        /// Abwesenheitstext
        /// </summary>
        public string AbwesenheitText { get; set; }

        /// <summary>
        /// Ist Abwesenheitsmeldung aktiv
        /// </summary>
        public bool AbwesenheitAktiv { get; set; }

        /// <summary>
        /// Zeitraum der Abwesenheitsmeldung, Beginn
        /// </summary>
        public DateTime? AbwesenheitBeginn
        {
            get => _abwesenheitBeginn;
            set
            {
                // A non-null start is moved to the start of its day: any value whose hour is not 0
                // becomes 00:00:01 of the same date, e.g. 14:30 becomes 00:00:01, while a value
                // inside hour 0 such as 00:45 is kept unchanged.
                if (value != null)
                {
                    _abwesenheitBeginn = value;
                    if (value.Value.Hour != 0)
                        _abwesenheitBeginn = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, 0, 0, 1);
                }
                else
                    _abwesenheitBeginn = null;
            }
        }

        /// <summary>
        /// Zeitraum der Abwesenheitsmeldung, Ende
        /// </summary>
        public DateTime? AbwesenheitEnde
        {
            get => _abwesenheitEnde;
            set
            {
                // A non-null end is moved to the end of its day: a value with hour below 23, e.g.
                // 10:00, becomes 23:59:59 of the same date, while one inside hour 23 such as 23:10
                // is kept unchanged.
                if (value != null)
                {
                    _abwesenheitEnde = value;
                    if (value.Value.Hour < 23)
                        _abwesenheitEnde = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, 23, 59, 59);
                }
                else
                    _abwesenheitEnde = null;
            }
        }

        /// <summary>
        /// Nutzt Version KIM 1.5 mit großen Dateien
        /// </summary>
        public bool IstGrosseDateien { get; set; }

        /// <summary>
        /// Neues Passwort für das Konto
        /// </summary>
        public string PasswortNeu { get; set; }

        /// <summary>
        /// Alle auf dem Kartenterminal eingelesenen Karten (Liste von SMC-B und ECHB)
        /// </summary>
        public List<AccountKarte> AlleKarten => _karten;

        /// <summary>
        /// Aktuell ausgewählte Karte (SMC-B oder HBA) 
        /// </summary>
        public AccountKarte AktuelleKarte { get; set; }
        /// <summary>
        /// Karten vom Kartenterminal einlesen
        /// </summary>
        public void EinlesenKarten()
        {
            try
            {
                // Same reading logic as in VmZustandNeu: an empty list when the connector is
                // unreachable, otherwise the first card is preselected; an AccountManagerException
                // is only logged, with no notifications and _karten unchanged.
                if (DialogStatus.IstKonnektorErreichbar)
                {
                    _karten = AktionManager.GibAlleKarten();
                    if (_karten.Count > 0)
                        AktuelleKarte = _karten[0];
                }
                else
                {
                    _karten = new List<AccountKarte>();
                }
                OnPropertyChanged("AlleKarten");
                OnPropertyChanged("AktuelleKarte");
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme beim Lesen aller Karten -", aex);
            }
        }

        /// <summary>
        /// Text für Anzeige der alten Karte
        /// </summary>
        public string TextAlteKarte { get; set; }


        /// <summary>
        /// Einlesen der Abwesenheitsnotiz eines Kontos
        /// </summary>
        public void GibAbwesenheitNotiz()
        {
            var aErgebnis = new AktionErgebnisArgs();
            try
            {
                // Subscribers are asked to start the client module before the card check and the
                // server call.
                StartenClientmodul?.Invoke();
                // TestenKarte receives true for non-HBA accounts; an empty or null answer means
                // the card is usable, any other text is thrown as RestException so no notice is
                // read.
                var karteOk = AktionManager.TestenKarte(!AktuellesKonto.IstHbaAccount, AktuellesKonto.Iccsn, AktuellesKonto.Name);
                if (string.IsNullOrEmpty(karteOk))
                {
                    var abwesenheit = AktionManager.GibAbwesenheitNotiz(AktuellesKonto);
                    // The values go through the property setters, so the returned start and end
                    // are normalized to whole days.
                    AbwesenheitText = abwesenheit.Nachricht;
                    AbwesenheitAktiv = abwesenheit.IstAktiviert;
                    AbwesenheitBeginn = abwesenheit.Start;
                    AbwesenheitEnde = abwesenheit.Ende;
                }
                else
                    throw new Ausnahmen.RestException(karteOk);
                aErgebnis.Meldung = "Die Daten für die Abwesenheitsnotiz wurden erfolgreich abgefragt.";
                aErgebnis.IstOk = true;
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme bei GibAbwesenheitNotiz: " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                aErgebnis.Meldung = "Bei der Ermittlung der Abwesenheitsnotiz für " + AktuellesKonto.Email + " ist folgende Ausnahme aufgetreten:" +
                                    System.Environment.NewLine + aex.KundenAnzeige();
                aErgebnis.WarAusnahme = true;
            }

            // Notifications follow success and a caught AccountManagerException alike, so the view
            // re-reads whatever values are now held.
            OnPropertyChanged("AbwesenheitAktiv");
            OnPropertyChanged("AbwesenheitText");
            OnPropertyChanged("AbwesenheitBeginn");
            OnPropertyChanged("AbwesenheitEnde");
            AktionErgebnis?.Invoke(aErgebnis);
        }

        /// <summary>
        /// Eintragen einer Abwesenheitsnotiz eines Kontos
        /// </summary>
        public void EintragenAbwesenheitNotiz()
        {
            var aErgebnis = new AktionErgebnisArgs();
            // A validation failure shows a message box and still raises AktionErgebnis with the
            // message, but with neither IstOk nor WarAusnahme set.
            var fehlermeldung = UeberpruefenAbwesenheitEingaben();
            if (fehlermeldung != "")
            {
                NachrichtAnzeige.ShowMessagebox(fehlermeldung, "Fehlerhafte Parameter für die Abwesenheitsmeldung", MessageBoxButton.OK, MessageBoxImage.Error, HauptFenster);
                aErgebnis.Meldung = fehlermeldung;
                AktionErgebnis?.Invoke(aErgebnis);
                return;
            }
            try
            {
                StartenClientmodul?.Invoke();
                var karteOk = AktionManager.TestenKarte(!AktuellesKonto.IstHbaAccount, AktuellesKonto.Iccsn, AktuellesKonto.Name);
                if (string.IsNullOrEmpty(karteOk))
                {
                    var abwesenheit = new AbwesenheitNotiz();
                    abwesenheit.Nachricht = AbwesenheitText;
                    abwesenheit.IstAktiviert = AbwesenheitAktiv;
                    // Validation has already rejected a null begin or end, so both have values
                    // here.
                    abwesenheit.Start = AbwesenheitBeginn.Value;
                    abwesenheit.Ende = AbwesenheitEnde.Value;
                    // The notice returned by SetzenAbwesenheitNotiz replaces the local values, so
                    // the view shows what was stored rather than what was entered.
                    abwesenheit = AktionManager.SetzenAbwesenheitNotiz(AktuellesKonto, abwesenheit);
                    AbwesenheitText = abwesenheit.Nachricht;
                    AbwesenheitAktiv = abwesenheit.IstAktiviert;
                    AbwesenheitBeginn = abwesenheit.Start;
                    AbwesenheitEnde = abwesenheit.Ende;
                }
                else
                    throw new Ausnahmen.RestException(karteOk);
                aErgebnis.Meldung = "Die Daten für die Abwesenheitsnotiz wurden erfolgreich übertragen.";
                // The success message adds whether the notice is active, as read back from the
                // returned notice.
                if (AbwesenheitAktiv)
                    aErgebnis.Meldung += " Die Abwesenheitsmeldung ist aktiviert.";
                else
                    aErgebnis.Meldung += " Die Abwesenheitsmeldung ist NICHT aktiviert!";
                aErgebnis.IstOk = true;
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme bei EintragenAbwesenheitNotiz: " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                aErgebnis.Meldung = "Bei der Eintragung der Abwesenheitsnotiz für " + AktuellesKonto.Email + " ist folgende Ausnahme aufgetreten:" + 
                                    System.Environment.NewLine + aex.KundenAnzeige();
                aErgebnis.WarAusnahme = true;
            }
            OnPropertyChanged("AbwesenheitAktiv");
            OnPropertyChanged("AbwesenheitText");
            OnPropertyChanged("AbwesenheitBeginn");
            OnPropertyChanged("AbwesenheitEnde");
            AktionErgebnis?.Invoke(aErgebnis);
        }


        /// <summary>
        /// Setzen der KIM-Version KIM1.5 oder KIM1.5+
        /// </summary>
        /// <param name="istGrosseDateien">Große Dateien?</param>
        public void SetzenKimVersion(bool istGrosseDateien)
        {
            var aErgebnis = new AktionErgebnisArgs();
            try
            {
                StartenClientmodul?.Invoke();
                // The version string is "1.5", or "1.5+" when large files are requested.
                var version = "1.5";
                if (istGrosseDateien)
                    version += "+";
                // The message is whatever SetzenKimVerion returns; IstGrosseDateien changes only
                // after that call returns without an exception, so after a failure the
                // notification makes the view show the previous value.
                aErgebnis.Meldung = AktionManager.SetzenKimVerion(AktuellesKonto, version);
                aErgebnis.IstOk = true;
                IstGrosseDateien = istGrosseDateien;
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme bei SetzenKimVersion: " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                aErgebnis.Meldung = "Bei Setzen des KIM-Version ist folgende Ausnahme aufgetreten:" + System.Environment.NewLine + aex.KundenAnzeige();
                aErgebnis.WarAusnahme = true;
            }
            OnPropertyChanged("IstGrosseDateien");
            AktionErgebnis?.Invoke(aErgebnis);
        }


        /// <summary>
        /// Deregistrieren des Kontos
        /// </summary>
        public void DeregistrierenKonto()
        {
            var aErgebnis = new AktionErgebnisArgs();
            try
            {
                StartenClientmodul?.Invoke();
                // A false result is not treated as an exception: the message says it failed, but
                // IstOk and WarAusnahme both stay unset.
                if (AktionManager.DeregistrierenKimKonto(AktuellesKonto))
                {
                    aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " wurde erfolgreich deregistriert.";
                    aErgebnis.IstOk = true;
                    aErgebnis.IstKontoaenderung = true;
                }
                else
                    aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " konnte NICHT deregistriert werden.";
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme bei Deregistrieren des Kontos: " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                aErgebnis.Meldung = "Bei Deregistrieren des Kontos " + AktuellesKonto.Email + " ist folgende Ausnahme aufgetreten:" 
                                    + System.Environment.NewLine + aex.KundenAnzeige();
                aErgebnis.WarAusnahme = true;
            }
            OnPropertyChanged("IstGrosseDateien");
            AktionErgebnis?.Invoke(aErgebnis);
        }
        
        /// <summary>
        /// Ändern des Passwortes eines KIM-Kontos gemäß Vorgabe Gematik
        /// </summary>
        public void AenderPasswort()
        {
            var aErgebnis = new AktionErgebnisArgs();
            // A separate Passwort object runs the same TestenKontoPasswort check as for new
            // accounts without touching AktuellesKonto; an empty result means the new password
            // passes.
            var passwort = new Passwort();
            passwort.SetzenPasswort(PasswortNeu, true);
            var prüfung = passwort.TestenKontoPasswort(8);
            if (prüfung == "")
            {
                try
                {
                    StartenClientmodul?.Invoke();
                    // The server is called only when the check passed; a failed check shows its
                    // text in a message box and still reports it through AktionErgebnis.
                    if (AktionManager.AendernPasswort(AktuellesKonto,PasswortNeu))
                    {
                        aErgebnis.Meldung = "Für das Konto " + AktuellesKonto.Email + " wurde das Passwort geändert.";
                        aErgebnis.IstOk = true;
                        aErgebnis.IstKontoaenderung = true;
                    }
                    else
                        aErgebnis.Meldung = "Das Passwort für das Konto " + AktuellesKonto.Email + " konnte NICHT geändert werden.";
                }
                catch (AccountManagerException aex)
                {
                    Logger.Logeintrag("Ausnahme bei der Passwortänderung des Kontos: " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                    aErgebnis.Meldung = "Bei der Passwortänderung des Kontos " + AktuellesKonto.Email + " ist folgende Ausnahme aufgetreten:"
                                        + System.Environment.NewLine + aex.KundenAnzeige();
                    aErgebnis.WarAusnahme = true;
                }
            }
            else
            {
                aErgebnis.Meldung = prüfung;
                NachrichtAnzeige.ShowMessagebox(prüfung, "Passwortkriterien sind nicht erfüllt",
                    MessageBoxButton.OK, MessageBoxImage.Error, HauptFenster);
            }
            AktionErgebnis?.Invoke(aErgebnis);
        }


        /// <summary>
        /// Ändern der Karte für ein KIM-Konto, es werden neue Signaturzertifikate auf dem Konto gespeichert
        /// </summary>
        public void AendernKarteZumKonto()
        {
            var aErgebnis = new AktionErgebnisArgs();
            // Rejected when the selected card has an empty Iccsn or is the card already linked to
            // the account.
            if (AktuelleKarte.Iccsn == "" || AktuelleKarte.Iccsn == AktuellesKonto.Iccsn)
            {
                aErgebnis.Meldung = "Es wurde keine neue Karte für das Konto ausgewählt.";
                NachrichtAnzeige.ShowMessagebox(aErgebnis.Meldung, "Keine neue Karte für Konto vorhanden", MessageBoxButton.OK, MessageBoxImage.Error, HauptFenster);
                AktionErgebnis?.Invoke(aErgebnis);
                return;
            }
            var erg = NachrichtAnzeige.ShowMessagebox("Das Konto " + AktuellesKonto.Email + " wird mit der neuen Karte [" + AktuelleKarte.Anzeige + "] verknüpft." + System.Environment.NewLine +
                                  System.Environment.NewLine + "Achten Sie auf das Kartenterminal, eventuell muss eine PIN eingegeben werden!" +
                                  System.Environment.NewLine + System.Environment.NewLine + "Wollen Sie die Karte für das Konto wirklich ändern?",
                "Karte für Konto ändern", MessageBoxButton.OKCancel, MessageBoxImage.Question, HauptFenster);
            // Any answer other than OK, including Cancel, is reported as an abort with IstAbbruch
            // set.
            if (erg != MessageBoxResult.OK)
            {
                aErgebnis.IstAbbruch = true;
                aErgebnis.Meldung = "Der Wechsel der Karte für das Konto wurde abgebrochen.";
                AktionErgebnis?.Invoke(aErgebnis);
                return;
            }
            try
            {
                StartenClientmodul?.Invoke();
                AktionManager.AendernKarteZuKonto(AktuellesKonto, AktuelleKarte);
                // The account's Iccsn switches to the new card only after AendernKarteZuKonto
                // returns, so after a failure the account still names the old card.
                AktuellesKonto.Iccsn = AktuelleKarte.Iccsn;
                aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " wurde auf die Karte [" + AktuelleKarte.Anzeige + "] geändert.";
                aErgebnis.IstOk = true;
                aErgebnis.IstKontoaenderung = true;
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme beim Kartenwechsel des Kontos: " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                aErgebnis.Meldung = "Beim Kartenwechsel des Kontos " + AktuellesKonto.Email + " ist folgende Ausnahme aufgetreten:" +
                                    System.Environment.NewLine + aex.KundenAnzeige();
                aErgebnis.WarAusnahme = true;
            }
            AktionErgebnis?.Invoke(aErgebnis);
        }


        /// <summary>
        /// Überprüfen der Angaben zur Abwesenheitsnotiz, ob sie vollständig ausgefüllt und gültig sind
        /// </summary>
        private string UeberpruefenAbwesenheitEingaben()
        {
            var ausgabe = "";
            // Missing text, begin or end each add a line; the order and date checks run only when
            // both dates are present.
            if (string.IsNullOrEmpty(AbwesenheitText))
                ausgabe = System.Environment.NewLine + "Es ist keine Abwesenheitsmeldung für das Konto eingetragen.";
            if (AbwesenheitBeginn == null)
                ausgabe += System.Environment.NewLine + "Es wurde keine Beginn der Meldezeit eingetragen.";
            if (AbwesenheitEnde == null)
                ausgabe += System.Environment.NewLine + "Es wurde kein Ende der Meldezeit eingetragen.";
            if (AbwesenheitBeginn != null && AbwesenheitEnde != null)
            {
                // Because the setters normalize, a one-day notice compares 00:00:01 with 23:59:59
                // of the same date and passes.
                if (AbwesenheitBeginn > AbwesenheitEnde)
                    ausgabe += System.Environment.NewLine + "Das Ende des Meldungszeitraums liegt vor dem Beginn.";
                // An end entered for today as 10:00 is stored as 23:59:59, so at 15:00 it is still
                // not before DateTime.Now and passes.
                if (AbwesenheitEnde < DateTime.Now)
                    ausgabe += System.Environment.NewLine + "Das Ende des Meldungszeitraums liegt vor dem aktuellen Datum.";
            }
            // As in VmZustandNeu, an empty string means valid; otherwise a header is prepended to
            // the collected lines.
            if (ausgabe != "")
                ausgabe = "Es kann keine neue Abwesenheitsnotiz gesetzt werden, weil die Angaben nicht fehlerfrei sind." + System.Environment.NewLine + ausgabe;
            return ausgabe;
        }

    }
}
