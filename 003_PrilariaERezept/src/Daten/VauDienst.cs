using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Asn1.TeleTrust;

namespace Prilaria.ERezept.Daten
{
  /// <summary>
  /// Diese Klasse stellt Methoden für das Arbeiten mit der VAU zur Verfügung.
  /// </summary>
  internal class VauDienst
  {
    #region Felder

    /// <summary>
    /// Der HttpClientHadler, der für den HttpClient benutzt wird.
    /// </summary>
    private HttpClientHandler _clientHandler;

    /// <summary>
    /// Das Logmodul.
    /// </summary>
    private Logging.ILogger _logger;

    /// <summary>
    /// Über den Konnektor wird das VAU-Zertifikat geprüft.
    /// </summary>
    private DatenManager _datenManager;

    #endregion Felder

    #region Konstruktoren

    /// <summary>
    /// Konstruiert ein neues Objekt der Klasse <see cref="VauDienst"></see>.
    /// </summary>
    /// <param name="logger">Das zu verwendende Logmodul.</param>
    /// <param name="datenManager">Prüft das VAU-Zertifikat mit der Konnektor-Operation VerifyCertificate.</param>
    public VauDienst(Logging.ILogger logger, DatenManager datenManager = null)
    {
      VauZertfikat = null;
      _logger = logger;
      _datenManager = datenManager;

      _clientHandler = new HttpClientHandler();
      // Only server certificates that pass the default checks with no policy error at all are
      // accepted for this connection.
      _clientHandler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
      {
        return policyErrors == SslPolicyErrors.None;
      };
    }

    #endregion Konstruktoren

    #region Eigenschaften

    /// <summary>
    /// Gibt das VAU-Serverzertifikat zurück.
    /// </summary>
    /// <value>Das VAU-Serverzertifikat.</value>
    public X509Certificate2 VauZertfikat { get; private set; }

    #endregion Eigenschaften

    #region Methoden

    /// <summary>
    /// Verschlüsselt die VAU-Nachricht.
    /// ACHTUNG: Folgende Algorithmen werden verwendet
    ///          - Der Public Key des VAU-Servers basiert auf einer elliptischen Kurve brainpool256r1.
    ///          - Der zur gleichen Kurve generierte einmalige Client-Private-Key (Ephemeral Private Key) wird mit dem Server-Public-Key in einem ECDH
    ///            verschlüsselt.
    ///          - Aus dem ECDH-Ergebnis wird mit HKDF-SHA-256 der 16 Byte lange Schlüssel für den verwendeten AES-128-GCM-Cipher ermittelt.
    /// </summary>
    /// <param name="nachricht">Die zu verschlüsselnde VAU-Nachricht.</param>
    /// <returns>Die verschlüsselte VAU-Nachricht.</returns>
    public byte[] Verschluesseln(string nachricht)
    {
      // Output layout: version byte 0x01, 32-byte X and 32-byte Y of the ephemeral public key,
      // 12-byte IV, ciphertext, 16-byte GCM tag. For example, a 100-byte UTF-8 message yields
      // 1+32+32+12+100+16 = 193 bytes.
      byte[] verschluesseltenachricht = new byte[0];

      try
      {
        // The same random source also supplies the IV below.
        var random = new Org.BouncyCastle.Security.SecureRandom();

        // Ein Schlüsselpaar mit der Kurve brainpool256r1 generieren (Client)
        var dp = ECNamedCurveTable.GetByOid(TeleTrusTObjectIdentifiers.BrainpoolP256R1);
        var domPar = new ECDomainParameters(dp.Curve, dp.G, dp.N, dp.H, dp.GetSeed());
        var kpGen = new ECKeyPairGenerator();
        kpGen.Init(new ECKeyGenerationParameters(domPar, random));
        var kp = kpGen.GenerateKeyPair();
        ECPrivateKeyParameters privatKey = (ECPrivateKeyParameters)kp.Private;
        ECPublicKeyParameters publicKey = (ECPublicKeyParameters)kp.Public;

        // Den Public Key des VAU-Serverzertifikats ermitteln und in die Kurve brainpool256r1 konvertieren
        ErmittelnZertifikat();
        // The certificate is downloaded only on the first call and is then reused from
        // VauZertfikat.
        dp = ECNamedCurveTable.GetByOid(TeleTrusTObjectIdentifiers.BrainpoolP256R1);
        domPar = new ECDomainParameters(dp.Curve, dp.G, dp.N, dp.H, dp.GetSeed());
        ECPublicKeyParameters vauPublicKeyParam = (ECPublicKeyParameters)Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(VauZertfikat).GetPublicKey();
        BigInteger x = new BigInteger(1, vauPublicKeyParam.Q.XCoord.GetEncoded());
        BigInteger y = new BigInteger(1, vauPublicKeyParam.Q.YCoord.GetEncoded());
        // Rebuilding the server point from its affine coordinates on the locally built curve gives
        // it the same domain parameters as the ephemeral key. The ECDH agreement requires the two
        // keys to match.
        var q = dp.Curve.CreatePoint(x, y);
        var vauPublicKey = new ECPublicKeyParameters(q, domPar);

        // ECDH durchführen
        var agreement = new ECDHBasicAgreement();
        agreement.Init(privatKey);
        byte[] ecdhResultat = agreement.CalculateAgreement(vauPublicKey).ToByteArray();
        // BigInteger.ToByteArray is signed and minimal. The shared value can come back as 33
        // bytes, with a leading 0x00 when the top bit is set, or as fewer than 32 bytes, with
        // leading zeros dropped. It is therefore normalised to exactly 32 bytes; for example, 31
        // bytes get one 0x00 prepended.
        if (ecdhResultat.Length > 32)
        {
          // Solche aufwändigen Konvertierungen werden notwendig, wenn die Längen der Public Keys der Clients auf
          // unterschiedlichen Betriebssystemen unterschiedlich sind.
          ecdhResultat = ecdhResultat.Skip(ecdhResultat.Length - 32).ToArray();
        }
        else if (ecdhResultat.Length < 32)
        {
          ecdhResultat = Enumerable.Repeat((byte)0, 32 - ecdhResultat.Length).Concat(ecdhResultat).ToArray();
        }

        // Schlüssel mit HKDF aus dem ECDH-Ergebnis ableiten
        var hkdfSalt = Encoding.UTF8.GetBytes("ecies-vau-transport");
        HkdfBytesGenerator hkdfGenerator = new HkdfBytesGenerator(new Sha256Digest());
        // The argument order is key material, salt, info. The salt is empty and the fixed string
        // is passed as HKDF info, so the receiving side must use the same string.
        var params_ = new HkdfParameters(ecdhResultat, new byte[0], hkdfSalt);
        hkdfGenerator.Init(params_);
        // Aus 256-Bit-Schlüssel wird 128-Bit-Schlüssel
        var schluessel = new byte[16];
        hkdfGenerator.GenerateBytes(schluessel, 0, schluessel.Length);

        // Nachricht verschlüsseln
        var kodierteNachricht = Encoding.UTF8.GetBytes(nachricht);
        // GCM appends a 16-byte tag, so the buffer is the plaintext length plus 16.
        var output = new byte[kodierteNachricht.Length + 16];
        var iv = new byte[12];
        // A fresh 12-byte IV is drawn for every message, and the ephemeral key also changes per
        // call.
        random.NextBytes(iv);
        // Verwendet AES-GCM
        var aead = new GcmBlockCipher(new AesEngine());
        // 128 is the tag length in bits, which matches the 16 extra bytes reserved in output.
        var aeadParams = new AeadParameters(new KeyParameter(schluessel), 128, iv);
        aead.Init(true, aeadParams);
        var tmp = aead.ProcessBytes(kodierteNachricht, 0, kodierteNachricht.Length, output, 0);
        // DoFinal writes the remaining ciphertext and then the tag after the bytes already
        // produced.
        aead.DoFinal(output, tmp);

        // Nachricht zum Senden zusammensetzen
        var pubX = publicKey.Q.XCoord.GetEncoded();
        var pubY = publicKey.Q.YCoord.GetEncoded();
        using (MemoryStream ms = new MemoryStream())
        {
          // Format Version
          ms.WriteByte(0x01);
          // Public Ephemeral Key
          ms.Write(pubX, 0, pubX.Length);
          ms.Write(pubY, 0, pubY.Length);
          // Verschlüsselte Nachricht
          ms.Write(iv, 0, iv.Length);
          ms.Write(output, 0, output.Length);
          // Das Ergebnis liefern
          verschluesseltenachricht = ms.ToArray();
        }
      }
      catch (Exception ex)
      {
        // Every failure is wrapped in RestException, including certificate errors that are already
        // RestExceptions.
        throw new Ausnahmen.RestException("Ausnahme beim Verschlüsseln der VAU-Nachricht", ex);
      }

      return verschluesseltenachricht;
    }

    /// <summary>
    /// Entschlüsselt die VAU-Nachricht.
    /// </summary>
    /// <param name="message">Die zu entschlüsselnde VAU-Nachricht.</param>
    /// <param name="hexSchluessel">Der ermittelte Schlüssel für die Entschlüsselung als Hex-String.</param>
    /// <returns>Die entschlüsselte VAU-Nachricht.</returns>
    public byte[] Entschluesseln(byte[] message, string hexSchluessel)
    {
      byte[] entschluesselteNachricht = new byte[0];
      // The key is expected as 32 hex characters (16 bytes). The message is expected as a 12-byte
      // IV followed by ciphertext and a 16-byte tag, with no version byte or public key in front.
      byte[] schluessel = HexStringToByteArray(hexSchluessel);

      if (schluessel == null || schluessel.Length != 16)
      {
        throw new Ausnahmen.RestException("Der Schlüssel zum Entschlüsseln der VAU-Nachricht ist nicht 128-Bit lang.");
      }

      if (message == null || message.Length == 0)
      {
        throw new Ausnahmen.RestException("Es ist keine VAU-Nachricht zum Entschlüsseln vorhanden.");
      }

      try
      {
        MemoryStream ms = new MemoryStream(message);
        BinaryReader br = new BinaryReader(ms);
        // Reading zero bytes gives empty additional authenticated data.
        byte[] zusatzDatenForAead = br.ReadBytes(0);
        byte[] iv = br.ReadBytes(12);
        // Verwendet AES-GCM
        var aead = new GcmBlockCipher(new AesEngine());
        var aeadParams = new AeadParameters(new KeyParameter(schluessel), 128, iv, zusatzDatenForAead);
        aead.Init(false, aeadParams);
        // Everything after the IV is ciphertext plus tag. For example, a 50-byte message leaves 38
        // bytes, of which 22 are plaintext.
        byte[] nachricht = br.ReadBytes(message.Length - iv.Length);
        // In decrypt mode GetOutputSize subtracts the 16-byte tag.
        entschluesselteNachricht = new byte[aead.GetOutputSize(nachricht.Length)];
        int len = aead.ProcessBytes(nachricht, 0, nachricht.Length, entschluesselteNachricht, 0);
        // DoFinal verifies the tag. A wrong key or altered data throws here, and the exception is
        // wrapped below.
        aead.DoFinal(entschluesselteNachricht, len);
        br.Close();
        ms.Close();
      }
      catch (Exception ex)
      {
        throw new Ausnahmen.RestException("Ausnahme beim Entschlüsseln der VAU-Nachricht", ex);
      }

      return entschluesselteNachricht;
    }

    /// <summary>
    /// Gibt einen zufälligen Hex-String zurück.
    /// </summary>
    /// <returns>Der Hex-String.</returns>
    public string GibZufallHexString()
    {
      // Dazu wird zuerst ein Byte-Array zufällig gefüllt
      var random = new SecureRandom();
      // 16 bytes give 32 lowercase hex characters, the same length Entschluesseln requires for its
      // key.
      byte[] bytes = new byte[16];
      random.NextBytes(bytes);
      // Danach wird es in einen HEX-String umgewandelt und geliefert
      return ByteArrayToHexString(bytes).ToLowerInvariant();
    }

    /// <summary>
    /// Ermittelt das VAU-Zertifikat.
    /// </summary>
    private void ErmittelnZertifikat()
    {
      // The certificate is cached per instance. A failed download leaves the property null, so the
      // next call tries again.
      if (VauZertfikat == null)
      {
        try
        {
          // Vom Fachdienst das VAU-Zertifikat laden
          HttpClient httpClient = new HttpClient(_clientHandler);
          httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(Umgebung.Instanz.UserAgent);
          _logger.Logeintrag($"VAU-Zertifikat: {Umgebung.Instanz.FachdienstUrl}/VAUCertificate");
          _logger.Logeintrag($"UserAgent: {Umgebung.Instanz.UserAgent}");
          // This blocks the calling thread until the download has completed.
          byte[] cert = httpClient.GetByteArrayAsync($"{Umgebung.Instanz.FachdienstUrl}/VAUCertificate").GetAwaiter().GetResult();
          // Only a certificate that the connector verifies as valid is used; an invalid one throws
          // and is not kept.
          _datenManager?.VerifizierenZertifikat(cert);
          VauZertfikat = new X509Certificate2(cert);
          _logger.Logeintrag($"Zertifikat: {VauZertfikat.ToString()}");
        }
        catch (WebException ex)
        {
          // The WebException status is passed on as a numeric code.
          throw new Ausnahmen.RestException("Ausnahme bei der Ermittlung des VAU-Zertifikats", ex, (int)ex.Status);
        }
        catch (Exception ex)
        {
          throw new Ausnahmen.RestException("Ausnahme bei der Ermittlung des VAU-Zertifikats", ex);
        }
      }
    }

    /// <summary>
    /// Konvertiert ein Byte-Array in einen dazugehörigen HEX-String.
    /// </summary>
    /// <param name="bytes">Das zu konvertierende Byte-Array.</param>
    /// <returns>Der konvertierte String.</returns>
    private string ByteArrayToHexString(byte[] bytes)
    {
      // Each byte becomes two upper-case hex characters, high nibble first; for example, 0x3F
      // becomes "3F".
      StringBuilder hexString = new StringBuilder(bytes.Length * 2);

      foreach (byte b in bytes)
      {
        hexString.Append("0123456789ABCDEF"[b >> 4]);
        hexString.Append("0123456789ABCDEF"[b & 0xF]);
      }

      return hexString.ToString();
    }

    /// <summary>
    /// Konvertiert einen HEX-String in ein dazugehöriges Byte-Array.
    /// </summary>
    /// <param name="hex">Der zu konvertierende HEX-String.</param>
    /// <returns>Das konvertierte Byte-Array.</returns>
    private byte[] HexStringToByteArray(string hex)
    {
      byte[] bytes = new byte[hex.Length / 2];
      int[] hexValue = { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x00, 0x00, 0x00, 0x00, 0x00,
          0x00, 0x00, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };

      int x = 0;

      for (int i = 0; i < hex.Length; i += 2, x++)
      {
        // Each character pair yields one byte, with the first character giving the high four bits.
        // Case is ignored.
        bytes[x] = (byte)((hexValue[Char.ToUpper(hex[i + 0]) - '0'] << 4) |
                           hexValue[Char.ToUpper(hex[i + 1]) - '0']);
      }

      return bytes;
    }

    #endregion Methoden
  }
}
