using Jose;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Prilaria.ERezept.Krypto
{
    /// <summary>
    /// Schlüsselvereinbarung ECDH-ES (direkt, ohne Key-Wrap) für JWE mit BrainPoolP256r1 (BP-256),
    /// wie sie der IDP für die signierte Challenge und den Key-Verifier verlangt.
    /// Zum Verschlüsseln ist der Schlüssel ein ECPublicKeyParameters, zum Entschlüsseln ein ECPrivateKeyParameters.
    /// </summary>
    public class BrainPoolP256r1EcdhKeyManagement : IKeyManagement
    {
        private const int KoordinatenLaenge = 32;

        /// <summary>
        /// Erzeugt ein kurzlebiges Schlüsselpaar auf der Kurve des Empfängerschlüssels, trägt dessen
        /// öffentlichen Teil als "epk" in den Header ein und leitet den Inhaltsschlüssel (CEK) ab.
        /// </summary>
        public byte[][] WrapNewKey(int cekSizeBits, object key, IDictionary<string, object> header)
        {
            ECPublicKeyParameters empfaenger = key as ECPublicKeyParameters;
            if (empfaenger == null)
                throw new ArgumentException("key must be ECPublicKeyParameters");

            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(empfaenger.Parameters, new SecureRandom()));
            var paar = generator.GenerateKeyPair();
            var q = ((ECPublicKeyParameters)paar.Public).Q.Normalize();

            header["epk"] = new Dictionary<string, object>
            {
                { "kty", "EC" },
                { "crv", "BP-256" },
                { "x", Base64Url.Encode(q.AffineXCoord.GetEncoded()) },
                { "y", Base64Url.Encode(q.AffineYCoord.GetEncoded()) }
            };

            byte[] cek = AbleitenSchluessel((ECPrivateKeyParameters)paar.Private, empfaenger, cekSizeBits, header);
            return new[] { cek, new byte[0] };
        }

        /// <summary>
        /// Bei direkter Schlüsselvereinbarung gibt es keinen verschlüsselten CEK.
        /// </summary>
        public byte[] WrapKey(byte[] cek, object key, IDictionary<string, object> header)
        {
            throw new NotSupportedException("ECDH-ES mit BP256 vereinbart den Schlüssel direkt, ein vorgegebener Schlüssel kann nicht übertragen werden.");
        }

        /// <summary>
        /// Leitet den CEK aus dem eigenen privaten Schlüssel und dem "epk" des Headers ab.
        /// </summary>
        public byte[] Unwrap(byte[] encryptedCek, object key, int cekSizeBits, IDictionary<string, object> header)
        {
            ECPrivateKeyParameters eigener = key as ECPrivateKeyParameters;
            if (eigener == null)
                throw new ArgumentException("key must be ECPrivateKeyParameters");

            var epk = (IDictionary<string, object>)header["epk"];
            var x = new BigInteger(1, Base64Url.Decode((string)epk["x"]));
            var y = new BigInteger(1, Base64Url.Decode((string)epk["y"]));
            var absender = new ECPublicKeyParameters(eigener.Parameters.Curve.CreatePoint(x, y), eigener.Parameters);

            return AbleitenSchluessel(eigener, absender, cekSizeBits, header);
        }

        /// <summary>
        /// ECDH (gemeinsames Geheimnis Z) und Concat-KDF nach NIST SP 800-56A mit SHA-256, wie RFC 7518 4.6.2 sie vorgibt:
        /// AlgorithmID ist der Wert von "enc", PartyUInfo/PartyVInfo kommen aus "apu"/"apv", SuppPubInfo ist die Schlüssellänge in Bit.
        /// </summary>
        private static byte[] AbleitenSchluessel(ECPrivateKeyParameters privat, ECPublicKeyParameters oeffentlich, int cekSizeBits, IDictionary<string, object> header)
        {
            var vereinbarung = new ECDHBasicAgreement();
            vereinbarung.Init(privat);
            byte[] z = BigIntegers.AsUnsignedByteArray(KoordinatenLaenge, vereinbarung.CalculateAgreement(oeffentlich));

            byte[] algorithmId = MitLaenge(Encoding.ASCII.GetBytes((string)header["enc"]));
            byte[] partyUInfo = MitLaenge(header.ContainsKey("apu") ? Base64Url.Decode((string)header["apu"]) : new byte[0]);
            byte[] partyVInfo = MitLaenge(header.ContainsKey("apv") ? Base64Url.Decode((string)header["apv"]) : new byte[0]);
            byte[] suppPubInfo = GrossEndian(cekSizeBits);

            var sha = new Sha256Digest();
            int anzahlBytes = cekSizeBits / 8;
            var ergebnis = new List<byte>();
            for (int zaehler = 1; ergebnis.Count < anzahlBytes; zaehler++)
            {
                byte[] eingabe = GrossEndian(zaehler).Concat(z).Concat(algorithmId).Concat(partyUInfo).Concat(partyVInfo).Concat(suppPubInfo).ToArray();
                byte[] runde = new byte[sha.GetDigestSize()];
                sha.BlockUpdate(eingabe, 0, eingabe.Length);
                sha.DoFinal(runde, 0);
                ergebnis.AddRange(runde);
            }
            return ergebnis.Take(anzahlBytes).ToArray();
        }

        private static byte[] MitLaenge(byte[] daten)
        {
            return GrossEndian(daten.Length).Concat(daten).ToArray();
        }

        private static byte[] GrossEndian(int wert)
        {
            return new[] { (byte)(wert >> 24), (byte)(wert >> 16), (byte)(wert >> 8), (byte)wert };
        }
    }
}
