using System;
using System.Security.Cryptography;

namespace ServiceProvider.Common.Proxy
{
    public static class CryptoHelper
    {
        // Placeholder values; the deployment's own key and IV go here.
        static readonly byte[] _key = { 1, 2, 3, 4, 5, 6, 7, 8 };
        static readonly byte[] _iv = { 8, 7, 6, 5, 4, 3, 2, 1 };

        /// <summary>
        /// Base64. If something fails, an exception will be thrown.
        /// </summary>
        public static string EnCrypt(string plainText)
        {
            // Encodes the text as UTF-16 (Encoding.Unicode), encrypts it and returns Base64.
            // DeCrypt reverses exactly these steps with the same key and IV.
            var desCrypto = DES.Create();
            var encryptor = desCrypto.CreateEncryptor(_key, _iv);
            var toEncrypt = System.Text.Encoding.Unicode.GetBytes(plainText);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(toEncrypt, 0, toEncrypt.Length));
        }

        /// <summary>
        /// Base64. If something fails, an exception will be thrown.
        /// </summary>
        public static string DeCrypt(string encryptedText)
        {
            var desCrypto = DES.Create();
            var decryptor = desCrypto.CreateDecryptor(_key, _iv);
            // Non-Base64 input throws FormatException. A wrong key or damaged data usually throws
            // CryptographicException from the padding check.
            var toDecrypt = Convert.FromBase64String(encryptedText);
            return System.Text.Encoding.Unicode.GetString(decryptor.TransformFinalBlock(toDecrypt, 0, toDecrypt.Length));
        }
    }
}
