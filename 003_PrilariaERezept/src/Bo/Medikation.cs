using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  ///   Repräsentiert ein Medikament
  /// </summary>
  internal class Medikation : Profil
  {
    #region Felder

    /// <summary>
    /// Holds the id set from outside; it is overridden whenever IdMerfachverordnung is set.
    /// </summary>
    private string _objektId;

    #endregion

    #region Autoproperties

    /// <summary>
    ///   Die Kategorie des Medikaments
    /// </summary>
    public MedikationKategorieTyp Kategorie { get; set; }

    /// <summary>
    ///   Ob das Medikament ein Impfstoff ist
    /// </summary>
    public bool IstImpfstoff { get; set; }

    /// <summary>
    ///   Der Name des Medikaments
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    ///   Die IdMerfachverordnung
    /// </summary>
    public string IdMerfachverordnung { get; set; }

    /// <summary>
    ///   Die Darreichung des Medikaments
    /// </summary>
    public virtual string Darreichung { get; set; }

    #endregion

    #region Konstruktor

    /// <summary>
    ///   Erstellt ein <see cref="Medikation" />-Objekt
    /// </summary>
    public Medikation()
    {
      // Subclasses set ProfilUrl; the base sets only the ERP profile version.
      ProfilVersion = Umgebung.Instanz.KbvErpVersion;
      Kategorie = MedikationKategorieTyp.NichtGestzt;
      IstImpfstoff = false;
      Name = "";
      Darreichung = "";
      IdMerfachverordnung = "";
    }

    #endregion

    #region IFhirWandlung-Implementation

    /// <summary>
    ///   Die lokale Url
    /// </summary>
    public override string LokaleUrl => $"Medication/{ObjektId}";

    /// <summary>
    ///   Id des Medikaments im FHIR-Kontext
    /// </summary>
    public override string ObjektId 
    { 
      get
      {
        // With a multi-prescription id, the id is derived from it on every read and replaces any
        // id set earlier.
        if (IdMerfachverordnung != "")
        {
          _objektId = Hilfsfunktion.Instanz.ErstellenGuid(IdMerfachverordnung, false);
        }
        return _objektId;
      }
      set => _objektId = value;
    }

    /// <summary>
    ///   Wandelt die Medikamenten-Daten in FHIR-Daten um
    /// </summary>
    /// <returns>Die FHIR-Daten</returns>
    public override Resource WandelnInFhir()
    {
      var med = new Medication();

      med.Id = ObjektId;

      // Repeats the derivation done in ObjektId, so it yields the same id.
      if (IdMerfachverordnung != "")
      {
        med.Id = Hilfsfunktion.Instanz.ErstellenGuid(IdMerfachverordnung, false);
      }
      med.Meta = WandelnInMeta();

      var extCategory = new Extension();
      extCategory.Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_Category";
      Coding moedikationKategorie = new Coding();
      moedikationKategorie.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_ERP_Medication_Category";
      // An unset category falls back to Arzneimittel and is written back to the object.
      if (Kategorie == MedikationKategorieTyp.NichtGestzt)
      {
        Kategorie = MedikationKategorieTyp.Arzneimittel;
      }
      switch (Kategorie)
      {
        case MedikationKategorieTyp.Arzneimittel:
          moedikationKategorie.Code = "00";
          break;
        case MedikationKategorieTyp.Btm:
          moedikationKategorie.Code = "01";
          break;
        case MedikationKategorieTyp.Amvv:
          moedikationKategorie.Code = "02";
          break;
      }
      extCategory.Value = moedikationKategorie;
      med.Extension.Add(extCategory);

      // The vaccine flag is always emitted, false included.
      med.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_Vaccine", new FhirBoolean(IstImpfstoff));

      return med;
    }

    #endregion
  }
}
