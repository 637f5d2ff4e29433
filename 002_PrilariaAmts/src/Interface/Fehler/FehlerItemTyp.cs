namespace Prilaria.Amts.Interface.Fehler {
  /// <summary>
  /// Art des Fehlers: allgemeiner Fehler oder Fehler beim Datenzugriff
  /// </summary>
  public enum FehlerItemTyp {
    Fehler,
    Daten
  }
}
