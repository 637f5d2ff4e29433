/*
 * Exercises the e-prescription backend inside one process. A handler subclass acts as the
 * prescription service: it opens the VAU envelope with its own Brainpool key and seals a scripted
 * HTTP answer. Reflection swaps that handler into the private _clientHandler fields of VauDienst
 * and Fachdienst. Other tests build a FHIR bundle from business objects and parse it back, check
 * the IDP key agreement, and query TI status and certificates through the local KonnektorServer.
 * Umgebung.Instanz is shared state, and several tests set it with SetzenTyp before they use the
 * services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Hl7.Fhir.Serialization;
using Jose;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;
using Prilaria.ERezept;
using Prilaria.ERezept.Ausnahmen;
using Prilaria.ERezept.Bo;
using Prilaria.ERezept.Daten;
using Prilaria.ERezept.Krypto;
using Prilaria.ERezept.Logging;
using Prilaria.TiAdapter;
using Prilaria.TiAdapter.Daten;
using Xunit;
using F = Hl7.Fhir.Model;

public class ERezeptTests
{
    /// <summary>
    /// Brainpool P-256r1 domain parameters, used for the VAU key pair, for rebuilding the sender's
    /// ephemeral point from a request and for the IDP key-agreement check.
    /// </summary>
    static readonly ECDomainParameters Bp256 = new ECDomainParameters(ECNamedCurveTable.GetByOid(TeleTrusTObjectIdentifiers.BrainpoolP256R1));

    /// <summary>
    /// Each call draws fresh randomness, so every VauServer instance and every test key pair
    /// differs.
    /// </summary>
    static AsymmetricCipherKeyPair NeuesSchluesselpaar(ECDomainParameters kurve)
    {
        var generator = new ECKeyPairGenerator();
        generator.Init(new ECKeyGenerationParameters(kurve, new SecureRandom()));
        return generator.GenerateKeyPair();
    }

    /// <summary>
    /// One-shot AES-GCM with a 128-bit tag. Encrypting returns the ciphertext followed by the
    /// 16-byte tag. Decrypting expects that layout, and GetOutputSize sizes the buffer to the input
    /// length minus the tag. With a wrong key or altered data, DoFinal throws instead of returning
    /// plaintext.
    /// </summary>
    static byte[] Gcm(bool verschluesseln, byte[] schluessel, byte[] iv, byte[] daten)
    {
        var gcm = new GcmBlockCipher(new AesEngine());
        gcm.Init(verschluesseln, new AeadParameters(new KeyParameter(schluessel), 128, iv));
        var aus = new byte[gcm.GetOutputSize(daten.Length)];
        // ProcessBytes returns how many bytes it has already written, and DoFinal continues at
        // that offset, appending the rest and, when encrypting, the tag.
        gcm.DoFinal(aus, gcm.ProcessBytes(daten, 0, daten.Length, aus, 0));
        return aus;
    }

    // Antwortet anstelle des E-Rezept-Fachdienstes: liefert ein VAU-Zertifikat zum Schlüsselpaar des Tests,
    // entschlüsselt die VAU-Anfrage damit und schickt die vorgegebene innere Antwort mit dem Antwortschlüssel der Anfrage.
    class VauServer : HttpClientHandler
    {
        /// <summary>
        /// Created once per server, and the same pair both certifies and decrypts, so a request
        /// encrypted against another instance's certificate would not open here.
        /// </summary>
        readonly AsymmetricCipherKeyPair _paar = NeuesSchluesselpaar(Bp256);
        /// <summary>
        /// Antwort is the inner HTTP response the test scripts before the call. Pfad and Anfrage
        /// are filled by SendAsync with the last VAU request's path and decrypted plaintext, so the
        /// test can inspect them afterwards.
        /// </summary>
        public string Antwort, Anfrage, Pfad;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage r, CancellationToken t)
        {
            byte[] aus;
            // A certificate request gets a self-signed X.509 for the server key, valid from one
            // day before to one day after now; every other request is treated as a VAU message.
            if (r.RequestUri.AbsolutePath.EndsWith("/VAUCertificate"))
            {
                var gen = new X509V3CertificateGenerator();
                gen.SetSerialNumber(BigInteger.One);
                gen.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=VAU"));
                gen.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=VAU"));
                gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                gen.SetNotAfter(DateTime.UtcNow.AddDays(1));
                gen.SetPublicKey(_paar.Public);
                aus = gen.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", _paar.Private)).GetEncoded();
            }
            else
            {
                Pfad = r.RequestUri.AbsolutePath;
                // Expected layout: byte 0 is version 1, bytes 1-32 and 33-64 are X and Y of the
                // sender's ephemeral point, bytes 65-76 are the IV, and everything from byte 77 on
                // is ciphertext plus tag. A 100-byte body thus leaves 23 bytes of ciphertext,
                // which is 7 bytes of plaintext.
                byte[] m = r.Content.ReadAsByteArrayAsync().Result;
                Assert.Equal(1, m[0]);
                var epk = new ECPublicKeyParameters(Bp256.Curve.CreatePoint(new BigInteger(1, m, 1, 32), new BigInteger(1, m, 33, 32)), Bp256);
                var ecdh = new ECDHBasicAgreement();
                ecdh.Init(_paar.Private);
                var hkdf = new HkdfBytesGenerator(new Sha256Digest());
                // The ECDH secret is left-padded to 32 bytes and fed to HKDF-SHA256 with an empty
                // salt and the info text. The first 16 output bytes become the AES-128 key.
                hkdf.Init(new HkdfParameters(BigIntegers.AsUnsignedByteArray(32, ecdh.CalculateAgreement(epk)), new byte[0], Encoding.UTF8.GetBytes("ecies-vau-transport")));
                var schluessel = new byte[16];
                hkdf.GenerateBytes(schluessel, 0, 16);
                Anfrage = Encoding.UTF8.GetString(Gcm(false, schluessel, m.Skip(65).Take(12).ToArray(), m.Skip(77).ToArray()));
                // The plaintext is space-separated: index 1 is the token (hence the StartsWith
                // check on "1 tok "), index 2 a request id that is echoed back, and index 3 the
                // hex response key, with the inner HTTP request after it.
                string[] teile = Anfrage.Split(' ');
                var iv = new byte[12];
                // The reply is a zero IV followed by AES-GCM, under the client's response key, of
                // "1 <request id> <Antwort>".
                aus = iv.Concat(Gcm(true, Hex.Decode(teile[3]), iv, Encoding.UTF8.GetBytes("1 " + teile[2] + " " + Antwort))).ToArray();
            }
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(aus) });
        }
    }

    /// <summary>
    /// Sets a private instance field declared on the object's runtime type. For an unknown or
    /// inherited private name GetField returns null, and SetValue then throws a
    /// NullReferenceException.
    /// </summary>
    static void Setzen(object objekt, string feld, object wert) =>
        objekt.GetType().GetField(feld, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objekt, wert);

    /// <summary>
    /// Both services get the same VauServer, so the certificate fetch by VauDienst and the
    /// encrypted POST through Fachdienst reach one handler with one key.
    /// </summary>
    static Fachdienst FachdienstMit(VauServer server)
    {
        Umgebung.Instanz.SetzenTyp(1);
        var vau = new VauDienst(new ErezeptLogger());
        Setzen(vau, "_clientHandler", server);
        var fachdienst = new Fachdienst(vau, new ErezeptLogger());
        Setzen(fachdienst, "_clientHandler", server);
        return fachdienst;
    }

    /// <summary>
    /// SecureString has no constructor taking a string, so the characters are appended one at a
    /// time.
    /// </summary>
    static SecureString Token(string wert)
    {
        var token = new SecureString();
        foreach (char c in wert) token.AppendChar(c);
        return token;
    }

    const string RezeptId = "160.000.100.000.001.05";

    [Fact]
    public void RezeptEinstellenUndBundleAusBoDaten()
    {
        var server = new VauServer
        {
            Antwort = "HTTP/1.1 201 Created\r\nContent-Type: application/fhir+xml\r\n\r\n<Task xmlns=\"http://hl7.org/fhir\"><id value=\"" + RezeptId + "\"/>" +
                "<identifier><system value=\"https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_PrescriptionId\"/><value value=\"" + RezeptId + "\"/></identifier>" +
                "<identifier><system value=\"https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_AccessCode\"/><value value=\"ac77\"/></identifier>" +
                "<status value=\"draft\"/><intent value=\"order\"/></Task>"
        };
        // Creating a task must go to /VAU/0 with the token first in the plaintext, and the inner
        // request must contain the $create call and the workflow code.
        string taskXml = FachdienstMit(server).EinstellenRezept(Token("tok"), WorkflowTyp.Muster16Apotheke);
        Assert.Equal("/VAU/0", server.Pfad);
        Assert.StartsWith("1 tok ", server.Anfrage);
        Assert.Contains("POST /Task/$create HTTP/1.1", server.Anfrage);
        Assert.Contains("<code value = \"160\"/>", server.Anfrage);

        var task = new TaskDaten();
        // Reading the returned Task XML yields the prescription id and the access code from the
        // two identifiers in the scripted answer.
        Assert.Equal(RezeptId, task.SetzenTaskDaten(taskXml, "M1"));
        Assert.Equal("ac77", task.AccessCode);

        var arzt = new Arzt { Lanr = "123456601", Berufsbezeichnung = "Arzt" };
        arzt.Namen.Nachname = "Berg";
        arzt.Namen.Vorname = "Anna";
        var patient = new Patient { GkvNummer = "X110411675", Geburtstag = "12.08.1964" };
        patient.Namen.Nachname = "Mustermann";
        patient.Namen.Vorname = "Erika";
        var praxis = new Organisation { Bsnr = "721111100", Name = "Praxis Berg", Telefon = "0301234" };
        var verordnung = new Verordnung { PackungsAnzahl = 1, Dosierung = "1-0-1" };
        var medikation = new MedikationPzn { Pzn = "06313728", Name = "Ibuprofen 400", Packungsgroesse = "20", Einheit = "St" };
        var daten = new RezeptDaten { Aussteller = arzt, Praxis = praxis, Versicherter = patient, PatientenInfo = new AllgemeineAngaben(), VerordnungDaten = verordnung };

        var bundle = new RezeptBundle();
        bundle.SetzenRezeptDaten(daten, medikation, RezeptId);
        // The bundle is serialised and read back with the FHIR XML parser, so the assertions check
        // what a receiver would see rather than the builder's own objects.
        var fhir = new FhirXmlParser().Parse<F.Bundle>(bundle.ErstellenFhirXml());

        Assert.Equal(RezeptId, fhir.Identifier.Value);
        var request = fhir.Entry.Select(e => e.Resource).OfType<F.MedicationRequest>().Single();
        Assert.Equal(F.MedicationRequest.MedicationrequestStatus.Active, request.Status);
        var med = fhir.Entry.Select(e => e.Resource).OfType<F.Medication>().Single();
        Assert.Equal("06313728", med.Code.Coding[0].Code);
        Assert.Equal("Mustermann", fhir.Entry.Select(e => e.Resource).OfType<F.Patient>().Single().Name[0].Family);
        // The MedicationRequest must reference the Medication entry by the ObjektId the medication
        // object holds after SetzenRezeptDaten.
        Assert.EndsWith("Medication/" + medikation.ObjektId, ((F.ResourceReference)request.Medication).Reference);
    }

    [Fact]
    public void EinfacheVerordnungBestehtDiePruefungDerMehrfachverordnung()
    {
        var verordnung = new Verordnung { PackungsAnzahl = 1, Dosierung = "1-0-1", AusstellungsDatum = new DateTime(2024, 5, 2) };
        // An empty string is the result when a simple prescription raises no multiple-prescription
        // complaint.
        Assert.Equal("", verordnung.PruefenMehrfachverordnung(WorkflowTyp.Muster16Apotheke, StatsusKennzeichenTyp.NichtGesetzt));
    }

    [Fact]
    public void TelematikIdDesArztesTraegtDenTypPrn()
    {
        var arzt = new Arzt { Lanr = "123456601", TelematikId = "1-883110000092568", Berufsbezeichnung = "Arzt" };
        arzt.Namen.Nachname = "Berg";
        var practitioner = (F.Practitioner)arzt.WandelnInFhir();
        // Single throws unless exactly one identifier carries the telematik-id system.
        var telematikId = practitioner.Identifier.Single(i => i.System == "https://gematik.de/fhir/sid/telematik-id");
        Assert.Equal("http://terminology.hl7.org/CodeSystem/v2-0203", telematikId.Type.Coding[0].System);
        Assert.Equal("PRN", telematikId.Type.Coding[0].Code);
    }

    [Fact]
    public void RezeptLoeschenUeberVau()
    {
        var server = new VauServer { Antwort = "HTTP/1.1 204 No Content\r\n\r\n" };
        var fachdienst = FachdienstMit(server);
        // Deleting is sent as a POST to the task's $abort operation, with the access code in the
        // inner request's X-AccessCode header.
        fachdienst.LoeschenRezept("ac77", Token("tok"), RezeptId);
        Assert.Contains("POST /Task/" + RezeptId + "/$abort HTTP/1.1", server.Anfrage);
        Assert.Contains("X-AccessCode: ac77", server.Anfrage);

        // Ein eingelöstes Rezept: 403 mit OperationOutcome
        server.Antwort = "HTTP/1.1 403 Forbidden\r\n\r\n<OperationOutcome xmlns=\"http://hl7.org/fhir\"><issue><severity value=\"error\"/><code value=\"forbidden\"/>" +
            "<details><text value=\"Task has status completed\"/></details></issue></OperationOutcome>";
        // The same server is reused with a 403 and an OperationOutcome. The exception must keep
        // the status code, add the explanation for a redeemed prescription and list the issue text
        // after "[Fehler]".
        var ex = Assert.Throws<RestException>(() => fachdienst.LoeschenRezept("ac77", Token("tok"), RezeptId));
        Assert.Equal(403, ex.HttpResponseCode);
        Assert.Contains("bereits in der Apotheke eingelöst", ex.Message);
        Assert.Contains("[Fehler] Task has status completed", ex.Message);
    }

    [Fact]
    public void VauAntwortMitFalschemSchluessel()
    {
        var vau = new VauDienst(new ErezeptLogger());
        string schluessel = vau.GibZufallHexString();
        var iv = new byte[12];
        // Builds a reply in the layout VauServer sends, a zero IV plus GCM output, under a key
        // taken from GibZufallHexString.
        byte[] antwort = iv.Concat(Gcm(true, Hex.Decode(schluessel), iv, Encoding.UTF8.GetBytes("1 x HTTP/1.1 200 OK"))).ToArray();
        Assert.Equal("1 x HTTP/1.1 200 OK", Encoding.UTF8.GetString(vau.Entschluesseln(antwort, schluessel)));
        // A second random key fails the GCM tag check, and Entschluesseln must report that as a
        // RestException.
        Assert.Throws<RestException>(() => vau.Entschluesseln(antwort, vau.GibZufallHexString()));
    }

    [Fact]
    public void IdpSchluesselvereinbarungBrainpool()
    {
        // Der Inhaltsschlüssel zum IDP-Schlüssel ist aus dem "epk" des Headers mit dessen privatem Schlüssel ableitbar
        // (AES-GCM selbst rechnet jose-jwt unter net48 über Windows-CNG, das es unter Mono nicht gibt)
        var idp = NeuesSchluesselpaar(Bp256);
        var km = new BrainPoolP256r1EcdhKeyManagement();
        var kopf = new Dictionary<string, object> { { "enc", "A256GCM" } };
        // WrapNewKey returns the content key in slot 0 (32 bytes for 256 bits) and its wrapped
        // form in slot 1. It also writes the ephemeral public key into the header under epk.
        byte[][] cek = km.WrapNewKey(256, idp.Public, kopf);
        Assert.Equal("BP-256", ((IDictionary<string, object>)kopf["epk"])["crv"]);
        Assert.Equal(32, cek[0].Length);
        Assert.Equal(cek[0], km.Unwrap(cek[1], idp.Private, 256, kopf));

        // Concat-KDF nach dem Beispiel aus RFC 7518 Anhang C (P-256, A128GCM, apu "Alice", apv "Bob")
        var p256 = new ECDomainParameters(ECNamedCurveTable.GetByName("P-256"));
        var bob = new ECPrivateKeyParameters(new BigInteger(1, Base64Url.Decode("VEhSOkDZHZ6r8V1Ijswpf424q3uQ9ROGTGDo3ZzAbbn")), p256);
        var header = new Dictionary<string, object>
        {
            { "enc", "A128GCM" }, { "apu", "QWxpY2U" }, { "apv", "Qm9i" },
            { "epk", new Dictionary<string, object> { { "x", "gI0GAILBdu7T53akrFmMyGcsF3n5dO7MmwNBHKW5SV0" }, { "y", "SLW_xSffzlPWrHEVI30DHM_4egVwt3NQqeUD7nMFpps" } } }
        };
        // An empty encrypted key means direct key agreement. Unwrap derives the 128-bit key from
        // the header's epk, the bob private key and the apu/apv values, and the result must equal
        // the fixed expected value.
        Assert.Equal("VqqN6vgjbSBcIijNcacQGg", Base64Url.Encode(km.Unwrap(new byte[0], bob, 128, header)));
    }

    // 022's TI-Lage query is tested in TiAdapterTests; this answers it with what 003 picks from: the RU ids of the
    // Fachdienst and the IDP.
    class TiLage : HttpClientHandler
    {
        /// <summary>
        /// Every request, whatever its URI, gets the same JSON array, in which one component has
        /// availability 1 and the other 0.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage r, CancellationToken t) =>
            Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(
                "[{\"time\":\"2024-05-02\",\"ci\":\"CI-0000471\",\"product\":\"\",\"availability\":1},{\"time\":\"2024-05-02\",\"ci\":\"CI-0000472\",\"product\":\"\",\"availability\":0}]") });
    }

    [Fact]
    public void StatusVonFachdienstUndIdp()
    {
        // The status query runs with environment type 2, and the last line returns it to 1, the
        // value the other tests set.
        Umgebung.Instanz.SetzenTyp(2);
        var rest = new RestDaten();
        Setzen(rest, "_clientHandler", new TiLage());
        var adapter = new TiAdapterClient(System.IO.Path.GetTempPath(), "P1");
        Setzen(adapter, "_restDaten", rest);
        // GetUninitializedObject skips the constructor, so only _adapterClient is set and the
        // status query must not need any other field.
        var ti = (TiDatenVerwaltung)FormatterServices.GetUninitializedObject(typeof(TiDatenVerwaltung));
        Setzen(ti, "_adapterClient", adapter);

        // From that array, the service must count as reachable and the IDP as not.
        StatusFachdienst status = ti.AbfragenIdpUndFachdienst();
        Assert.True(status.Fachdienst);
        Assert.False(status.Idp);
        Umgebung.Instanz.SetzenTyp(1);
    }

    // TiDatenVerwaltung über den Konnektor-Stand-in mit seinem CertificateService (wie TiAdapterTests ihn aufruft).
    static TiDatenVerwaltung TiDatenMit(KonnektorServer.KonnektorServer konnektor)
    {
        // The KonnektorServer is started on a port found free just before, and the single
        // registered CertificateService 6.0.1 points at it.
        int port = Backend.Tests.KonnektorAttrappe.FreierPort();
        konnektor.Starten(port);
        var dienste = new TiDienstVerwaltung(new Konnektor(), "WP1", "M1");
        dienste.SetzenDienste(new List<TiDienst> {
            new TiDienst { Name = "CertificateService", DienstVersion = new Version(6, 0, 1), Url = "http://127.0.0.1:" + port + "/CertificateService" } });
        var adapter = new TiAdapterClient(System.IO.Path.GetTempPath(), "P1");
        // TiDaten gets null as its second argument; the certificate calls need only the service
        // list and a new KonnektorClient.
        Setzen(adapter, "_tiDaten", new TiDaten(dienste, null, new Prilaria.TI.Konnektor.KonnektorClient()));
        var ti = (TiDatenVerwaltung)FormatterServices.GetUninitializedObject(typeof(TiDatenVerwaltung));
        Setzen(ti, "_adapterClient", adapter);
        return ti;
    }

    [Fact]
    public void QesZertifikatDesHba()
    {
        using (var konnektor = new KonnektorServer.KonnektorServer())
        {
            var ti = TiDatenMit(konnektor);
            // With true for hba-2 the subject must contain C.QES; with false for smcb-1 it must
            // contain C.AUT.
            Assert.Contains("C.QES", ti.GibZertifikat("hba-2", true, "").Subject);
            Assert.Contains("C.AUT", ti.GibZertifikat("smcb-1", false, "").Subject);
        }
    }

    [Fact]
    public void VauZertifikatOhneGueltigePruefungWirdNichtBenutzt()
    {
        // Das selbst ausgestellte Zertifikat des VauServer stammt nicht von der CA des Konnektor-Stand-ins
        using (var konnektor = new KonnektorServer.KonnektorServer())
        {
            Umgebung.Instanz.SetzenTyp(1);
            // DatenManager is created without its constructor and given only _tiDaten, so
            // VauDienst validates certificates through the local CertificateService.
            var daten = (DatenManager)FormatterServices.GetUninitializedObject(typeof(DatenManager));
            Setzen(daten, "_tiDaten", TiDatenMit(konnektor));
            var vau = new VauDienst(new ErezeptLogger(), daten);
            Setzen(vau, "_clientHandler", new VauServer());
            // The self-signed VAU certificate fails that validation. The reason sits two
            // exceptions deep, and the certificate must not be kept in VauZertfikat.
            var ex = Assert.Throws<RestException>(() => vau.Verschluesseln("POST /Task/$create HTTP/1.1"));
            Assert.Contains("Zertifikatsüberprüfung", ex.InnerException.InnerException.Message);
            Assert.Null(vau.VauZertfikat);
        }
    }
}
