/*
 * Looks up KIM addresses in the directory service reached through the connector over LDAPS and
 * maps the matching entries onto LdapSucheErgebnis objects. Both public lookups go through
 * DurchsuchenVzd, which opens a new connection per call, binds with a client certificate loaded
 * from file and password, and searches for entries whose mail equals the escaped address. The
 * small helpers read attribute values as strings or byte arrays. Failures during the search reach
 * callers as VzdException carrying the searched address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.DirectoryServices.Protocols;
using Prilaria.AccountManager.Helper;
using System.Security.Cryptography.X509Certificates;
using Prilaria.AccountManager.Ausnahmen;

namespace Prilaria.AccountManager.Daten
{
    /// <summary>
    /// Every string property except Bezeichnung starts empty and the certificate list is created
    /// here, so even a not-found result can be read without null checks.
    /// </summary>
    internal class LdapSucheErgebnis
    {
        public LdapSucheErgebnis()
        {
            WurdeGefunden = false;
            KimAdresse = "";
            TelematikId = "";
            Zertifikate = new List<byte[]>();
            AnzeigeName = "";
            PraxisName = "";
            Strasse = "";
            Plz = "";
            Region = "";
            Land = "";
            Ort = "";
            KimVersion = "";
        }

        public bool WurdeGefunden { get; set; }
        public string KimAdresse { get; set; }
        public string TelematikId { get; set; }
        public string AnzeigeName { get; set; }
        public string PraxisName { get; set; }
        public string Strasse { get; set; }
        public string Plz { get; set; }
        public string Ort { get; set; }
        public string Region { get; set; }
        public string Land { get; set; }
        /// <summary>
        /// The private setter lets callers add to the list but not replace it; both lookups fill it
        /// with AddRange.
        /// </summary>
        public List<byte[]> Zertifikate { get; private set; }
        public string KimVersion { get; set; }
        public string Bezeichnung { get; set; }
    }

    internal class LdapManager
    {
        public LdapManager(string konnektorAdresse, Int32 vzdPort, string zertifikat, string zertifikatPasswort, string konnektorZertifikatPfad)
        {
            KonnektorAdresse = konnektorAdresse;
            VzdPort = vzdPort;
            Zertifikat = zertifikat;
            ZertifikatPasswort = zertifikatPasswort;
            // If no file exists at the given path, KonnektorZertifikat stays null and
            // DurchsuchenVzd installs no custom server certificate check.
            KonnektorZertifikat = File.Exists(konnektorZertifikatPfad) ? new X509Certificate2(konnektorZertifikatPfad) : null;
        }


        private string KonnektorAdresse { get; set; }
        private Int32 VzdPort { get; set; }
        private string Zertifikat { get; set; }
        private string ZertifikatPasswort { get; set; }
        private X509Certificate2 KonnektorZertifikat { get; set; }


        /// <summary>
        /// WurdeGefunden becomes true only when an entry actually returns the certificate
        /// attribute, so a matching entry without certificates still counts as not found.
        /// Certificates from all matching entries are combined.
        /// </summary>
        public LdapSucheErgebnis ErmittelnZertifikateZuAdresse(string kimAddresse)
        {
            LdapSucheErgebnis ergebnis = new LdapSucheErgebnis();
            ergebnis.KimAdresse = kimAddresse;

            string[] suchAttributes = new string[] { "usercertificate;binary" };
            var results = DurchsuchenVzd(kimAddresse, suchAttributes);
            // The null check covers a null return from DurchsuchenVzd.
            if (results != null)
            {
                foreach (SearchResultEntry entry in results)
                {
                    foreach (DirectoryAttribute att in entry.Attributes.Values)
                    {
                        if (att.Name.ToLowerInvariant() == "usercertificate;binary")
                        {
                            ergebnis.Zertifikate.AddRange(GibBinaerAttribute(att));
                            ergebnis.WurdeGefunden = true;
                        }
                    }
                }
            }

            return ergebnis;
        }


        /// <summary>
        /// Unlike the certificate lookup, WurdeGefunden is set as soon as one entry matches, even
        /// if it carries none of the requested attributes. With several entries, single-valued
        /// fields keep the value from the last entry processed, while certificates accumulate.
        /// </summary>
        public LdapSucheErgebnis ErmittelnDatenZuAdresse(string kimAddresse)
        {
            var profOid = new ProfessionOid();
            LdapSucheErgebnis ergebnis = new LdapSucheErgebnis();
            ergebnis.KimAdresse = kimAddresse;
            string[] suchAttributes = new string[] { "usercertificate;binary", "telematikid", "displayname", "organization", "streetaddress",
                                                     "postalcode", "localityname", "stateorprovincename", "countrycode", "komledata", "professionoid"}; 

            var results = DurchsuchenVzd(kimAddresse, suchAttributes);
            if (results != null && results.Count > 0)
            {
                ergebnis.WurdeGefunden = true;
                foreach (SearchResultEntry entry in results)
                {
                    foreach (DirectoryAttribute att in entry.Attributes.Values)
                    {
                        // Lowercasing makes the match independent of the casing in which the
                        // server returns attribute names.
                        switch (att.Name.ToLowerInvariant())
                        {
                            case "usercertificate;binary": { ergebnis.Zertifikate.AddRange(GibBinaerAttribute(att)); } break;
                            case "telematikid": { ergebnis.TelematikId = GibEinStringAttribute(att); } break;
                            case "displayname": { ergebnis.AnzeigeName = GibEinStringAttribute(att); } break;
                            case "organization": { ergebnis.PraxisName = GibEinStringAttribute(att); } break;
                            case "streetaddress": { ergebnis.Strasse = GibEinStringAttribute(att); } break;
                            case "postalcode": { ergebnis.Plz = GibEinStringAttribute(att); } break;
                            case "localityname": { ergebnis.Ort = GibEinStringAttribute(att); } break;
                            case "stateorprovincename": 
                            {
                                ergebnis.Region = GibEinStringAttribute(att);
                                // A lone "-" is treated as no region, so Region ends up empty.
                                if (ergebnis.Region == "-") ergebnis.Region = "";
                            } break;
                            case "countrycode": { ergebnis.Land = GibEinStringAttribute(att); } break;
                            case "komledata":
                            {
                                string komle = GibStringAttribute(att).FirstOrDefault(a => a.ToLower().Contains(kimAddresse.ToLower()));
                                if(komle != null)
                                {
                                    // Without a comma, Split returns the whole value, so
                                    // KimVersion is then the entire string.
                                    string[] test = komle.Split(',');
                                    ergebnis.KimVersion = test[0];
                                }
                            } break;
                            // Bezeichnung stays null when the entry has no professionoid
                            // attribute.
                            case "professionoid": { ergebnis.Bezeichnung = profOid.GibBezeichnung(GibEinStringAttribute(att)); } break;
                        }
                    }
                }
            }

            return ergebnis;
        }


        /// <summary>
        /// The connection is disposed by the using block right after the single search, so nothing
        /// is reused between calls.
        /// </summary>
        private SearchResultEntryCollection DurchsuchenVzd(string kimAddresse, string[] suchAttribute)
        {
            SearchResultEntryCollection results = null;
            try
            {
                using (LdapConnection connection = new LdapConnection(new LdapDirectoryIdentifier(KonnektorAdresse, VzdPort)))
                {
                    // LDAP version 3 with SSL means the TLS handshake, including the client
                    // certificate added below, happens before Bind.
                    connection.SessionOptions.ProtocolVersion = 3;
                    connection.SessionOptions.SecureSocketLayer = true;
                    // mit hinterlegtem Serverzertifikat des Konnektors gilt nur dieses, sonst prüft Windows Kette und Namen
                    if (KonnektorZertifikat != null) connection.SessionOptions.VerifyServerCertificate = VerifizierenServerZertifikat;
                    // The certificate file is loaded anew on every search; a wrong path or
                    // password throws and is wrapped into VzdException by the general catch.
                    X509Certificate2 cert = new X509Certificate2(Zertifikat, ZertifikatPasswort);
                    connection.ClientCertificates.Add(cert);
                    connection.AuthType = AuthType.Basic;
                    
                    connection.Bind();
                    // Escaping keeps the address from changing the filter structure. Example:
                    // a*b(c) becomes a\2ab\28c\29.
                    string suchstring = "(&(mail=" + MaskierenFilterWert(kimAddresse) + "))";
                    // OneLevel searches only the direct children of dc=data,dc=vzd, not deeper
                    // entries.
                    SearchRequest request = new SearchRequest("dc=data,dc=vzd", suchstring, SearchScope.OneLevel, suchAttribute);
                    results = ((SearchResponse)connection.SendRequest(request)).Entries;
                }
            }
            catch (DirectoryOperationException ex)
            {
                string ausnahme;
                SearchResponse dirResponse = ex.Response as SearchResponse;
                // When the failure carries a SearchResponse, the message starts with its LDAP
                // result code in brackets, followed by the server's error text.
                if (dirResponse != null) ausnahme = "[" + dirResponse.ResultCode.ToString() + "] " + dirResponse.ErrorMessage;
                else ausnahme = "Ausnahme bei der LDAP-Suche";
                throw new VzdException(ausnahme, ex) { KimAdresse = kimAddresse };
            }
            catch (Exception ex)
            {
                // Failures other than VzdException, such as connection, bind or certificate
                // loading errors, are wrapped with the address attached.
                if(ex is VzdException == false) throw new VzdException("Ausnahme bei der LDAP-Suche", ex) { KimAdresse = kimAddresse };
            }

            return results;
        }


        private static string MaskierenFilterWert(string wert)
        {
            if (wert == null) return "";
            // Backslash is replaced first; replacing it later would escape again the backslashes
            // the other replacements insert. A null value yields the filter (&(mail=)).
            return wert.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }


        /// <summary>
        /// Returns all values converted to strings, or an empty list when the attribute has none.
        /// </summary>
        private List<string> GibStringAttribute(DirectoryAttribute attribute)
        {
            List<string> werte = new List<string>();
            if (attribute.Count > 0)
            {
                werte.AddRange(attribute.GetValues(typeof(string)).Cast<string>());
            }

            return werte;
        }

        private string GibEinStringAttribute(DirectoryAttribute attribute)
        {
            string wert = "";
            if (attribute.Count > 0)
            {
                // Only the first value is used; further values are ignored, and an attribute
                // without values gives an empty string.
                wert = attribute.GetValues(typeof(string)).Cast<string>().ElementAt(0);
            }

            return wert;
        }


        private List<byte[]> GibBinaerAttribute(DirectoryAttribute attribute)
        {
            List<byte[]> werte = new List<byte[]>();
            if (attribute.Count > 0)
            {
                // Each value stays a separate byte array, one per certificate.
                werte.AddRange(attribute.GetValues(typeof(byte[])).Cast<byte[]>());
            }

            return werte;
        }


        /// <summary>
        /// Accepts the server exactly when its raw certificate bytes equal those of the stored
        /// connector certificate, so chain and host name play no part in this check.
        /// </summary>
        private Boolean VerifizierenServerZertifikat(LdapConnection connection, X509Certificate certificate)
        {
            return certificate.GetRawCertData().SequenceEqual(KonnektorZertifikat.GetRawCertData());
        }
    }
}
