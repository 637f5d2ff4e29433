/*
 * Turns a password into Base64 text and back by XOR-ing its Windows-1252 bytes with a key stream.
 * The stream comes from an internal key that GibStandardPwd computes from two fixed strings with
 * the same routine. The key stream depends only on the text length, the position and the key,
 * never on the text itself. VerUndEntschluesseln therefore serves both directions, and decrypting
 * restores the original when the lengths match.
 */
using System;
using System.Text;

namespace Prilaria.AccountManager.Helper
{
    /// <summary>
    /// Klasse zur Verschlüsselung des PFX Passwortes.
    /// </summary>
    class Cipher
    {
        public Cipher() { }

        public string EntschluesselnPasswort(string pwdBase64)
        {
            var pwdVer = "";
            var base64btes = Convert.FromBase64String(pwdBase64);
            pwdVer = Encoding.GetEncoding(1252).GetString(base64btes);

            var bytes = VerUndEntschluesseln(pwdVer, GibStandardPwd());
            var s = Encoding.GetEncoding(1252).GetString(bytes);
            pwdVer = s;
            return pwdVer;
        }

        public string VerschluesselnPasswort(string pwdOriginal)
        {
            var aBytes = Encoding.GetEncoding(1252).GetBytes(pwdOriginal);
            var pwd = Encoding.GetEncoding(1252).GetString(aBytes);
            //Verschlüsseln
            var pwdVer = VerUndEntschluesseln(pwd, GibStandardPwd());
            var base64PassWord = Convert.ToBase64String(pwdVer);

            return base64PassWord;
        }

        /// <summary>
        /// Passwort ver- und entschlüsselung
        /// </summary>
        private byte[] VerUndEntschluesseln(string text, string passwort)
        {
            var bytes = new byte[0];
            // An empty text or key yields an empty array, so an empty password round-trips to an
            // empty string.
            if (!String.IsNullOrEmpty(text) && !String.IsNullOrEmpty(passwort) && passwort.Length > 0)
            {
                var textLen = text.Length;
                // The appended zero char becomes part of the repeating key, while GibSeedWert
                // leaves this last char out.
                var pwd = passwort + (char)0; //null Terminierung
                var pwdLen = pwd.Length;
                //
                int pK1 = (int)(((float)GibSeedWert(pwd) / 997d - 1d) % 254d + 1d);
                //
                var mPos = 0;
                bytes = new byte[textLen];
                for (var i = 0; i < textLen; i++)
                {
                    // The multiplier is recomputed from its previous value, the index and the
                    // length; with a start value of 1 and a length of 3, step 0 gives x = -3 and a
                    // new value of -2.
                    var x = (pK1 + (i - textLen)) - 1;
                    int vz; //vorzeichen
                    if (x == 0)
                        vz = 0;
                    else if (x > 0)
                        vz = 1;
                    else
                        vz = -1;
                    pK1 = Math.Abs(x) % 254 * vz + 1;
                    var e = Asc(text[i]) ^ (pK1 ^ Asc(pwd[mPos]));
                    // Masking keeps only the low byte, because the multiplier can be negative.
                    e = e & 0xFF;
                    bytes[i] = (Byte)e;
                    mPos = mPos >= (pwdLen - 1) ? 0 : mPos + 1;
                }
            }
            return bytes;
        }

        private int Asc(char c)
        {
            int iAsc = c;
            if (iAsc >= 128)
            {
                byte[] buffer = new byte[2];
                int back = Encoding.GetEncoding(1252).GetBytes(new char[] { c }, 0, 1, buffer, 0);
                if (back == 1)
                {
                    iAsc = buffer[0];
                }
                else
                {
                    iAsc = (buffer[0] << 16) | buffer[1];
                }
            }
            return iAsc;
        }

        /// <summary>
        /// Starts at 1, adds each char plus its index, then doubles the sum until it reaches at
        /// least 1000; for "AB" plus the zero char this gives 133, then 266, 532 and 1064.
        /// </summary>
        private int GibSeedWert(string text)
        {
            var seed = 1;
            for (var i = 0; i < text.Length - 1; i++)
            {
                seed += (text[i] + i);
            }
            while (seed < 1000)
            {
                seed = seed << 1; //Shift left = MultiplikationmitZwei
            }
            return seed;
        }

        private String GibStandardPwd()
        {
            String pass1 = "PLATZHALTER_SCHLUESSEL", pass2 = "PLATZHALTER_PASSWORT", tmp;
            tmp = Convert.ToBase64String(VerUndEntschluesseln(pass1, pass2));
            var seed = "";
            for (int i = 0; i < tmp.Length; i++)
            {
                if (Char.IsDigit(tmp[i]) || Char.IsLetter(tmp[i]))
                {
                    seed += tmp.Substring(i, 1);
                }
            }
            // The key is the first 12 letters or digits of the Base64 text.
            return seed.Substring(0, 12);
        }
    }
}
