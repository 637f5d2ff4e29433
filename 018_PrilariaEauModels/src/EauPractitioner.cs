/*
 * Converts a physician's LANR, name parts, title and professional details into a FHIR Practitioner
 * with the profile and Guid from the constructor. The name is assembled the same way as in
 * EauPatient, with a combined family text plus one extension per part. Two qualification entries
 * are always appended: one coded from Qualifikation and one carrying Berufsbezeichnung as text.
 */
using Hl7.Fhir.Model;
using System;


namespace Prilaria.Eau.Models
{
    public class EauPractitioner : ProfilBase
    {
        public string Lanr { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public string Namenszusatz { get; set; }
        public string Vorsatzwort { get; set; }
        /// <summary>
        /// Default code for the first qualification entry unless the caller sets another.
        /// </summary>
        public string Qualifikation { get; set; } = "00";
        public string Titel { get; set; }
        /// <summary>
        /// Default text for the second qualification entry; ToFhir replaces an empty value with
        /// "Arzt".
        /// </summary>
        public string Berufsbezeichnung { get; set; } = "Hausarzt";

        public EauPractitioner()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Practitioner";
            Version = new Version(1, 1, 0);

            Id = Guid.NewGuid();
        }


        public override Resource ToFhir()
        {
            var pracr = new Hl7.Fhir.Model.Practitioner();
            // This is the same Guid string that EauStornoComposition and EauServiceRequest put
            // into their Practitioner references, so those references point to this resource.
            pracr.Id = Id.ToString();
            pracr.Meta = new Meta();
            pracr.Meta.ProfileElement.Add(new FhirUri(ProfilString));

            // The identifier is optional: without a Lanr the practitioner has no identifier at
            // all.
            if (!string.IsNullOrEmpty(Lanr))
            {
                var id = new Identifier();
                id.Use = Identifier.IdentifierUse.Official;
                id.SystemElement = new FhirUri("https://fhir.kbv.de/NamingSystem/KBV_NS_Base_ANR");
                id.ValueElement = new FhirString(Lanr);
                var type = new CodeableConcept();
                type.Coding.Add(new Coding("http://terminology.hl7.org/CodeSystem/v2-0203", "LANR"));
                id.Type = type;
                pracr.Identifier.Add(id);
            }


            var na = new HumanName();

            if (!string.IsNullOrEmpty(Titel))
            {
                var titel = new FhirString(Titel);
                titel.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
                na.PrefixElement.Add(titel);
            }

            na.Use = HumanName.NameUse.Official;
            na.GivenElement.Add(new FhirString(Vorname));

            // Namenszusatz and Vorsatzwort precede Nachname, each followed by a space; with only
            // Nachname "Weber", the family text is just "Weber" and carries only the own-name
            // extension.
            string fullName = "";

            FhirString familieName = new FhirString();
            familieName.Extension.Add(new Extension()
            {
                Url = "http://hl7.org/fhir/StructureDefinition/humanname-own-name",
                Value = new FhirString(Nachname)
            });
            if (!string.IsNullOrEmpty(Namenszusatz))
            {
                fullName += $"{Namenszusatz} ";
                familieName.Extension.Add(new Extension()
                {
                    Url = "http://fhir.de/StructureDefinition/humanname-namenszusatz",
                    Value = new FhirString(Namenszusatz)
                });
            }
            if (!string.IsNullOrEmpty(Vorsatzwort))
            {
                fullName += $"{Vorsatzwort} ";
                familieName.Extension.Add(new Extension()
                {
                    Url = "http://hl7.org/fhir/StructureDefinition/humanname-own-prefix",
                    Value = new FhirString(Vorsatzwort)
                });
            }
            fullName += Nachname;

            familieName.Value = fullName;
            na.FamilyElement = familieName;

            pracr.Name.Add(na);

            // Qualification

            var qua1 = new Practitioner.QualificationComponent();

            qua1.Code = new CodeableConcept();
            qua1.Code.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Qualification_Type", Qualifikation));

            pracr.Qualification.Add(qua1);

            var qua2 = new Practitioner.QualificationComponent();

            // Berufsbezeichnung
            var code_ = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Berufsbezeichnung", "Berufsbezeichnung");
            if (string.IsNullOrEmpty(Berufsbezeichnung))
                Berufsbezeichnung = "Arzt";
            code_.TextElement = new FhirString(Berufsbezeichnung);

            qua2.Code = code_;
            pracr.Qualification.Add(qua2);



            return pracr;
        }
    }
}
