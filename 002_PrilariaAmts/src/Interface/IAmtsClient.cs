using System.Runtime.InteropServices;

namespace Prilaria.Amts {
  /// <summary>
  /// COM-Schnittstelle des AMTS-Clients, über welche die EL das AMTS-Modul startet.
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAmtsClient {
    /// <summary>
    /// Der zuletzt übergebene Kontext
    /// </summary>
    IAmtsClientKontext Kontext { get; }

    /// <summary>
    /// Öffnet den AMTS-Dialog und gibt die Rückmeldung der durchgeführten Aktionen zurück.
    /// </summary>
    string StartenAmts(IAmtsClientKontext kontext);
  }
}
