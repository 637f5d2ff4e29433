using EpaDatenklassen.Ihe;
using EpaDatenklassen.Xml;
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
        Format,
        Vertraulichkeit,
        Autoren,
        Kommentar,
        Ereignisse,
        BeginnEreignis,
        EndeEreignis

    }

    /// <summary>
    /// Mode of the add dialog: new document, upload, metadata edit or replacement.
    /// </summary>
    public enum HinzuVmEnum
    {
        NewDocument, 
        UploadEpa,
        EditMetadata,
        Replace
    }
    public delegate void ToastEventHandler(object sender, ToastEventArgs e);

    /// <summary>
    /// The Busy and EndBusy values come in pairs: a Busy toast is expected to be closed by one of
    /// the EndBusy variants.
    /// </summary>
    public enum ToastType
    {
        Standard,
        Error,
        Busy,
        EndBusy,
        EndBusyError,
        EndBusyInstant
    }

    /// <summary>
    /// Storage location of a document, either ePA or EL.
    /// </summary>
    public enum SpeicherortTyp
    {
        ePA, EL
    }

    /// <summary>
    /// View shown first when the document management opens.
    /// </summary>
    public enum StartPositionTyp
    {
        Liste, Details, Hinzu, Abfrage
    }
}
