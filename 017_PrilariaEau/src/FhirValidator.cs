/*
 * Checks an XML FHIR document in two ways: locally against FHIR profiles, and remotely through an
 * HPM web service. The local validator is built lazily from profile folders on first use and then
 * shared by all later calls. Both methods report failure through their return value and log
 * exceptions instead of throwing.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Hl7.Fhir.Specification.Source;
using Hl7.Fhir.Validation;
using Prilaria.Eau;
using Prilaria.HzV.Database;
using Prilaria.HzV.Haevg.Hpm;
using System;
using System.Linq;
using System.Web.Services;

namespace Prilaria.Eau
{
    public class FhirValidator
    {
        /// <summary>
        /// Lazy in its default thread-safe mode builds the validator at most once, even under
        /// concurrent calls. If InitValidator throws, the exception is cached and rethrown on every
        /// access, and ValidateEau reports it as a failed validation.
        /// </summary>
        private static Lazy<Validator> _validator;

        static FhirValidator()
        {
            _validator = new Lazy<Validator>(InitValidator);
        }

        private static Validator InitValidator()
        {
            // Profiles are read from Fhir/Profile under EauClient.Kontext.ElPfad. That path must
            // be set before the first validation, because the built validator is kept for the life
            // of the process.
            var pathProfil = System.IO.Path.Combine(EauClient.Kontext.ElPfad, "Fhir", "Profile");

            var dirSettings = DirectorySourceSettings.CreateDefault();
            dirSettings.IncludeSubDirectories = true;
            // MultiResolver asks the sources in this order and uses the first hit, so a definition
            // in the codesystem folder takes precedence over one in the core package.
            var res = new MultiResolver(
                new DirectorySource(System.IO.Path.Combine(pathProfil, "codesystem"), dirSettings),
                new DirectorySource(System.IO.Path.Combine(pathProfil, "kbv.ita.for-1.1.0"), dirSettings),
                new DirectorySource(System.IO.Path.Combine(pathProfil, "kbv.ita.eau-1.1.1"), dirSettings),
                new DirectorySource(System.IO.Path.Combine(pathProfil, "kbv.basis-1.3.0"), dirSettings),
                new DirectorySource(System.IO.Path.Combine(pathProfil, "de.basisprofil.r4-1.3.2"), dirSettings),
                new DirectorySource(System.IO.Path.Combine(pathProfil, "hl7.fhir.r4.core-4.0.1"), dirSettings));

            // Resolved definitions are cached for 14400 seconds, which is four hours.
            // GenerateSnapshot is off, so the profiles are used with the snapshots they already
            // contain.
            var source = new CachedResolver(res,14400);
            return new Validator(new ValidationSettings() { ResourceResolver = source, GenerateSnapshot = false });
        }

        public static bool ValidateEau(string eau, out string ergebnis)
        {
            ergebnis = "Valide";
            try
            {
                FhirXmlParser fhirXmlParser = new FhirXmlParser();
                Bundle bundle = null;
                bundle = fhirXmlParser.Parse<Bundle>(eau);

                var result = _validator.Value.Validate(bundle);
                // Only errors and fatal issues fail the check. A result with warnings alone still
                // returns true, with ergebnis left as "Valide".
                var r = (result.Errors > 0 || result.Fatals > 0);
                if (r)
                    ergebnis = result.ToString();
                return !r;

            }
            catch (Exception ex)
            {
                ergebnis = "Ausnahme beim Validieren";
                Logger.Instance.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string when the service reports OK or returns null. Returns the
        /// messages joined one per line when it reports any other status, and null when an
        /// exception occurs, so callers must tell "" apart from null.
        /// </summary>
        public static string ValidateHpm(string eau, string hpm, Arzt arzt)
        {
            try
            {
                var service = new Service
                {
                    Url = hpm
                };
                var request = new ValidiereAuContainer();
                // Telefon is always the fixed value shown, and the member number falls back to a
                // fixed value when arzt.HaevgId is null. A null arzt throws here, and the method
                // returns null.
                var vertragsarzt = new Vertragsarzt
                {
                    Lanr = arzt.Lanr,
                    Bsnr = arzt.Bsnr,
                    Nachname = arzt.Nachname,
                    Vorname = arzt.Vorname,
                    Telefon = "12345678",
                    HaevgMitgliedsNummer = arzt.HaevgId ?? "12345",
                };
                // With XmlResolver set to null, LoadXml resolves no external DTDs or entities that
                // the document references.
                var fhirDokument = new System.Xml.XmlDocument { XmlResolver = null };
                fhirDokument.LoadXml(eau);
                Utils.FillAIS(request);
                request.Vertragsarzt = vertragsarzt;
                request.FhirDokument = fhirDokument;
                // A synchronous web service call to the URL passed in as hpm.
                var val = service.ValidiereAu(request);
                if (val != null && val.Status != ResultatStatus.OK)
                {
                    return string.Join(Environment.NewLine, val.Meldungen.Select(m => m.Nachricht));
                }

                return "";
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return null;
        }
    }
}
