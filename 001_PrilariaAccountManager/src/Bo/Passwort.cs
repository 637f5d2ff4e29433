/*
 * Wraps a password value together with a flag that records whether the value was changed by a
 * caller or generated, as opposed to loaded as an initial value. SetzenPasswort replaces the
 * value. ErstellenPasswort draws random letters, digits and a few special characters, and repeats
 * until TestenKontoPasswort, which checks length, character classes and forbidden characters,
 * returns an empty text.
 */
using System;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

namespace Prilaria.AccountManager.Bo
{
    class Passwort
    {
        #region Konstruktion
        public Passwort()
        {
            Wert = "";
            WurdeGeaendert = false;
        }

        public Passwort(string passwort)
        {
            Wert = passwort;
            WurdeGeaendert = false;
        }
        #endregion


        #region ermittelt die zulässigen Sonderzeichen

        private char[] ErlaubteSonderZeichen
        {
            get
            {
                // Besides letters and digits, these six characters are the only ones the generator
                // keeps. Each call returns a new array.
                return new char[] { '$', '#', '_', '!', '?', '@' };
            }
        }
        #endregion

        #region Public - Members

        public string Wert { get; private set; }
        public bool WurdeGeaendert { get; private set; }


        #region Passwort setzen
        /// <summary>
        /// Setzt ein vorhandenes Passwort
        /// @param passwort - das Passwort das gesetzt wird
        ///        istInitWert - gibt an, ob das Passwort als aus initialwert kommend betrachtet wird
        /// </summary>
        public void SetzenPasswort(string passwort, bool istInitWert = true)
        {
            // Setting the same value again does nothing. The flag is only ever raised here and
            // never cleared, so an initial value never resets an earlier change.
            if (passwort != Wert)
            {
                Wert = passwort;
                if (!istInitWert)
                {
                    WurdeGeaendert = true;
                }
            }
        }
        #endregion

        #region Erstellt ein neues Passwort
        /// <summary>
        /// erstellt ein neues Passwort
        /// @param mehrere Parameter zu den Eigenschaften des zu erstellenden Passworts
        ///        zeichnenAnzahl - wie viele Zeichen hat das Passwort (mind 8)
        /// </summary>
        public void ErstellenPasswort(int zeichnenAnzahl = 8)
        {
            if (zeichnenAnzahl < 8)
            {
                // Requested lengths below 8 are raised to 8.
                zeichnenAnzahl = 8;
            }

            using (RandomNumberGenerator zufall = RandomNumberGenerator.Create())
            {
                char[] sonderzeichen = this.ErlaubteSonderZeichen;
                // The whole password is drawn again whenever the test reports a problem, for
                // example a result without any digit. The test runs with its minimum of 8, which
                // any longer generated password already meets.
                do
                {
                    string wert = "";
                    int anzahl = 0;
                    while (anzahl < zeichnenAnzahl)
                    {
                        // Codes from 33 to 125 are drawn, because the upper bound is exclusive.
                        // Characters that are neither letters, digits nor allowed special
                        // characters are thrown away, and anzahl only counts the characters that
                        // are kept.
                        char ch = Convert.ToChar(GibZufallsZahl(zufall, 33, 126));
                        if (char.IsLetterOrDigit(ch) || sonderzeichen.Contains(ch))
                        {
                            wert = wert + ch;
                            anzahl++;
                        }
                    }
                    Wert = wert;
                }
                while (TestenKontoPasswort() != "");
            }
            WurdeGeaendert = true;
        }

        /// <summary>
        /// ermittelt eine kryptographisch sichere Zufallszahl
        /// @param min - der kleinste Wert (einschließlich)
        ///        max - der größte Wert (ausschließlich)
        /// </summary>
        private static int GibZufallsZahl(RandomNumberGenerator zufall, int min, int max)
        {
            byte[] puffer = new byte[4];
            zufall.GetBytes(puffer);
            uint wert = BitConverter.ToUInt32(puffer, 0);
            // Four random bytes are read as an unsigned number and reduced modulo the range width.
            // For example, min 33 and max 126 give a width of 93 and results from 33 to 125.
            return min + (int)(wert % (uint)(max - min));
        }
        #endregion
        #region TestenKontoPasswort
        /// <summary>
        /// Pruft das ein vorhandenes Passwort  den Kriterien
        /// aus der Richtlinie entspricht
        /// ansonsten wird ein Fehlertext erstellt
        /// @param zeichenAnzahl anzahl der Zeichen des Passworts (mind 8)
        /// @returns den erstellten Passworttext oder leer, wenn das Passwort zulässig ist
        /// </summary>
        public string TestenKontoPasswort(int zeichenAnzahl = 8)
        {
            if (zeichenAnzahl < 8)
            {
                zeichenAnzahl = 8;
            }
            string passwortText = "";
            // A null or empty value and a too-short value each give one message. The later checks
            // append to it.
            if (string.IsNullOrEmpty(Wert))
            {
                passwortText = "Das Passwort ist leer.";
            }
            else
            {
                if (Wert.Length < zeichenAnzahl)
                {
                    passwortText = "Das Passwort muss mindestens " + zeichenAnzahl.ToString() + " Zeichen lang sein.";
                }
            }

            bool hatZiffer = false;
            bool hatGrossBuchstaben = false;
            bool hatKleinBuchstaben = false;
            string unzulaessigZeichen = "";
            foreach (char zeichen in Wert)
            {
                // char.IsUpper and char.IsLower use Unicode categories, so a letter such as 'Ä'
                // counts as uppercase.
                if (char.IsUpper(zeichen))
                {
                    hatGrossBuchstaben = true;
                }
                if (char.IsLower(zeichen))
                {
                    hatKleinBuchstaben = true;
                }
                if (char.IsDigit(zeichen))
                {
                    hatZiffer = true;
                }
                int ascii = zeichen;
                // Rejected are control characters and space (below 33), everything above 125, and
                // the grave accent (96), caret (94) and backslash (92). Letters outside ASCII are
                // therefore rejected even when they count as upper or lower case.
                if (ascii < 33 || ascii > 125 || ascii == 96 || ascii == 94 || ascii == 92)
                {
                    unzulaessigZeichen = unzulaessigZeichen + zeichen;
                }
            }
            if (!hatGrossBuchstaben)
            {
                // Each further message starts with a line break, so the result can begin with one.
                // For example, "Abcdefgh" yields a line break followed by the digit message.
                passwortText = passwortText + Environment.NewLine + "Das Passwort muss Großbuchstaben enthalten.";
            }
            if (!hatKleinBuchstaben)
            {
                passwortText = passwortText + Environment.NewLine + "Das Passwort muss Kleinbuchstaben enthalten.";
            }
            if (!hatZiffer)
            {
                passwortText = passwortText + Environment.NewLine + "Das Passwort muss mindestens eine Ziffern enthalten.";
            }
            if (unzulaessigZeichen != "")
            {
                // One rejected character gives the singular wording. Several give the plural, with
                // all of them listed in order and repeats kept.
                if (unzulaessigZeichen.Length == 1)
                {
                    passwortText = passwortText + Environment.NewLine + "Das Passwort enthält das unzulässige Sonderzeichen '" + unzulaessigZeichen + "'.";
                }
                else
                {
                    passwortText = passwortText + Environment.NewLine + "Das Passwort enthält die unzulässigen Sonderzeichen '" + unzulaessigZeichen + "'.";
                }
            }


            return passwortText;
        }
        #endregion

        #endregion
    }
}
