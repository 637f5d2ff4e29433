/*
 * Works on one patient's ePA through the KonnektorClient. Init must run first, because it sets the
 * patient, the document and management contexts and the HomeCommunityId that every later call
 * uses. Each search, upload, delete and download builds a container from these fields and calls
 * the Konnektor. GibMeldung turns the raw Ergebnis into an ErfolgsFehlermeldung, and Protokolliere
 * appends one line per action to the patient's protocol file before passing that message back. The
 * authorisation query also stores the end date through AutDbService and raises AuthDateEvent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Epa.DbService;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Prilaria.TiAdapter;

namespace Prilaria.Epa
{
    /// <summary>
    /// The ePA of one patient, reached through the KonnektorClient. Init reads the patient, takes
    /// the Konnektor's ePA services from the TiAdapter's settings and asks for the record's
    /// HomeCommunityId; every later call works on that record. Each call is written to the
    /// patient's ePA protocol (TI\EpaProtokoll\&lt;elNr&gt;.txt).
    /// </summary>
    public class EpaClient
    {
        /// <summary>
        /// Set once in the constructor. It supplies ElPfad, Station and Mandant to the
        /// KonnektorClient and the paths for data and protocol.
        /// </summary>
        private readonly EpaKontext _kontext;
        private readonly KonnektorClient _konnektorClient;
        /// <summary>
        /// Both contexts stay null until Init builds them from the TiAdapter's ePA addresses.
        /// </summary>
        private KonnektorKontext _dokumentKontext;
        private KonnektorKontext _managementKontext;
        /// <summary>
        /// Read from el_pv in Init, and null when the patient number is unknown.
        /// </summary>
        private ElPv _patient;

        /// <summary>
        /// Carries the GueltigBis date whenever the authorisation list holds an entry for this
        /// patient's KVNR.
        /// </summary>
        public event EventHandler<DateTime> AuthDateEvent;

        public string HomeCommunityId { get; private set; }

        public EpaClient(EpaKontext kontext)
        {
            _kontext = kontext;
            _konnektorClient = new KonnektorClient { ElPfad = kontext.ElPfad, Station = kontext.Station, Mandant = kontext.ElMandant, IstNebenstelle = kontext.IstNebenstelle };
        }

        public void Init(string elNr)
        {
            // With no row in el_pv this is null, and the pvVnr access in the call below then
            // throws.
            _patient = PatDbService.BesorgePatient(_kontext, elNr);
            var tiAdapter = new TiAdapterClient(_kontext.ElPfad, _kontext.Station);
            tiAdapter.Init(_kontext.ElMandant, _konnektorClient);
            var epaDaten = tiAdapter.GibEpaDaten();
            _dokumentKontext = GibKontext(tiAdapter, epaDaten.PhrServiceUrl, epaDaten.PhrServiceVersion);
            _managementKontext = GibKontext(tiAdapter, epaDaten.PhrManagementUrl, epaDaten.PhrManagementVersion);
            // The record provider is looked up by insurance number through the management service.
            var ergebnis = _konnektorClient.ErmittleAktenanbieter(_managementKontext, _patient.pvVnr);
            // Stays null when the result object is not a string, and later containers then carry a
            // null HomeCommunityId.
            HomeCommunityId = ergebnis.Objekt as string;
            Protokolliere("Verbindung zur ePA", GibMeldung(ergebnis));
            // The authorisation is refreshed on every Init, so epa_aut and AuthDateEvent get the
            // newest end date.
            AktualisiereAutorisierung();
        }

        /// <summary>The context of one ePA service, built as the TiAdapter builds its own.</summary>
        private KonnektorKontext GibKontext(TiAdapterClient tiAdapter, string adresse, Version version)
        {
            // Prefers the CETP entry of the TiAdapter's own workplace and falls back to the first
            // one. With no entries, the certificate file and password stay null.
            var cetp = tiAdapter.KonnektorDaten.CetpDaten.FirstOrDefault(c => c.Arbeitsplatz == tiAdapter.ArbeitsPlatz) ?? tiAdapter.KonnektorDaten.CetpDaten.FirstOrDefault();
            return new KonnektorKontext
            {
                ClientSystemId = tiAdapter.KonnektorDaten.ClientId,
                MandantId = tiAdapter.MandantDaten.TiMandant,
                WorkplaceId = tiAdapter.ArbeitsPlatz,
                ServerZertifikatsDatei = tiAdapter.KonnektorDaten.ServerZertifikatPfad,
                ProduktTypVersion = tiAdapter.KonnektorDaten.ProduktTypVersion?.ToString(),
                Konnektoradresse = adresse,
                ServiceVersion = version?.ToString(),
                ZertifikatsDatei = cetp?.ZertifikatPfad,
                ZertifikatsKennwort = cetp?.ZertifikatPasswort
            };
        }

        /// <summary>Reads the practice's authorisations from the Konnektor and keeps this patient's end.</summary>
        public void OeffneEpaManagement()
        {
            // Just reruns the authorisation query that Init already performs.
            AktualisiereAutorisierung();
        }

        private void AktualisiereAutorisierung()
        {
            var ergebnis = _konnektorClient.GetEpaAutorisierungsliste(_managementKontext);
            // Matches by ordinal string equality of KVNR and pvVnr and takes the first hit. A
            // result that is not a list gives null.
            var eintrag = (ergebnis.Objekt as List<ePaAutorisierung>)?.FirstOrDefault(a => a.KVNR == _patient.pvVnr);
            Protokolliere("Autorisierung abgefragt", GibMeldung(ergebnis));
            // Without an entry, epa_aut keeps its old value and no event is raised, though the
            // query is still logged.
            if (eintrag == null)
            {
                return;
            }
            // Stored under the patient number pvPat, not the KVNR, because epa_aut is keyed by
            // epa__pat.
            AutDbService.SpeichereAutorisierung(_kontext, _patient.pvPat, eintrag.GueltigBis);
            AuthDateEvent?.Invoke(this, eintrag.GueltigBis);
        }

        /// <summary>
        /// Uses the given elNr and not _patient, so it works without Init. A missing protocol file
        /// is silently skipped.
        /// </summary>
        public void OeffneEpaProtokoll(string elNr)
        {
            var datei = ProtokollDatei(elNr);
            if (File.Exists(datei))
            {
                Process.Start(datei);
            }
        }

        /// <summary>Status false searches approved and deprecated entries; the query is FindDocuments unless named.</summary>
        private ContainerEpaSuchparameter GibSuchparameter(Suchmodell suche)
        {
            // Status true searches Approved only, and false adds Deprecated. The same list
            // instance serves for both document and submission-set status.
            var status = new List<IheDocumentEntryStatus> { IheDocumentEntryStatus.Approved };
            if (!suche.Status)
            {
                status.Add(IheDocumentEntryStatus.Deprecated);
            }
            return new ContainerEpaSuchparameter
            {
                KVNR = _patient.pvVnr,
                HomeCommunityId = HomeCommunityId,
                QueryName = suche.QueryName ?? "FindDocuments",
                DocumentEntryStatus = status,
                SubmissionSetStatus = status
            };
        }

        public ErfolgsFehlermeldung SucheAlleContainerEpaDokument(Suchmodell suche, ref List<ContainerEpaDokument> dokumente)
        {
            var ergebnis = _konnektorClient.EpaDokumentSuchen(_dokumentKontext, GibSuchparameter(suche));
            // A result that is not a document list yields an empty list, and the caller's list is
            // always replaced.
            dokumente = ergebnis.Objekt as List<ContainerEpaDokument> ?? new List<ContainerEpaDokument>();
            return Protokolliere("Dokumente gesucht", GibMeldung(ergebnis));
        }

        /// <summary>
        /// Wraps the document search and puts the found documents into a new Alles.
        /// </summary>
        public ErfolgsFehlermeldung SucheAlles(Suchmodell suche, ref Alles alles)
        {
            var dokumente = new List<ContainerEpaDokument>();
            var meldung = SucheAlleContainerEpaDokument(suche, ref dokumente);
            alles = new Alles { Dokumente = dokumente };
            return meldung;
        }

        public ErfolgsFehlermeldung StarteOrdnerSuche(Suchmodell suche, ref List<Ordner> ordner)
        {
            var ergebnis = _konnektorClient.GibEpaOrdner(_dokumentKontext, GibSuchparameter(suche));
            ordner = ergebnis.Objekt as List<Ordner> ?? new List<Ordner>();
            return Protokolliere("Ordner gesucht", GibMeldung(ergebnis));
        }

        public ErfolgsFehlermeldung StarteOrdnerInhaltSuche(Suchmodell suche, string ordnerId, ref List<ContainerEpaDokument> dokumente)
        {
            var parameter = GibSuchparameter(suche);
            // The folder's entry UUID narrows the search to the contents of that folder.
            parameter.EntryUuid = ordnerId;
            var ergebnis = _konnektorClient.GibEpaOrdnerInhalt(_dokumentKontext, parameter);
            dokumente = ergebnis.Objekt as List<ContainerEpaDokument> ?? new List<ContainerEpaDokument>();
            return Protokolliere("Ordnerinhalt gesucht", GibMeldung(ergebnis));
        }

        /// <summary>
        /// Sends the documents and the old versions not yet in the record as one submission set,
        /// read from their files where no bytes are given. Old versions already stored stay as
        /// they are: 004's submission set links its documents to itself only.
        /// </summary>
        public ErfolgsFehlermeldung UploadDokumente(List<ContainerEpaDokument> dokumente, IheAutor autor,
            List<ContainerEpaDokument> neueAlteVersionen = null, List<ContainerEpaDokument> vorhandeneAlteVersionen = null)
        {
            // New documents come first, then the old versions that are not yet in the record.
            var alle = dokumente.Concat(neueAlteVersionen ?? new List<ContainerEpaDokument>()).ToList();
            // Entries without bytes but with a path are read from disk and changed in place. A
            // missing file throws here, before anything is sent.
            foreach (var dok in alle.Where(d => d.ByteInhalt == null && !string.IsNullOrWhiteSpace(d.Dateipfad)))
            {
                dok.ByteInhalt = File.ReadAllBytes(dok.Dateipfad);
            }
            // With no explicit author, the first author of the first document is used. An empty
            // dokumente list leaves Autor and ContentTypeCode null.
            var einstellung = new ContainerSubmissionSet
            {
                KVNR = _patient.pvVnr,
                HomeCommunityId = HomeCommunityId,
                Autor = autor ?? dokumente.FirstOrDefault()?.Autor?.FirstOrDefault(),
                UniqueId = Oid.NeueDokumentOid(),
                EntryUuid = Guid.NewGuid().ToString(),
                ContentTypeCode = dokumente.FirstOrDefault()?.ContentTypeCode,
                EpaDokumente = alle
            };
            // Every upload gets a fresh OID and GUID, so two calls never share a submission set.
            var ergebnis = _konnektorClient.EpaDokumenteEinstellen(_dokumentKontext, einstellung);
            // The protocol line names the titles of all entries sent, old versions included.
            return Protokolliere("Hochgeladen: " + string.Join(", ", alle.Select(d => d.Titel)), GibMeldung(ergebnis));
        }

        public ErfolgsFehlermeldung LoescheDokument(ContainerEpaDokument dokument)
        {
            // Deletion addresses the document by both its entry UUID and its unique ID.
            var loeschen = new ContainerEpaLoeschen
            {
                KVNR = _patient.pvVnr,
                HomeCommunityId = HomeCommunityId,
                EntryUuid = dokument.EntryUuid,
                DocumentUniqueId = dokument.DocumentEntryUniqueId
            };
            var ergebnis = _konnektorClient.EpaDokumentLoeschen(_dokumentKontext, loeschen);
            return Protokolliere("Gelöscht: " + dokument.Titel, GibMeldung(ergebnis));
        }

        public ErfolgsFehlermeldung DownloadEpaDokument(ContainerEpaDokument dokument, out ePADownload download)
        {
            var herunterladen = new ContainerEpaDokumentHerunterladen
            {
                KVNR = _patient.pvVnr,
                HomeCommunityId = HomeCommunityId,
                DocumentUniqueId = dokument.DocumentEntryUniqueId
            };
            var ergebnis = _konnektorClient.EpaDokumentHerunterladen(_dokumentKontext, herunterladen);
            // This is null when the result holds no ePADownload. The returned message comes from
            // the status alone.
            download = ergebnis.Objekt as ePADownload;
            return Protokolliere("Heruntergeladen: " + dokument.Titel, GibMeldung(ergebnis));
        }

        /// <summary>
        /// A call succeeded when the Konnektor reported OK or the registry Success and no error;
        /// else Fehler holds the error texts, or the status when there are none.
        /// </summary>
        private static ErfolgsFehlermeldung GibMeldung(Ergebnis ergebnis)
        {
            // Any StatusError means failure. Otherwise "OK" succeeds, and so does a status such as
            // "x:Success" because it ends in ":Success".
            bool erfolg = ergebnis.StatusError == null && (ergebnis.StatusResult == "OK" || (ergebnis.StatusResult ?? "").EndsWith(":Success"));
            if (erfolg)
            {
                return new ErfolgsFehlermeldung();
            }
            // Blank error texts are dropped and the rest joined with "; ". With none left, the
            // status text or "(keine Antwort)" is reported.
            var texte = ergebnis.StatusError?.Trace?.Select(t => t.ErrorText).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            return new ErfolgsFehlermeldung
            {
                Fehler = texte != null && texte.Count > 0 ? string.Join("; ", texte) : "Die ePA meldet den Status " + (ergebnis.StatusResult ?? "(keine Antwort)")
            };
        }

        /// <summary>
        /// The protocol file is ElPfad\TI\EpaProtokoll\&lt;elNr&gt;.txt.
        /// </summary>
        private string ProtokollDatei(string elNr) => Path.Combine(_kontext.ElPfad, "TI", "EpaProtokoll", elNr + ".txt");

        private ErfolgsFehlermeldung Protokolliere(string aktion, ErfolgsFehlermeldung meldung)
        {
            // Uses _patient.pvPat, so every logged call depends on Init having found the patient.
            var datei = ProtokollDatei(_patient.pvPat);
            // Creates the protocol folder on first use and does nothing when it exists.
            Directory.CreateDirectory(Path.GetDirectoryName(datei));
            // Each line holds the local time, the station, the action and, on failure only, " -
            // Fehler: " plus the text.
            File.AppendAllText(datei, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " " + _kontext.Station + ": " + aktion
                + (string.IsNullOrWhiteSpace(meldung.Fehler) ? "" : " - Fehler: " + meldung.Fehler) + Environment.NewLine);
            // The message comes back unchanged, so callers can return the logged result directly.
            return meldung;
        }
    }
}
