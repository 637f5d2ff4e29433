/*
 * Carries the caller's settings into the module as a COM-visible set of properties: paths,
 * numbers, user, workstation, printer, connector id and the branch flag. AmtsClient copies it and
 * passes it on to the window and the logger.
 */
using System.Runtime.InteropServices;

namespace Prilaria.Amts {
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  [Guid("552261FF-E432-416D-878B-09371EAEABB0")]
  public class AmtsClientKontext : IAmtsClientKontext {

    /// <summary>
    /// A default instance has only empty strings, 0 and false, so readers never meet null from it.
    /// </summary>
    public AmtsClientKontext() {
      ElNummer       = "";
      ElPfad         = "";
      Lanr           = "";
      Mandant        = "";
      Nutzer         = "";
      KonnektorId    = 0;
      Arbeitsplatz   = "";
      Kvnr           = "";
      Drucker        = "";
      IstNebenstelle = false;
    }

    /// <summary>
    /// kontext must not be null; StartenAmts checks this before calling.
    /// </summary>
    public AmtsClientKontext(IAmtsClientKontext kontext) {
      ElNummer       = kontext.ElNummer;
      ElPfad         = kontext.ElPfad;
      Lanr           = kontext.Lanr;
      Mandant        = kontext.Mandant;
      Nutzer         = kontext.Nutzer;
      KonnektorId    = kontext.KonnektorId;
      Arbeitsplatz   = kontext.Arbeitsplatz;
      Kvnr           = kontext.Kvnr;
      Drucker        = kontext.Drucker;
      IstNebenstelle = kontext.IstNebenstelle;
    }

    public string ElPfad { get; set; }
    public string Drucker { get; set; }
    public string ElNummer { get; set; }
    public string Kvnr { get; set; }
    public string Lanr { get; set; }
    public string Mandant { get; set; }
    public string Nutzer { get; set; }
    public int    KonnektorId { get; set; }
    public string Arbeitsplatz { get; set; }
    public bool   IstNebenstelle { get; set; }

  }
}
