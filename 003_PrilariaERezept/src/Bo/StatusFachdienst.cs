namespace Prilaria.ERezept.Bo
{
  /// <summary>
  ///   Repräsentiert einen Status eines Services
  /// </summary>
  internal class StatusFachdienst
  {
    /// <summary>
    ///   Ob ein Idp vorhanden ist
    /// </summary>
    public bool Idp { get; set; }

    /// <summary>
    ///   Ob ein Fachdienst vorhanden ist
    /// </summary>
    public bool Fachdienst { get; set; }

    /// <summary>
    ///   Konstruktor
    /// </summary>
    public StatusFachdienst()
    {
      // Both flags start as false until a check sets them.
      Idp = false;
      Fachdienst = false;
    }
  }
}
