/*
 * Extends Medikation for a compounded preparation. After the base class builds the Medication with
 * id, meta, category and vaccine extensions, WandelnInFhir adds an instruction or packaging text,
 * a fixed "rezeptur" type code, the name, the form as free text, the total amount and one
 * ingredient entry per RezeptBestandteil. As in MedikationPzn, comparing the current time with the
 * profile switch time decides whether the total amount is a numeric value or text in an extension,
 * and whether the medication type coding is added. Any failure is rethrown as ErezeptException.
 */
using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;
using System;
using System.Collections.Generic;

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  /// Repräsentiert ein Medikament an einer Rezeptur
  /// </summary>
  internal class MedikationRezeptur : Medikation
  {
    #region Autoproperties

    /// <summary>
    ///   Die Herstellungsanweisung des Medikaments (max. 60)
    /// </summary>
    public string HerstellungsAnweisung { get; set; }

    /// <summary>
    ///   Die Verpackung des Medikaments (max. 90)
    /// </summary>
    public string Verpackung { get; set; }

    /// <summary>
    ///   Die Gesamtmenge des Medikaments
    /// </summary>
    public decimal Gesamtmenge { get; set; }

    /// <summary>
    ///   Die Einheit der Gesamtmenge
    /// </summary>
    public string Einheit { get; set; }

    /// <summary>
    ///   Die Bestandteile des Medikaments
    /// </summary>
    public List<RezeptBestandteil> Bestandteile { get; private set; }

    #endregion

    #region Konstruktor

    /// <summary>
    ///   Erstellt ein <see cref="MedikationRezeptur" />-Objekt
    /// </summary>
    public MedikationRezeptur()
    {
      // Bestandteile starts as an empty list with a private setter, so callers fill it in place
      // before conversion.
      ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_ERP_Medication_Compounding";
      HerstellungsAnweisung = "";
      Verpackung = "";
      Gesamtmenge = 0;
      Einheit = "";
      Bestandteile = new List<RezeptBestandteil>();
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
        // The cast relies on the base conversion returning a Medication; id and category handling
        // happen there.
        med = (Medication)base.WandelnInFhir();

        if (Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit)
        {
          var medicationCoding = new Hl7.Fhir.Model.Coding("http://snomed.info/sct", "763158003", "Medicinal product (product)");
          medicationCoding.Version = "http://snomed.info/sct/900000000000207008/version/20220331";

          var medType = new Hl7.Fhir.Model.CodeableConcept();
          medType.Coding.Add(medicationCoding);
          med.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_Base_Medication_Type", medType);
        }

        // Only one of the two texts is written: a non-empty HerstellungsAnweisung takes
        // precedence, and Verpackung is used only when no instruction is given.
        if(!string.IsNullOrEmpty(HerstellungsAnweisung))
        {
          med.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_CompoundingInstruction", new FhirString(HerstellungsAnweisung.Left(60)));
        }
        else if(!string.IsNullOrEmpty(Verpackung))
        {
          med.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_Packaging", new FhirString(Verpackung.Left(90)));
        }

        med.Code = new CodeableConcept();
        var medication = new Coding();
        medication.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_ERP_Medication_Type";
        medication.Code = "rezeptur";
        med.Code.Coding.Add(medication);
        med.Code.Text = Name.Left(70);

        med.Form = new CodeableConcept();
        // The form is free text here, unlike MedikationPzn, which writes a coded form; no Left
        // limit is applied.
        med.Form.Text = Darreichung;

        med.Amount = new Ratio();
        med.Amount.Numerator = new Quantity();
        // The older layout writes Gesamtmenge as the numeric value, including 0 when it was never
        // set. The newer layout clears the value and stores Gesamtmenge.ToString() in the pack
        // size extension instead, so 100 becomes "100".
        if (Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit)
        {
          med.Amount.Numerator.Value = Gesamtmenge;
        }
        else
        {
          med.Amount.Numerator.Value = null;
          med.Amount.Numerator.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_PackagingSize", new FhirString(Gesamtmenge.ToString()));
        }

        med.Amount.Numerator.Unit = Einheit.Left(12);

        med.Amount.Denominator = new Quantity();
        // The denominator is 1, as it is for each ingredient strength below.
        med.Amount.Denominator.Value = dezimalstellen;

        // An empty Bestandteile list adds no ingredients; otherwise the ingredients are added in
        // list order.
        if (Bestandteile.Count > 0)
        {
          foreach (var bs in Bestandteile)
          {
            var ingredient = new Medication.IngredientComponent();
            // Form and amount text are optional extensions added only when non-empty, while PZN,
            // name, Menge and Einheit are always written, even when they still hold their
            // constructor defaults of "" and 0.
            if (!string.IsNullOrEmpty(bs.Darreichung))
            {
              ingredient.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_Ingredient_Form", new FhirString(bs.Darreichung.Left(30)));
            }


            var stof = new CodeableConcept();
            var bestandteil = new Coding();
            bestandteil.System = "http://fhir.de/CodeSystem/ifa/pzn";
            bestandteil.Code = bs.Pzn;
            stof.Text = bs.Name.Left(60);
            stof.Coding.Add(bestandteil);

            ingredient.Item = stof;

            ingredient.Strength = new Ratio();
            if (!string.IsNullOrEmpty(bs.MengeText))
            {
              ingredient.Strength.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_Ingredient_Amount", new FhirString(bs.MengeText.Left(15)));
            }

            ingredient.Strength.Numerator = new Quantity();
            ingredient.Strength.Numerator.Value = bs.Menge;
            ingredient.Strength.Numerator.Unit = bs.Einheit.Left(20);

            ingredient.Strength.Denominator = new Quantity();
            ingredient.Strength.Denominator.Value = dezimalstellen;
            med.Ingredient.Add(ingredient);
          }
        }
      }
      catch (Exception e)
      {
        throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Medikation(Rezpetur)-Daten", e);
      }

      return med;
    }

    #endregion
  }
}
