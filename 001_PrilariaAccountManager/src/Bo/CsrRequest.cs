/*
 * Generates a new 2048-bit RSA key pair with BouncyCastle on every construction and keeps it next
 * to a request string that starts empty and is set by callers.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using Prilaria.Logger;

namespace Prilaria.AccountManager.Bo
{
    class CsrRequest
    {
        #region Konstruktor

        public CsrRequest()
        {
            RsaKeyPairGenerator r = new RsaKeyPairGenerator();
            // SecureRandom feeds the generator and 2048 is the modulus size in bits, so each
            // instance pays for a full key generation.
            r.Init( new KeyGenerationParameters( new SecureRandom(), 2048 ) );

            AsymmetricCipherKeyPair keys = r.GenerateKeyPair();

            PrivaterSchluessel = keys.Private;
            OeffentlicherSchluessel = keys.Public;
            Request = "";
        }

        #endregion

        #region Properties

        public AsymmetricKeyParameter PrivaterSchluessel { get; private set; }
        public AsymmetricKeyParameter OeffentlicherSchluessel { get; private set; }
        public string Request { get; set; }
        #endregion
    }
}
