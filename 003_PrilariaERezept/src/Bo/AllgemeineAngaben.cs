using System;
using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  /// Diese Klasse enthält allgemeine Daten eines Patienten im Kontext der Verordnung.
  /// </summary>
  internal class AllgemeineAngaben : Profil
  {
    #region Felder

    /// <summary>
    /// Das WOP-Kennzeichen (Wohnortprinzip).
    /// </summary>
    private string _wop;

    /// <summary>
    /// Die IK-Nummer des Patienten.
    /// </summary>
    private string _ikNummer;

    /// <summary>
    /// Die IK-Nummer der Kostenträgers.
    /// </summary>
    private string _kostentraegerIkNummer;

    /// <summary>
    /// Die alternative IK-Nummer des Patienten.
    /// </summary>
    private string _alternativeIkNummer;

    /// <summary>
    /// Die ID, mit der die Daten eindeutig adressiert werden können.
    /// </summary>
    private string _objektId;

    #endregion Felder

    #region Konstruktoren

    /// <summary>
    /// Konstruiert ein neues Objekt der Klasse <see cref="AllgemeineAngaben"></see>.
    /// </summary>
    public AllgemeineAngaben()
    {
      ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Coverage";
      ProfilVersion = Umgebung.Instanz.KbvForVersion;
      Personengruppe = PersonengruppeTyp.NichtGesetzt;
      DmpKennzeichen = DmpTyp.NichtGesetzt;
      VersichertenStatus = VersichertenStatusTyp.NichtGesetzt;
      // "00" is the default, and it is also a value the Wop setter accepts.
      _wop = "00";
      VersichertenArt = VersichertenArtTyp.NichtGesetzt;
      VersicherungsEnde = null;
      BeguenstigtePerson = null;
      _ikNummer = "";
      _kostentraegerIkNummer = "";
      _alternativeIkNummer = "";
      IkBeschreibung = "";
      _objektId = "";
    }

    #endregion Konstruktoren

    #region Eigenschaften

    /// <summary>
    /// Gibt die URL zum Zugriff auf die lokale Ressource zurück.
    /// </summary>
    public override string LokaleUrl
    {
      // Reading this property triggers the lazy ID derivation in ObjektId.
      get { return "Coverage/" + ObjektId; }
    }

    /// <summary>
    /// Gibt oder setzt die Personengruppe des Patienten.
    /// </summary>
    /// <value>Die Personengruppe des Patienten.</value>
    public PersonengruppeTyp Personengruppe { get; set; }

    /// <summary>
    /// Gibt oder setzt die Angabe über ein vorhandenes DMP-Kennzeichen des Patienten.
    /// </summary>
    /// <value>DMP-Kennzeichen des Patienten.</value>
    public DmpTyp DmpKennzeichen { get; set; }

    /// <summary>
    /// Gibt oder setzt das WOP-Kennzeichen (Wohnortprinzip) des Patienten.
    /// </summary>
    /// <value>Das WOP-Kennzeichen.</value>
    public string Wop
    {
      get { return _wop; }
      set
      {
        string wert = value;
        // A one-digit value is padded, so "1" becomes "01". Any value not in the list is ignored
        // and the previous value is kept.
        if (wert.Length == 1) { wert = "0" + wert; }
        string[] gültig = new[] { "00", "01", "02", "03", "17", "20", "38", "46", "47", "48", "49", "50", "51", "52",
          "55", "60", "61", "62", "71", "72", "73", "78", "83", "88", "93", "98" };

        if (System.Linq.Enumerable.Contains(gültig, wert))
        {
          _wop = wert;
        }
      }
    }

    /// <summary>
    /// Gibt oder setzt die ID, mit der die Daten eindeutig adressiert werden können.
    /// </summary>
    /// <value>Die ID.</value>
    public override string ObjektId
    {
      get
      {
        // The ID is derived on first read from the beneficiary's ElNummer, or from Wop when there
        // is no beneficiary, and is then cached. Later changes to either do not alter it unless
        // the ID is set back to "".
        if (_objektId == "")
        {
          string eindeutig = (BeguenstigtePerson != null ? BeguenstigtePerson.ElNummer : Wop);
          _objektId = Helfer.Hilfsfunktion.Instanz.ErstellenGuid(eindeutig, true);
        }

        return _objektId;
      }

      set { _objektId = value; }
    }

    /// <summary>
    /// Gibt oder setzt den Versichertenstatus des Patienten.
    /// </summary>
    /// <value>Der Versichertenstatus des Patienten.</value>
    public VersichertenStatusTyp VersichertenStatus { get; set; }

    /// <summary>
    /// Gibt die Versichertenart des Patienten.
    /// </summary>
    /// <value>Die Versichertenart.</value>
    public VersichertenArtTyp VersichertenArt { get; set; }

    /// <summary>
    /// Gibt den Begünstigten zurück.
    /// </summary>
    /// <value>Der Begünstigte.</value>
    public Patient BeguenstigtePerson { get; set; }

    /// <summary>
    /// Gibt das Ende der Versicherung zurück.
    /// Aus den Angaben der eGK geht nicht hervor, wann die Versichtertengruppe zu Ende geht. Es ist eine Referenz auf die eGK,
    /// aus der die Versichertengruppe stammt. Die Information, wann sie endet, ist zwar implizit in der eGK verfügbar, explizit
    /// wird aber davon abgesehen, sie in die eGK hineinzuschreiben.
    /// </summary>
    /// <value>Ende der Versicherung.</value>
    public DateTime? VersicherungsEnde { get; set; }

    /// <summary>
    /// Gibt oder setzt die IK-Nummer des Patienten.
    /// </summary>
    /// <value>Die IK-Nummer.</value>
    public string IkNummer
    {
      get { return _ikNummer; }
      set
      {
        // An invalid number is dropped without notice and the previous value remains. The same
        // rule applies to the two IK properties below.
        bool gültig = Helfer.Hilfsfunktion.Instanz.TestIkNummer(value);
        if (gültig) { _ikNummer = value; }
      }
    }

    /// <summary>
    /// Gibt oder setzt die IK-Nummer der Kostenträgers.
    /// </summary>
    /// <value>IK-Nummer der Kostenträger.</value>
    public string KostentraegerIkNummer
    {
      get { return _kostentraegerIkNummer; }
      set
      {
        bool gültig = Helfer.Hilfsfunktion.Instanz.TestIkNummer(value);
        if (gültig) { _kostentraegerIkNummer = value; }
      }
    }

    /// <summary>
    /// Gibt oder setzt die alternative IK-Nummer des Patienten.
    /// </summary>
    /// <value>Die alternative IK-Nummer.</value>
    public string AlternativeIkNummer
    {
      get { return _alternativeIkNummer; }
      set
      {
        bool gültig = Helfer.Hilfsfunktion.Instanz.TestIkNummer(value);
        if (gültig) { _alternativeIkNummer = value; }
      }
    }

    /// <summary>
    /// Gibt oder setzt die Beschreibung der IK-Nummer des Patienten.
    /// </summary>
    /// <value>Die Beschreibung der IK-Nummer.</value>
    public string IkBeschreibung { get; set; }

    #endregion Eigenschaften

    #region Methoden

    /// <summary>
    /// Wandelt den Inhalt der Klasse in ein Fhir-Objekt.
    /// </summary>
    /// <returns>Das Fhir-Objekt.</returns>
    public override Resource WandelnInFhir()
    {
      // From the profile switch time on, the IK identifiers use the sid system URL instead of the
      // NamingSystem URL.
      bool pseudoNetz = (Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit);
      Coverage fhirCoverage = new Coverage();

      try
      {
        fhirCoverage.Id = ObjektId;
        fhirCoverage.Meta = WandelnInMeta();
        // The Personengruppe and DMP extensions are always written, with code "00" when nothing is
        // set.
        Extension ext = new Extension();
        ext.Url = "http://fhir.de/StructureDefinition/gkv/besondere-personengruppe";
        Coding coding = new Coding();
        coding.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_PERSONENGRUPPE";

        switch (Personengruppe)
        {
          case PersonengruppeTyp.NichtGesetzt: coding.Code = "00"; break;
          case PersonengruppeTyp.ASY: coding.Code = "09"; break;
          case PersonengruppeTyp.BVG: coding.Code = "06"; break;
          case PersonengruppeTyp.SOZ: coding.Code = "04"; break;
          case PersonengruppeTyp.SVA1: coding.Code = "07"; break;
          case PersonengruppeTyp.SVA2: coding.Code = "08"; break;
        }

        ext.Value = coding;
        fhirCoverage.Extension.Add(ext);
        ext = new Extension();
        ext.Url = "http://fhir.de/StructureDefinition/gkv/dmp-kennzeichen";
        coding = new Coding();
        coding.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_DMP";

        switch (DmpKennzeichen)
        {
          case DmpTyp.NichtGesetzt: coding.Code = "00"; break;
          case DmpTyp.DM2: coding.Code = "01"; break;
          case DmpTyp.BRK: coding.Code = "02"; break;
          case DmpTyp.KHK: coding.Code = "03"; break;
          case DmpTyp.DM1: coding.Code = "04"; break;
          case DmpTyp.Asthma: coding.Code = "05"; break;
          case DmpTyp.COPD: coding.Code = "06"; break;
          case DmpTyp.HI: coding.Code = "07"; break;
          case DmpTyp.Depression: coding.Code = "08"; break;
          case DmpTyp.Ruckenschmerz: coding.Code = "09"; break;
          case DmpTyp.Rheuma: coding.Code = "10"; break;
          case DmpTyp.Osteoporose: coding.Code = "11"; break;
        }

        ext.Value = coding;
        fhirCoverage.Extension.Add(ext);

        // The insurance status extension is left out when it is not set. A value the switch does
        // not cover leaves the code empty.
        if (VersichertenStatus != VersichertenStatusTyp.NichtGesetzt)
        {
          ext = new Extension();
          ext.Url = "http://fhir.de/StructureDefinition/gkv/versichertenart";
          coding = new Coding();
          coding.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_VERSICHERTENSTATUS";

          switch (VersichertenStatus)
          {
            case VersichertenStatusTyp.Mitglied: coding.Code = "1"; break;
            case VersichertenStatusTyp.Familie: coding.Code = "3"; break;
            case VersichertenStatusTyp.Rentner: coding.Code = "5"; break;
          }

          ext.Value = coding;
          fhirCoverage.Extension.Add(ext);
        }

        // The Wop setter stores only list values and the default is "00", so this extension is
        // always written.
        if (Wop != "")
        {
          ext = new Extension();
          ext.Url = "http://fhir.de/StructureDefinition/gkv/wop";
          coding = new Coding();
          coding.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ITA_WOP";
          coding.Code = Wop;
          ext.Value = coding;
          fhirCoverage.Extension.Add(ext);
        }

        fhirCoverage.Status = FinancialResourceStatusCodes.Active;
        fhirCoverage.Type = new CodeableConcept();
        coding = new Coding();
        coding.System = "http://fhir.de/CodeSystem/versicherungsart-de-basis";
        coding.Code = Helfer.Hilfsfunktion.Instanz.GibVersichertenArt(VersichertenArt);
        fhirCoverage.Type.Coding.Add(coding);
        // BeguenstigtePerson must be set before conversion. Otherwise the resulting exception is
        // wrapped in ErezeptException below.
        fhirCoverage.Beneficiary = new ResourceReference(BeguenstigtePerson.LokaleUrl);

        if (VersicherungsEnde != null)
        {
          fhirCoverage.Period = new Period();
          // Only the date part of the end of coverage is kept.
          fhirCoverage.Period.EndElement = new FhirDateTime(VersicherungsEnde.Value.Year, VersicherungsEnde.Value.Month, VersicherungsEnde.Value.Day);
        }

        ResourceReference referenz = new ResourceReference();
        referenz.Identifier = new Identifier();

        // The alternative IK is attached as an extension on the payor identifier and follows the
        // same system URL switch.
        if (AlternativeIkNummer != "")
        {
          ext = new Extension();
          ext.Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_Alternative_IK";
          Identifier altIkId = new Identifier();

          if (pseudoNetz)
          {
            altIkId.System = "http://fhir.de/sid/arge-ik/iknr";
          }
          else
          {
            altIkId.System = "http://fhir.de/NamingSystem/arge-ik/iknr";
          }

          altIkId.Value = AlternativeIkNummer;
          ext.Value = altIkId;
          referenz.Identifier.Extension.Add(ext);
        }

        if (pseudoNetz)
        {
          referenz.Identifier.System = "http://fhir.de/sid/arge-ik/iknr";
        }
        else
        {
          referenz.Identifier.System = "http://fhir.de/NamingSystem/arge-ik/iknr";
        }

        // IkNummer is still "" if no valid number was ever assigned.
        referenz.Identifier.Value = IkNummer;

        if (!string.IsNullOrEmpty(IkBeschreibung))
        {
          // The display text is capped at 45 characters.
          referenz.Display = IkBeschreibung.Left(45);
        }

        fhirCoverage.Payor.Add(referenz);
      }
      catch (Exception ex)
      {
        // Any failure is reported as ErezeptException, with the original exception as the inner
        // exception.
        throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Allgemeine-Patientendaten", ex);
      }

      return fhirCoverage;
    }

    #endregion Methoden
  }
}
