using Prilaria.Amts.Interface.Fehler;

namespace Prilaria.Amts.Helper {
  /// <summary>
  /// Fehler mit Fehlertext, Fehlertyp und Fehlereigenschaft
  /// </summary>
  internal class FehlerItem : IFehlerItem {
    /// <summary>
    /// Erstellt eine neues FehlerItem ohne Inhalte
    /// </summary>
    public FehlerItem() {
      Nachricht  = "";
      ObjektName = "";
      Typ        = FehlerItemTyp.Fehler;
      Fehlercode = 0;
    }
    /// <summary>
    /// Erstellt ein neues FehlerItem mit Inhalten
    /// </summary>
    /// <param name="typ">Fehlertyp</param>
    /// <param name="nachricht">Fehlertext</param>
    /// <param name="eigenschaft">Name der Fehlereigenschaft</param>
    public FehlerItem(FehlerItemTyp typ, string nachricht, string eigenschaft) {
      Typ        = typ;
      Nachricht  = nachricht;
      Eigenschaft = eigenschaft;
      ObjektName = "";
      Fehlercode = 0;
    }
    /// <summary>
    /// Erstellt ein neues FehlerItem mit den Daten eines anderen
    /// </summary>
    /// <param name="fehler"></param>
    public FehlerItem(IFehlerItem fehler) {
      Nachricht  = fehler.Nachricht;
      ObjektName = fehler.ObjektName;
      Eigenschaft = fehler.Eigenschaft;
      Typ        = fehler.Typ;
      Fehlercode = fehler.Fehlercode;
    }
    /// <summary>
    /// Fehlertext, sollte nicht leer sein
    /// </summary>
    public string Nachricht { get; set; }

    /// <summary>
    /// Eigenschaftsname welche den Fehler hervorgerufen hat
    /// </summary>
    public string Eigenschaft { get; set; }

    /// <summary>
    /// Name des Objektes in dem der Fehler aufgetreten ist
    /// </summary>
    public string ObjektName { get; set; }

    /// <summary>
    /// Fehlertyp des Fehlers
    /// </summary>
    public FehlerItemTyp Typ { get; set; }

    /// <summary>
    /// Fehlercode oder 0. Wenn dieser gesetzt ist, muss auch der Fehlertext übergeben sein.
    /// </summary>
    public int Fehlercode { get; set; }
    /// <summary>
    /// Equality ignores ObjektName and Fehlercode, so the same message on the same property counts
    /// as a duplicate even from another object.
    /// </summary>
    public override bool Equals(object item) {
      if (!(item is IFehlerItem)) {
        return false;
      } else {
        var i = (IFehlerItem)item;
        return ((Typ == i.Typ) && (Eigenschaft == i.Eigenschaft) && (Nachricht == i.Nachricht));
      }
    }

    public override int GetHashCode() {
      // Uses the same three fields as Equals, so equal items hash alike; null strings count as 0.
      return (int)Typ ^ (Eigenschaft?.GetHashCode() ?? 0) ^ (Nachricht?.GetHashCode() ?? 0);
    }

    public override string ToString() {
      // The constructors set ObjektName to "", so this branch runs only after null is assigned
      // explicitly, and empty names still print the Objekt suffix.
      if (ObjektName == null) {
        return string.Format("Fehlertyp: {0} - {1} - Eigenschaft: {2}", Typ, Nachricht, Eigenschaft);
      } else {
        return string.Format("Fehlertyp: {0} - {1} - Eigenschaft: {2}  Objekt: {3}", Typ, Nachricht, Eigenschaft, ObjektName);
      }
    }
  }
}
