namespace Prilaria.Amts.Interface.Fehler {
  /// <summary>
  /// Fehler mit Fehlertext, Fehlertyp und Fehlereigenschaft
  /// </summary>
  public interface IFehlerItem {
    string Nachricht { get; }
    string Eigenschaft { get; }
    string ObjektName { get; }
    FehlerItemTyp Typ { get; }
    int Fehlercode { get; }
  }
}
