/*
 * Provides helpers around one EauSendDto: building its FHIR XML and reading single values from its
 * key/value blocks. It also looks up a recipient mail address by LDAP on the connector host and
 * stores gzip-compressed bundle XML under ElPfad. Kontext and the logger fall back to the shared
 * EauClient.Kontext and Logger.Instance when they are not passed in.
 */
using Hl7.Fhir.Rest;
using Hl7.Fhir.Serialization;
using Prilaria.Common;
using Prilaria.Connect.Helper;
using Prilaria.Eau.Dto;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Prilaria.Eau
{
    public class EauHelper
    {
        Kontext _kontext;
        ILogger _logger;

        public EauHelper(Kontext kontext, ILogger logger = null)
        {
            _kontext = kontext ?? EauClient.Kontext;
            _logger = logger ?? Logger.Instance;
        }
        /// <summary>
        /// Uses the storno generator for cancelled records and the normal generator otherwise.
        /// Returns pretty-printed FHIR XML together with the id that the generator assigned to the
        /// bundle it built.
        /// </summary>
        public (string, string) GetEauXml(EauSendDto dto)
        {
            Hl7.Fhir.Model.Resource fhir = null;
            string id = null;
            if (dto.Storniert)
            {
                var stornoGenerator = new EauStorno();
                fhir = stornoGenerator.GetEauStorno(_kontext, dto);
                id = stornoGenerator.Id;
            }
            else
            {
                var eauGenerator = new Eau();
                fhir = eauGenerator.GetEau(_kontext, dto);
                id = eauGenerator.Id;
            }

            var serializer = new FhirXmlSerializer(new SerializerSettings() { Pretty = true });
            // SummaryType.False serializes the full resource rather than a summary.
            var xml = serializer.SerializeToString(fhir, SummaryType.False);
            return (xml, id);
        }

        public string GetDomainId(EauSendDto dto)
        {
            var kopf = new Properties(dto.Kopf);

            return kopf["Kopf_KTIK"];
        }

        public string GetPatient(EauSendDto dto)
        {
            var more = new Properties(dto.More);
            var kopf = new Properties(dto.Kopf);

            var geboren = kopf["Kopf_Geboren"];
            var name = kopf["Kopf_Name"];
            var nz = more["Pat_NZusatz"];
            var vn = more["Pat_Vorn"];
            var vs = more["Pat_NVorsatz"];
            var titel = more["Pat_Tit"];

            // Only first name and last name are used, separated by one space.
            return $"{vn} {name}";
        }

        public string GetKrankenkasse(EauSendDto dto)
        {
            var kopf = new Properties(dto.Kopf);

            var kasse = kopf["Kopf_Kasse"];

            return kasse;
        }

        public bool GetHzV(EauSendDto dto)
        {
            var more = new Properties(dto.More);

            var pseudoHzv = more["Pat_HzV"];

            // True only for the exact value "HBW".
            return pseudoHzv == "HBW";
        }

        public string GetLanrAutor(EauSendDto dto)
        {
            // The LANR is read from the Arzt block, despite the variable's name.
            var kopf = new Properties(dto.Arzt);

            return kopf["LANR_A"];
        }

        public string GetEmpfaengerMail(string ik)
        {
            string email = null;


            var suchanfrage = new List<KeyValuePair<string, string>>();
            suchanfrage.Add(new KeyValuePair<string, string>("domainid", ik));
            // The search filters on the given IK as domainid and on entry type "5".
            suchanfrage.Add(new KeyValuePair<string, string>("entrytype", "5"));

            try
            {
                // Connects to the connector host on port 636 using the connector client
                // certificate.
                var ldap = new LdapClient(_kontext.KonnektorDaten.Hostname, 636, _kontext.KonnektorCert, null);
                var usr = ldap.GetUsersFromLDAP(suchanfrage);
                // A mail is returned only when exactly one directory entry matches. Zero or
                // several matches, or any error, give null.
                if (usr.Count == 1)
                {
                    var mail = usr.First().Mail?.FirstOrDefault();
                    if (!string.IsNullOrEmpty(mail))
                    {
                        email = mail;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
            }

            return email;
        }

        public string GetEmpfaengerMail(List<string> iks)
        {
            string email = null;
            try
            {
                var ldap = new LdapClient(_kontext.KonnektorDaten.Hostname, 636, _kontext.KonnektorCert, null);
                // Takes the first entry found for the list of IKs. No match or an error gives
                // null.
                var usr = ldap.GetUsersFromLDAP(iks).FirstOrDefault();
                if (usr != null)
                {
                    var mail = usr.Mail?.FirstOrDefault();
                    if (!string.IsNullOrEmpty(mail))
                    {
                        email = mail;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
            }

            return email;
        }

        public string GetMessageId(string back)
        {
            var props = new Properties(back);
            return props["MessageID"];
        }

        public string GetBundleXmlPfad(string bundleId)
        {
            // For example, bundle id "x" gives ElPfad\Connect\eAUBundles\x.xml.gz.
            return System.IO.Path.Combine(_kontext.ElPfad, "Connect", "eAUBundles", bundleId + ".xml.gz");
        }

        public void SaveCompressedBundle(string xml, string bundleId)
        {
            try
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(_kontext.ElPfad, "Connect", "eAUBundles"));
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                // FileMode.Create replaces an existing file for the same bundle id. The using
                // blocks dispose the gzip stream before the file stream.
                using (var stream = new FileStream(GetBundleXmlPfad(bundleId), FileMode.Create))
                using (var archiveStream = new GZipStream(stream, CompressionLevel.Optimal))
                {
                    archiveStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, so the caller cannot tell whether the file was
                // written.
                _logger.Error(e);
            }
        }

    }
}
