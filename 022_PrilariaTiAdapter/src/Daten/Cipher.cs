/*
 * Derives a fixed 12-character key, then masks passwords with a byte-wise XOR keystream, using
 * Base64 and code page 1252 for storage. VerschluesselnPasswort and EntschluesselnPasswort both
 * call VerUndEntschluesseln with that key. The transform applies the same keystream in both
 * directions, so running it twice restores the input.
 */
using System;
using System.Text;

namespace Prilaria.TiAdapter.Daten
{
    /// <summary>
    /// Ver- und Entschlüsselung des DB-Passwort der Konnektordaten
    /// </summary>
    internal class Cipher
    {
        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public Cipher()
        {
        }

        /// <summary>
        /// Entschlüsseln des Passwortes
        /// </summary>
        /// <param name="pwdBase64"></param>
        /// <returns></returns>
        public string EntschluesselnPasswort(string pwdBase64)
        {
            string pwd;

            // Base64 text that is not valid throws FormatException here. An empty input gives an
            // empty array, which becomes an empty string.
            byte[] ptAscii = Convert.FromBase64String(pwdBase64);
            pwd = Encoding.GetEncoding(1252).GetString(ptAscii);

            byte[] retDaten = VerUndEntschluesseln(pwd, GibStandardPwd());
            pwd = Encoding.GetEncoding(1252).GetString(retDaten);

            return pwd;
        }

        /// <summary>
        /// Verschlüsseln des Passwortes
        /// </summary>
        /// <param name="pwdOriginal"></param>
        /// <returns></returns>
        public string VerschluesselnPasswort(string pwdOriginal)
        {
            // Converting to 1252 and back replaces characters outside that code page by the
            // encoding's fallback. Decryption can only return that mapped form.
            byte[] ptAscii = Encoding.GetEncoding(1252).GetBytes(pwdOriginal);
            string pt = Encoding.GetEncoding(1252).GetString(ptAscii);

            return Convert.ToBase64String(VerUndEntschluesseln(pt, GibStandardPwd()));
        }

        /// <summary>
        /// Entschlüsseln des Datenfeldes mittels vorgegebenem Passwort
        /// </summary>
        /// <param name="text"></param>
        /// <param name="passwort"></param>
        /// <returns></returns>
        private byte[] VerUndEntschluesseln(string text, string passwort)
        {
            byte[] retText = new byte[0];

            // Empty text or empty key skips the loop and returns an empty array.
            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(passwort) && passwort.Length > 0)
            {
                int lenT = text.Length;
                // Adding a zero character lengthens the key cycle by one. At that position only
                // neuZahl alters the byte.
                passwort += "\0";
                int lenP = passwort.Length;
                // Example: the key "ab" becomes "ab\0", which gives a seed of 1576. 1576/997 - 1 =
                // 0.58, and +1 truncates to 1.
                int neuZahl = (int)(((float)GibSeedWert(passwort) / 997d - 1d) % 254d + 1d);
                int indexP = 0;
                retText = new byte[lenT];

                for (int i = 0; i < lenT; i++)
                {
                    // The keystream depends only on the text length and the key, never on the
                    // text's characters. That is why the same call both encrypts and decrypts.
                    float sign = neuZahl + (i - lenT) - 1;
                    int wert;
                    if (sign == 0)
                    {
                        wert = 0;
                    }
                    else if (sign > 0)
                    {
                        wert = 1;
                    }
                    else
                    {
                        wert = -1;
                    }

                    // Example with lenT=3 and neuZahl=1: at i=0, sign=-3, so neuZahl = 3*-1+1 =
                    // -2.
                    neuZahl = Math.Abs((int)sign) % 254 * wert + 1;

                    int erg = Asc(text[i]) ^ neuZahl ^ Asc(passwort[indexP]);
                    erg = erg & 255;
                    // A zero result keeps the input byte. That byte then equals the keystream
                    // byte, so the pair is a fixed point and stays reversible.
                    if (erg == 0)
                    {
                        retText[i] = (byte)text[i];
                    }
                    else
                    {
                        retText[i] = (byte)erg;
                    }

                    indexP = indexP >= lenP - 1 ? 0 : indexP + 1;
                }
            }
            return retText;
        }

        /// <summary>
        /// Ermitteln des ASCII-Wertes.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private int Asc(char c)
        {
            int erg = (int)c;

            // Characters of 128 and above use their code page 1252 byte instead of the UTF-16
            // value. That keeps them consistent with the Base64 bytes.
            if (erg >= 128)
            {
                byte[] ecode = new byte[2];

                if (Encoding.GetEncoding(1252).GetBytes(new char[] { c }, 0, 1, ecode, 0) == 1)
                    erg = (int)ecode[0];
                else
                    erg = (int)((((uint)ecode[0]) << 16) + (uint)ecode[1]);
            }
            return erg;
        }

        /// <summary>
        /// Wert für den Seed ermitteln.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private int GibSeedWert(string text)
        {
            int wert = 1;
            // The last character is skipped, which is the appended zero when called from
            // VerUndEntschluesseln.
            int len = text.Length - 1;

            for (int i = 0; i < len; i++)
            {
                wert += text[i] + i;
            }

            // The value starts at 1 and only grows, so doubling ends once it is at least 1000.
            while (wert < 1000)
            {
                wert = wert << 1;
            }

            return wert;
        }

        /// <summary>
        /// Ermitteln des Standardpasswortes.
        /// </summary>
        /// <returns></returns>
        private string GibStandardPwd()
        {
            string text = "PLATZHALTER-SCHLUESSEL";
            string pwd = "PLATZHALTER";
            string res = "";

            pwd = Convert.ToBase64String(VerUndEntschluesseln(text, pwd));

            for (int i = 0; i < pwd.Length; i++)
            {
                if (char.IsDigit(pwd[i]) || char.IsLetter(pwd[i]))
                {
                    res += pwd.Substring(i, 1);

                }
            }
            // Throws if fewer than 12 letters or digits remain.
            return res.Substring(0, 12);
        }
    }
}
