using System;
using System.Windows;
using Prilaria.Logger;
using Prilaria.MessageBox.Controller;
using Prilaria.MessageBox.Kontrakt.Ausnahmen;
using Prilaria.MessageBox.Kontrakt.DTOs;

namespace Prilaria.MessageBox.Kontrakt
{
    /// <summary>
    /// Adapter behind IMessageBox that turns every Show overload into one call on a freshly created
    /// NachrichtenFensterController or FehlerFensterController. Each call builds its own controller
    /// but shares this instance's logger and the stored path and workstation values.
    /// </summary>
    class MessageBoxAdapter : IMessageBox
    {
        #region Felder

        /// <summary>
        /// Set once in each constructor and handed to every controller created by this adapter, so
        /// all dialogs from one instance log through the same logger.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Starts as String.Empty so the logger and every controller get an empty string rather
        /// than null when the two-argument constructor receives incomplete values or the
        /// parameterless constructor is used.
        /// </summary>
        private string _elPfad = String.Empty;
        /// <summary>
        /// Kept or reset together with _elPfad: either both hold the caller's values or both stay
        /// empty.
        /// </summary>
        private string _arbeitsPlatz = String.Empty;
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Uses NLogger's parameterless constructor, so no path, workstation or log file pattern is
        /// passed here. _elPfad and _arbeitsPlatz stay empty and are forwarded as empty strings to
        /// every controller.
        /// </summary>
        public MessageBoxAdapter()
        {
            //initialisiere den Logger
            _logger = new NLogger();
        }

        /// <summary>
        /// Takes the values only as a pair. If either one is null, empty or whitespace, both fields
        /// stay String.Empty. For example, elPfad "X" with arbeitsPlatz " " ends with both empty,
        /// and then the logger is built with two empty strings.
        /// </summary>
        public MessageBoxAdapter(string elPfad, string arbeitsPlatz)
        {

            //Es gibt Programme bei denen die Parameter nich initialisiert werden
            if (!String.IsNullOrWhiteSpace(elPfad) && !String.IsNullOrWhiteSpace(arbeitsPlatz))
            {
                // Assigned only inside the check, so a half-filled pair never reaches the logger
                // or the controllers.
                _elPfad = elPfad;
                _arbeitsPlatz = arbeitsPlatz;
            }

            //initialisiere den Logger
            _logger = new NLogger(_elPfad, _arbeitsPlatz, @"Logs\MessageBox\mbox_${shortdate}.log");
        }
        #endregion

        #region Methoden

        #region Nachrichten-Fenster

        #region Shows
        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung)
        {
            // All message overloads share the same fallbacks: no owner, title "", OK button, no
            // icon, 0 for tastenFreischaltenZeit and MessageBoxResult.None as the default answer.
            // An overload only replaces the values it actually receives.
            return RuftShowInNachrichtenControllerAuf(null, meldung, "", MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.None, _elPfad, _arbeitsPlatz);
        }

        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung)
        {
            // Same fallbacks as the owner-less variant. The only difference is that the given
            // owner is passed through.
            return RuftShowInNachrichtenControllerAuf(owner, meldung, "", MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.None, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel)
        {
            return RuftShowInNachrichtenControllerAuf(null, meldung, titel, MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.None, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel)
        {
            return RuftShowInNachrichtenControllerAuf(owner, meldung, titel, MessageBoxButton.OK, MessageBoxImage.None, 0, MessageBoxResult.None, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten)
        {
            // From here on the caller picks the buttons, while icon and default answer keep their
            // fallbacks of None.
            return RuftShowInNachrichtenControllerAuf(null, meldung, titel, antwortMoeglichkeiten, MessageBoxImage.None, 0, MessageBoxResult.None, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten)
        {
            return RuftShowInNachrichtenControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, MessageBoxImage.None, 0, MessageBoxResult.None, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="defaultAntwort">Antwort von der man die Initiale Anzeige abh_ngig macht. Bei Strand ist das meißt die "unangenehme" Antwort, um vor unbeabsichtigtes löschen zu schützen.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, MessageBoxResult defaultAntwort)
        {
            // defaultAntwort is passed through without checking it against antwortMoeglichkeiten.
            // Whether the combination makes sense is left to the controller.
            return RuftShowInNachrichtenControllerAuf(null, meldung, titel, antwortMoeglichkeiten, MessageBoxImage.None, 0, defaultAntwort, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="defaultAntwort">Antwort von der man die Initiale Anzeige abh_ngig macht. Bei Strand ist das meißt die "unangenehme" Antwort, um vor unbeabsichtigtes löschen zu schützen.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, MessageBoxResult defaultAntwort)
        {
            return RuftShowInNachrichtenControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, MessageBoxImage.None, 0, defaultAntwort, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="icon">Definiert welches Icon im Nachrichtenfenster angezeigt wird.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, MessageBoxImage icon)
        {
            // The icon is passed through, and the default answer stays MessageBoxResult.None.
            return RuftShowInNachrichtenControllerAuf(null, meldung, titel, antwortMoeglichkeiten, icon, 0, MessageBoxResult.None, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="icon">Definiert welches Icon im Nachrichtenfenster angezeigt wird.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, MessageBoxImage icon)
        {
            return RuftShowInNachrichtenControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, icon, 0, MessageBoxResult.None, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="icon">Definiert welches Icon im Nachrichtenfenster angezeigt wird.</param>
        /// <param name="defaultAntwort">Antwort von der man die Initiale Anzeige abh_ngig macht. Bei Strand ist das meißt die "unangenehme" Antwort, um vor unbeabsichtigtes löschen zu schützen.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, MessageBoxImage icon, MessageBoxResult defaultAntwort)
        {
            return RuftShowInNachrichtenControllerAuf(null, meldung, titel, antwortMoeglichkeiten, icon, 0, defaultAntwort, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Nachrichtenfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="icon">Definiert welches Icon im Nachrichtenfenster angezeigt wird.</param>
        /// <param name="defaultAntwort">Antwort von der man die Initiale Anzeige abh_ngig macht. Bei Strand ist das meißt die "unangenehme" Antwort, um vor unbeabsichtigtes löschen zu schützen.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, MessageBoxImage icon, MessageBoxResult defaultAntwort)
        {
            // The fullest message variant. Only tastenFreischaltenZeit stays fixed at 0 here,
            // because no Show overload for messages exposes it.
            return RuftShowInNachrichtenControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, icon, 0, defaultAntwort, _elPfad, _arbeitsPlatz);
        }
        #endregion

        #endregion

        #region Fehler-Fenster

        #region Shows
        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Exception fehler)
        {
            // Error overloads differ from message overloads in their fallbacks.
            // tastenFreischaltenZeit is always 5 instead of 0, and when the caller passes no
            // report data a new FehlerReportParameter is created for each call instead of passing
            // null.
            return RuftShowInFehlerControllerAuf(null, "", "", MessageBoxButton.OK, fehler, "", "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, Exception fehler)
        {
            // Same fallbacks as the owner-less error variant, plus the given owner.
            return RuftShowInFehlerControllerAuf(owner, "", "", MessageBoxButton.OK, fehler, "", "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der den Bericht geschickt hat.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Exception fehler, string anweisung)
        {
            // anweisung is passed through. meldung, titel and fehlercode stay empty strings.
            return RuftShowInFehlerControllerAuf(null, "", "", MessageBoxButton.OK, fehler, anweisung, "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, Exception fehler, string anweisung)
        {
            return RuftShowInFehlerControllerAuf(owner, "", "", MessageBoxButton.OK, fehler, anweisung, "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Exception fehler, string anweisung, string fehlercode)
        {
            // anweisung and fehlercode are passed in that order. Both are strings, so swapping
            // them at the call site would compile without complaint.
            return RuftShowInFehlerControllerAuf(null, "", "", MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, Exception fehler, string anweisung, string fehlercode)
        {
            return RuftShowInFehlerControllerAuf(owner, "", "", MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, Exception fehler)
        {
            // In this group meldung comes before the exception and titel stays "".
            return RuftShowInFehlerControllerAuf(null, meldung, "", MessageBoxButton.OK, fehler, "", "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, Exception fehler)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, "", MessageBoxButton.OK, fehler, "", "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, Exception fehler, string anweisung)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, "", MessageBoxButton.OK, fehler, anweisung, "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, Exception fehler, string anweisung)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, "", MessageBoxButton.OK, fehler, anweisung, "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, Exception fehler, string anweisung, string fehlercode)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, "", MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, Exception fehler, string anweisung, string fehlercode)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, "", MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, Exception fehler)
        {
            // The first error variant that takes a title. The buttons stay fixed at OK.
            return RuftShowInFehlerControllerAuf(null, meldung, titel, MessageBoxButton.OK, fehler, "", "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, Exception fehler)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, MessageBoxButton.OK, fehler, "", "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, Exception fehler, string anweisung)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, MessageBoxButton.OK, fehler, anweisung, "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, Exception fehler, string anweisung)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, MessageBoxButton.OK, fehler, anweisung, "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, Exception fehler, string anweisung, string fehlercode)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, Exception fehler, string anweisung, string fehlercode)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler)
        {
            // From here on the caller also picks the buttons for the error dialog. The value 5 and
            // the new FehlerReportParameter stay the same.
            return RuftShowInFehlerControllerAuf(null, meldung, titel, antwortMoeglichkeiten, fehler, "", "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, fehler, "", "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, antwortMoeglichkeiten, fehler, anweisung, "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, fehler, anweisung, "", 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung, string fehlercode)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, antwortMoeglichkeiten, fehler, anweisung, fehlercode, 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung, string fehlercode)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, fehler, anweisung, fehlercode, 5, new FehlerReportParameter(), _elPfad, _arbeitsPlatz);
        }

        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Exception fehler, FehlerReportParameter fehlerReportParameter)
        {
            // Overloads that take a FehlerReportParameter pass it on as it is. A null from the
            // caller reaches the controller unchanged, unlike the overloads above, which always
            // create a new instance.
            return RuftShowInFehlerControllerAuf(null, "", "", MessageBoxButton.OK, fehler, "", "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, Exception fehler, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, "", "", MessageBoxButton.OK, fehler, "", "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Exception fehler, string anweisung, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, "", "", MessageBoxButton.OK, fehler, anweisung, "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, Exception fehler, string anweisung, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, "", "", MessageBoxButton.OK, fehler, anweisung, "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeigung an den Controller weiter.
        /// </summary>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Exception fehler, string anweisung, string fehlercode, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, "", "", MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, Exception fehler, string anweisung, string fehlercode, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, "", "", MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, Exception fehler, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, "", MessageBoxButton.OK, fehler, "", "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, Exception fehler, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, "", MessageBoxButton.OK, fehler, "", "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, Exception fehler, string anweisung, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, "", MessageBoxButton.OK, fehler, anweisung, "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, Exception fehler, string anweisung, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, "", MessageBoxButton.OK, fehler, anweisung, "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, Exception fehler, string anweisung, string fehlercode, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, "", MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, Exception fehler, string anweisung, string fehlercode, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, "", MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, Exception fehler, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, MessageBoxButton.OK, fehler, "", "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, Exception fehler, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, MessageBoxButton.OK, fehler, "", "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, Exception fehler, string anweisung, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, MessageBoxButton.OK, fehler, anweisung, "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, Exception fehler, string anweisung, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, MessageBoxButton.OK, fehler, anweisung, "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, Exception fehler, string anweisung, string fehlercode, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, Exception fehler, string anweisung, string fehlercode, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, MessageBoxButton.OK, fehler, anweisung, fehlercode, 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }



        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, antwortMoeglichkeiten, fehler, "", "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, fehler, "", "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, antwortMoeglichkeiten, fehler, anweisung, "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, fehler, anweisung, "", 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <summary>
        /// Gibt das Fehlerfenster zur Anzeige an den Controller weiter.
        /// </summary>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung, string fehlercode, FehlerReportParameter fehlerReportParameter)
        {
            return RuftShowInFehlerControllerAuf(null, meldung, titel, antwortMoeglichkeiten, fehler, anweisung, fehlercode, 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }


        /// <param name="owner">
        /// Window- Besitzer der Nachricht.
        /// </param>
        /// <param name="meldung">Text welcher dargestellt wird</param>
        /// <param name="titel">Titel des Fensters</param>
        /// <param name="antwortMoeglichkeiten">Die der Shows Methode übergebenen Werte definieren vorhandene Knöpfe.</param>
        /// <param name="fehler">Ausgelöste Exception.</param>
        /// <param name="anweisung">Text welcher dem Benutzer mitteilt, was er machen soll, nachdem der der Bericht geschickt hat.</param>
        /// <param name="fehlercode">Zusätzlich kann ein Programm-spezischer Fehlercode eingegeben werden. Dadurch kann man besser herausfinden, wo im Programm der Fehler aufgetreten ist.</param>
        /// <param name="fehlerReportParameter">Objekt, welches zusätzliche Informationen für den Report liefert.</param>
        /// <returns>Antwort des Benutzers.</returns>
        public MessageBoxResult Show(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung, string fehlercode, FehlerReportParameter fehlerReportParameter)
        {
            // The fullest error variant. Only tastenFreischaltenZeit is fixed at 5 here.
            return RuftShowInFehlerControllerAuf(owner, meldung, titel, antwortMoeglichkeiten, fehler, anweisung, fehlercode, 5, fehlerReportParameter, _elPfad, _arbeitsPlatz);
        }
        #endregion

        #endregion

        #endregion
        #region Fenster

        /// <summary>
        /// The parameter-object variant returns DialogAntwortTyp instead of MessageBoxResult and
        /// calls ShowCore instead of Show. Buttons come as a list from TastenDaten, and
        /// tastenFreischaltenZeit comes from the parameter instead of being fixed.
        /// </summary>
        public Aufzaehlungen.DialogAntwortTyp Show(NachrichtenFensterParameter parameter)
        {
            // None is only a starting value. Every path either overwrites it with the controller's
            // result or throws.
            Aufzaehlungen.DialogAntwortTyp resultat = Aufzaehlungen.DialogAntwortTyp.None;
            // A null parameter is logged first and then rejected with ParameterIstNull, so the
            // caller never gets None back for it. A non-null parameter with null TastenDaten is
            // not checked here and fails while building the call arguments.
            if (parameter != null)
            {
                NachrichtenFensterController iController = new NachrichtenFensterController(_logger);
                resultat = iController.ShowCore(parameter.Owner, parameter.Meldung,
                                            parameter.Titel, parameter.TastenDaten.ListeNachrichtenFensterTasten,
                                            parameter.Icon, parameter.TastenFreischaltenZeit, parameter.DefaultAntwort,_elPfad, _arbeitsPlatz);
            }
            else
            {
                // The log entry is written before the throw, so the failure shows up in the
                // workstation log even if the caller swallows the exception.
                _logger.Log(Logger.Enum.LogStufe.Fehler, "Es wurde versucht ein Nachrichten-Fenster ohne Übergabe-Parameter (NachrichtenFensterParameter == null) zu erstellen.");
                throw new MessageBoxException("Es wurde kein Parameter zum Erstellen des Nachrichten-Fenster übergeben.", Aufzaehlungen.MessageBoxFehlerCode.ParameterIstNull);
            }
            return resultat;
        }

        /// <summary>
        /// Counterpart for the error dialog. It passes Handlungsanweisung, Fehlercode,
        /// ReportParameter and TastenFreischaltenZeit straight from the parameter object, with none
        /// of the 5-second or new-report fallbacks used by the Show overloads.
        /// </summary>
        public Aufzaehlungen.DialogAntwortTyp Show(FehlerFensterParameter parameter)
        {
            Aufzaehlungen.DialogAntwortTyp resultat = Aufzaehlungen.DialogAntwortTyp.None;
            if (parameter != null)
            {
                FehlerFensterController iController = new FehlerFensterController(_logger);
                resultat = iController.ShowCore(parameter.Owner, parameter.Meldung, parameter.Titel, parameter.TastenDaten.ListeNachrichtenFensterTasten,
                                            parameter.Fehler, parameter.Handlungsanweisung, parameter.Fehlercode,
                                            parameter.TastenFreischaltenZeit, parameter.ReportParameter, _elPfad, _arbeitsPlatz);
            }
            else
            {
                // This log text and the exception message mention NachrichtenFensterParameter even
                // though this overload receives a FehlerFensterParameter. Only the error code
                // ParameterIstNull tells the two cases apart.
                _logger.Log(Logger.Enum.LogStufe.Fehler, "Es wurde versucht ein Nachrichten-Fenster ohne Übergabe-Parameter (NachrichtenFensterParameter == null) zu erstellen.");
                throw new MessageBoxException("Es wurde kein Parameter zum Erstellen des Nachrichten-Fenster übergeben.", Aufzaehlungen.MessageBoxFehlerCode.ParameterIstNull);
            }
            return resultat;
        }

        #endregion

        #region private Methoden

        #region Message-Box Methoden

        /// <summary>
        /// Single entry point for all message overloads. A new controller is created for each
        /// dialog, so no controller state carries over from one call to the next.
        /// </summary>
        private MessageBoxResult RuftShowInNachrichtenControllerAuf(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, MessageBoxImage icon, int tastenFreischaltenZeit, MessageBoxResult defaultAntwort, string elPfad, string arbeitsPlatz)
        {
            NachrichtenFensterController nachrichtenFensterController = new NachrichtenFensterController(_logger);
            return nachrichtenFensterController.Show(owner, meldung, titel, antwortMoeglichkeiten, icon,
                                                     tastenFreischaltenZeit, defaultAntwort, elPfad, arbeitsPlatz);
        }

        #endregion

        #region Fehler-Fenster Methoden
        /// <summary>
        /// Single entry point for all error overloads. As with messages, each call gets its own
        /// FehlerFensterController with the shared logger.
        /// </summary>
        private MessageBoxResult RuftShowInFehlerControllerAuf(Window owner, string meldung, string titel, MessageBoxButton antwortMoeglichkeiten, Exception fehler, string anweisung, string fehlercode, int tastenFreischaltenZeit, FehlerReportParameter fehlerReport, string elPfad, string arbeitsPlatz)
        {
            FehlerFensterController fehlerControllerController = new FehlerFensterController(_logger);
            return fehlerControllerController.Show(owner, meldung, titel, antwortMoeglichkeiten, fehler, anweisung,
                                                   fehlercode, tastenFreischaltenZeit, fehlerReport, elPfad,
                                                   arbeitsPlatz);
        }

        #endregion
        #endregion
    }
}
