/*
 * Sends eRezept task operations (create, activate, abort) to the Fachdienst. Each operation is
 * written as a raw HTTP/1.1 request, wrapped together with the access token in the VAU envelope,
 * encrypted through VauDienst and posted to VAU/ plus the user pseudonym. The answer is decrypted
 * with a random response key made for that call, and the inner HTTP status is read from its text.
 * Create succeeds only on 201, activate only on 200 and abort only on 204. Any other outcome
 * becomes a RestException with a German message, enriched from a FHIR OperationOutcome when one is
 * present. A Userpseudonym header on a successful answer replaces the pseudonym, so later calls on
 * the same instance use the new path.
 */
using Hl7.Fhir.Serialization;
using Prilaria.ERezept.Ausnahmen;
using Prilaria.ERezept.Helfer;
using Prilaria.ERezept.Logging;
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Prilaria.ERezept.Daten
{
    class Fachdienst
    {
        private VauDienst _vau;
        /// <summary>
        /// Shared by every HttpClient created in AufrufenVau, so these settings apply to all calls
        /// of this instance.
        /// </summary>
        private HttpClientHandler _clientHandler;
        private ILogger _logger;

        public Fachdienst(VauDienst vau, ILogger logger)
        {
            _logger = logger;
            _vau = vau;
            NutzerPseudonym = "0";
            _clientHandler = new HttpClientHandler();
            _clientHandler.UseDefaultCredentials = false;
            // The server certificate is accepted only when the platform's validation reports no
            // SSL policy errors at all.
            _clientHandler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) => { return policyErrors == SslPolicyErrors.None; };
        }

        /// <summary>
        /// Path segment after VAU/. It starts at "0" and is replaced only from the Userpseudonym
        /// header of a fully successful answer.
        /// </summary>
        private string NutzerPseudonym { get; set; }

        /// <summary>
        /// Chooses which inner status counts as success in AufrufenVau and names the action in log
        /// and error texts. Keine has no success case there, so even a 200 answer would throw.
        /// </summary>
        private enum TaskAktionTyp
        {
            Keine = 0,
            Einstellen = 1,
            Aktivieren,
            Loeschen,
        }

        public string EinstellenRezept(SecureString accessTokenSicher, WorkflowTyp workflowtyp)
        {
            _logger.LogeintragMethode(true);

            string flowtyp;
            // Before ProfilWechselZeit the older flow-type code system URL is sent; from that time
            // on, the newer one is sent.
            if (Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit)
            {
                flowtyp = "https://gematik.de/fhir/CodeSystem/Flowtype";
            }
            else
            { 
                flowtyp = "https://gematik.de/fhir/erp/CodeSystem/GEM_ERP_CS_FlowType";
            }

            // Checked before the token is read or anything is sent, so an unknown type fails
            // without network traffic.
            if (workflowtyp == WorkflowTyp.Unbekannt)
            {
                throw new ErezeptException("Es wurde keine gültiger Workflowtyp übergeben.");
            }
            // The coding's code is the enum's numeric value as text, e.g. a member with value 1 is
            // sent as "1".
            string flowWert = ((int)workflowtyp).ToString();
            string accessToken = Hilfsfunktion.Instanz.SecureNachString(accessTokenSicher);
            string fhirDaten =
                @"<Parameters xmlns=""http://hl7.org/fhir"">
				<parameter>
				<name value = ""workflowType"" />
				<valueCoding>
				<system value = """ + flowtyp + @""" />
				<code value = """ + flowWert + @"""/>
				</valueCoding>
				</parameter>
				</Parameters>" + Environment.NewLine + Environment.NewLine;

            // Content-Length counts UTF-8 bytes, not characters, and includes the two trailing
            // newlines appended to the body.
            string nachricht =
                "POST /Task/$create HTTP/1.1" + Environment.NewLine +
                "Host: " + new Uri(Umgebung.Instanz.FachdienstUrl).Host + Environment.NewLine +
                "Authorization: Bearer " + accessToken + Environment.NewLine +
                "Content-Type: application/fhir+xml" + Environment.NewLine +
                "Accept: application/fhir+xml;charset=utf-8" + Environment.NewLine +
                "Content-Length: " + Encoding.UTF8.GetBytes(fhirDaten).Length.ToString() + Environment.NewLine + Environment.NewLine +
                fhirDaten;
            // Only the local copy is cleared; the built message string still contains the token
            // and is handed to AufrufenVau.
            accessToken = "";

            // Despite the variable name, the result is the response text from the first <Task
            // onward, not a bare ID.
            string taskId = AufrufenVau(nachricht, accessTokenSicher, TaskAktionTyp.Einstellen);
            _logger.LogeintragMethode(false);
            return taskId;
        }

        public string AktivierenRezept(string signiertesFhir, string accessCode, SecureString accessTokenSicher, string taskId)
        {
            _logger.LogeintragMethode(true);
            // A null or empty taskId gives POST /Task/$activate; taskId "abc" gives
            // /Task/abc/$activate.
            string ausTaskId = string.IsNullOrEmpty(taskId) ? "" : taskId + "/";
            string accessToken = Hilfsfunktion.Instanz.SecureNachString(accessTokenSicher);
            // signiertesFhir is inserted into the data attribute as is, with no XML escaping. FHIR
            // Binary data holds Base64, which contains no characters that need escaping.
            string fhirDaten =
                @"<Parameters xmlns=""http://hl7.org/fhir"">
				<parameter>
				<name value = ""ePrescription"" />
				<resource>
				<Binary>
				<contentType value = ""application/pkcs7-mime"" />
				<data value = """ + signiertesFhir + @"""/>
				</Binary>
				</resource>
				</parameter>
				</Parameters>" + Environment.NewLine + Environment.NewLine;

            string nachricht =
                "POST /Task/" + ausTaskId + "$activate HTTP/1.1" + Environment.NewLine +
                "Host: " + new Uri(Umgebung.Instanz.FachdienstUrl).Host + Environment.NewLine +
                "Authorization: Bearer " + accessToken + Environment.NewLine +
                "X-AccessCode: " + accessCode + Environment.NewLine +
                "Content-Type: application/fhir+xml; charset=utf-8" + Environment.NewLine +
                "Content-Length: " + Encoding.UTF8.GetBytes(fhirDaten).Length.ToString() + Environment.NewLine + Environment.NewLine +
                fhirDaten;
            accessToken = "";
            // On 200 the activated Task XML is returned; every other outcome throws from
            // AufrufenVau.
            string xmlDaten = AufrufenVau(nachricht, accessTokenSicher, TaskAktionTyp.Aktivieren);
            _logger.LogeintragMethode(false);
            return xmlDaten;
        }

        public void LoeschenRezept(string accessCode, SecureString accessTokenSicher, string taskId)
        {
            _logger.LogeintragMethode(true);
            string ausTaskId = string.IsNullOrEmpty(taskId) ? "" : taskId + "/";
            string accessToken = Hilfsfunktion.Instanz.SecureNachString(accessTokenSicher);
            // The abort request has no body and no Content-Type header, only the blank line that
            // ends the headers.
            string nachricht =
                "POST /Task/" + ausTaskId + "$abort HTTP/1.1" + Environment.NewLine +
                "Host: " + new Uri(Umgebung.Instanz.FachdienstUrl).Host + Environment.NewLine +
                "Authorization: Bearer " + accessToken + Environment.NewLine +
                "X-AccessCode: " + accessCode + Environment.NewLine + Environment.NewLine;
            accessToken = "";
            // The return value is unused; success means inner status 204, and anything else has
            // already thrown.
            AufrufenVau(nachricht, accessTokenSicher, TaskAktionTyp.Loeschen);
            _logger.LogeintragMethode(false);
        }

        /// <summary>
        /// Runs one encrypted round trip. It returns the text from &lt;Task onward for create and
        /// activate, and an empty string for abort. Every failure leaves as a RestException: an
        /// outer HTTP error, an inner status other than the action's expected one, or any other
        /// exception, which is wrapped.
        /// </summary>
        private string AufrufenVau(string payload, SecureString accessTokenSicher, TaskAktionTyp aktion)
        {
            _logger.LogeintragMethode(true);
            string daten = "";
            string aktionName = aktion.ToString();
            string accessToken = Hilfsfunktion.Instanz.SecureNachString(accessTokenSicher);

            try
            {
                // Both random hex strings are new for each call. antwortSchluessel must be kept
                // until the response arrives, because only it decrypts this call's answer.
                string requestId = _vau.GibZufallHexString();
                string antwortSchluessel = _vau.GibZufallHexString();

                // Inner VAU format: version "1", token, request ID, response key, then the HTTP
                // request, separated by single spaces. antwortSchluessel is needed later to decrypt the answer.
                string nachricht = "1 " + accessToken + " " + requestId + " " + antwortSchluessel + " " + payload;
                byte[] verschluesselteNachricht = _vau.Verschluesseln(nachricht);
                // The token is cleared as soon as it sits inside the encrypted bytes.
                accessToken = "";

                ByteArrayContent content = new ByteArrayContent(verschluesselteNachricht);
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
                content.Headers.Add("X-erp-user", "l");
                content.Headers.Add("X-erp-resource", "Tasks");

                // A new HttpClient is built per call over the shared handler. Expect: 100-continue
                // is switched off, so headers and body go out in one request.
                HttpClient httpClient = new HttpClient(_clientHandler)
                {
                    BaseAddress = new Uri(Umgebung.Instanz.FachdienstUrl),
                    DefaultRequestHeaders = { ExpectContinue = false }
                };
                httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(Umgebung.Instanz.UserAgent);

                _logger.Logeintrag("Aktion: " + aktionName);
                _logger.Logeintrag("VAU: VAU/" + NutzerPseudonym);
                _logger.Logeintrag("FD: " + Umgebung.Instanz.FachdienstUrl);
                _logger.Logeintrag("UserAgent: " + Umgebung.Instanz.UserAgent);
                // The Bearer token is masked before logging; every other header and the body are
                // logged as they are.
                _logger.Logeintrag("Nachricht: " + Regex.Replace(payload, @"Bearer \S+", "Bearer ***"));
                // Blocks on the async post. The outer status covers only the VAU transport; the
                // Fachdienst's own status is inside the decrypted answer.
                HttpResponseMessage response = httpClient.PostAsync("VAU/" + NutzerPseudonym, content).GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode)
                {
                    byte[] responseBytes = response.Content.ReadAsByteArrayAsync().Result;
                    byte[] ergebnis = _vau.Entschluesseln(responseBytes, antwortSchluessel);
                    string nachrichtErgebnis = Encoding.UTF8.GetString(ergebnis);
                    _logger.Logeintrag("Response: " + nachrichtErgebnis);
                    // Read from the decrypted HTTP text, e.g. "HTTP/1.1 201 Created" gives 201. It
                    // is 0 when no status is found, and 0 then falls into the error branch.
                    int statusCode = GibStatusCode(nachrichtErgebnis);
                    // 200, 201 and 204 all enter this branch and are then checked per action, so a
                    // 200 on Einstellen still throws below.
                    if (statusCode == 201 || statusCode == 200 || statusCode == 204)
                    {
                        bool success = false;
                        switch (aktion)
                        {
                            case TaskAktionTyp.Einstellen:
                                if (statusCode == 201)
                                {
                                    // If no <Task appears, Substring(-1) throws
                                    // ArgumentOutOfRangeException, and the general catch turns it
                                    // into a RestException.
                                    daten = nachrichtErgebnis.Substring(nachrichtErgebnis.IndexOf("<Task")).Trim();
                                    success = true;
                                }
                                break;
                            case TaskAktionTyp.Aktivieren:
                                if (statusCode == 200)
                                {
                                    daten = nachrichtErgebnis.Substring(nachrichtErgebnis.IndexOf("<Task")).Trim();
                                    success = true;
                                }
                                break;
                            case TaskAktionTyp.Loeschen:
                                if (statusCode == 204)
                                {
                                    success = true;
                                }
                                break;
                        }
                        if (!success)
                        {
                            throw new RestException("Aktion " + aktion.ToString() + " nicht erfolgreich. Unzulässiger Statuscode "
                                + statusCode.ToString() + " für die Anfrage." + Environment.NewLine + nachrichtErgebnis);
                        }
                    }
                    else
                    {
                        // Builds the user message from the inner status. Codes not listed,
                        // including 0, get no reason text, only the status line and the server
                        // detail added below.
                        string meldung = "Das " + aktionName + " des eRezepts war nicht erfolgreich weil ";
                        switch (statusCode)
                        {
                            case 400:
                                meldung += "die Anfrage-Nachricht fehlerhaft aufgebaut war";
                                break;
                            case 401:
                                meldung += "keine gültige Autorisierung für die Anfrage vorhanden war (ungültiges/abgelaufenes AccessToken)";
                                break;
                            case 403:
                                // For abort, a 403 is refined from the OperationOutcome text:
                                // "completed" and "cancelled" pick specific messages, and anything
                                // else gives a general hint about a pharmacy holding the
                                // prescription.
                                if (aktion == TaskAktionTyp.Loeschen)
                                {
                                    string fehlerDetail = ExtrahierenFehlermeldung(nachrichtErgebnis);
                                    if (fehlerDetail.Contains("completed"))
                                    {
                                        meldung += Environment.NewLine + "Das Rezept wurde bereits in der Apotheke eingelöst.";
                                    }
                                    else if (fehlerDetail.Contains("cancelled"))
                                    {
                                        meldung += Environment.NewLine + "Das Rezept wurde durch die Apotheke oder den Patienten gelöscht.";
                                    }
                                    else
                                    {
                                        meldung += Environment.NewLine + "Wahrscheinlich wurde das Rezept schon an eine Apotheke überwiesen." + Environment.NewLine +
                                            "Klären Sie oder der Patient mit dem Apotheke, dass diese das Rezept wieder freigibt." + Environment.NewLine +
                                            "Anschließend kann das Rezept von ihnen gelöscht werden.";
                                    }
                                }
                                else
                                {
                                    meldung += "das Programm keine Berechtigung zur Ausführung der Anfrage hat";
                                }
                                break;
                            case 404:
                                meldung += "der E-Rezept-Task wurde nicht gefunden wurde (ID ist ungültig)";
                                break;
                            case 405:
                                meldung += "die Parameter der Anfrage an den Fachdienst falsch war";
                                break;
                            case 406:
                                meldung += "der angefragter Mime-Type im Accept-Header nicht bedient werden konnte";
                                break;
                            case 408:
                                meldung += "die Abfragezeit überschritten wurde. Eventuell ist der Fachdienstserver überlastet. Versuchen Sie es später noch einmal";
                                break;
                            case 409:
                                // The server's English status phrases are matched literally; any
                                // other 409 text falls back to the generic message.
                                string konflikt = ExtrahierenFehlermeldung(nachrichtErgebnis);
                                if (konflikt.Contains("Task has invalid status in-progress"))
                                {
                                    meldung += " das Rezept durch eine Apotheke abgerufen wurde";
                                }
                                else if (konflikt.Contains("Task has invalid status draft"))
                                {
                                    meldung += " das Rezept nicht korrekt durch den Verordnenden eingestellt wurde. Eventuell wurde das Rezept ausgedruckt aber nicht aktiviert.";
                                }
                                else
                                {
                                    meldung += "das eRezept bereits ausgeliefert wurde";
                                }
                                break;
                            case 410:
                                meldung += "das eRezept wird nicht länger bereitgestellt und wurde dauerhaft entfernt." + Environment.NewLine +
                                    "Die Neuausstellung eines Rezepts ist nun wieder möglich.";
                                break;
                            case 415:
                                meldung += "EL einen nicht unterstützten Content-Type gesendet hat";
                                break;
                            case 429:
                                meldung += "der Fachdienst zu viele Anfragen erhalten hat. Versuchen Sie es später noch einmal";
                                break;
                            case 500:
                                meldung += "ein unerwarteter Fehler bei der Verarbeitung im Fachdienst aufgetreten ist";
                                break;
                            case 503:
                                meldung += "der Fachdienst ist zur Zeit nicht erreichbar. Versuchen Sie es später noch einmal";
                                break;
                            case 504:
                                meldung += "der Fachdienst ist zur Zeit ausgelastet. Versuchen Sie es später noch einmal ";
                                break;
                            case 512:
                                meldung += "während der OCSP-Überprüfung im Fachdienst ist ein Fehler aufgetreten. Versuchen Sie es später noch einmal ";
                                break;
                        }
                        meldung += Environment.NewLine + "Statuscode(" + statusCode.ToString() + ").";
                        // The OperationOutcome is extracted again here, so for the 403 abort and
                        // the 409 cases its text may appear a second time. An empty result adds
                        // nothing.
                        string restfehler = ExtrahierenFehlermeldung(nachrichtErgebnis);
                        if (restfehler != "")
                        {
                            meldung += Environment.NewLine + "Meldung vom Fachdienst: " + restfehler;
                        }
                        // The inner status code travels with the exception.
                        throw new RestException(meldung, statusCode);
                    }
                    // Reached only after success, because every failing status above has already
                    // thrown.
                    if (response.Headers.Contains("Userpseudonym"))
                    {
                        NutzerPseudonym = response.Headers.GetValues("Userpseudonym").First();
                    }
                }
                else
                {
                    // The outer HTTP error body is read as plain text, without decryption.
                    string antwortInhalt = response.Content.ReadAsStringAsync().Result;
                    throw new RestException("Die Aktion " + aktionName + " des eRezepts beim VAU war nicht erfolgreich: " +
                        response.ReasonPhrase + " " + antwortInhalt, (int)response.StatusCode);
                }
            }
            catch (RestException)
            {
                // RestExceptions thrown above pass through unchanged, so the general catch does
                // not wrap them again.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a network error, a decryption error or a missing
                // <Task, is wrapped with the original as inner exception.
                throw new RestException("Ausnahme beim " + aktion.ToString() + " des eRezepts.", ex);
            }
            finally
            {
                // Runs on success and on every exception, so the local token copy is always
                // cleared and the method's exit is always logged.
                accessToken = "";
                _logger.LogeintragMethode(false);
            }
            return daten;
        }
        
        /// <summary>
        /// Splits on whitespace and parses the word after the first word containing "HTTP/", e.g.
        /// "HTTP/1.1 409 Conflict" gives 409. The result is 0 when no such word exists, when it is
        /// the last word, or when the next word is not an integer.
        /// </summary>
        private int GibStatusCode(string response)
        {
            int statusCode = 0;
            string[] worte = response.Split();
            if (worte.Length != 0)
            {
                for (int index = 0; index < worte.Length; index++)
                {
                    if (worte[index].Contains("HTTP/") && worte.Length > index + 1)
                    {
                        int.TryParse(worte[index + 1], out statusCode);
                        break;
                    }
                }
            }
            return statusCode;
        }

        /// <summary>
        /// Returns an empty string when the text has no OperationOutcome. Otherwise it parses the
        /// first OperationOutcome element with a lenient FHIR parser and builds one block per
        /// issue: a severity tag, the details text and the diagnostics.
        /// </summary>
        private string ExtrahierenFehlermeldung(string restMeldung)
        {
            string meldung = "";
            if (restMeldung.Contains("OperationOutcome"))
            {
                FhirXmlParser parser = new FhirXmlParser(
                    new ParserSettings()
                    { AcceptUnknownMembers = true, AllowUnrecognizedEnums = true });
                try
                {
                    int start = restMeldung.IndexOf("<OperationOutcome");
                    int ende = restMeldung.IndexOf("</OperationOutcome>");
                    // Keeps the span from the start tag to the end of the closing tag. With the
                    // start tag at 10 and the closing tag at 90, it takes 90 + 19 - 10 = 99
                    // characters.
                    restMeldung = restMeldung.Substring(start, ende + "</OperationOutcome>".Length - start);
                    Hl7.Fhir.Model.OperationOutcome result =
                        parser.Parse<Hl7.Fhir.Model.OperationOutcome>(restMeldung);
                    // Issues are gathered only when the parsed outcome does not report Success;
                    // otherwise the result stays empty.
                    if (!result.Success)
                    {
                        foreach (Hl7.Fhir.Model.OperationOutcome.IssueComponent issue in result.Issue)
                        {
                            if (issue.Severity != null)
                            {
                                // Information and other severities add no tag, but their details
                                // and diagnostics are still appended.
                                switch (issue.Severity)
                                {
                                    case Hl7.Fhir.Model.OperationOutcome.IssueSeverity.Error:
                                    case Hl7.Fhir.Model.OperationOutcome.IssueSeverity.Fatal:
                                        {
                                            meldung += "[Fehler] ";
                                            break;
                                        }
                                    case Hl7.Fhir.Model.OperationOutcome.IssueSeverity.Warning:
                                        {
                                            meldung += "[Warnung] ";
                                            break;
                                        }
                                }
                            }
                            if (issue.Details != null)
                            {
                                meldung = meldung + issue.Details.Text + Environment.NewLine;
                            }
                            if (!string.IsNullOrEmpty(issue.Diagnostics))
                            {
                                meldung = meldung + "[Beschreibung] " + issue.Diagnostics + Environment.NewLine;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A parse or cut-out failure becomes the message text instead of propagating,
                    // so the caller still throws its RestException with this text.
                    meldung = "Ausnahme bei der Erstellung der Fachdienst-Fehlermeldung: " + ex.Message;
                }
            }
            // Trim removes the trailing newline of the last issue.
            return meldung.Trim();
        }
    }
}
