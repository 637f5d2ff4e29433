/*
 * Models a prescribing practitioner and turns it into a FHIR Practitioner resource for the
 * prescription bundle. The constructor sets the profile URL and version and fills every string
 * with "". ObjektId derives and caches a resource id from Lanr, and LokaleUrl builds the
 * "Practitioner/{id}" reference that other resources such as Asv point to. WandelnInFhir compares
 * the current time with the profile switch time in Umgebung to decide whether the newer title
 * coding is written, and it wraps any failure in an ErezeptException.
 */
using System;
using Prilaria.ERezept.Helfer;

// ReSharper disable VirtualMemberCallInConstructor

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  ///   Repräsentiert einen Arzt (Ausstellers)
  /// </summary>
  internal class Arzt : Profil
  {
    #region Felder

    /// <summary>
    /// Backing field for ObjektId; the empty string means no id has been assigned or derived yet.
    /// </summary>
    private string _objektId;

    #endregion

    #region Autoproperties

    /// <summary>
    ///   Die LANR des Arztes
    /// </summary>
    public string Lanr { get; set; }

    /// <summary>
    ///   Die TelematikId des Arztes
    /// </summary>
    public string TelematikId { get; set; }

    /// <summary>
    ///   Der Typ des Arztes
    /// </summary>
    public ArztTyp Typ { get; set; }

    /// <summary>
    ///   Der Name des Arztes
    /// </summary>
    public Name Namen { get; private set; }

    /// <summary>
    ///   Die Berufsbezeichnung des Arztes
    /// </summary>
    public string Berufsbezeichnung { get; set; }

    #endregion

    #region Konstruktor

    /// <summary>
    ///   Erstellt ein <see cref="Arzt" />-Objekt
    /// </summary>
    public Arzt()
    {
      ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Practitioner";
      ProfilVersion = Umgebung.Instanz.KbvForVersion;
      Namen = new Name();
      Typ = ArztTyp.NichtGesetzt;
      Berufsbezeichnung = "";
      Lanr = "";
      _objektId = "";
      TelematikId = "";
    }

    #endregion

    #region IFhirWandlung-Implementation

    /// <summary>
    ///   Die lokale Url
    /// </summary>
    public override string LokaleUrl => $"Practitioner/{ObjektId}";

    /// <summary>
    ///   Id des Arztes im FHIR-Kontext
    /// </summary>
    public override string ObjektId
    {
      // The first read derives the id from Lanr and stores it, so changing Lanr afterwards does
      // not change the id; assigning "" through the setter makes the next read derive it again.
      get
      {
        if (_objektId == "")
        {
          _objektId = Hilfsfunktion.Instanz.ErstellenGuid(Lanr, false);
        }
        return _objektId;
      }

      set => _objektId = value;
    }

    /// <summary>
    ///   Wandelt die Arztdaten in FHIR-Daten um
    /// </summary>
    /// <returns>Die FHIR-Daten</returns>
    /// <exception cref="ErezeptException">Bei einem Fehler</exception>
    public override Hl7.Fhir.Model.Resource WandelnInFhir()
    {
      var arzt = new Hl7.Fhir.Model.Practitioner();

      try
      {
        arzt.Id = ObjektId;
        arzt.Meta = WandelnInMeta();

        // Each identifier is added only when its value is present, so an Arzt with neither Lanr
        // nor TelematikId yields a resource without identifiers.
        if (!string.IsNullOrEmpty(Lanr))
        {
          var identifier = new Hl7.Fhir.Model.Identifier();
          identifier.Use = Hl7.Fhir.Model.Identifier.IdentifierUse.Official;
          identifier.Type = new Hl7.Fhir.Model.CodeableConcept();
          var code = new Hl7.Fhir.Model.Coding();
          code.System = "http://terminology.hl7.org/CodeSystem/v2-0203";
          code.Code = "LANR";
          identifier.Type.Coding.Add(code);
          identifier.System = "https://fhir.kbv.de/NamingSystem/KBV_NS_Base_ANR";
          identifier.Value = Lanr;
          arzt.Identifier.Add(identifier);
        }

        if (!string.IsNullOrEmpty(TelematikId))
        {
          var identifier = new Hl7.Fhir.Model.Identifier();
          identifier.Type = new Hl7.Fhir.Model.CodeableConcept();
          var code = new Hl7.Fhir.Model.Coding();
          code.System = "http://terminology.hl7.org/CodeSystem/v2-0203";
          code.Code = "PRN";
          identifier.Type.Coding.Add(code);
          identifier.System = "https://gematik.de/fhir/sid/telematik-id";
          identifier.Value = TelematikId;
          arzt.Identifier.Add(identifier);
        }

        arzt.Name.Add(Namen.WandelnInFhir());

        var qualification = new Hl7.Fhir.Model.Practitioner.QualificationComponent();
        qualification.Code = new Hl7.Fhir.Model.CodeableConcept();
        var qualificationType = new Hl7.Fhir.Model.Coding();
        qualificationType.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Qualification_Type";
        // An unset type falls back to Arzt and is written back into the property, so after this
        // call Typ reads Arzt; for example, NichtGesetzt ends up as code "00".
        if (Typ == ArztTyp.NichtGesetzt)
        {
          Typ = ArztTyp.Arzt;
        }
        switch (Typ)
        {
          case ArztTyp.Arzt:
            qualificationType.Code = "00";
            break;
          case ArztTyp.Zahnarzt:
            qualificationType.Code = "01";
            break;
          case ArztTyp.Hebamme:
            qualificationType.Code = "02";
            break;
          case ArztTyp.ArztInWeiterbildung:
            qualificationType.Code = "03";
            break;
          case ArztTyp.VertreterArzt:
            qualificationType.Code = "04";
            break;
        }
        qualification.Code.Coding.Add(qualificationType);
        arzt.Qualification.Add(qualification);

        // This uses the same write-back as for Typ: an empty or null title becomes "Arzt" on the
        // object itself, and that text goes into a second qualification entry through Left(50).
        if (string.IsNullOrEmpty(Berufsbezeichnung))
        {
          Berufsbezeichnung = "Arzt";
        }

        qualification = new Hl7.Fhir.Model.Practitioner.QualificationComponent();
        qualification.Code = new Hl7.Fhir.Model.CodeableConcept();
        qualification.Code.Text = Berufsbezeichnung.Left(50);
        // The title coding is added only once the current time has reached the profile switch
        // time, which matches the newer profile versions that FhirValidator loads from then on.
        if(Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit)
        {
          qualification.Code.Coding.Add(new Hl7.Fhir.Model.Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Berufsbezeichnung", "Berufsbezeichnung"));
        }
        arzt.Qualification.Add(qualification);
      }
      catch (Exception e)
      {
        // Callers only need to handle ErezeptException, with the original exception kept as the
        // inner exception.
        throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Arztdaten", e);
      }

      return arzt;
    }

    #endregion
  }
}
