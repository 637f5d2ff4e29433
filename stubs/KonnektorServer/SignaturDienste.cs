// Part of the Konnektor stand-in (see KonnektorServer.cs): the card keys and certificates and the services that use
// them. At start it makes a CA and, for each card, an ECC key (brainpoolP256r1) and certificate per certificate
// reference (HBA: C.AUT, C.ENC, C.QES; SMC-B: C.AUT, C.ENC, C.SIG; eGK: C.AUT, C.ENC); an RSA key, which takes a
// while to make, is made the first time a request asks for RSA. SignatureService v7.4 and v7.5 (SignDocument as CMS
// or, with RSA, as enveloped XML signature; VerifyDocument; GetJobNumber; comfort signature), AuthSignatureService
// ExternalAuthenticate, CertificateService v6.0 (ReadCardCertificate, VerifyCertificate, CheckCertificateExpiration).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using BcZertifikat = Org.BouncyCastle.X509.X509Certificate;

namespace KonnektorServer
{
    sealed class Schluessel
    {
        public Karte Karte;
        public string CertRef, Crypt;
        public AsymmetricCipherKeyPair Paar;
        public BcZertifikat Zertifikat;
    }

    public sealed partial class KonnektorServer
    {
        private const string Cms = "urn:ietf:rfc:5652", XmlDSig = "urn:ietf:rfc:3275", Rsa = "urn:ietf:rfc:3447", Ecdsa = "urn:bsi:tr:03111:ecdsa";
        private readonly SecureRandom _zufall = new SecureRandom();
        private readonly List<Schluessel> _schluessel = new List<Schluessel>();
        private AsymmetricCipherKeyPair _ca;
        private X509Name _caName;
        private int _jobs;

        private static string[] CertRefs(Karte k) =>
            k.Typ == "HBA" ? new[] { "C.AUT", "C.ENC", "C.QES" } : k.Typ == "SMC-B" ? new[] { "C.AUT", "C.ENC", "C.SIG" }
            : k.Typ == "EGK" ? new[] { "C.AUT", "C.ENC" } : new string[0];

        private void ErstellenSchluessel()
        {
            _ca = Paar("ECC");
            _caName = new X509Name("CN=Konnektor-Stand-in CA,O=Stand-in,C=DE");
            foreach (var karte in _karten)
                foreach (var certRef in CertRefs(karte)) GibSchluessel(karte, certRef, "ECC");
        }

        private AsymmetricCipherKeyPair Paar(string crypt)
        {
            IAsymmetricCipherKeyPairGenerator gen;
            if (crypt == "RSA")
            {
                gen = new RsaKeyPairGenerator();
                gen.Init(new KeyGenerationParameters(_zufall, 2048));
            }
            else
            {
                gen = new ECKeyPairGenerator();
                gen.Init(new ECKeyGenerationParameters(TeleTrusTObjectIdentifiers.BrainpoolP256R1, _zufall));
            }
            return gen.GenerateKeyPair();
        }

        /// <summary>The card's key and certificate for the reference; made now if it is the first RSA request.</summary>
        private Schluessel GibSchluessel(Karte karte, string certRef, string crypt)
        {
            var s = _schluessel.FirstOrDefault(x => x.Karte == karte && x.CertRef == certRef && x.Crypt == crypt);
            if (s != null) return s;
            if (!CertRefs(karte).Contains(certRef)) throw new KonnektorFehler(4257, "Es wurde kein Zertifikat " + certRef + " in der Karte gefunden: " + karte.Handle);
            var paar = Paar(crypt);
            var gen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ValueOf(1000 + _schluessel.Count));
            gen.SetIssuerDN(_caName);
            gen.SetSubjectDN(new X509Name(new List<Org.BouncyCastle.Asn1.DerObjectIdentifier> { X509Name.CN, X509Name.SerialNumber, X509Name.C },
                new List<string> { karte.Inhaber, karte.Id + "-" + certRef, "DE" }));
            gen.SetNotBefore(DateTime.UtcNow.Date.AddYears(-1));
            gen.SetNotAfter(karte.GueltigBis);
            gen.SetPublicKey(paar.Public);
            s = new Schluessel { Karte = karte, CertRef = certRef, Crypt = crypt, Paar = paar, Zertifikat = gen.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", _ca.Private, _zufall)) };
            _schluessel.Add(s);
            return s;
        }

        /// <summary>Issued by the stand-in's CA and valid at the time.</summary>
        private bool Ausgestellt(BcZertifikat z, DateTime zeit)
        {
            try
            {
                z.Verify(_ca.Public);
                return z.IsValid(zeit);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private XElement SignDocument(XElement op)
        {
            var ns = op.Name.Namespace;
            var karte = GibKarte(op.Element(Ns.Conn + "CardHandle")?.Value, "HBA", "SMC-B");
            var crypt = op.Element(ns + "Crypt")?.Value == "RSA" ? "RSA" : "ECC";
            bool qes = karte.Typ == "HBA";
            // A QES takes the PIN.QES for each job, unless comfort signature is on for this user; the SMC-B its PIN.SMC.
            var k = karte.Komfort;
            bool komfort = qes && k != null && k.UserId == Text(op, Ns.Conn + "UserId") && k.Rest > 0 && DateTime.UtcNow < k.Ende;
            if (komfort) k.Rest--;
            else PinVerlangen(karte, qes ? "PIN.QES" : "PIN.SMC");
            var antworten = op.Elements(ns + "SignRequest").Select(r => Signieren(ns, karte, qes ? "C.QES" : "C.SIG", crypt, r)).ToList();
            if (qes && !komfort) karte.Pins["PIN.QES"].Status = "VERIFIABLE";
            return new XElement(op.Name + "Response", antworten);
        }

        private XElement Signieren(XNamespace ns, Karte karte, string certRef, string crypt, XElement anfrage)
        {
            var dokument = anfrage.Element(ns + "Document");
            var xml = dokument.Element(Ns.Conn + "Base64XML");
            var daten = Bytes(xml ?? dokument.Element(Ns.Dss + "Base64Data"));
            var optionen = anfrage.Element(ns + "OptionalInputs") ?? new XElement("leer");
            var typ = Text(optionen, Ns.Dss + "SignatureType") ?? (xml != null ? XmlDSig : Cms);
            var antwort = new XElement(ns + "SignResponse", new XAttribute("RequestID", (string)anfrage.Attribute("RequestID") ?? ""), Status());
            // Only CMS signatures, and enveloped XML signatures when Base64XML is given, are made
            // here. Other types that a Konnektor signs, such as PDF signatures, end in error 4111.
            if (typ == Cms)
            {
                var s = GibSchluessel(karte, certRef, crypt);
                var gen = new CmsSignedDataGenerator();
                gen.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(
                    new Asn1SignatureFactory(crypt == "RSA" ? "SHA256WITHRSAANDMGF1" : "SHA256WITHECDSA", s.Paar.Private, _zufall), s.Zertifikat));
                gen.AddCertificate(s.Zertifikat);
                var cms = gen.Generate(new CmsProcessableByteArray(daten), (bool?)optionen.Element(ns + "IncludeEContent") == true).GetEncoded();
                antwort.Add(new XElement(Ns.Dss + "SignatureObject", new XElement(Ns.Dss + "Base64Signature", new XAttribute("Type", Cms), B64(cms))));
            }
            else if (typ == XmlDSig && xml != null)
            {
                var platz = optionen.Element(Ns.Dss + "SignaturePlacement");
                var signiert = SignierenXml(GibSchluessel(karte, certRef, "RSA"), daten,
                    platz?.Element(Ns.Dss + "XPathFirstChildOf")?.Value, platz?.Element(Ns.Dss + "XPathAfter")?.Value);
                antwort.Add(new XElement(ns + "OptionalOutputs", new XElement(ns + "DocumentWithSignature",
                    dokument.Attributes(), new XElement(Ns.Conn + "Base64XML", B64(signiert)))));
            }
            else throw new KonnektorFehler(4111, "Signaturtyp " + typ + " wird vom Stand-in nicht erzeugt (CMS, und XML mit Base64XML)");
            return antwort;
        }

        /// <summary>An enveloped XML signature (RSA-SHA256) placed as first child of, or after, the node the XPath names, else at the end.</summary>
        private static byte[] SignierenXml(Schluessel s, byte[] daten, string ersterIn, string nach)
        {
            var doc = Laden(daten);
            var sx = new SignedXml(doc) { SigningKey = DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)s.Paar.Private) };
            sx.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            var referenz = new Reference("") { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            referenz.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            referenz.AddTransform(new XmlDsigExcC14NTransform());
            sx.AddReference(referenz);
            sx.KeyInfo = new KeyInfo();
            sx.KeyInfo.AddClause(new KeyInfoX509Data(new X509Certificate2(s.Zertifikat.GetEncoded())));
            sx.ComputeSignature();
            var signatur = doc.ImportNode(sx.GetXml(), true);
            if (ersterIn != null)
            {
                var knoten = doc.SelectSingleNode(ersterIn) ?? throw new KonnektorFehler(4113, "XPath ohne Treffer: " + ersterIn);
                knoten.PrependChild(signatur);
            }
            else if (nach != null)
            {
                var knoten = doc.SelectSingleNode(nach) ?? throw new KonnektorFehler(4113, "XPath ohne Treffer: " + nach);
                knoten.ParentNode.InsertAfter(signatur, knoten);
            }
            else doc.DocumentElement.AppendChild(signatur);
            // In the encoding the document names (UTF-8 when it names none), as it came.
            var deklaration = doc.FirstChild as XmlDeclaration;
            return (string.IsNullOrEmpty(deklaration?.Encoding) ? new UTF8Encoding(false) : Encoding.GetEncoding(deklaration.Encoding)).GetBytes(doc.OuterXml);
        }

        private static XmlDocument Laden(byte[] daten)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(new System.IO.MemoryStream(daten));
            return doc;
        }

        /// <summary>Checks a CMS signature (with its content or the document given apart): VALID, INVALID; its value and the signer's certificate.</summary>
        private (string, byte[], byte[]) PruefeCms(byte[] signatur, byte[] dokument)
        {
            try
            {
                var cms = dokument != null ? new CmsSignedData(new CmsProcessableByteArray(dokument), signatur) : new CmsSignedData(signatur);
                var signer = cms.GetSignerInfos().GetSigners().Single();
                var z = cms.GetCertificates().EnumerateMatches(signer.SignerID).FirstOrDefault();
                bool gueltig = cms.SignedContent != null && z != null && signer.Verify(z) && Ausgestellt(z, DateTime.UtcNow);
                return (gueltig ? "VALID" : "INVALID", signer.GetSignature(), z?.GetEncoded());
            }
            catch (Exception e) when (e is CmsException || e is ArgumentException || e is InvalidOperationException || e is System.IO.IOException)
            {
                return ("INVALID", null, null);
            }
        }

        /// <summary>PruefeXml without the certificate (ReadNFD's report).</summary>
        private (string, byte[]) PruefeXmlSignatur(byte[] daten, string xpath)
        {
            var (ergebnis, wert, _) = PruefeXml(daten, xpath);
            return (ergebnis, wert);
        }

        /// <summary>Checks the XML signature in the document (at the XPath, else the first ds:Signature) with the certificate it carries.</summary>
        private (string, byte[], byte[]) PruefeXml(byte[] daten, string xpath)
        {
            try
            {
                var doc = Laden(daten);
                var element = (XmlElement)(xpath != null ? doc.SelectSingleNode(xpath) : doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Item(0));
                if (element == null) return ("INVALID", null, null);
                var sx = new SignedXml(doc);
                sx.LoadXml(element);
                var z = sx.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
                bool gueltig = z != null && sx.CheckSignature(z, true) && Ausgestellt(DotNetUtilities.FromX509Certificate(z), DateTime.UtcNow);
                return (gueltig ? "VALID" : "INVALID", sx.SignatureValue, z?.RawData);
            }
            catch (Exception e) when (e is XmlException || e is System.Security.Cryptography.CryptographicException || e is InvalidCastException)
            {
                return ("INVALID", null, null);
            }
        }

        private static XElement PruefErgebnis(XName name, XNamespace ns, string ergebnis) =>
            new XElement(name, new XElement(ns + "HighLevelResult", ergebnis),
                new XElement(ns + "TimestampType", "SYSTEM_TIMESTAMP"), new XElement(ns + "Timestamp", DateTime.UtcNow));

        private XElement Pruefbericht(string ergebnis, byte[] wert, byte[] zertifikat = null) =>
            new XElement(Ns.Vr + "VerificationReport", new XElement(Ns.Vr + "IndividualReport",
                new XElement(Ns.Vr + "SignedObjectIdentifier", wert != null ? new XElement(Ns.Ds + "SignatureValue", B64(wert)) : null),
                new XElement(Ns.Dss + "Result",
                    new XElement(Ns.Dss + "ResultMajor", "urn:oasis:names:tc:dss:1.0:resultmajor:Success"),
                    new XElement(Ns.Dss + "ResultMinor", ergebnis == "VALID"
                        ? "urn:oasis:names:tc:dss:1.0:resultminor:valid:signature:OnAllDocuments"
                        : "urn:oasis:names:tc:dss:1.0:resultminor:invalid:IncorrectSignature")),
                zertifikat != null ? new XElement(Ns.Vr + "Details", Detailbericht(ergebnis, zertifikat)) : null));

        /// <summary>The detail with the signer's certificate as the only one of its path, issued by the stand-in's CA.</summary>
        private XElement Detailbericht(string ergebnis, byte[] zertifikat)
        {
            var z = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(zertifikat);
            bool ausgestellt = Ausgestellt(z, DateTime.UtcNow);
            XElement Ok(string name, bool ok) => new XElement(Ns.Vr + name, new XElement(Ns.Vr + "ResultMajor", "urn:oasis:names:tc:dss:1.0:detail:" + (ok ? "valid" : "invalid")));
            var kennung = new XElement(Ns.Vr + "CertificateIdentifier",
                new XElement(Ns.Ds + "X509IssuerName", z.IssuerDN.ToString()), new XElement(Ns.Ds + "X509SerialNumber", z.SerialNumber.ToString()));
            // FormatOK, ExtensionsOK and CertStatusOK are always reported as valid because this
            // stub checks neither revocation nor extensions, unlike a Konnektor, which asks for
            // the certificate status online.
            return new XElement(Ns.Vr + "DetailedSignatureReport", Ok("FormatOK", true), new XElement(Ns.Vr + "SignatureOK", Ok("SigMathOK", ergebnis == "VALID")),
                new XElement(Ns.Vr + "CertificatePathValidity", Ok("PathValiditySummary", ausgestellt), kennung,
                    new XElement(Ns.Vr + "PathValidityDetail",
                        new XElement(Ns.Vr + "CertificateValidity", kennung, new XElement(Ns.Vr + "Subject", z.SubjectDN.ToString()),
                            Ok("ChainingOK", ausgestellt), Ok("ValidityPeriodOK", z.IsValid(DateTime.UtcNow)), Ok("ExtensionsOK", true),
                            new XElement(Ns.Vr + "CertificateValue", B64(zertifikat)), new XElement(Ns.Vr + "SignatureOK", Ok("SigMathOK", ausgestellt)),
                            new XElement(Ns.Vr + "CertificateStatus", Ok("CertStatusOK", true))),
                        Ok("TrustAnchor", ausgestellt))));
        }

        private XElement VerifyDocument(XElement op)
        {
            var ns = op.Name.Namespace;
            var dokument = op.Element(ns + "Document");
            var daten = dokument == null ? null : Bytes(dokument.Element(Ns.Conn + "Base64XML") ?? dokument.Element(Ns.Dss + "Base64Data"));
            var objekt = op.Element(Ns.Dss + "SignatureObject");
            var signatur = objekt?.Element(Ns.Dss + "Base64Signature");
            if (signatur == null && daten == null) throw new KonnektorFehler(4112, "Weder Signatur noch signiertes Dokument angegeben");
            var (ergebnis, wert, zertifikat) = signatur != null ? PruefeCms(Bytes(signatur), daten)
                : PruefeXml(daten, (string)objekt?.Element(Ns.Dss + "SignaturePtr")?.Attribute("XPath"));
            var bericht = op.Descendants(Ns.Vr + "ReturnVerificationReport").FirstOrDefault();
            // The certificates only with IncludeCertificateValues and all details (the default level).
            bool details = (bool?)bericht?.Element(Ns.Vr + "IncludeCertificateValues") == true
                && ((string)bericht.Element(Ns.Vr + "ReportDetailLevel") ?? ":allDetails").EndsWith(":allDetails");
            return Antwort(op, true, PruefErgebnis(ns + "VerificationResult", ns, ergebnis),
                bericht != null ? new XElement(ns + "OptionalOutputs", Pruefbericht(ergebnis, wert, details ? zertifikat : null)) : null);
        }

        private XElement GetJobNumber(XElement op) =>
            Antwort(op, false, new XElement(op.Name.Namespace + "JobNumber", "STI-" + (++_jobs % 1000).ToString("000")));

        private XElement ActivateComfortSignature(XElement op)
        {
            var karte = GibKarte(Text(op, Ns.Conn + "CardHandle"), "HBA");
            var userId = Text(op, Ns.Conn + "UserId");
            if (string.IsNullOrEmpty(userId)) throw new KonnektorFehler(4016, "Komfortsignatur braucht eine UserId im Kontext");
            var ergebnis = PinAbfragen(karte, "PIN.QES", true);
            if (ergebnis != "OK") throw new KonnektorFehler(4085, "PIN.QES: " + ergebnis + ", noch " + karte.Pins["PIN.QES"].Zaehler + " Versuche");
            karte.Komfort = new Komfort { UserId = userId, Rest = 250, Ende = DateTime.UtcNow.AddHours(24) };
            return Antwort(op, true, new XElement(op.Name.Namespace + "SignatureMode", "COMFORT"));
        }

        private XElement DeactivateComfortSignature(XElement op)
        {
            foreach (var handle in op.Elements(Ns.Conn + "CardHandle"))
            {
                var karte = GibKarte(handle.Value, "HBA");
                karte.Komfort = null;
                karte.Pins["PIN.QES"].Status = "VERIFIABLE";
            }
            return Antwort(op, true);
        }

        private XElement GetSignatureMode(XElement op)
        {
            var ns = op.Name.Namespace;
            var karte = GibKarte(Text(op, Ns.Conn + "CardHandle"), "HBA");
            var k = karte.Komfort;
            bool an = k != null && k.UserId == Text(op, Ns.Conn + "UserId") && k.Rest > 0 && DateTime.UtcNow < k.Ende;
            // ENABLED, the maximum of 250 and the 24-hour timer are fixed in this stub, whereas a
            // Konnektor reports the values it is configured with.
            return Antwort(op, true, new XElement(ns + "ComfortSignatureStatus", "ENABLED"), new XElement(ns + "ComfortSignatureMax", 250),
                new XElement(ns + "ComfortSignatureTimer", XmlConvert.ToString(TimeSpan.FromHours(24))),
                new XElement(ns + "SessionInfo", new XElement(ns + "SignatureMode", an ? "COMFORT" : "PIN"),
                    new XElement(ns + "CountRemaining", an ? k.Rest : 0),
                    new XElement(ns + "TimeRemaining", XmlConvert.ToString(an ? k.Ende - DateTime.UtcNow : TimeSpan.Zero))));
        }

        /// <summary>Signs the given value (a hash) with the card's C.AUT key: RSASSA-PSS or PKCS#1 v1.5, or ECDSA (r||s).</summary>
        private XElement ExternalAuthenticate(XElement op)
        {
            var karte = GibKarte(Text(op, Ns.Conn + "CardHandle"), "SMC-B", "HBA");
            PinVerlangen(karte, karte.Typ == "HBA" ? "PIN.CH" : "PIN.SMC");
            var typ = Text(op, Ns.Dss + "SignatureType") ?? Rsa;
            var daten = Bytes(op.Descendants(Ns.Dss + "Base64Data").First());
            if (typ != Rsa && typ != Ecdsa) throw new KonnektorFehler(4111, "Signaturtyp " + typ + " gibt es für ExternalAuthenticate nicht");
            var schluessel = new ParametersWithRandom(GibSchluessel(karte, "C.AUT", typ == Ecdsa ? "ECC" : "RSA").Paar.Private, _zufall);
            byte[] signatur;
            if (typ == Rsa && Text(op, op.Name.Namespace + "SignatureSchemes") == "RSASSA-PKCS1-v1_5")
            {
                // PKCS#1 v1.5 over the given DigestInfo as it is: block type 1 with the private key
                var rsa = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new RsaBlindedEngine());
                rsa.Init(true, schluessel);
                signatur = rsa.ProcessBlock(daten, 0, daten.Length);
            }
            else
            {
                ISigner signer = typ == Ecdsa ? new DsaDigestSigner(new ECDsaSigner(), new NullDigest(), PlainDsaEncoding.Instance)
                    : (ISigner)PssSigner.CreateRawSigner(new RsaBlindedEngine(), new Sha256Digest());
                signer.Init(true, schluessel);
                signer.BlockUpdate(daten, 0, daten.Length);
                signatur = signer.GenerateSignature();
            }
            return Antwort(op, true, new XElement(Ns.Dss + "SignatureObject",
                new XElement(Ns.Dss + "Base64Signature", new XAttribute("Type", typ), B64(signatur))));
        }

        private XElement ReadCardCertificate(XElement op)
        {
            var karte = GibKarte(Text(op, Ns.Conn + "CardHandle"));
            var crypt = Text(op, Ns.Cert + "Crypt") ?? "RSA";
            return Antwort(op, true, new XElement(Ns.CertCmn + "X509DataInfoList", op.Descendants(Ns.Cert + "CertRef").Select(r =>
            {
                var s = CertRefs(karte).Contains(r.Value) ? GibSchluessel(karte, r.Value, crypt) : null;
                return new XElement(Ns.CertCmn + "X509DataInfo", new XElement(Ns.CertCmn + "CertRef", r.Value), s == null ? null :
                    new XElement(Ns.CertCmn + "X509Data",
                        new XElement(Ns.CertCmn + "X509IssuerSerial",
                            new XElement(Ns.CertCmn + "X509IssuerName", s.Zertifikat.IssuerDN.ToString()),
                            new XElement(Ns.CertCmn + "X509SerialNumber", s.Zertifikat.SerialNumber.ToString())),
                        new XElement(Ns.CertCmn + "X509SubjectName", s.Zertifikat.SubjectDN.ToString()),
                        new XElement(Ns.CertCmn + "X509Certificate", B64(s.Zertifikat.GetEncoded()))));
            })));
        }

        private XElement VerifyCertificate(XElement op)
        {
            var zeit = (DateTime?)op.Element(Ns.Cert + "VerificationTime") ?? DateTime.UtcNow;
            BcZertifikat z = null;
            try { z = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Bytes(op.Element(Ns.CertCmn + "X509Certificate"))); }
            catch (Exception) { }
            bool gueltig = z != null && Ausgestellt(z, zeit.ToUniversalTime());
            var karte = gueltig ? _schluessel.FirstOrDefault(s => s.Zertifikat.Equals(z))?.Karte : null;
            return Antwort(op, true,
                new XElement(Ns.Cert + "VerificationStatus", new XElement(Ns.Cert + "VerificationResult", gueltig ? "VALID" : "INVALID"),
                    gueltig ? null : Fehler(4110, z == null ? "Kein X.509-Zertifikat" : "Zertifikat nicht von der CA des Stand-ins oder zur Prüfzeit ungültig")),
                new XElement(Ns.Cert + "RoleList", karte?.Rolle != null ? new XElement(Ns.Cert + "Role", karte.Rolle) : null));
        }

        private XElement CheckCertificateExpiration(XElement op)
        {
            var handle = Text(op, Ns.Conn + "CardHandle");
            var crypt = Text(op, Ns.Cert + "Crypt") ?? "ECC";
            var karten = handle != null ? new[] { GibKarte(handle) } : _karten.Where(k => k.Gesteckt && CertRefs(k).Length > 0).ToArray();
            if (handle != null && CertRefs(karten[0]).Length == 0) throw new KonnektorFehler(4257, "Es wurde kein Zertifikat in der Karte gefunden: " + handle);
            return Antwort(op, true, karten.SelectMany(k => CertRefs(k).Select(r => GibSchluessel(k, r, crypt))).Select(s =>
                new XElement(Ns.Cert + "CertificateExpiration",
                    new XElement(Ns.Cert + "CtID", s.Karte.CtId),
                    new XElement(Ns.Conn + "CardHandle", s.Karte.Handle),
                    new XElement(Ns.Cert + "ICCSN", s.Karte.Iccsn),
                    new XElement(Ns.Cert + "subject_commonName", s.Karte.Inhaber),
                    new XElement(Ns.Cert + "serialNumber", s.Zertifikat.SerialNumber.ToString()),
                    new XElement(Ns.Cert + "validity", s.Zertifikat.NotAfter.ToString("yyyy-MM-dd")))));
        }
    }
}
