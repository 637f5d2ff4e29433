/*
 * Extension that builds a relative FHIR reference "TypeName/Id", for example "Patient/42" for a
 * Patient resource with Id 42.
 */
namespace Prilaria.Eau
{
    public static class FhirExtensions
    {
        public static Hl7.Fhir.Model.ResourceReference GetRelativeReference(this Hl7.Fhir.Model.Resource resource)
        {
            return new Hl7.Fhir.Model.ResourceReference($"{resource.TypeName}/{resource.Id}");
        }
    }
}
