using System.Collections.Generic;

namespace Prilaria.ERezept.Bo
{
  /// <summary>
  ///   Ergebnis einer Validierung
  /// </summary>
  internal class FhirValidierungErgebnis
  {
    /// <summary>
    ///   Ohne Validierungsfehler
    /// </summary>
    public bool IstValide { get; set; }

    /// <summary>
    ///   Validierungswarnungen vorhanden
    /// </summary>
    public bool HatWarnungen { get; set; }

    /// <summary>
    ///   Die Validierungsfehler
    /// </summary>
    public List<string> Fehlermeldungen { get; private set; }
    
    /// <summary>
    ///   Konstruktor
    /// </summary>
    public FhirValidierungErgebnis()
    {
      // The result starts as invalid; if validation never runs or throws, callers get IstValide
      // false and possibly no messages.
      IstValide = false;
      HatWarnungen = false;
      // Only error details are collected here; warnings show up only as the HatWarnungen flag.
      Fehlermeldungen = new List<string>();
    }
  }
}
