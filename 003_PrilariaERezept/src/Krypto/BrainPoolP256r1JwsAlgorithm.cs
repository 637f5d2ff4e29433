using Jose;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System;
using System.Linq;

namespace Prilaria.ERezept.Krypto
{
    /// <summary>
    /// Signierung/Verifizierung von JWS-Token, welche mit BrainPoolP256r1 (BP256) unterstützt.
    /// </summary>
    public class BrainPoolP256r1JwsAlgorithm : IJwsAlgorithm
    {
        /// <summary>
        /// Signieren wird nicht unterstützt.
        /// </summary>
        public byte[] Sign(byte[] securedInput, object key)
        {
            // Only verification is supported; any Sign call throws.
            throw new NotSupportedException("Signieren mit BP256 wird nicht unterstützt.");
        }

        /// <summary>
        /// Verifiert einen Token mit Signatur.
        /// </summary>
        /// <param name="signature">Signatur</param>
        /// <param name="securedInput">Gesicherter Input</param>
        /// <param name="key">Key zum Verifizieren</param>
        /// <returns></returns>
        public bool Verify(byte[] signature, byte[] securedInput, object key)
        {
            // The curve comes from the key; this class itself does not check that it is BP256.
            ECPublicKeyParameters parameters = key as ECPublicKeyParameters;
            if (parameters == null)
                throw new ArgumentException("key must be ECPublicKeyParameters");

            // BouncyCastle's ECDSA signer expects a DER signature, while JWS carries raw r and s
            // concatenated, so the signature is rebuilt below.
            ISigner signer = SignerUtilities.GetSigner(X9ObjectIdentifiers.ECDsaWithSha256.Id);
            signer.Init(false, parameters);
            signer.BlockUpdate(securedInput, 0, securedInput.Length);

            // Wird zu 32 Byte r umgewandelt
            BigInteger sigR = new BigInteger(1, signature.Take(32).ToArray());
            // wird zu 32 Byte an s umgewandelt.
            BigInteger sigS = new BigInteger(1, signature.Skip(32).ToArray());
            // Sign 1 reads r (first 32 bytes) and s (the rest) as unsigned, so a set top bit does
            // not make them negative.
            DerInteger r = new DerInteger(sigR);
            DerInteger s = new DerInteger(sigS);

            // Sequenzelement hinzufügen und verifizieren.
            Asn1EncodableVector encodableVector = new Asn1EncodableVector(r, s);
            // Encodes SEQUENCE { INTEGER r, INTEGER s }, the form VerifySignature expects.
            byte[] derSignature = new DerSequence(encodableVector).GetDerEncoded();
            
            return signer.VerifySignature(derSignature);
        }
    }
}
