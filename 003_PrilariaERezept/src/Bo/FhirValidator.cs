/*
 * Builds a FHIR validator over profile packages stored on disk and uses it to check serialized
 * bundles. The constructor chooses the package folders by comparing the current time with the
 * profile switch time, limits a directory source to them, and sets up snapshot generation and a
 * local terminology service on top. Validieren parses one XML bundle, runs the validator and turns
 * the outcome into a FhirValidierungErgebnis, logging entry, result and messages. The package set
 * is fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Hl7.Fhir.Specification.Source;
using Hl7.Fhir.Specification.Terminology;
using Hl7.Fhir.Validation;
using Prilaria.ERezept.Logging;

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  ///   Ermöglicht die Validierung von FHIR-Daten
  /// </summary>
  internal class FhirValidator
  {
    #region Felder

    private Validator _validator;
    private readonly ILogger _logger;

    #endregion

    #region Konstruktor

    /// <summary>
    /// Initialisiert einen <see cref="FhirValidator"/>
    /// </summary>
    /// <param name="elPfad">Zielpfad zu den FHIR-Profilen</param>
    /// <param name="logger">Der Logger, der genutzt werden soll</param>
    public FhirValidator(string elPfad, ILogger logger)
    {
      _logger = logger;
      // Profiles are expected in a Fhir/Profile subfolder below elPfad; if that folder does not
      // exist, construction fails with an ErezeptException instead of producing a validator.
      var zielPfad = Path.Combine(elPfad, "Fhir", "Profile");
      if (!string.IsNullOrEmpty(zielPfad) && Directory.Exists(zielPfad))
      {

        try
        {
          List<string> centralProfiles;
          // Before the switch time the older package versions are used, and from then on the newer
          // ones; both lists share the code system and core folders.
          if (Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit)
          {
            // Alte Profilversionen
            centralProfiles = new List<string> {
              "codesystem",
              "hl7.fhir.r4.core-4.0.1",
              "de.basisprofil.r4-0.9.13",
              "kbv.basis-1.1.3",
              "kbv.ita.for-1.0.3",
              "kbv.ita.erp-1.0.2"
            };
          }
          else
          {
            // Neue Profilversionen
            centralProfiles = new List<string> {
              "codesystem",
              "hl7.fhir.r4.core-4.0.1",
              "de.basisprofil.r4-1.3.2",
              "kbv.basis-1.3.0",
              "kbv.ita.for-1.1.0",
              "kbv.ita.erp-1.1.1"
            };
          }

          var resourceResolver = new DirectorySource(zielPfad, new DirectorySourceSettings { IncludeSubDirectories = true });
          if ((centralProfiles != null) && (centralProfiles.Count > 0))
          {
            var includes = new string[centralProfiles.Count];
            for (int i = 0; i < centralProfiles.Count; i++)
            {
              includes[i] = centralProfiles[i] + "/**";
            }
            resourceResolver.Includes = includes;
          }

          // XSD checks and constraint validation are switched off, and snapshots are generated for
          // profiles during validation; resolved artifacts go through a CachedResolver that wraps
          // the directory source.
          var settings = ValidationSettings.CreateDefault();
          settings.EnableXsdValidation = false;
          settings.Trace = false;
          settings.ResourceResolver = new CachedResolver(resourceResolver, 14400);
          settings.SkipConstraintValidation = true;
          settings.GenerateSnapshot = true;

          // The terminology service reads from the same directory source directly rather than
          // through the cache.
          var terminologyService = new LocalTerminologyService(resourceResolver);
          settings.TerminologyService = terminologyService;

          _validator = new Validator(settings);
        }
        catch (Exception e)
        {
          throw new ErezeptException("Bei der Erstellung des FHIR-Validators ist eine Ausnahme aufgetreten.", e);
        }
      }
      else
      {
        var mldg = "Das eRezept kann nicht erstellt werden, da eine Validierung nicht möglich ist." + System.Environment.NewLine;
        if (string.IsNullOrEmpty(zielPfad))
        {
          mldg += $"Es wurde kein gültiger Pfad für die FHIR-Profile gefunden ({zielPfad}).";
        }
        else
        {
          mldg += "Es wurde kein Pfad für die FHIR-Profile gefunden.";
        }
        throw new ErezeptException(mldg);
      }
    }
    #endregion

    #region Öffentliche Schnittstelle

    /// <summary>
    /// Validiert FHIR-XML-Daten
    /// </summary>
    /// <param name="xml">Die FHIR-XML-Daten eines Bundles</param>
    /// <returns>Das Ergebnis der Validierung</returns>
    public FhirValidierungErgebnis Validieren(string xml)
    {
      _logger.LogeintragMethode(true, nameof(Validieren));
      var ergebnis = new FhirValidierungErgebnis();
      try
      {
        if (_validator != null)
        {
          // Unknown XML elements are accepted so that they do not abort parsing.
          var wertBundle = new FhirXmlParser(new ParserSettings { AcceptUnknownMembers = true }).Parse<Bundle>(xml);
          var op = _validator.Validate(wertBundle);

          // Only errors and fatals make the bundle invalid; warnings alone only set HatWarnungen.
          ergebnis.IstValide = (op.Errors == 0) && (op.Fatals == 0);
          ergebnis.HatWarnungen = op.Warnings > 0;
          if (!ergebnis.IstValide)
          {
            if (op.Issue.Count > 0)
            {
              // Once the bundle is invalid, every issue is listed, warnings included. With
              // details, the message is the detail text plus the first location, as in "Text
              // (Bundle.entry[0])"; otherwise it is the issue's own string form.
              foreach (var pc in op.Issue)
              {
                var mpc = "";
                if (pc.Details != null)
                {
                  var ps = "";
                  if (pc.Location != null)
                  {
                    var ls = pc.Location.ToList();
                    ps = ls.Count == 0 ? "" : " (" + ls[0] + ")";
                  }

                  mpc = pc.Details.Text + ps;
                }
                else
                {
                  mpc = pc.ToString();
                }

                ergebnis.Fehlermeldungen.Add(mpc);
              }
            }
            else
            {
              // With no issue entries, the whole outcome is appended as a single message.
              ergebnis.Fehlermeldungen.Add("Allgemeiner Validierungsfehler:" + System.Environment.NewLine + op);
            }
          }
        }
      }
      catch
      {
      }

      _logger.Logeintrag($"Validierungsergebnis: IstValide = {ergebnis.IstValide}" +
        $"   HatWarnung = {ergebnis.HatWarnungen}   AnzahlFehler = {ergebnis.Fehlermeldungen.Count}");
      // Messages are logged as one block, one per line, only when there are any.
      if (ergebnis.Fehlermeldungen.Count > 0)
      {
        _logger.Logeintrag("Validierungsfehler:" + System.Environment.NewLine + string.Join(System.Environment.NewLine, ergebnis.Fehlermeldungen));
      }
      _logger.LogeintragMethode(false, nameof(Validieren));

      return ergebnis;
    }

    #endregion
  }
}
