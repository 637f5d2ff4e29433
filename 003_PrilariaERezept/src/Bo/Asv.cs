using Prilaria.ERezept.Helfer;
using System;

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  /// Specialist-care team membership; links a practitioner to an ASV team number.
  /// </summary>
  internal class Asv : Profil
  {
    #region Autoproperties

    /// <summary>
    ///   Die ASV-Nummer
    /// </summary>
    public string AsvNummer { get; set; }

    /// <summary>
    ///   Die ArztReferenz
    /// </summary>
    public Arzt ArztReferenz { get; set; }

    #endregion

    #region Konstruktor

    /// <summary>
    ///   Erstellt ein <see cref="Asv" />-Objekt
    /// </summary>
    public Asv()
    {
      ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_PractitionerRole";
      ProfilVersion = Umgebung.Instanz.KbvForVersion;
      AsvNummer = "";
      // ArztReferenz must be set before conversion; while it is null, WandelnInFhir throws and
      // surfaces as ErezeptException.
      ArztReferenz = null;
    }

    #endregion

    #region IFhirWandlung-Implementation

    /// <summary>
    ///   Die lokale Url
    /// </summary>
    public override string LokaleUrl => $"PractitionerRole/{ObjektId}";

    /// <summary>
    ///   Wandelt die Daten in FHIR-Daten um
    /// </summary>
    /// <returns>Die FHIR-Daten</returns>
    /// <exception cref="ErezeptException">Bei einem Fehler</exception>
    public override Hl7.Fhir.Model.Resource WandelnInFhir()
    {
      var asv = new Hl7.Fhir.Model.PractitionerRole();

      try
      {
        asv.Id = ObjektId;
        asv.Meta = WandelnInMeta();

        // The reference uses the practitioner's local URL, so both resources must share one bundle
        // with matching ids.
        asv.Practitioner = new Hl7.Fhir.Model.ResourceReference(ArztReferenz.LokaleUrl);

        asv.Organization = new Hl7.Fhir.Model.ResourceReference();
        asv.Organization.Identifier = new Hl7.Fhir.Model.Identifier();
        asv.Organization.Identifier.System = "http://fhir.de/NamingSystem/asv/teamnummer";
        // The team number is cut to its first 9 characters.
        asv.Organization.Identifier.Value = AsvNummer.Left(9);
      }
      catch (Exception e)
      {
        throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-ASV-Daten", e);
      }

      return asv;
    }

    #endregion
  }
}
