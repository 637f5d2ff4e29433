/*
 * Extends Medikation for a drug identified by PZN. WandelnInFhir first lets the base class build
 * the Medication with id, meta, category and vaccine extensions, then adds type, size, code, form
 * and amount. Comparing the current time with the profile switch time chooses between two layouts:
 * the older one with a numeric pack size, and the newer one that stores the pack size as text in
 * an extension and adds a medication type coding.
 */
using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;
using System;

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  ///   Repräsentiert ein Medikament
  /// </summary>
  internal class MedikationPzn : Medikation
  {
    #region Felder

    /// <summary>
    /// Holds the form value after the Darreichung setter has passed it through GibDarreichung.
    /// </summary>
    private string _darreichung;

    #endregion

    #region Autoproperties

    /// <summary>
    ///   Die Normgroesse des Medikaments
    /// </summary>
    public NormgroesseTyp Normgroesse { get; set; }

    /// <summary>
    ///   Die PZN
    /// </summary>
    public string Pzn { get; set; }

    /// <summary>
    ///   Die Darreichung des Medikaments (max. 30)
    /// </summary>
    public override string Darreichung 
    {
      get => _darreichung;
      set => _darreichung = Hilfsfunktion.Instanz.GibDarreichung(value);
    }

    /// <summary>
    ///   Die Packungsgroesse des Medikaments
    /// </summary>
    public string Packungsgroesse { get; set; }

    /// <summary>
    ///   Die Einheit der Packungsgroesse des Medikaments
    /// </summary>
    public string Einheit { get; set; }

    #endregion

    #region Konstruktor

    /// <summary>
    ///   Erstellt ein <see cref="MedikationPzn" />-Objekt
    /// </summary>
    public MedikationPzn()
    {
      ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_ERP_Medication_PZN";
      Normgroesse = NormgroesseTyp.NichtGesetzt;
      Pzn = "";
      // This assigns the field directly, so the value stored when the base constructor set the
      // virtual Darreichung to "" through GibDarreichung is replaced by a plain "" here.
      _darreichung = "";
      Packungsgroesse = "";
      Einheit = "";
    }

    #endregion

    #region IFhirWandlung-Implementation

    /// <summary>
    ///   Wandelt die Medikamenten-Daten in FHIR-Daten um
    /// </summary>
    /// <returns>Die FHIR-Daten</returns>
    /// <exception cref="ErezeptException">Bei einem Fehler</exception>
    public override Resource WandelnInFhir()
    {
      var dezimalstellen = 1;

      Medication med;

      try
      {
        // The cast relies on Medikation.WandelnInFhir returning a Medication.
        med = (Medication)base.WandelnInFhir();

        Coding medication;
        if (Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit)
        {
          var medicationCoding = new Hl7.Fhir.Model.Coding("http://snomed.info/sct", "763158003", "Medicinal product (product)");
          medicationCoding.Version = "http://snomed.info/sct/900000000000207008/version/20220331";

          var medType = new Hl7.Fhir.Model.CodeableConcept();
          medType.Coding.Add(medicationCoding);
          med.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_Base_Medication_Type", medType);
        }

        // The size extension is written only for a set Normgroesse, with its code text taken from
        // GibNormgroesse.
        if (Normgroesse != NormgroesseTyp.NichtGesetzt)
        {
          med.AddExtension("http://fhir.de/StructureDefinition/normgroesse", new Code(Hilfsfunktion.Instanz.GibNormgroesse(Normgroesse)));
        }

        med.Code = new CodeableConcept();
        medication = new Coding();
        medication.System = "http://fhir.de/CodeSystem/ifa/pzn";
        medication.Code = Pzn;
        med.Code.Coding.Add(medication);
        med.Code.Text = Name.Left(50);

        med.Form = new CodeableConcept();
        medication = new Coding();
        medication.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_DARREICHUNGSFORM";
        medication.Code = Darreichung.Left(30);
        med.Form.Coding.Add(medication);

        med.Amount = new Ratio();
        med.Amount.Numerator = new Quantity();
        // In the older layout, the pack size is kept only if it parses as a decimal greater than
        // zero; for example, "20" gives 20, while "0" or "abc" leaves the numerator without a
        // value.
        if (Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit)
        {
          decimal numerator;
          if(decimal.TryParse(Packungsgroesse, out numerator) && numerator > 0)
          {
            med.Amount.Numerator.Value = numerator;
          }
        }
        else
        {
          // In the newer layout, the numerator value is cleared and the raw Packungsgroesse text
          // goes into an extension, so non-numeric sizes pass through unchanged.
          med.Amount.Numerator.Value = null;
          med.Amount.Numerator.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_PackagingSize", new FhirString(Packungsgroesse));
        }
        med.Amount.Numerator.Unit = Einheit.Left(12);

        med.Amount.Denominator = new Quantity();
        // The denominator is 1 in both layouts.
        med.Amount.Denominator.Value = dezimalstellen;
      }
      catch (Exception e)
      {
        throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Medikation(PZN)-Daten", e);
      }

      return med;
    }

    #endregion
  }
}
