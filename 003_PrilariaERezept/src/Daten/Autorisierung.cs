/*
 * Runs the client side of a PKCE authorization-code login against an identity provider whose
 * endpoints come from IdpDirectoryData. The calls must go in order on one instance.
 * ErmittelnChallenge creates the verifier and state and fetches and verifies a challenge.
 * ErstellenChallengeJwt wraps that challenge for signing with a card certificate.
 * ErmittelnAutorisierungsCode loads the provider's Brainpool key, sends the signed challenge
 * encrypted and reads the code from the redirect. ErmittelnAccessToken exchanges that code, the
 * stored verifier and a fresh symmetric key for the token. Verifier, state, challenge and provider
 * key are kept in private properties between these calls, and every failure reaches the caller as
 * a RestException.
 */
using Hl7.Fhir.Serialization;
using Hl7.Fhir.Specification.Source;
using Jose;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Prilaria.ERezept.Ausnahmen;
using Prilaria.ERezept.Krypto;
using Prilaria.ERezept.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Prilaria.ERezept.Daten
{
    /// <summary>
    /// Holds one login's state across its four public calls, so a new login should use a new
    /// instance rather than interleave calls.
    /// </summary>
    internal class Autorisierung
    {
        /// <summary>
        /// Random 72-character secret from ErmittelnChallenge, sent in plain text only at the token
        /// step so the provider can match it against the earlier hash.
        /// </summary>
        private string CodeVerifier { get; set; }
        /// <summary>
        /// SHA-256 of the ASCII bytes of CodeVerifier; its Base64Url form is the code_challenge
        /// query value.
        /// </summary>
        private byte[] CodeVerifierHash { get; set; }
        /// <summary>
        /// Random 12-character state value, compared against the state in the decoded challenge and
        /// in the redirect query.
        /// </summary>
        private string AuthStatus { get; set; }
        private string Challenge { get; set; }
        /// <summary>
        /// Provider encryption key set by ErmittelnAutorisierungsCode and reused by
        /// ErmittelnAccessToken, so the token step must come after the code step.
        /// </summary>
        private ECPublicKeyParameters IdpPublicKey { get;set; }

        /// <summary>
        /// Shared by the challenge and token requests so both are limited to TLS 1.2.
        /// </summary>
        private HttpClientHandler _clientHandler;
        private ILogger _logger;

        public Autorisierung(ILogger logger)
        {
            this._logger = logger;
            CodeVerifier = "";
            CodeVerifierHash = new byte[0];
            AuthStatus = "";
            Challenge = "";
            _clientHandler = new HttpClientHandler();
            _clientHandler.SslProtocols = SslProtocols.Tls12;

        }

        /// <summary>
        /// Returns the challenge's exp claim, read by long.Parse, which the caller passes on as the
        /// expiry of both later encrypted requests.
        /// </summary>
        public long ErmittelnChallenge(IdpDirectoryData directoryDaten)
        {
            long gueltigBis = 0;

            try
            {
                // Pkce
                CodeVerifier = GibCodeVerifier(72);

                SHA256Managed sha256 = new SHA256Managed();
                byte[] bytes = Encoding.ASCII.GetBytes(CodeVerifier);
                CodeVerifierHash = sha256.ComputeHash(bytes);
                AuthStatus = GibCodeVerifier(12);

                // The scope is e-rezept-dev openid for the RUErp environment type and e-rezept
                // openid otherwise; %20 is the encoded space between the two scopes.
                string challengeRequestUrl = "?response_type=code&scope=" + (Umgebung.Instanz.Typ == UmgebungTyp.RUErp ? "e-rezept-dev%20openid" : "e-rezept%20openid")  + "&client_id=" + Umgebung.Instanz.IdpClientId + "&state=" + this.AuthStatus 
                                    + "&code_challenge=" + Base64Url.Encode(CodeVerifierHash) 
                                    + "&code_challenge_method=S256&redirect_uri=" + Umgebung.Instanz.IdpRedirectUri;

                // AutorisierungUrl is used as the base, so the query string above is appended
                // directly and must start with "?".
                string requestUri = directoryDaten.UrlDaten.AutorisierungUrl + challengeRequestUrl;

                HttpClient client = new HttpClient(_clientHandler);
                client.DefaultRequestHeaders.UserAgent.ParseAdd(Umgebung.Instanz.UserAgent);

                this._logger.Logeintrag("Challenge: " + requestUri);
                this._logger.Logeintrag("UserAgent: " + Umgebung.Instanz.UserAgent);
                HttpResponseMessage response = client.GetAsync(requestUri).GetAwaiter().GetResult();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string result = response.Content.ReadAsStringAsync().Result;
                    this._logger.Logeintrag("Challenge-Response: " + result);

                    JObject parsedResult = JObject.Parse(result);
                    // The challenge is stored before it is verified so that ErstellenChallengeJwt
                    // can later embed it as the njwt claim.
                    this.Challenge = parsedResult["challenge"].ToString();

                    // Verification needs both a certificate URL and a non-empty challenge; if
                    // either is missing, the else branch below raises a RestException.
                    if (directoryDaten.UrlDaten.ChallengeZertifikatUrl != "" && this.Challenge != "")
                    {
                        string challengeCert = client.GetStringAsync(directoryDaten.UrlDaten.ChallengeZertifikatUrl).Result;
                        JObject challengeCertObject = JObject.Parse(challengeCert);

                        // Only the first entry of the x5c array is used; an empty array yields
                        // null and the certificate error below.
                        var cert = challengeCertObject["x5c"].FirstOrDefault();
                        if (cert != null)
                        {
                            string certValue = cert.ToString();
                            var certBytes = Encoding.UTF8.GetBytes(certValue);
                            var c2 = new X509Certificate2(certBytes);
                            // The .NET certificate is re-read with BouncyCastle because the JWT
                            // decode below takes a BouncyCastle EC public key.
                            var xcert = new X509CertificateParser().ReadCertificate(c2.GetRawCertData());

                            var settings = new JwtSettings();
                            // The Brainpool implementation is registered under ES256 and the
                            // header name BP256R1 is mapped to it, so tokens with that alg are
                            // checked on brainpoolP256r1.
                            settings.RegisterJws(JwsAlgorithm.ES256, new BrainPoolP256r1JwsAlgorithm());
                            settings.RegisterJwsAlias("BP256R1", JwsAlgorithm.ES256);

                            JObject decodedChallenge = JObject.Parse(JWT.Decode(this.Challenge, xcert.GetPublicKey() as ECPublicKeyParameters, settings));
                            // The state is compared only when the decoded challenge carries one; a
                            // missing state claim is accepted.
                            if (decodedChallenge.ContainsKey("state"))
                            {
                                if (decodedChallenge["state"].ToString() != this.AuthStatus)
                                {
                                    throw new RestException("Es wurde ein falscher Status vom IDP zurückgegeben.");
                                }
                            }
                            // exp is read without a presence check; a missing claim surfaces as a
                            // wrapped RestException from the catch-all.
                            gueltigBis = long.Parse(decodedChallenge["exp"].ToString());
                        }
                        else
                        {
                            throw new RestException("Das IDP-Zertifikat zur Überprüfung der Challenge konnte nicht ermittelt werden.");
                        }
                    }
                    else
                    {
                        throw new RestException("Die Abfrage der Challenge beim IDP Server war nicht erfolgreich: " + response.ReasonPhrase, (int)response.StatusCode);
                    }
                }
            }
            catch (RestException e)
            {
                // RestExceptions from above are rethrown here so the generic handler below does
                // not wrap them a second time.
                throw e;
            }
            catch (WebException e)
            {
                // A WebException's status enum is cast to int and passed as the code.
                throw new RestException("Ausnahme bei der Ermittlung der Challenge beim IDP", e, (int)e.Status);
            }

            catch (Exception e)
            {
                throw new RestException("Ausnahme bei der Ermittlung der Challenge beim IDP", e);
            }

            return gueltigBis;

        }

        /// <summary>
        /// Returns only header.claims, with no signature part; the caller signs this text and
        /// passes it and the signature to ErmittelnAutorisierungsCode.
        /// </summary>
        public string ErstellenChallengeJwt(X509Certificate2 smcbZertfikat)
        {
            string challengeJwt;

            try
            {
                // x5c carries the card certificate as standard Base64 of its DER bytes, not
                // Base64Url.
                var certs = new[] { Convert.ToBase64String(smcbZertfikat.RawData) };
                JObject challengeHeader = new JObject
                {
                    ["alg"] = smcbZertfikat.SignatureAlgorithm.FriendlyName.ToUpper()=="SHA256RSA" ? "PS256" : "BP256R1",
                    ["cty"] = "NJWT",
                    ["x5c"] = JToken.FromObject(certs)
                };

                // njwt holds the challenge from ErmittelnChallenge, so that call must come first
                // or the claim is an empty string.
                JObject claims = new JObject
                {
                    ["njwt"] = this.Challenge
                };

                string encodedHeader = Base64Url.Encode(Encoding.UTF8.GetBytes(challengeHeader.ToString(Formatting.None)));
                string encodedClaims = Base64Url.Encode(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
                challengeJwt = encodedHeader + "." + encodedClaims;
            }
            catch (Exception e)
            {
                throw new RestException("Ausnahme bei der Signierung der Challenge beim IDP", e);

            }

            return challengeJwt;
        }

        /// <summary>
        /// Returns the authorization code as a SecureString; it is empty when the redirect carries
        /// no query or one not starting with "?".
        /// </summary>
        public SecureString ErmittelnAutorisierungsCode(long ablaufZeitpunkt, string payload, byte[] signierteChallenge, IdpDirectoryData directoryDaten)
        {

            SecureString code =  new SecureString();

            try
            {
                HttpClient client = new HttpClient(_clientHandler);
                client.DefaultRequestHeaders.UserAgent.ParseAdd(Umgebung.Instanz.UserAgent);

                this._logger.Logeintrag("TokenSchluessel: " + directoryDaten.UrlDaten.TokenSchluessel);
                this._logger.Logeintrag("UserAgent: " + Umgebung.Instanz.UserAgent);
                string result = client.GetStringAsync(directoryDaten.UrlDaten.TokenSchluessel).GetAwaiter().GetResult();
                this._logger.Logeintrag("TokenSchluessel-Response: " + result);
                // The key endpoint's JSON must hold Base64Url x and y coordinates; a missing field
                // ends in the generic catch.
                JObject respJObject = JObject.Parse(result);

                X9ECParameters x9c = ECNamedCurveTable.GetByOid(Org.BouncyCastle.Asn1.TeleTrust.TeleTrusTObjectIdentifiers.BrainpoolP256R1);
                ECDomainParameters ecDomainParameters = new ECDomainParameters(x9c.Curve, x9c.G, x9c.N, x9c.H, x9c.GetSeed());

                // The sign argument 1 reads the bytes as an unsigned big-endian number, so a
                // coordinate whose top bit is set stays positive.
                BigInteger eccPointOneX = new BigInteger(1, Base64Url.Decode(respJObject["x"].ToString()));
                BigInteger eccPointOneY = new BigInteger(1, Base64Url.Decode(respJObject["y"].ToString()));
                var q = ecDomainParameters.Curve.CreatePoint(eccPointOneX, eccPointOneY);

                IdpPublicKey = new ECPublicKeyParameters(q, ecDomainParameters);

                // Rebuilds a compact JWS as payload.signature; payload is the
                // ErstellenChallengeJwt result and the signature is Base64Url-encoded here.
                string tempSignedChallenge = payload + "." + Base64Url.Encode(signierteChallenge);
                string message = new JObject
                {
                    ["njwt"] = tempSignedChallenge
                }.ToString(Formatting.None);

                var settings = new JwtSettings();
                settings.RegisterJwa(JweAlgorithm.ECDH_ES, new BrainPoolP256r1EcdhKeyManagement());

                // exp comes from the challenge's expiry and cty NJWT marks the encrypted content
                // as a nested JWT.
                Dictionary <string, object> header = new Dictionary<string, object> { { "exp", ablaufZeitpunkt }, { "cty", "NJWT" }};

                // Encrypts with ECDH-ES key agreement on brainpoolP256r1 and AES-256-GCM, so only
                // the holder of the provider's private key can read the signed challenge.
                string signedChallenge = JWT.Encode(message, IdpPublicKey, JweAlgorithm.ECDH_ES, JweEncryption.A256GCM, null, header, settings);

                // Redirects are not followed, so the 302 and its Location header reach this code
                // instead of the redirect target.
                HttpClient client2 = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
                client2.DefaultRequestHeaders.UserAgent.ParseAdd(Umgebung.Instanz.UserAgent);

                this._logger.Logeintrag("ErmittelnAutorisierungsCode: " + directoryDaten.UrlDaten.AutorisierungUrl);
                this._logger.Logeintrag("SignedChallenge: " + signedChallenge);

                Dictionary<string, string> parameterLogin = new Dictionary<string, string>();
                parameterLogin.Add("signed_challenge", signedChallenge);
                HttpResponseMessage response = client2.PostAsync(directoryDaten.UrlDaten.AutorisierungUrl, new FormUrlEncodedContent (parameterLogin)).GetAwaiter().GetResult();
                if (response.StatusCode == HttpStatusCode.Found)
                {
                    // The code and state are read from the Location query. For
                    // "?code=abc&state=XYZ" the loop appends a, b and c to the code and sets
                    // cState to XYZ.
                    string noCode = response.Headers.Location.Query;
                    this._logger.Logeintrag("ErmittelnAutorisierungsCode-Query erhalten");
                    if (!string.IsNullOrEmpty(noCode))
                    {
                        if (noCode.Substring(0, 1) == "?")
                        {
                            string cState = "";

                            string[] noCodeParameter = noCode.Substring(1).Split('&');
                            for (int i = 0; i < noCodeParameter.Length; i++)
                            {
                                // Each parameter is checked by prefix. Characters after "code="
                                // are copied one at a time, so the code is never built as an
                                // ordinary string here.
                                if (noCodeParameter[i].Substring(0, 5) == "code=")
                                {
                                    for (int j = 5; j < noCodeParameter[i].Length; j++)
                                    {
                                        code.AppendChar(noCodeParameter[i][j]);
                                    }
                                }
                                if (noCodeParameter[i].Substring(0, 6) == "state=")
                                {
                                    cState = noCodeParameter[i].Substring(6);
                                }
                            }

                            // The state is checked after the whole query has been read. If the
                            // query has no state, cState stays empty and fails against the
                            // 12-character AuthStatus.
                            if (cState != this.AuthStatus)
                            {
                                throw new RestException("Es wurde ein falscher Status vom IDP zurückgegeben." + Environment.NewLine + "Versuchen Sie erneut das Rezept zu versenden.");
                            }
                        }


                    }
                }
                else
                {
                    throw new RestException("Die Ermittlung des Autorisierung-Codes beim IDP Server war nicht erfolgreich." + Environment.NewLine 
                                            + "Versuchen Sie erneut das Rezept zu versenden.\n"
                                                                                        + response.ReasonPhrase, (int)response.StatusCode);

                }



            }
            catch (RestException e)
            {
                throw e;
            }
            catch (WebException e)
            {
                throw new RestException("Ausnahme bei der Ermittlung des Autorisierung-Codes beim IDP", e, (int)e.Status);
            }
            catch (Exception e)
            {
                throw new RestException("Ausnahme bei der Ermittlung des Autorisierung-Codes beim IDP", e);
            }

            return code;
        }

        /// <summary>
        /// Needs CodeVerifier from ErmittelnChallenge and IdpPublicKey from
        /// ErmittelnAutorisierungsCode. Returns the njwt claim of the decrypted token as a
        /// SecureString.
        /// </summary>
        public SecureString ErmittelnAccessToken(long ablaufZeitpunkt, SecureString code, IdpDirectoryData directoryDaten)
        {
            
            SecureString accessToken = new SecureString();

            try
            {
                RandomNumberGenerator rnd = RandomNumberGenerator.Create();
                // A fresh 32-byte key is made for each request. It serves as the AES-256 key the
                // provider uses to encrypt the returned access token.
                byte[] tokenKey = new byte[32];
                rnd.GetBytes(tokenKey);
                string tokenKeyString = Base64Url.Encode(tokenKey);

                // The token key and the plain verifier travel together inside the JWE, so the
                // provider gets both without either appearing in the form body in clear.
                string message = new JObject
                {
                    ["token_key"] = tokenKeyString,
                    ["code_verifier"] = CodeVerifier
                }.ToString(Formatting.None);

                var settings = new JwtSettings();
                settings.RegisterJwa(JweAlgorithm.ECDH_ES, new BrainPoolP256r1EcdhKeyManagement());

                Dictionary<string, object> header = new Dictionary<string, object> { { "exp", ablaufZeitpunkt }, { "cty", "NJWT" } };

                string tokenKeyEncrypted = JWT.Encode(message, IdpPublicKey, JweAlgorithm.ECDH_ES, JweEncryption.A256GCM, null, header, settings);

                HttpClient client = new HttpClient(_clientHandler);
                client.DefaultRequestHeaders.UserAgent.ParseAdd(Umgebung.Instanz.UserAgent);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                Dictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("key_verifier", tokenKeyEncrypted);
                // The SecureString code is turned back into a string here because the form body
                // needs plain text.
                parameter.Add("code", Helfer.Hilfsfunktion.Instanz.SecureNachString(code));
                parameter.Add("grant_type", "authorization_code");
                parameter.Add("redirect_uri", Umgebung.Instanz.IdpRedirectUri);
                parameter.Add("client_id", Umgebung.Instanz.IdpClientId);


                this._logger.Logeintrag("ErmittelnAccessToken: " + directoryDaten.UrlDaten.TokenUrl);
                // Only parameter names are logged, separated by "|", for example
                // |key_verifier|code|grant_type|redirect_uri|client_id|, so the code and encrypted
                // key stay out of the log.
                string pars = "|";
                foreach (var par in parameter)
                {
                    pars = pars + par.Key + "|";
                }
                this._logger.Logeintrag("Parameter: " + pars);


                HttpResponseMessage response = client.PostAsync(directoryDaten.UrlDaten.TokenUrl, new FormUrlEncodedContent(parameter)).GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode)
                {
                    string result = response.Content.ReadAsStringAsync().Result;
                    this._logger.Logeintrag("ErmittelnAccessToken-Response: " + result);
                    JObject tokenObject = JObject.Parse(result);
                    string tokenEncrypted = tokenObject["access_token"].ToString();
                    // The access_token is a JWE in direct mode: tokenKey itself is the content
                    // key, with A256GCM and no key exchange.
                    JObject claims = JObject.Parse(JWT.Decode(tokenEncrypted, tokenKey, JweAlgorithm.DIR, JweEncryption.A256GCM));
                    string tokenSigned = (claims["njwt"]).ToString();
                    // The signed token is copied into the SecureString character by character.
                    for (int i = 0; i < tokenSigned.Length; i++)
                    {
                        accessToken.AppendChar(tokenSigned[i]);
                    }

                }
                else
                {
                    // The error body is appended to the message so that provider error details
                    // reach the caller.
                    string err = response.Content.ReadAsStringAsync().Result;
                    throw new RestException("Die Abfrage des Access-Tokens beim IDP Server war nicht erfolgreich: " + response.ReasonPhrase + " " + err, (int)response.StatusCode);
                }
            }
            catch (RestException e)
            {
                throw e;
            }
            catch (WebException e)
            {
                throw new RestException("Ausnahme bei der Anforderung des Access-Tokens beim IDP", e, (int)e.Status);
            }
            catch (Exception e)
            {
                throw new RestException("Ausnahme beider Anforderung des Access-Tokens beim IDP", e);
            }

            return accessToken;

        }

        /// <summary>
        /// Builds a random alphanumeric string of exactly zeichenAnzahl characters, drawing one
        /// random byte per try and keeping only letters and digits.
        /// </summary>
        private string GibCodeVerifier(int zeichenAnzahl)
        {
            string codeVerifier = "";
            RandomNumberGenerator rnd1 = RandomNumberGenerator.Create();
            byte[] zufall = new byte[1];
            while (codeVerifier.Length < zeichenAnzahl)
            {
                rnd1.GetBytes(zufall);
                // Maps a byte to code 48 to 132. For byte 200, 200 % 85 = 30 and 48 + 30 = 78
                // gives 'N'; for byte 10 the code is 58, ':', which is rejected and drawn again.
                char tempChar = Convert.ToChar(48 + zufall[0] % 85);
                // Codes 58-64, 91-96 and 123-132 are not letters or digits, so only 0-9, A-Z and
                // a-z are kept.
                if (char.IsLetterOrDigit(tempChar))
                {
                    codeVerifier = codeVerifier + tempChar.ToString();
                }
            }
            return codeVerifier;
        }

    }
}
