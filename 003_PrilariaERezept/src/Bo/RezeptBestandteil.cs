namespace Prilaria.ERezept.Bo
{
  /// <summary>
  ///   Repräsentiert einen Bestandteil einer Rezeptur
  /// </summary>
  internal class RezeptBestandteil
  {
    /// <summary>
    ///   Die Pzn des Bestandteils
    /// </summary>
    public string Pzn { get; set; }

    /// <summary>
    ///   Die Darreichung des Bestandteils (max. 30)
    /// </summary>
    public string Darreichung { get; set; }

    /// <summary>
    ///   Der Name des Bestandteils (max. 60)
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    ///   Die Menge als Text (max. 15)
    /// </summary>
    public string MengeText { get; set; }

    /// <summary>
    ///   Sie Menge
    /// </summary>
    public decimal Menge { get; set; }

    /// <summary>
    ///   Die Einheit der Menge
    /// </summary>
    public string Einheit { get; set; }

    /// <summary>
    ///   Erstellt einen <see cref="RezeptBestandteil" />
    /// </summary>
    public RezeptBestandteil()
    {
      // Strings default to empty, so later calls to Left never receive null.
      Pzn = "";
      Darreichung = "";
      Name = "";
      MengeText = "";
      // A quantity of 0 is still written as the ingredient strength value.
      Menge =  0;
      Einheit = "";
    }
  }
}
