/*
 * Builds numbered storage paths for new document files in per-quarter folders, copies files there,
 * and extracts eAB PDF attachments from .eml documents into temporary files. ErstelleDateiPfad
 * picks the next three-digit number by scanning the quarter folder, then checks te and dok records
 * of the current quarter from the data service and takes the highest candidate. SpeicherDateiLokal
 * copies a file to such a path. GibPdfPfad reuses an existing temp PDF when present; otherwise it
 * parses the message with MimeKit, writes the first eAB PDF part and records the path in the
 * shared Garbage.GarbagePaths list.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.Common;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace Prilaria.Dokumentverwaltung.Logic
{
  public class DateiSpeicherung : IDateiSpeicherung
  {
    private readonly Kontext _kontext;
    private readonly IDokumentDataService _dataService;
    private readonly ILogger _logger;
    private readonly IPfadHelfer _pfadHelfer;


    public DateiSpeicherung(Kontext kontext, IDokumentDataService dataService, ILogger logger, IPfadHelfer pfadHelfer)
    {
      _kontext = kontext;
      _dataService = dataService;
      _logger = logger;
      _pfadHelfer = pfadHelfer;
    }

    /// <summary>
    /// Copies the source file under a freshly numbered name with the same extension. Any failure,
    /// including a rethrown database error from ErstelleDateiPfad, is logged and turned into a null
    /// return, so callers must check for null.
    /// </summary>
    public string SpeicherDateiLokal(string dateiPfad)
    {
      _logger.Info("SpeicherDateiLokal() gestartet");
      var zielPfad = "";
      try
      {
        zielPfad = ErstelleDateiPfad(null, Path.GetExtension(dateiPfad));
        _logger.Info($"Zielpfad: {zielPfad}");
        File.Copy(dateiPfad, zielPfad);
      }
      catch (Exception e)
      {
        _logger.Error(e, $"Fehler beim Kopieren der Datei nach {zielPfad}");
        zielPfad = null;
      }

      return zielPfad;
    }

    /// <summary>
    /// Names follow d + ElNr + "_" + three-digit number + "." + extension. If neither a MIME type
    /// nor an extension is given, the extension is empty and the name ends in a dot.
    /// </summary>
    public string ErstelleDateiPfad(string MimeType, string dateiEndung = null)
    {
      _logger.Info("ErstelleDateiPfad() gestartet");
      DateTime jetzt = DateTime.Now;
      if (DateTime.MinValue.Equals(jetzt))
      {
        jetzt = DateTime.Today;
      }

      var c_type = "";
      if (!string.IsNullOrWhiteSpace(MimeType))
      {
        c_type = MimeTypen.Dateiendung(MimeType);
      }
      // An explicit extension overrides the one derived from MimeType, and all its dots are
      // stripped, so ".pdf" becomes "pdf".
      if (dateiEndung != null)
      {
        c_type = dateiEndung.Replace(".", "");
      }

      var cPrefix = "d";

      var quartal = new SlQuartal(jetzt);

      //Ziel Directory festlegen und evtl. anlegen
      var ziel = _pfadHelfer.GibFilesQuartalsOrdner(jetzt);

      if (!Directory.Exists(ziel))
      {
        try
        {
          Directory.CreateDirectory(ziel);
        }
        catch (Exception)
        {
          throw;
        }
      }

      //Alle Dateien im Zielordner mit gleichem Namensanfang durchsuchen
      var cFileMask = cPrefix + _kontext.ElNr + "_";
      var cFileNr = "001";
      var refDatumDir= new DirectoryInfo(ziel);
      // Each ? matches exactly one character, so only names with three characters after the
      // underscore are counted.
      var cFiles = refDatumDir.GetFiles(cFileMask + "???.*");

      if (cFiles!= null && cFiles.Any())
      {
        // Takes the highest name by string comparison and reads the number at characters 8 to 10.
        // This lines up with the mask when ElNr has six characters: d123456_004.pdf gives 004, so
        // the next number is 005. If parsing fails, iFileNr stays 0 and the number becomes 001.
        int.TryParse(cFiles.Select(a => a.Name).ToList().Max().Substring(8, 3), out var iFileNr);

        iFileNr++;
        cFileNr = $"{iFileNr:D3}";
      }

      var dateiname = $"{cFileMask}{cFileNr}.{c_type}";
      // Both database lookups are limited to the calendar quarter containing the current time.
      var von = QuartalsBeginn(quartal);
      var bis = QuartalsEnde(quartal);
      try
      {
        var vorhandeneTeDateien = _dataService.GibTeDokumente(von, bis);

        // The branch runs only when a record shares its first 11 characters (prefix and number)
        // with the candidate, meaning the candidate is taken. The new number then comes from the
        // highest Te_spec among all returned records.
        if (vorhandeneTeDateien != null && vorhandeneTeDateien.Count > 0 &&
            vorhandeneTeDateien.Find(te => te.Te_spec.Length > 10 && te.Te_spec.ToLowerInvariant().Substring(0, 11) ==
                                           dateiname.ToLowerInvariant().Substring(0, 11)) != null)
        {
          int.TryParse(vorhandeneTeDateien.Select(a => a.Te_spec).Max().Substring(8, 3), out var iFileNr);

          // Math.Max keeps the result at or above the folder-based candidate. If the folder gives
          // 005 and the highest te number is 007, the result is 008; if the highest te number is
          // 002, it stays 005.
          iFileNr = Math.Max(iFileNr + 1, int.Parse(cFileNr));
          cFileNr = $"{iFileNr:D3}";
          dateiname = $"{cFileMask}{cFileNr}.{c_type}";
        }
      }
      catch (Exception ex)
      {
        _logger.Error(ex, "Fehler bei der Prüfung der te-Tabelle auf vorhandene Dateinamen");
        // Rethrows after logging, so ErstelleDateiPfad produces no path when the lookup fails.
        throw;
      }

      try
      {
        // Runs after the te check and compares against the possibly bumped name, so a number
        // raised there is checked again against dok records.
        var vorhandeneDokDateien = _dataService.GibDokElDokumente(von, bis);

        if (vorhandeneDokDateien != null && vorhandeneDokDateien.Count > 0 &&
            vorhandeneDokDateien.Find(x => x.Te_spec.Length > 10 && x.Te_spec.ToLowerInvariant().Substring(0, 11) ==
                                           dateiname.ToLowerInvariant().Substring(0, 11)) != null)
        {
          int.TryParse(vorhandeneDokDateien.Select(a => a.Te_spec).Max().Substring(8, 3), out var iFileNr);

          iFileNr = Math.Max(iFileNr + 1, int.Parse(cFileNr));
          cFileNr = $"{iFileNr:D3}";
          dateiname = $"{cFileMask}{cFileNr}.{c_type}";
        }
      }
      catch (Exception ex)
      {
        _logger.Error(ex, "Fehler bei der Prüfung der dok-Tabelle auf vorhandene Dateinamen");
        throw;
      }

      return Path.Combine(ziel, dateiname);
    }






    private DateTime QuartalsBeginn(SlQuartal quartal)
    {
      if (null == quartal)
      {
        quartal = new SlQuartal();
      }

      // Quarter 2 gives month 4, so the range starts on April 1.
      return new DateTime(quartal.Jahr,
                           quartal.Quartal * 3 - 2,
                           1);
    }

    private DateTime QuartalsEnde(SlQuartal quartal)
    {
      if (null == quartal)
      {
        quartal = new SlQuartal();
      }
      // Quarter 3 gives month 9, day 30; quarter 4 gives December 31.
      int LetzterMonat = quartal.Quartal * 3;
      int LetzterTag = 1;

      switch (LetzterMonat)
      {
        case 3:
        case 12:
          LetzterTag = 31;
          break;

        case 6:
        case 9:
          LetzterTag = 30;
          break;
      }

      return new DateTime(quartal.Jahr,
                           LetzterMonat,
                           LetzterTag);
    }

    /// <summary>
    /// Returns false for a blank path. Otherwise it creates the directory if missing and logs
    /// whether creation succeeded.
    /// </summary>
    private bool PruefeVerzeichnis(string tcPfad)
    {
      bool lReturn = false;
      if (!string.IsNullOrWhiteSpace(tcPfad))
      {
        try
        {
          var info = new DirectoryInfo(tcPfad);
          if (!info.Exists)
          {
            try
            {
              info.Create();
              _logger.Info($"Nicht vorhandenes Verzeichnis angelegt: {info.FullName}");
            }
            catch (Exception)
            {
              lReturn = false;
              _logger.Error($"Benötigtes Verzeichnis kann nicht angelegt werden: {info.FullName}");
            }
          }

          lReturn = true;
        }
        catch (Exception e)
        {
          _logger.Error(e, "PruefeVerzeichnis scheitert...");
        }

      }

      return lReturn;
    }




    /// <summary>
    /// Returns an empty string when the document is not an existing .eml file or the message has no
    /// eAB PDF part. Otherwise it returns the path of the extracted PDF.
    /// </summary>
    public string GibPdfPfad(Dokument dok)
    {
      var pdfPath = string.Empty;

      if (!IstEml(dok))
      {
        return pdfPath;
      }

      pdfPath = GetTempEabPdfPath(dok);
      // A PDF already extracted for this document is reused without parsing the message again.
      if (File.Exists(pdfPath))
      {
        return pdfPath;
      }

      var mimeMessage = GetMimeMessage(dok);

      var eabPdfs = GetEabPdfs(mimeMessage);

      if (eabPdfs.Count < 1)
      {
        return string.Empty;
      }

      // Only the first matching part is written, even if several were found.
      WriteEabPdf(pdfPath, eabPdfs.First());

      if (DataClasses.Garbage.GarbagePaths == null)
      {
        DataClasses.Garbage.GarbagePaths = new List<string>();
      }

      // The shared static list is created on first use and gets one entry per newly written PDF.
      DataClasses.Garbage.GarbagePaths.Add(pdfPath);

      return pdfPath;
    }

    private void WriteEabPdf(string tempFilePath, MimeKit.MimePart eAbPdf)
    {
      using (var memoryStream = new MemoryStream())
      {
        // DecodeTo removes the content transfer encoding, so the file receives the raw PDF bytes.
        eAbPdf.Content.DecodeTo(memoryStream);
        memoryStream.Seek(0, SeekOrigin.Begin);

        var directory = Path.GetDirectoryName(tempFilePath);  
        if (!Directory.Exists(directory))  
        {  
          Directory.CreateDirectory(directory);  
        }

        // FileMode.Create overwrites any existing file at this path.
        using (var file = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write))
        {
          memoryStream.WriteTo(file);
        }
      }
    }

    private List<MimePart> GetEabPdfs(MimeMessage mimeMessage)
    {
      var eAbPdfs = new List<MimePart>();

      foreach (var mimePart in mimeMessage.Attachments.OfType<MimePart>())
      {
        // Skips the S/MIME signature part, matched case-insensitively. A part without a file name
        // is not skipped here.
        if (mimePart.FileName?.ToLowerInvariant() == "smime.p7s")
        {
          continue;
        }
        
        var headers = mimePart.Headers
          .Where(h => h.Id == HeaderId.ContentDescription)
          .Select(h => h.Value);

        // Only the first Content-Description value is compared, case-sensitively, against the two
        // eAB markers.
        if (headers.FirstOrDefault() == "eAB-PDF-signed" ||
            headers.FirstOrDefault() == "eAB-PDF-unsigned")
        {
          eAbPdfs.Add(mimePart);
        }
      }

      return eAbPdfs;
    }

    private bool IstEml(Dokument dok)
    {
      if (dok == null)
      {
        return false;
      }

      if (string.IsNullOrWhiteSpace(dok.ContainerEpaDokument.Dateipfad))
      {
        return false;
      }

      // The extension comparison is case-sensitive, so a file ending in ".EML" is rejected.
      if (Path.GetExtension(dok.ContainerEpaDokument.Dateipfad) != ".eml")
      {
        return false;
      }
      
      if (!File.Exists(dok.ContainerEpaDokument.Dateipfad))
      {
        return false;
      }

      return true;
    }

    private string GetTempEabPdfPath(Dokument dok)
    {
      // Assigns and stores a new OID on the document when none is set, so later calls for the same
      // document produce the same temp path.
      if (string.IsNullOrWhiteSpace(dok.ContainerEpaDokument.DocumentEntryUniqueId))
      {
        dok.ContainerEpaDokument.DocumentEntryUniqueId = Oid.NeueDokumentOid();
      }
      return Path.Combine(Path.GetTempPath(), "eABTemp", $"{dok.ContainerEpaDokument.DocumentEntryUniqueId}.pdf");
    }

    private MimeMessage GetMimeMessage(Dokument dok)
    {
      // The whole file is read into memory before MimeKit parses it.
      var bufferBase64 = File.ReadAllBytes(dok.ContainerEpaDokument.Dateipfad);
      MimeMessage mimeMessage = null;
      using (var memStream = new MemoryStream(bufferBase64))
      {
        mimeMessage = MimeMessage.Load(memStream);
      }
      return mimeMessage;
    }
  }
}
