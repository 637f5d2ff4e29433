/*
 * Maps insurance data onto a FHIR Coverage for the patient in Versicherter. Four optional
 * statutory-insurance codes become Coding extensions only when they are non-empty. The insurance
 * kind becomes the type, and the payer is a single identifier-only reference that carries the IK
 * number and the name, optionally with an alternative IK extension.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using System.Collections.Generic;
    using Hl7.Fhir.Model;

    public class EauCoverage : ProfilBase
    {
        public EauCoverage()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Coverage";
            Version = new Version(1, 1, 0);
            Id = Guid.NewGuid();
        }

        public string BesonderePersonenGruppe { get; set; }

        public string DmpKennzeichen { get; set; }

        public string Versichertenart { get; set; }

        public string WOP { get; set; }

        public EauPatient Versicherter { get; set; }
        public string KostentraegerArt { get; set; }
        public string Ik { get; set; }
        public string SonderIk { get; set; }
        public string Kostentraegername { get; set; }
        public DateTime? VersicherungsEnde { get; set; }

        public override Resource ToFhir()
        {
            var kt = new Coverage();
            kt.Id = Id.ToString();
            kt.Meta = new Meta();
            kt.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            // A null or empty code is left out entirely instead of being written as an empty
            // Coding.
            if (!String.IsNullOrEmpty(BesonderePersonenGruppe))
            {
                var bpg = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_PERSONENGRUPPE", BesonderePersonenGruppe);
                kt.AddExtension("http://fhir.de/StructureDefinition/gkv/besondere-personengruppe", bpg);
            }

            if (!String.IsNullOrEmpty(DmpKennzeichen))
            {
                var dmp = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_DMP", DmpKennzeichen);
                kt.AddExtension("http://fhir.de/StructureDefinition/gkv/dmp-kennzeichen", dmp);
            }

            if (!String.IsNullOrEmpty(Versichertenart))
            {
                var vrt = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_VERSICHERTENSTATUS", Versichertenart);
                kt.AddExtension("http://fhir.de/StructureDefinition/gkv/versichertenart", vrt);
            }

            if (!String.IsNullOrEmpty(WOP))
            {
                var wop = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ITA_WOP", WOP);
                kt.AddExtension("http://fhir.de/StructureDefinition/gkv/wop", wop);
            }

            kt.Status = FinancialResourceStatusCodes.Active;
            kt.Type = new CodeableConcept();
            // Unlike the extensions, KostentraegerArt, Ik and Kostentraegername are written
            // unconditionally, whatever their value.
            kt.Type.Coding.Add(new Coding("http://fhir.de/CodeSystem/versicherungsart-de-basis", KostentraegerArt));
            // Versicherter must be set; its Id links the coverage to the patient resource, and a
            // null value throws here.
            kt.Beneficiary = new ResourceReference($"Patient/{Versicherter.Id.ToString()}");
            kt.Payor = new List<ResourceReference>();
            var payor = new ResourceReference();
            payor.Identifier = new Identifier("http://fhir.de/sid/arge-ik/iknr", Ik);
            payor.DisplayElement = new FhirString(Kostentraegername);
            kt.Payor.Add(payor);
            // The alternative IK is attached to the payer reference, next to the regular IK, not
            // to the Coverage.
            if (!String.IsNullOrEmpty(SonderIk))
            {
                var sonderIk = new Identifier("http://fhir.de/sid/arge-ik/iknr", SonderIk);
                payor.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_Alternative_IK", sonderIk);
            }

            // Only an end date is written, so the period has no start; the period is omitted when
            // VersicherungsEnde is null.
            if (VersicherungsEnde.HasValue)
            {
                var vEnde = new Period();
                vEnde.End = VersicherungsEnde.Value.ToString("yyyy-MM-dd");
                kt.Period = vEnde;
            }

            return kt;
        }
    }
}
