namespace Prilaria.MessageBox.Kontrakt
{
    public class Aufzaehlungen
    {
        /// <summary>
        /// Validation failures for dialog arguments, such as empty, null, too many or duplicate
        /// button pairs.
        /// </summary>
        public enum MessageBoxFehlerCode : int
        {
            TastenPaareLeer,
            TastenPaareNull,
            ZuVieleTastenPaare,
            /// <summary>
            /// None means no button, so it is not a valid answer for a button pair.
            /// </summary>
            VerwendungDialogAntwortTypNone,
            GleicherDialogAntwortTypInTastenPaare,
            MeldungIstNull,
            TitelIstNull,
            FehlerIstNull,
            ParameterIstNull
        }

        public enum NachrichtenFensterButtonTyp : int
        {
            /// <summary>
            /// Values run from 0 in declaration order; reordering changes the underlying numbers.
            /// </summary>
            OK,
            OKAbbrechen,
            JaNein,
            JaNeinAbbrechen
        }

        /// <summary>
        /// Bildtyp im Dialog
        /// </summary>
        public enum DialogBildArt
        {
            None,
            Frage,
            Information,
            Warnung,
            Fehler,
        }

        /// <summary>
        /// Enthalt die Antwort vom Benutzer.
        /// </summary>
        public enum DialogAntwortTyp
        {
            /// <summary>
            /// 	kein Button
            /// </summary>
            None = 0,
            /// <summary>
            /// Button OK, bestatigt und setzt den Vorgang fort.
            /// </summary>
            OK,
            /// <summary>
            /// Button Ja, bestatigt und setzt den Vorgang fort.
            /// </summary>
            Ja,
            /// <summary>
            /// Button Nein, verweigert dies und setzt den Vorgang fort.
            /// </summary>
            Nein,
            /// <summary>
            /// Button Abbrechen, verweigert dies und setzt den Vorgang nicht fort.
            /// </summary>
            Abbrechen,
            /// <summary>
            /// Wiederholen, Ignorieren and Weiter are button answers too, numbered 5 to 7 after
            /// Abbrechen.
            /// </summary>
            Wiederholen,
            Ignorieren,
            Weiter
        }

        public enum MessageBoxTyp : int
        {
            /// <summary>
            /// Chooses between a plain message dialog and an error dialog.
            /// </summary>
            Nachricht,
            Fehler
        }
    }
}
