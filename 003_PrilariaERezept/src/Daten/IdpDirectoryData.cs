/*
 * Loads the IDP discovery document endpoints, reusing values cached by the data manager while they
 * are under 24 hours old, and otherwise fetches them fresh. A fresh fetch retrieves the
 * openid-configuration as a signed JWT and takes the signing certificate from its header. It
 * requires two OIDs in that certificate's extensions, verifies the JWT signature with the
 * certificate's EC public key, and copies four endpoint claims into UrlDaten. The certificate is
 * then checked by the data manager before the endpoints are persisted. Failures surface as
 * RestException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Jose;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;
using Prilaria.ERezept.Ausnahmen;
using Prilaria.ERezept.Krypto;

namespace Prilaria.ERezept.Daten
{
	class IdpDirectoryData
	{
        /// <summary>
        /// Provides the install path, logger, cached endpoint storage and certificate verification
        /// used here.
        /// </summary>
        private DatenManager _datenManager;

        public IdpDirectoryData(DatenManager datenManager)
        {
            // Both the cached read and a fresh fetch fill this same instance, so callers always
            // see one object.
            UrlDaten = new IdpUrl();
            _datenManager = datenManager;
        }

        public IdpUrl UrlDaten { get; private set; }

        public void Initialisieren()
        {
            try
            {
                // If no cache file exists, the data is fetched unconditionally.
                if (System.IO.File.Exists(System.IO.Path.Combine(_datenManager.ElWinPfad, "eForm", "eRezept", "erp_idp.dbf")))
                {
                    _datenManager.LesenIdpDaten(UrlDaten);
                    // A null time means nothing was fetched yet. Example: AbfrageZeit 08:00
                    // yesterday plus 24 hours is 08:00 today, so at 09:00 today the data is
                    // refetched.
                    if (UrlDaten.AbfrageZeit == null || UrlDaten.AbfrageZeit.Value.AddHours(24) < DateTime.Now)
                        LesenUndPruefenDaten();
                }
                else
                    LesenUndPruefenDaten();
            }
            catch (RestException)
            {
                // Lets a RestException propagate unchanged instead of falling into the handler
                // below.
                throw;
            }
            catch (TiDatenException ex)
            {
                // Keeps the TiDatenException as the inner exception.
                throw new RestException("Das Zertifikat der DirectoryData des IDP ist ungültig.", ex);
            }
        }

        private void LesenUndPruefenDaten()
        {
            // UrlDaten already holds the new endpoints here, so a rejected certificate leaves them
            // in memory but not persisted.
            var idpZertifikat = LesenIdpDaten();

            // Endpoints are stored only if the certificate also passes the data manager's
            // verification, which throws for an invalid certificate rather than returning false.
            if(_datenManager.VerifizierenZertifikat(idpZertifikat.RawData))
                _datenManager.SchreibenIdpDaten(UrlDaten);
        }

        private X509Certificate2 LesenIdpDaten()
        {
            X509Certificate2 idpZertifikat = null;

            try
            {
                var handler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
                    {
                        // Accepts the server only when the platform's own chain and name
                        // validation report no errors; TLS 1.2 is the only allowed protocol.
                        return policyErrors == SslPolicyErrors.None;
                    },
                    SslProtocols = SslProtocols.Tls12
                };

                var httpClient = new HttpClient(handler);

                httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(Umgebung.Instanz.UserAgent);

                _datenManager.Logger.Logeintrag("LesenIdpDaten Request: " + Umgebung.Instanz.IdpUrl + "/.well-known/openid-configuration");

                // Blocks on the async call; the response body is a compact JWT, not plain JSON.
                var jwt = httpClient.GetStringAsync(Umgebung.Instanz.IdpUrl + "/.well-known/openid-configuration").GetAwaiter().GetResult();

                // Reads the header without checking the signature; the signature is checked only
                // later by JWT.Decode.
                var header = JWT.Headers(jwt);
                string prot = "|";

                // Produces a log line such as "|alg:BP256R1|x5c:...|".
                foreach (KeyValuePair<string, object> item in header)
                    prot += item.Key + ":" + item.Value.ToString() + "|";

                _datenManager.Logger.Logeintrag("LesenIdpDaten Response: " + prot);

                if (header.ContainsKey("x5c"))
                {
                    var alg = "";
                    object[] x5c = null;

                    if (header.ContainsKey("alg"))
                        alg = (string)header["alg"];

                    if (header.ContainsKey("alg"))
                        x5c = (object[])header["x5c"];

                    if (alg == "" || x5c == null)
                        throw new RestException("Das angeforderte JWT beim IDP-Server enthält nicht die notwendigen Parameter.");

                    // The first x5c entry is treated as the signing certificate.
                    idpZertifikat = new X509Certificate2(Encoding.UTF8.GetBytes((string)x5c[0]));
                    // A BouncyCastle copy is needed to read raw extension values and the EC key
                    // parameters.
                    var idpBouncyCastle = new X509CertificateParser().ReadCertificate(idpZertifikat.GetRawCertData());

                    var extension = idpBouncyCastle.GetExtensionValue(new DerObjectIdentifier("1.3.36.8.3.3"));
                    // The extension's octets are parsed as an ASN.1 sequence and searched at any
                    // nesting depth.
                    Asn1Sequence asn1 = Asn1Sequence.GetInstance(extension.GetOctets());

                    var istVorhanden = false;

                    SuchenOid(asn1, "1.2.276.0.76.4.260", ref istVorhanden);

                    if (!istVorhanden)
                        throw new RestException("Die angeforderte Admission oid_idpd(1.2.276.0.76.4.260) ist nicht im Discovery Document vorhanden.");

                    extension = idpBouncyCastle.GetExtensionValue(new DerObjectIdentifier("2.5.29.32"));
                    asn1 = Asn1Sequence.GetInstance(extension.GetOctets());

                    // SuchenOid only ever sets the flag to true, so it must be reset before each
                    // search.
                    istVorhanden = false;

                    SuchenOid(asn1, "1.2.276.0.76.4.203", ref istVorhanden);

                    if (!istVorhanden)
                        throw new RestException("Der angeforderte Zertifikattyp FD.SIG (1.2.276.0.76.4.203) ist nicht im Discovery Document vorhanden.");

                    var settings = new JwtSettings();

                    // BP256R1 is not a built-in JWS algorithm, so a Brainpool implementation is
                    // registered in the ES256 slot and the header name is aliased to it.
                    if (alg == "BP256R1")
                    {
                        settings.RegisterJws(JwsAlgorithm.ES256, new BrainPoolP256r1JwsAlgorithm());
                        settings.RegisterJwsAlias("BP256R1", JwsAlgorithm.ES256);
                    }

                    // Decode verifies the signature before the payload is parsed. A non-EC key
                    // fails the cast and is wrapped by the generic handler below.
                    JObject claims = JObject.Parse(JWT.Decode(jwt, (ECPublicKeyParameters)idpBouncyCastle.GetPublicKey(), settings));

                    // A missing claim throws on ToString and is wrapped by the generic handler.
                    // The check below covers only claims that are present but empty.
                    UrlDaten.AutorisierungUrl = claims["authorization_endpoint"].ToString();
                    UrlDaten.TokenUrl = claims["token_endpoint"].ToString();
                    UrlDaten.TokenSchluessel = claims["uri_puk_idp_enc"].ToString();
                    UrlDaten.ChallengeZertifikatUrl = claims["uri_puk_idp_sig"].ToString();

                    if (UrlDaten.AutorisierungUrl == "" || UrlDaten.TokenSchluessel == "" || UrlDaten.TokenUrl == "" || UrlDaten.ChallengeZertifikatUrl == "")
                        throw new RestException("Das Daten Directory des IDP enthält nicht die notwendigen Parameter.");

                    // This timestamp drives the 24-hour refresh in Initialisieren.
                    UrlDaten.AbfrageZeit = DateTime.Now;
                }
                else
                    throw new RestException("Es wurde kein IDP-Zertifikat übermittelt.");
            }
            catch (RestException ex)
            {
                throw ex;
            }
            catch (WebException ex)
            {
                // Carries the WebException status as a numeric code.
                throw new RestException("Ausnahme bei der Ermittlung der DirectoryData des IDP", ex, (int)ex.Status);
            }
            catch (Exception ex)
            {
                throw new RestException("Ausnahme bei der Ermittlung der DirectoryData des IDP", ex);
            }

            return idpZertifikat;
        }

        /// <summary>
        /// Depth-first search: nested sequences are recursed into, and other elements count only if
        /// they are object identifiers. For example, searching for b in { { a }, b } sets the flag.
        /// Tagged or non-sequence containers are not entered.
        /// </summary>
        private void SuchenOid(Asn1Sequence s, string oid, ref bool istVorhanden)
        {
            for (int i = 0; i < s.Count; i++)
            {
                var seq = s[i] as Asn1Sequence;

                if(seq != null)
                    SuchenOid(seq, oid, ref istVorhanden);
                else
                {
                    var derObjIdent = s[i] as DerObjectIdentifier;

                    if(derObjIdent != null && derObjIdent.Id == oid)
                    {
                        istVorhanden = true;
                    }
                }
            }
        }
    }
}
