/*
 * Turns a password into a Base64 string and back with a byte-wise XOR scheme keyed by a fixed
 * 12-byte key. GibStandardPwd derives that key from two built-in strings. VerUndEntschluesseln
 * does both directions, because running it twice with the same key restores the input. GibSeedWert
 * turns the key into the starting value of the running XOR term.
 */
using System;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Text;


namespace Prilaria.Connect.Helper
{
    public class CryptoHelper
    {
        /// <summary>
        /// Code page 1252 maps each character to one byte. Characters it cannot represent become
        /// '?', and they do not survive a round trip.
        /// </summary>
        static Encoding Enc = Encoding.GetEncoding(1252);

        /// <summary>
        /// Convert.FromBase64String throws FormatException on malformed input. The same transform
        /// that encrypted the bytes is applied again to restore them.
        /// </summary>
        public static string EntschluesselnPasswort(string pwdBase64)
        {

            byte[] pwd = Convert.FromBase64String(pwdBase64);
            byte[] saveKey = GibStandardPwd();
            byte[] bytePassword = VerUndEntschluesseln(pwd, saveKey);
            return Enc.GetString(bytePassword);
        }

        public static string VerschluesselnPasswort(string pwdOriginal)
        {
            return Convert.ToBase64String(VerUndEntschluesseln(Enc.GetBytes(pwdOriginal), GibStandardPwd()));
        }

        /// <summary>
        /// The sum is 1 plus each byte plus its index, skipping the last byte, and is then doubled
        /// until it reaches at least 1000. Example: for {65, 66, 0}, 1+65+0=66, then 66+66+1=133,
        /// then doubled to 266, 532 and 1064.
        /// </summary>
        public static int GibSeedWert(byte[] text)
        {
            int i = 1;
            for (int t = 0; t < text.Length - 1; t++)
                i += text[t] + t;

            while (i < 1000)
                i <<= 1;
            return i;
        }
        /// <summary>
        /// Symmetric because each output byte depends only on the input byte, its position, the
        /// text length and the key, never on earlier outputs.
        /// </summary>
        private static byte[] VerUndEntschluesseln(byte[] text, byte[] passwort)
        {
            int stringLen = text.Length;
            // Array.Resize puts a copy into the local parameter, so the caller's key array keeps
            // its length. The appended zero byte takes part in the key cycle.
            Array.Resize(ref passwort, passwort.Length + 1);
            passwort[passwort.Length - 1] = 0;
            int pwLen = passwort.Length;
            // With the seed 1064 from the example above: 1064/997 - 1 ≈ 0.067, % 254 leaves 0.067,
            // and +1 gives 1.067, truncated to 1.
            int iVar = (int)((GibSeedWert(passwort) / (double)997 - 1) % 254 + 1);
            int j = 0;
            byte[] result = new byte[stringLen];
            for (int i = 0; i < stringLen; i++)
            {
                // The running term can become negative. Only its low byte matters after the mask
                // in the XOR below.
                int tmp = iVar + (i - stringLen) - 1;
                int vorz = Math.Sign(tmp);
                iVar = Math.Abs(tmp) % 254 * vorz + 1;
                int ti = text[i] ^ iVar ^ passwort[j];
                ti &= 255;
                // When the XOR gives 0, the input byte is kept. A second pass sees that same byte,
                // again gets 0, and keeps it again, so the round trip still holds.
                result[i] = ti == 0 ? text[i] : (byte)ti;
                j = j >= pwLen - 1 ? 0 : j + 1;
            }


            return result;
        }



        /// <summary>
        /// The key is the first 12 letters and digits of the Base64 output of the transform applied
        /// to one built-in string, keyed by the other.
        /// </summary>
        private static byte[] GibStandardPwd()
        {
            string varTmp = "KEY_PLACEHOLDER_1";
            string seedstr = "SEED_PLACEHOLDER";
            string fingerPrint = "";

            seedstr = Convert.ToBase64String(VerUndEntschluesseln(Enc.GetBytes(varTmp), Enc.GetBytes(seedstr)));
            for (int i = 0; i < seedstr.Length; i++)
            {
                if (Char.IsDigit(seedstr[i]) || Char.IsLetter(seedstr[i]))
                {
                    fingerPrint += seedstr.Substring(i, 1);
                }
            }
            // Substring throws if fewer than 12 alphanumeric characters remain.
            return Enc.GetBytes(fingerPrint.Substring(0, 12));

        }
    }
}
