using System.Runtime.InteropServices;

namespace Prilaria.Amts {
  /// <summary>
  /// Kontext der EL für den AMTS-Client (Patient, Arzt, Mandant, Arbeitsplatz).
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAmtsClientKontext {
    string ElPfad { get; set; }
    string Drucker { get; set; }
    string ElNummer { get; set; }
    string Kvnr { get; set; }
    string Lanr { get; set; }
    string Mandant { get; set; }
    string Nutzer { get; set; }
    int KonnektorId { get; set; }
    string Arbeitsplatz { get; set; }
    bool IstNebenstelle { get; set; }
  }
}
