/*
 * Reads a health-insurance error response, given as an XML FHIR OperationOutcome, into a flat
 * object that holds ids, an error code and a display text. Nothing is extracted unless the outcome
 * declares the expected profile; otherwise an object with all fields null is returned.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using System.Linq;
    using Hl7.Fhir.Model;
    using Hl7.Fhir.Serialization;

    public class EauFehlermeldung
    {
        public string Id { get; set; }

        public string BundleId { get; set; }

        public string MessageId { get; set; }

        public string Code { get; set; }

        public string Display { get; set; }

        public static EauFehlermeldung Parse(string xml)
        {
            var objekt = new EauFehlermeldung();
            var fhirXmlParser = new FhirXmlParser();
            var operationOutCome = fhirXmlParser.Parse<OperationOutcome>(xml);
            // The profile must match exactly, including its version suffix; any other version
            // yields an empty result.
            if (operationOutCome.Meta.Profile.Any(p => p == "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_health_insurance_Practitioner|1.1.0"))
            {
                // Issues are processed in order and later values overwrite earlier ones, so when
                // there are several issues, the last matching value wins for each field.
                foreach (var issue in operationOutCome.Issue)
                {
                    var exIdentifier = issue.GetExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_EAU_health_insurance_Practitioner_Identifier");
                    var exBundle = exIdentifier?.GetExtension("Bundle-Identifier");
                    if (exBundle != null)
                    {
                        var bundleId = exBundle.Value as Identifier;
                        if (bundleId != null && bundleId.System == "urn:ietf:rfc:3986")
                        {
                            // Id first takes the full bundle identifier; a Message-ID found
                            // further down replaces it.
                            objekt.Id = bundleId.Value;
                            if (bundleId.Value != null && bundleId.Value.StartsWith("urn:uuid:"))
                            {
                                // Strips the 9-character urn:uuid: prefix, so urn:uuid:1234 gives
                                // 1234, which is the bare Guid text that ToUrnUuid prefixed.
                                objekt.BundleId = bundleId.Value.Substring(9);
                            }
                        }
                    }

                    var exMessage = exIdentifier?.GetExtension("Message-ID");
                    if (exMessage != null)
                    {
                        var messageId = exMessage.Value as Identifier;
                        if (messageId != null && messageId.System == "https://fhir.kbv.de/NamingSystem/KBV_NS_EAU_Message_ID_KIM")
                        {
                            objekt.Id = messageId.Value;
                            objekt.MessageId = messageId.Value;
                        }
                    }

                    // Only codings from the insurer error code system are copied; if several
                    // match, the last one is kept.
                    foreach (var coding in issue.Details.Coding)
                    {
                        if (coding.System == "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_EAU_AU_ERROR_KASSE")
                        {
                            objekt.Code = coding.Code;
                            objekt.Display = coding.Display;
                        }
                    }
                }
            }

            return objekt;
        }
    }
}
