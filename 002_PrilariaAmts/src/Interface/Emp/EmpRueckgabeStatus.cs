namespace Prilaria.Amts.Interface.Emp {
  /// <summary>
  /// Wie die Bearbeitung eines eMPs beendet wurde.
  /// </summary>
  internal enum EmpRueckgabeStatus {
    Abgebrochen,
    Gespeichert
  }
}
