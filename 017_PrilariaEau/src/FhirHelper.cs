/*
 * Reads an XML FHIR OperationOutcome and extracts the error code, its display text, the referenced
 * bundle id and the KIM message id. The profile entries in the resource's meta choose between two
 * branches, for profile versions 1.0.2 and 1.1.0. Both branches walk the issues the same way and
 * differ only in the code system URL that marks the error coding. Each value found is also written
 * to the console.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Hl7.Fhir.Utility;
using Prilaria.Eau.Models;
using Prilaria.TiAdapter;
using System;
using System.Linq;

namespace Prilaria.Eau
{
    public static class FhirHelper
    {
        /// <summary>
        /// The tuple order is (code, display, bundle id, message id). An element stays null when no
        /// issue carries it, and all four are null when neither profile is listed. Parser
        /// exceptions propagate. The resource must carry Meta and each issue must carry Details,
        /// because both are read directly.
        /// </summary>
        public static (string, string, string, string) ParseFehlernachricht(string xml)
        {
            FhirXmlParser fhirXmlParser = new FhirXmlParser();
            var or = fhirXmlParser.Parse<OperationOutcome>(xml);
            // Profile entries must match exactly, version suffix included. A profile listed
            // without "|1.0.2" or "|1.1.0" falls through to the all-null result.
            if (or.Meta.Profile.Any(p => p == "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_health_insurance_Practitioner|1.0.2"))
            {
                var issues = or.Issue;
                string messageId = null;
                string bundleId = null;
                string fehlerCode = null;
                string fehlerNachricht = null;

                // Each issue can overwrite the values from earlier ones, so when several issues
                // match, the last one wins.
                foreach (var issue in issues)
                {
                    var ext = issue.GetExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_EAU_health_insurance_Practitioner_Identifier");
                    var bundleIdE = ext?.GetExtension("Bundle-Identifier");
                    // Only an Identifier value with the RFC 3986 URI system is taken. An issue
                    // without the identifier extension leaves ext null, and both lookups are
                    // skipped.
                    if (bundleIdE != null && bundleIdE.Value is Identifier i1 && i1.System == "urn:ietf:rfc:3986")
                    {
                        var b = i1.Value;
                        // Strips the 9-character "urn:uuid:" prefix: "urn:uuid:abc-1" becomes
                        // "abc-1". Any other value is kept whole.
                        if (b.StartsWith("urn:uuid:"))
                        {
                            bundleId = b.Substring(9);
                            Console.WriteLine($"Bundle-ID: {b.Substring(9)}");
                        } else
                        {
                            bundleId = b;
                            Console.WriteLine($"Bundle-ID: {b}");
                        }
                    }
                    // The same variable is reused for the Message-ID sub-extension, which must use
                    // the KIM message id naming system.
                    bundleIdE = ext?.GetExtension("Message-ID");
                    if (bundleIdE != null && bundleIdE.Value is Identifier i2 && i2.System == "https://fhir.kbv.de/NamingSystem/KBV_NS_EAU_Message_ID_KIM")
                    {
                        messageId = i2.Value;
                        Console.WriteLine($"Message-ID: {i2.Value}");
                    }
                    // Every coding of the issue is checked. Only codings from the 1.0.2 error code
                    // system set the code and display.
                    foreach (var item in issue.Details.Coding)
                    {
                        if (item.System == "https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Error_Kasse")
                        {
                            fehlerCode = item.Code;
                            fehlerNachricht = item.Display;
                            Console.WriteLine($"{fehlerCode} {fehlerNachricht}");
                        }
                    }
                }
                return (fehlerCode, fehlerNachricht, bundleId, messageId);
            }
            else if (or.Meta.Profile.Any(p => p == "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_health_insurance_Practitioner|1.1.0"))
            {
                var issues = or.Issue;
                string messageId = null;
                string bundleId = null;
                string fehlerCode = null;
                string fehlerNachricht = null;

                foreach (var issue in issues)
                {
                    var ext = issue.GetExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_EAU_health_insurance_Practitioner_Identifier");
                    var bundleIdE = ext?.GetExtension("Bundle-Identifier");
                    if (bundleIdE != null && bundleIdE.Value is Identifier i1 && i1.System == "urn:ietf:rfc:3986")
                    {
                        var b = i1.Value;
                        if (b.StartsWith("urn:uuid:"))
                        {
                            bundleId = b.Substring(9);
                            Console.WriteLine($"Bundle-ID: {b.Substring(9)}");
                        }
                        else
                        {
                            bundleId = b;
                            Console.WriteLine($"Bundle-ID: {b}");
                        }
                    }
                    bundleIdE = ext?.GetExtension("Message-ID");
                    if (bundleIdE != null && bundleIdE.Value is Identifier i2 && i2.System == "https://fhir.kbv.de/NamingSystem/KBV_NS_EAU_Message_ID_KIM")
                    {
                        messageId = i2.Value;
                        Console.WriteLine($"Message-ID: {i2.Value}");
                    }
                    foreach (var item in issue.Details.Coding)
                    {
                        // The error code system used by profile 1.1.0. Codings with the 1.0.2
                        // system URL are ignored in this branch.
                        if (item.System == "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_EAU_AU_ERROR_KASSE")
                        {
                            fehlerCode = item.Code;
                            fehlerNachricht = item.Display;
                            Console.WriteLine($"{fehlerCode} {fehlerNachricht}");
                        }
                    }
                }
                return (fehlerCode, fehlerNachricht, bundleId, messageId);
            }
            else
            {
                return (null, null, null, null);
            }
        }
    }
}
