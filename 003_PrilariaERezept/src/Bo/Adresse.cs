using System.Linq;
using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  /// Diese Klasse enthält Daten für eine Adresse.
  /// </summary>
  internal class Adresse
  {
    #region Konstruktoren

    /// <summary>
    /// Konstruiert ein neues Objekt der Klasse <see cref="Adresse"></see>.
    /// </summary>
    public Adresse()
    {
      // All text fields start as empty strings, and the conversion below compares against ""
      // rather than null.
      Typ = AdresseTyp.Unbekannt;
      Strasse = "";
      Hausnummer = "";
      Zusatz = "";
      Ort = "";
      Plz = "";
      Land = "";
      Postfach = "";
    }

    #endregion Konstruktoren

    #region Eigenschaften

    /// <summary>
    /// Gibt oder setzt den Typ der Adresse.
    /// </summary>
    /// <value>Der Typ der Adresse.</value>
    public AdresseTyp Typ { get; set; }

    /// <summary>
    /// Gibt oder setzt den Straßennamen.
    /// </summary>
    /// <value>Der Straßenname.</value>
    public string Strasse { get; set; }

    /// <summary>
    /// Gibt oder setzt die Hausnummer.
    /// </summary>
    /// <value>Die Hausnummer.</value>
    public string Hausnummer { get; set; }

    /// <summary>
    /// Gibt oder setzt den zusätzlichen Teil der Adresse.
    /// </summary>
    /// <value>Der zusätzliche Teil der Adresse.</value>
    public string Zusatz { get; set; }

    /// <summary>
    /// Gibt oder setzt die Postfachnummer.
    /// </summary>
    /// <value>Die Postfachnummer.</value>
    public string Postfach { get; set; }

    /// <summary>
    /// Gibt oder setzt den Ort.
    /// </summary>
    /// <value>Der Ort.</value>
    public string Ort { get; set; }

    /// <summary>
    /// Gibt oder setzt die Postleitzahl.
    /// </summary>
    /// <value>Die Postleitzahl.</value>
    public string Plz { get; set; }

    /// <summary>
    /// Gibt oder setzt den Ländercode.
    /// z.B. D für Deutschland
    /// </summary>
    /// <value>Der Ländercode.</value>
    public string Land { get; set; }

    /// <summary>
    /// Gibt an, ob die Adresse Inhalte hat.
    /// </summary>
    public bool HatDaten
    {
      // Street, house number, postal code or country alone do not count as content.
      get { return (Typ != AdresseTyp.Unbekannt || Ort != "" || Postfach != ""); }
    }

    #endregion Eigenschaften

    #region Methoden

    /// <summary>
    /// Wandelt die Adresse in das FHIR-Format.
    /// </summary>
    /// <returns>Die Adresse im FHIR-Format.</returns>
    public Address WandelnInFhir()
    {
      Address fhirAdresse = new Address();

      if (Typ != AdresseTyp.Unbekannt)
      {
        // Postal is the fallback for any type other than Unbekannt that the switch does not list.
        fhirAdresse.Type = Address.AddressType.Postal;

        switch (Typ)
        {
          case AdresseTyp.Beides:
            fhirAdresse.Type = Address.AddressType.Both;
            break;
          case AdresseTyp.Physikalisch:
            fhirAdresse.Type = Address.AddressType.Physical;
            break;
          case AdresseTyp.Postanschrift:
            fhirAdresse.Type = Address.AddressType.Postal;
            break;
        }
      }

      // A post box takes precedence: street, house number and Zusatz are left out, and the type is
      // forced to Postal whatever Typ says.
      if (Postfach != "")
      {
        FhirString postfach = new FhirString(Postfach);
        // The post-box extension carries at most 8 characters, while the line keeps the full
        // value.
        FhirString postfachZahl = new FhirString(Postfach.Left(8));
        postfach.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-postBox", postfachZahl);
        fhirAdresse.LineElement.Add(postfach);
        fhirAdresse.Type = Address.AddressType.Postal;
      }
      else
      {
        // Without a separate house number, the last word of the street is taken as the number and
        // both properties are overwritten. For example, "Am Markt 3a" becomes "Am Markt" and "3a".
        // A single word stays unchanged.
        if (Strasse != "" && Hausnummer == "")
        {
          string[] teile = Strasse.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

          if (teile.Length > 1)
          {
            Hausnummer = teile[teile.Length - 1];
            string[] nTeile = new string[teile.Length - 1];
            System.Array.Copy(teile, nTeile, teile.Length - 1);
            Strasse = string.Join(" ", nTeile);
          }
        }

        FhirString zeile1 = new FhirString((Strasse + " " + Hausnummer).Trim());

        // The street and number extensions are added only when both parts exist, and they use the
        // parts truncated to 46 and 9 characters.
        if (Strasse != "" && Hausnummer != "")
        {
          string strasse = Strasse.Left(46);
          string hausnummer = Hausnummer.Left(9);
          zeile1 = new FhirString((strasse + " " + hausnummer).Trim());
          FhirString strassenname = new FhirString(strasse);
          zeile1.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-streetName", strassenname);
          strassenname = new FhirString(hausnummer);
          zeile1.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-houseNumber", strassenname);
        }

        fhirAdresse.LineElement.Add(zeile1);

        // Zusatz is written only together with a house number. The line is cut to 40 characters,
        // while its extension keeps the full text.
        if (Zusatz != "" && Hausnummer != "")
        {
          FhirString zeile2 = new FhirString(Zusatz.Left(40));
          zeile2.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-additionalLocator", new FhirString(Zusatz));
          fhirAdresse.LineElement.Add(zeile2);
        }
      }

      if (Ort != "")
      {
        fhirAdresse.City = Ort.Left(40);
      }

      if (Plz != "")
      {
        fhirAdresse.PostalCode = Plz.Left(10);
      }

      if (Land != "")
      {
        fhirAdresse.Country = Helfer.Hilfsfunktion.Instanz.GibKennzeichen(Land);
      }

      return fhirAdresse;
    }

    #endregion Methoden
  }
}
