using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Logger;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;

namespace Prilaria.Dokumentverwaltung.Logic.Contract
{
    public interface IDateiSpeicherung
    {
        string SpeicherDateiLokal(string dateiPfad);
        /// <summary>
        /// dateiEndung may be omitted; it defaults to null.
        /// </summary>
        string ErstelleDateiPfad(string MimeType, string dateiEndung = null);
        string GibPdfPfad(Dokument dok);
    }

    public interface IEpaAbfrage
    {
        /// <summary>
        /// Subscribers get the new date as the event argument.
        /// </summary>
        event EventHandler<DateTime> AuthDateChangedEvent;
        void ShowEpaManagement();
        ErfolgsFehlermeldung DeleteDokument(Dokument dokument);
        Task<ErfolgsFehlermeldung> UploadEpaDokumente(List<Dokument> dokumente);
        /// <summary>
        /// Success or failure comes back in the ErfolgsFehlermeldung beside the result, so callers
        /// must check Fehler instead of relying on an exception.
        /// </summary>
        Task<Tuple<Alles, ErfolgsFehlermeldung>> RufeEpaAb();
        Task<List<Ordner>> GetEpaOrdnerAsync(ILogger logger);
        Task<List<ContainerEpaDokument>> GetEpaOrdnerDokumenteAsync(string ordnerID, ILogger logger);
        Tuple<ErfolgsFehlermeldung, ePADownload> DownloadDokument(ContainerEpaDokument dokument);
    }

    public interface IFilterChecker
    {
        /// <summary>
        /// Each check decides for one document against the whole filter list and returns whether it
        /// passes.
        /// </summary>
        bool TextFilterCheck(Dokument dokument, string suchText);
        bool OrtFilterCheck(Dokument dokument, IEnumerable<Filter<SpeicherortTyp>> ortFilterListe);
        bool DatumFilterCheck(Dokument dokument, Tuple<DateTime, DateTime> selectedZeitspanne);
        bool FachrichtungFilterCheck(Dokument dokument, IEnumerable<Filter<IHEXDSpracticeSettingCode>> fachrichtungFilterListe);
        bool ArtFilterCheck(Dokument dokument, IEnumerable<Filter<IHEXDStypeCode>> artFilterListe);
        bool TypFilterCheck(Dokument dokument, IEnumerable<Filter<IHEXDSclassCode>> typFilterListe);
        bool AutorFilterCheck(Dokument dokument, IEnumerable<Filter<IheAutor>> autorFilterListe);
        bool DokumentFilterCheck(Dokument dokument, IEnumerable<Filter<Dokument>> dokumentFilterListe);
        bool LinkFilterCheck(Dokument dokument, Filter<List<string>> linkFilter);
        bool ElTypFilterCheck(Dokument dokument, IEnumerable<Filter<string>> elTypFilter);
    }

    public interface IFilterListenAktualisierer
    {
        /// <summary>
        /// The handler goes in with the current list so the filters returned can carry it; callers
        /// must use the returned list, because the method does not change the one passed in.
        /// </summary>
        IEnumerable<Filter<IHEXDSpracticeSettingCode>> AktualisiereFachrichtungListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<IHEXDSpracticeSettingCode>> fachrichtungFilterListe, List<Dokument> listeZumAuslesen);
        IEnumerable<Filter<IHEXDStypeCode>> AktualisiereArtListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<IHEXDStypeCode>> artFilterListe, List<Dokument> listeZumAuslesen);
        IEnumerable<Filter<IHEXDSclassCode>> AktualisiereTypListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<IHEXDSclassCode>> typFilterListe, List<Dokument> listeZumAuslesen);
        IEnumerable<Filter<SpeicherortTyp>> AktualisiereOrtListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<SpeicherortTyp>> ortFilterListe, List<Dokument> listeZumAuslesen);
        IEnumerable<Filter<IheAutor>> AktualisiereAutorListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<IheAutor>> autorFilterListe, List<Dokument> listeZumAuslesen);
        IEnumerable<Filter<string>> AktualisiereElTypListe(EventHandler<bool> gesetztChanged, IEnumerable<Filter<string>> elTypFilterListe, List<Dokument> listeZumAuslesen);
    }

    public interface IFilterListenSortierer
    {
        /// <summary>
        /// Returns nothing, so any result can only land in the lists passed in.
        /// </summary>
        void NachOrtAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert, IEnumerable<Filter<SpeicherortTyp>> ortFilterListe);
        void NachDatumAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> _alleDokumenteUngefiltert, Filter<Tuple<DateTime, DateTime>> datumFilter);
        void NachFachrichtungAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert, IEnumerable<Filter<IHEXDSpracticeSettingCode>> fachrichtungFilterListe);
        void NachTypAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert, IEnumerable<Filter<IHEXDSclassCode>> typFilterListe);
        void NachDokumentAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert, IEnumerable<Filter<Dokument>> dokumentFilterListe);
        void NachArtAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert, IEnumerable<Filter<IHEXDStypeCode>> artFilterListe);
        void NachAutorAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert, IEnumerable<Filter<IheAutor>> autorFilterListe);
        void NachElTypAussortieren(List<Dokument> listeZumAuslesen, List<Dokument> alleDokumenteUngefiltert, IEnumerable<Filter<string>> elTypFilterListe);
    }

    public interface IIniHelfer
    {
        void WriteValue(string Sektion, string Key, string Value);
        string ReadValue(string Sektion, string Key);
    }

    public interface IKommandoZentrale
    {
        /// <summary>
        /// Set-only: the host supplies the confirmation prompts, so the logic can ask the user
        /// without referring to a view; each must be set before an action needs it.
        /// </summary>
        Func<string, bool> AreYouSureFunc { set; }
        Func<string, string, bool> AreYouSureDeleteFunc { set; }
        event ToastEventHandler ToastEvent;
        event BusyEventHandler BusyEvent;
        event EventHandler<string> TextViewerEvent;
        void OpenDokumentFromPath(string path, bool vollerPfad);
        Task CreateBundleDokument(Dokument dokument);
        /// <summary>
        /// vollerPfad defaults to false.
        /// </summary>
        void OpenDokument(Dokument dokument, bool vollerPfad = false);
        Task<bool> DeleteDokument(Dokument dokument);
        Task<Tuple<bool, ErfolgsFehlermeldung>> DownloadDokumentInOrdner(Dokument dokument);
        Task<Tuple<Dokument, ErfolgsFehlermeldung>> DownloadDokumentInKrankenblatt(Dokument dokument);
        bool CheckFileType(Dokument dokument);
        Task UploadEpa(Dokument dokument);
        /// <summary>
        /// uploadLokalFolgt defaults to false.
        /// </summary>
        Task<bool> MultiUploadEpa(List<Dokument> dokumente, bool uploadLokalFolgt = false);
        Task<bool> SingleUploadEpa(Dokument dok);
        bool SizeCheck(List<Dokument> doks);
        bool Validiere(Dokument dokument);
    }

    public interface IPfadHelfer
    {
        string GibDateiPfad(Dokument dokument);
        string GibFilesQuartalsOrdner(DateTime dokDat);
    }

    public interface IRelationshipManager
    {
        /// <summary>
        /// Takes the documents of all four sources at once, so relationships can be set across
        /// sources.
        /// </summary>
        List<Dokument> SetRelationships(List<Dokument> dokDokumente, List<Dokument> beDokumente, List<Dokument> teDokumente, List<Dokument> eabDokumente);
    }
}
