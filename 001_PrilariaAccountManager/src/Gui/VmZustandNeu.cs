/*
 * View model for creating a new account, whose bindable properties write straight into the
 * AktuellesKonto inherited from VmZustand. Choosing a card or a client module copies that item's
 * Iccsn and HBA flag, or its Id and IBM flag, into the account. On construction it reads the
 * terminal's cards (only when the connector is reachable) and the client modules, preselecting the
 * first of each. SpeichernKonto validates the account and shows errors in a message box owned by
 * the main window; otherwise it saves and reports through AktionErgebnis. AbbrechenNeuesKonto asks
 * for confirmation and reports an abort the same way.
 */
using System.Collections.Generic;
using System.Windows;
using Prilaria.AccountManager.Ausnahmen;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;


namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// Gui Element für den Zustand Neu für ein Konto.
    /// </summary>
    internal class VmZustandNeu : VmZustand
    {
        private ClientModulDaten _aktuellesClientmodul;
        private AccountKarte _aktuelleKarte;
        private List<AccountKarte> _karten;
        private List<ClientModulDaten> _clientModule;

        /// <summary>
        /// Konstruktor, als Default eine EH-Karte und Neu soll als Default gesetzt werden
        /// </summary>
        public VmZustandNeu(ViewZustandParameter parameter, IAccountLogger logger, DependencyObject hauptFenster) : base(parameter, logger)
        {
            // Assigning an empty card through the setter gives the account that card's Iccsn and
            // HBA flag; the next lines then clear both backing fields, so AktuelleKarte reads null
            // until EinlesenKarten finds a card.
            AktuelleKarte = new AccountKarte();
            AktuellesKonto.Status = ErstellungStatusTyp.Neu;
            _aktuellesClientmodul = null;
            _aktuelleKarte = null;
            HauptFenster = hauptFenster;
            // DialogStatus must be set before EinlesenKarten, which reads IstKonnektorErreichbar
            // from it.
            DialogStatus = parameter.Status;
            EinlesenKarten();
            EinlesenClientmodule();
        }

        /// <summary>
        /// Dialogstatus
        /// </summary>
        private AccountManagerStatus DialogStatus { get; set; }


        /// <summary>
        /// Emailadresse des Kontos
        /// </summary>
        public string Email
        {
            get { return AktuellesKonto.Email; }
            set { AktuellesKonto.Email = value; }
        }

        /// <summary>
        /// Passwort des Kontos
        /// </summary>
        public string KontoPasswort
        {
            get { return AktuellesKonto.Passwort.Wert; }
            set { AktuellesKonto.Passwort.SetzenPasswort(value, true); }
        }

        /// <summary>
        /// Name des zu erstellenden Kontos
        /// </summary>
        public string KontoNameNeu
        {
            get
            {
                return AktuellesKonto.Name;
            }
            set { AktuellesKonto.Name = value; }
        }

        /// <summary>
        /// Alle gelesenen Karten (Liste von SMC-B und ECHB)
        /// </summary>
        public List<AccountKarte> AlleKarten => _karten;

        /// <summary>
        /// Karten vom Kartenterminal einlesen
        /// </summary>
        public void EinlesenKarten()
        {
            try
            {
                // Without a reachable connector the list is replaced by an empty one; otherwise
                // the first card found becomes the selection and both properties are announced to
                // the view.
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
                // An AccountManagerException is only logged: no notification is raised and _karten
                // keeps its previous value, which is null right after construction.
                Logger.Logeintrag("Ausnahme beim Lesen aller Karten -", aex);
            }
        }
        
        /// <summary>
        /// Aktuell ausgewählte Karte (SMC-B oder HBA) 
        /// </summary>
        public AccountKarte AktuelleKarte
        {
            get { return _aktuelleKarte; }
            set
            {
                _aktuelleKarte = value;
                // The setter dereferences the new value, so it must not be null; the HBA flag is
                // true only for KarteTyp.HBA.
                AktuellesKonto.Iccsn = _aktuelleKarte.Iccsn;
                AktuellesKonto.IstHbaAccount = _aktuelleKarte.Typ == KarteTyp.HBA; 
            }
        }


        /// <summary>
        /// Alle Clientmodule
        /// </summary>
        public List<ClientModulDaten> AlleClientmodule
        {
            get
            {
                // Each read of this getter re-selects the first module, so every time a binding
                // reads the list, the selection and the account's ClientmodulId go back to
                // module[0].
                var module = AktionManager.ClientModule;
                if (module.Count > 0)
                    AktuellesClientmodul = module[0];
                return module;
            }
        }

        /// <summary>
        /// ClientModule einlesen
        /// </summary>
        public void EinlesenClientmodule()
        {
            // With an empty module list nothing is selected and the account's ClientmodulId stays
            // as it was, which UeberpruefenEingaben rejects when it is zero or less.
            _clientModule = AktionManager.ClientModule;
            if (_clientModule.Count > 0)
                AktuellesClientmodul = _clientModule[0];
        }

        /// <summary>
        /// Aktuelles ausgewähltes Clientmodul
        /// </summary>
        public ClientModulDaten AktuellesClientmodul
        {
            get { return _aktuellesClientmodul; }
            set
            {
                _aktuellesClientmodul = value;
                // Like the card setter, this dereferences the value, so it must not be null.
                AktuellesKonto.ClientmodulId = _aktuellesClientmodul.Id;
                AktuellesKonto.IstIbmClientmodul = _aktuellesClientmodul.IstIbmModul;
            }
        }
        /// <summary>
        /// Neues Konto in EL speichern
        /// </summary>
        public void SpeichernKonto()
        {
            // Validation runs first; on any error only the message box is shown and AktionErgebnis
            // is not raised, so listeners get no result.
            var anzeige = UeberpruefenEingaben();
            if (!string.IsNullOrEmpty(anzeige))
            {
                NachrichtAnzeige.ShowMessagebox(
                    "Beim Anlegen des neuen Kontos ist folgender Fehler aufgetreten:" + System.Environment.NewLine + anzeige,
                    "Fehler bei den Eingaben für das neue Konto", MessageBoxButton.OK, MessageBoxImage.Error,
                    HauptFenster);
                return;
            }
            var aErgebnis = new AktionErgebnisArgs();
            try
            {
                // The status becomes Angelegt before saving and is not reset in the catch block,
                // so after a failed save the account object still reads Angelegt.
                AktuellesKonto.Status = ErstellungStatusTyp.Angelegt;
                AktionManager.SpeichernKonto(AktuellesKonto);
                aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " wurde in EL hinzugefügt.";
                aErgebnis.IstOk = true;
                aErgebnis.IstKontoaenderung = true;
            }
            catch (AccountManagerException aex)
            {
                Logger.Logeintrag("Ausnahme bei NeuesKontoHinzufuegen: " + aex.LoggerAnzeige(), LoggingStufe.Fehler);
                aErgebnis.Meldung = "Bei der Speicherung der neuen Kontodaten ist folgende Ausnahme aufgetreten:" + System.Environment.NewLine +  aex.KundenAnzeige();
                aErgebnis.WarAusnahme = true;
            }

            // Success and caught failure are both reported; IstKontoaenderung is set only on
            // success.
            AktionErgebnis?.Invoke(aErgebnis);
        }


        /// <summary>
        /// Erstellung abbrechen
        /// </summary>
        public void AbbrechenNeuesKonto()
        {
            var aErgebnis = new AktionErgebnisArgs();
            var erg = NachrichtAnzeige.ShowMessagebox("Wollen Sie den Vorgang zur Erstellung eines neuen Kontos (" + Email + ") wirklich abbrechen?", 
                "Abbrechen der Kontoerstellung", MessageBoxButton.YesNo, MessageBoxImage.Question, HauptFenster);
            // Only an explicit No keeps the creation going; any other result continues to the
            // abort report with IstAbbruch set.
            if (erg == MessageBoxResult.No)
                return;
            aErgebnis.Meldung = "Die Erstellung des Kontos " + Email + " wurde abgebrochen.";
            aErgebnis.IstAbbruch = true;
            AktionErgebnis?.Invoke(aErgebnis);
        }


        /// <summary>
        /// Daten für das neue Konto auf Vollständigkeit überprüfen
        /// </summary>
        private string UeberpruefenEingaben()
        {
            // Each missing item appends a NewLine plus a sentence, and a header is prepended when
            // anything was found; e.g. with no name and no email the text is header, NewLine,
            // NewLine, name sentence, NewLine, email sentence. An empty string means complete.
            var ausgabe = "";
            if (string.IsNullOrEmpty(AktuellesKonto.Name))
                ausgabe = System.Environment.NewLine + "Es ist keine Bezeichnung für das Konto vorhanden.";
            if (string.IsNullOrEmpty(AktuellesKonto.Email))
                ausgabe += System.Environment.NewLine + "Es ist keine Emailadresse vorhanden.";
            // A ClientmodulId of zero or less counts as no module chosen.
            if (AktuellesKonto.ClientmodulId <= 0) 
                ausgabe += System.Environment.NewLine + "Es wurde kein Clientmodul zum Konto ausgewählt.";
            if (string.IsNullOrEmpty(AktuellesKonto.Iccsn))
                ausgabe += System.Environment.NewLine + "Es wurde keine Karte (eHBA oder SMC-B) zum Konto ausgewählt.";
            // The password check returns an empty string when it finds nothing; otherwise its text
            // is appended like the other errors.
            var testPasswort = AktuellesKonto.Passwort.TestenKontoPasswort(8);
            if (testPasswort != "")
                ausgabe += System.Environment.NewLine + testPasswort;
            if (ausgabe != "")
                ausgabe = "Es kann kein neues Konto angelegt werden weil die Angaben nicht vollständig sind." + System.Environment.NewLine + ausgabe;
            return ausgabe;
        }
    }
}
