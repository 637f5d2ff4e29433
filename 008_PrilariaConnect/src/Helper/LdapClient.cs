/*
 * Queries an LDAP directory over LDAPS and turns each returned entry into a KimUser. Both
 * GetUsersFromLDAP overloads build a filter string, open a fresh connection, bind and run a
 * one-level search under LdapBase. Each then passes the entries to GetUsersFromSearchResultEntry,
 * which maps attributes case-insensitively onto user fields. A search that exceeds the server's
 * size limit still returns the entries that did arrive. Errors are logged and reported through
 * HatFehler and Fehlermeldung instead of being thrown, so callers must check these properties
 * after a call.
 */
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Prilaria.Connect.Helper
{
    public class LdapClient
    {
        /// <summary>
        /// Search base used for every query. The constructor copies it into LdapBase, and callers
        /// can overwrite that property afterwards.
        /// </summary>
        const string LDAP_BASE = "dc=data,dc=vzd";
        /// <summary>
        /// Standard LDAPS port. It replaces a port argument of 0, so LdapClient(host, 0) connects
        /// to host:636.
        /// </summary>
        const int LDAPS_PORT = 636;

        private ILogger _logger;
        private X509Certificate2 _cert;

        public string LdapHost { get;   set; }
        public int LdapPort { get;   set; }
        public string LdapBase { get;   set; }
        public  bool IstTest { get; private set; }

        /// <summary>
        /// Set together with HatFehler whenever a search fails or is truncated. Nothing in this
        /// class resets either property, so after one failed call they stay set through later
        /// successful calls.
        /// </summary>
        public string Fehlermeldung { get; set; }

        public bool HatFehler { get; set; }
        public LdapClient(
            string ldapHost,
            int ldapPort,
            X509Certificate2 cert = null,
            ILogger logger = null)
        {
            // Falls back to the shared Logger.Instance as it is when the client is constructed. A
            // logger swapped in later is not picked up.
            _logger = logger ?? Logger.Instance;
            LdapHost = ldapHost;
            LdapBase = LDAP_BASE;
            LdapPort = ldapPort == 0 ? LDAPS_PORT : ldapPort;
            _cert = cert;
        }

        /// <summary>
        /// Returns every value of the attribute converted to string, or an empty list when the
        /// attribute has no values. Callers can therefore use FirstOrDefault and get null for an
        /// empty attribute.
        /// </summary>
        private List<string> GetStringAttribute(DirectoryAttribute attribute)
        {
            List<string> list = new List<string>();
            if (attribute.Count > 0)
            {
                list.AddRange(attribute.GetValues(typeof(string)).Cast<string>());
            }
            return list;
        }

        /// <summary>
        /// Builds one KimUser per entry, in result order. Single-valued fields take the first value
        /// of their attribute. Attributes not listed in the switch, and the explicitly skipped sn,
        /// givenname and entrytype, leave the user unchanged.
        /// </summary>
        public List<KimUser> GetUsersFromSearchResultEntry(SearchResultEntryCollection searchResults)
        {
            List<KimUser> erg = new List<KimUser>();
            foreach (SearchResultEntry searchResult in searchResults)
            {
                var user = new KimUser();
                foreach (DirectoryAttribute attribute in searchResult.Attributes.Values)
                {
                    // Lower-casing makes matching independent of the case the server reports, so
                    // "postalCode" and "POSTALCODE" both reach the postalcode case.
                    var forKey = attribute.Name.ToLowerInvariant();
                    switch (forKey)
                    {
                        case "sn":
                            break;
                        // Both "st" and "stateorprovincename" write Bundesland. If an entry
                        // carries both, the one enumerated later wins.
                        case "st":
                            user.Bundesland = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        case "cn":
                            user.Name = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        case "streetaddress":
                        case "street":
                            user.Adresse = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        case "postalcode":
                            user.Plz = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        case "l":
                        case "localityname":
                            user.Ort = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        case "stateorprovincename":
                            user.Bundesland = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        case "organization":
                            user.Organisation = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        case "domainid":
                            user.DomainId = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        case "specialization":
                            // A new list is created here, so Fachgebiete stays null for entries
                            // without this attribute. Empty values are dropped, so ["", "X"]
                            // yields ["X"].
                            user.Fachgebiete = new List<string>();
                            foreach (var value in GetStringAttribute(attribute))
                            {
                                if (!string.IsNullOrEmpty(value))
                                {
                                    user.Fachgebiete.Add(value);
                                }
                            }
                            break;
                        // bool.TryParse accepts "true" or "false" in any case. Any other value, or
                        // a missing attribute, leaves IstArzt at false.
                        case "personalentry":
                            var flag = GetStringAttribute(attribute).FirstOrDefault();
                            if (!string.IsNullOrEmpty(flag) && bool.TryParse(flag, out var istArzt))
                            {
                                user.IstArzt = istArzt;
                            }
                            break;
                        case "professionoid":
                            // Values of this attribute are only written to the console and are not
                            // stored on the user.
                            foreach (var value in GetStringAttribute(attribute))
                            {
                                Console.WriteLine($"{forKey}: {value}");
                            }
                            break;
                        case "title":
                            user.Titel = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        // Mail keeps all values rather than only the first one, because an entry
                        // can list several addresses.
                        case "mail":
                            user.Mail = GetStringAttribute(attribute);
                            break;
                        case "givenname":
                            break;
                        case "entrytype":
                            break;
                        case "displayname":
                            user.Anzeigename = GetStringAttribute(attribute).FirstOrDefault();
                            break;
                        default:
                            break;
                    }
                }
                // The user is added even if none of its attributes matched, so the output has
                // exactly one element per entry.
                erg.Add(user);
            }
            return erg;
        }

        /// <summary>
        /// Escapes the characters that have special meaning in LDAP filter values as a backslash
        /// plus two hex digits. For example, "a*(b)" becomes "a\2a\28b\29". This stops user input
        /// from adding wildcards or extra filter terms.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // Null and empty input are returned unchanged. When such a value is concatenated into
            // a filter, it contributes no characters.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var sb = new StringBuilder();
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\':
                        sb.Append("\\5c");
                        break;
                    case '*':
                        sb.Append("\\2a");
                        break;
                    case '(':
                        sb.Append("\\28");
                        break;
                    case ')':
                        sb.Append("\\29");
                        break;
                    case '\0':
                        sb.Append("\\00");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// ANDs one term per recognised key and silently ignores unknown keys. Most keys produce
        /// substring matches, so [("nachname","Mü(ller"), ("plz","12")] gives
        /// "(&amp;(sn=*Mü\28ller*)(postalCode=*12*))". An empty list gives "(&amp;)".
        /// </summary>
        string BuildFilter(List<KeyValuePair<string, string>> parameter)
        {
            var filter = "(&";
            foreach (var par in parameter)
            {
                switch (par.Key)
                {
                    case "vorname":
                        filter += "(givenName=*" + EscapeFilterValue(par.Value) + "*)";
                        break;
                    case "nachname":
                        filter += "(sn=*" + EscapeFilterValue(par.Value) + "*)";
                        break;
                    case "stadt":
                        filter += "(localityName=*" + EscapeFilterValue(par.Value) + "*)";
                        break;
                    case "plz":
                        filter += "(postalCode=*" + EscapeFilterValue(par.Value) + "*)";
                        break;
                    case "mail":
                        filter += "(mail=*" + EscapeFilterValue(par.Value) + "*)";
                        break;
                    case "person":
                        filter += "(personalEntry=*" + EscapeFilterValue(par.Value) + "*)";
                        break;
                    case "name":
                        filter += "(displayName=*" + EscapeFilterValue(par.Value) + "*)";
                        break;
                    case "organisation":
                        filter += "(organization=*" + EscapeFilterValue(par.Value) + "*)";
                        break;
                    // Ignores its value and only requires that some mail attribute exists.
                    case "nurmail":
                        filter += "(mail=*)";
                        break;
                    // Unlike the keys above, domainid and entrytype match the escaped value
                    // exactly, with no surrounding wildcards.
                    case "domainid":
                        filter += "(domainid=" + EscapeFilterValue(par.Value) + ")";
                        break;
                    case "entrytype":
                        filter += $"(entryType={EscapeFilterValue(par.Value)})";
                        break;
                    // ORs the same substring over organization, sn, cn and displayname, so a
                    // single search term can hit any of these four fields.
                    case "alles":
                        filter += $"(|(organization=*{EscapeFilterValue(par.Value)}*)(sn=*{EscapeFilterValue(par.Value)}*)(cn=*{EscapeFilterValue(par.Value)}*)(displayname=*{EscapeFilterValue(par.Value)}*))";
                        break;
                }
            }

            // Closes the "(&" opened at the start, so the result always has balanced parentheses
            // regardless of how many terms were added.
            return filter+")";
        }

        /// <summary>
        /// Free-text search. The parameter list goes through BuildFilter, and the results or errors
        /// are reported as described for the class.
        /// </summary>
        public List<KimUser> GetUsersFromLDAP(List<KeyValuePair<string, string>> parameter)
        {

            var filter = BuildFilter(parameter);

            List<KimUser> erg = new List<KimUser>();

            _logger.Debug($"LdapClient::GetUsersFromLDAP() {LdapHost} {LdapPort.ToString()}");
            using (LdapConnection connection = new LdapConnection(new LdapDirectoryIdentifier(LdapHost, LdapPort)))
            {
                // The connection starts as an anonymous LDAPv3 session over SSL. The certificate
                // branch below changes the auth type only when a client certificate was supplied.
                connection.AuthType = AuthType.Anonymous;
                connection.SessionOptions.ProtocolVersion = 3;
                connection.SessionOptions.SecureSocketLayer = true;
                // With a certificate, it is offered for the TLS handshake and the bind switches to
                // Basic.
                if (_cert != null)
                {
                    connection.ClientCertificates.Add(_cert);
                    connection.AuthType = AuthType.Basic;

                }
                try
                {
                    // Bind and search sit inside the try, so connection failures, bind failures
                    // and search failures all end in the catch blocks instead of reaching the
                    // caller.
                    connection.Bind();
                    // OneLevel returns only the direct children of LdapBase, not deeper
                    // descendants.
                    SearchRequest request = new SearchRequest(LdapBase, filter, SearchScope.OneLevel);
                    var response = (SearchResponse)connection.SendRequest(request);
                    var searchResults = response.Entries;
                    var ldapUsers = GetUsersFromSearchResultEntry(searchResults);
                    erg.AddRange(ldapUsers);
                }
                catch (DirectoryOperationException duex)
                {
                    _logger.Error(duex);
                    // The size-limit case keeps a partial result. Any other
                    // DirectoryOperationException is logged and yields an empty result with
                    // HatFehler set.
                    if (duex.Response?.ResultCode == ResultCode.SizeLimitExceeded)
                    {
                        HatFehler = true;
                        Fehlermeldung = "Zuviele Ergebnisse Bitte die Auswahl einschränken.";
                        // When the exception carries a SearchResponse, the entries received before
                        // the limit was hit are mapped and returned. The message is then replaced
                        // with one that includes their count.
                        if (duex.Response is SearchResponse sr)
                        {
                            List<KimUser> teilErgebnis = GetUsersFromSearchResultEntry(sr.Entries);
                            erg.AddRange(teilErgebnis);
                            // If 500 entries arrived before the limit, the message reads "Zuviele
                            // Ergebnisse (mehr als 500). ...".
                            Fehlermeldung = $"Zuviele Ergebnisse (mehr als {sr?.Entries?.Count}). Bitte die Auswahl einschränken.";
                        }

                    }
                    else
                    {
                        HatFehler = true;
                        Fehlermeldung = duex.Message;
                    }
                }
                catch (LdapException le)
                {
                    // Covers connection-level failures such as an unreachable host or a failed
                    // bind. These yield an empty list, with the exception message stored in
                    // Fehlermeldung.
                    _logger.Error(le);
                    Console.WriteLine(le);
                    HatFehler = true;
                    Fehlermeldung = le.Message;
                }
            }
            // A new list is returned on every path. It is empty after a failure and partial after
            // a size-limit hit.
            return erg;
        }

        /// <summary>
        /// Looks up entries by a list of domain ids. It connects, handles errors and maps results
        /// exactly like the other overload, but builds its own filter.
        /// </summary>
        public  List<KimUser> GetUsersFromLDAP(List<string> iks)
        {
            // ORs one exact domainid term per id and ANDs the result with entrytype=5. For
            // ["123","456"] the filter is "(&(|(domainid=123)(domainid=456))(entrytype=5))".
            string filter = "(&(|";
            foreach (string iknr in iks)
            {
                filter += "(domainid=" + EscapeFilterValue(iknr) + ")";
            }
            filter += ")(entrytype=5))";

            List<KimUser> erg = new List<KimUser>();

            _logger.Debug($"LdapClient::GetUsersFromLDAP() {LdapHost} {LdapPort.ToString()}");
            // The finished filter is logged before connecting, so the exact query can be found in
            // the log.
            _logger.Debug($"Filter:{filter}");

            using (LdapConnection connection = new LdapConnection(new LdapDirectoryIdentifier(LdapHost, LdapPort)))
            {
                connection.AuthType = AuthType.Anonymous;
                connection.SessionOptions.ProtocolVersion = 3;
                connection.SessionOptions.SecureSocketLayer = true;
                if (_cert != null)
                {
                    connection.ClientCertificates.Add(_cert);
                    connection.AuthType = AuthType.Basic;

                }
                try
                {
                    connection.Bind();
                    SearchRequest request = new SearchRequest(LdapBase, filter, SearchScope.OneLevel);
                    var response = (SearchResponse)connection.SendRequest(request);
                    var searchResults = response.Entries;
                    var ldapUsers = GetUsersFromSearchResultEntry(searchResults);
                    erg.AddRange(ldapUsers);
                }
                catch (DirectoryOperationException duex)
                {
                    _logger.Error(duex);
                    // The result-code check is null-safe because an exception may carry no
                    // response. In that case the else branch reports the exception message.
                    if (duex.Response?.ResultCode == ResultCode.SizeLimitExceeded)
                    {
                        HatFehler = true;
                        Fehlermeldung = "Zuviele Ergebnisse Bitte die Auswahl einschränken.";
                        if (duex.Response is SearchResponse sr)
                        {
                            List<KimUser> teilErgebnis = GetUsersFromSearchResultEntry(sr.Entries);
                            erg.AddRange(teilErgebnis);
                            Fehlermeldung = $"Zuviele Ergebnisse (mehr als {sr?.Entries?.Count}). Bitte die Auswahl einschränken.";
                        }

                    }
                    else
                    {
                        HatFehler = true;
                        Fehlermeldung = duex.Message;
                    }
                }
                catch (LdapException le)
                {
                    _logger.Error(le);
                    Console.WriteLine(le);
                    HatFehler = true;
                    Fehlermeldung = le.Message;
                }
            }
            return erg;
        }
    }
}
