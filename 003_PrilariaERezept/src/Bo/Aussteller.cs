namespace Prilaria.ERezept.Bo
{
  /// <summary>
  ///   Repräsentiert einen Aussteller
  /// </summary>
  internal class Aussteller
  {
    #region AutoProperties

    /// <summary>
    ///   Die Namen des Ausstellers
    /// </summary>
    public Name Namen { get; set; }

    /// <summary>
    ///   Die LANR
    /// </summary>
    public string Lanr { get; set; }

    /// <summary>
    ///   Das Fachgebiet
    /// </summary>
    public string Fachgebiet { get; set; }

    #endregion
    
    #region Konstruktor

    /// <summary>
    ///   Erstellt ein <see cref="Aussteller" />-Objekt
    /// </summary>
    public Aussteller()
    {
      // Every field starts empty rather than null, so callers can read them without null checks.
      Namen = new Name();
      Lanr = "";
      Fachgebiet = "";
    }

    #endregion
  }
}
