using Prilaria.Dokumentverwaltung.DataClasses.Enum;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
  public delegate void AdornerEventHandler(object sender, AdornerEventArgs e);

    public delegate void BusyEventHandler(object sender, BusyEventArgs e);

    public delegate void MetadatenEventHandler(object sender, MetadatenEventArgs e);

    /// <summary>
    /// Identifies which metadata field of a document being added or edited a change refers to.
    /// </summary>
    public enum HinzuPropertyTyp
    {
        Typ,
        Art,
        Sprache,
        Titel,
        Zeitpunkt,
        ArtDerEinrichtung,
        Fachrichtung,
        Formatcode,
        Vertraulichkeit,
        Autoren,
        Kommentar,
        Ereignis,
        BeginnEreignis,
        EndeEreignis

    }

    /// <summary>
    /// Mode of the add dialog: new document, upload, metadata edit, replacement, the details
    /// step, or the correction of a document already in the ePA.
    /// </summary>
    public enum HinzuVmEnum
    {
        Hinzufuegen, 
        UploadEpa,
        Bearbeiten,
        Replace,
        Details,
        KorrBereits
    }
    public delegate void ToastEventHandler(object sender, ToastEventArgs e);

    /// <summary>
    /// The Busy and BusyEnd values come in pairs: a Busy toast is expected to be closed by one of
    /// the BusyEnd variants (BusyEnd, BusyError, BusyWarning, or IsBusy, which ends it without a
    /// toast of its own). Info, Error and Warning stand alone.
    /// </summary>
    public enum ToastType
    {
        Info,
        Error,
        Warning,
        Busy,
        BusyEnd,
        BusyError,
        BusyWarning,
        IsBusy
    }

    /// <summary>
    /// Storage location of a document: in the ePA (dok__ort "E"), as a file in EL (dok__ort "L"),
    /// or an entry of the EL record itself (TE and xArchiv entries).
    /// </summary>
    public enum SpeicherortTyp
    {
        Epa, Lokal, Elga
    }

    /// <summary>
    /// View shown first when the document management opens.
    /// </summary>
    public enum StartPositionTyp
    {
        Liste, Details, Hinzu, Abfrage
    }
}
