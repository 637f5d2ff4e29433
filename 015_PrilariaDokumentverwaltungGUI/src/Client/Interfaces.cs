using System;
using System.Runtime.InteropServices;

namespace Prilaria.Dokumentverwaltung.GUI.Client
{
    // The COM interfaces that EL calls. Their IIDs in EL's type library are not in the tree, so
    // none is fixed here: EL late-binds through IDispatch by name.

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDokumentVerwaltungClient
    {
        ElDok[] OeffneDokumentverwaltung(ElKontext kontext);
        ElDok[] OeffneDokumentverwaltungMitDokumenten(ElKontext kontext, ElDok[] dokumente);
        ElDok[] ZeigeDetails(ElKontext kontext, ElDok dokument);
        ElDok[] DateiHinzufuegen(ElKontext kontext);
        ElDok[] GibDokumente(ElKontext kontext, DateTime seit);
        ElDok[] GibAktuelleDokumente(ElKontext kontext, DateTime seit);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IElDok
    {
        string Te__pat { get; set; }
        DateTime Te__dat { get; set; }
        string Te_text { get; set; }
        string Te__bed { get; set; }
        string Te_spec { get; set; }
        string Te_save { get; set; }
        string Te__gyr { get; set; }
        string Te__pro { get; set; }
        string Te_dtim { get; set; }
        bool Epa { get; set; }
        string GUID { get; set; }
        bool WurdeGeloescht { get; set; }
        string Typ { get; set; }
        string Status { get; set; }
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IElKontext
    {
        string ElNr { get; set; }
        string ElPfad { get; set; }
        string Mandant { get; set; }
        bool IstNebenstelle { get; set; }
        string Profil { get; set; }
        string Station { get; set; }
        string Lanr { get; set; }
        string ElWinLoc { get; set; }
        string Login { get; set; }
    }
}
