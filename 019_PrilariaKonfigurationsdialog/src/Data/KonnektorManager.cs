/*
 * Translates connector records between the TiAdapter client and the dialog's KonnektorModel, for
 * listing, adding, editing, renaming and deleting connectors and for finding the connector the
 * adapter currently holds. Initialisieren must run first, because every other method reads the
 * client and logger fields it sets. Reads map TiVerbindungTyp.KeinTls to Authentisierung.Keine and
 * every other type to TlsServerUndClient, and convert the online-check enum by its underlying
 * number; writes map back the same way. Adapter failures are logged as non-fatal and rethrown as
 * KonfigurationsdialogException, except in GibAnfangsKonnektorId, which answers 0 instead.
 */
using Prilaria.Konfigurationsdialog.Exceptions;
using Prilaria.Konfigurationsdialog.Logging;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prilaria.Konfigurationsdialog.Data
{
    // 004's namespace Prilaria.Konnektor would hide the TiAdapter's class.
    using Konnektor = global::Prilaria.TiAdapter.Konnektor;

    class KonnektorManager
    {
        /// <summary>
        /// Set only by Initialisieren and null before that, so calling any other method first ends
        /// in a NullReferenceException, except GibAnfangsKonnektorId, which turns it into 0.
        /// </summary>
        private TiAdapterClient _tiAdapterClient;
        private IKonfigurationLogger _logger;
        public KonnektorManager()
        {

        }
        /// <summary>
        /// Stores the client and logger shared by all methods; call it once before anything else,
        /// and a second call simply replaces both.
        /// </summary>
        public void Initialisieren(TiAdapterClient tiAdapterClient, IKonfigurationLogger logger)
        {
            _tiAdapterClient = tiAdapterClient;
            _logger = logger;
        }

        internal List<KonnektorModel> GibAlleKonnektoren()
        {
            List<KonnektorModel> liste = new List<KonnektorModel>();
            try
            {
                List<Konnektor> alleKonnektorenAusTI = _tiAdapterClient.GibAlleKonnektordaten();
                // A null result from the adapter yields an empty list rather than an error.
                if (alleKonnektorenAusTI != null)
                {
                    foreach (var konn in alleKonnektorenAusTI)
                    {
                        // A certificate path equal to the adapter's ElWinPfad, ignoring case, is
                        // blanked on the adapter's own object before mapping, so the model shows
                        // an empty path, and saving that model through AendernKonnektordaten
                        // stores it empty.
                        if (konn.ServerZertifikatPfad.Equals(_tiAdapterClient.ElWinPfad, StringComparison.OrdinalIgnoreCase))
                        {
                            konn.ServerZertifikatPfad = string.Empty;
                        }

                        // Enum.Parse reads the name back into VsdmOnlineCheckTyp itself, so the
                        // cast to OnlineUeberpruefung goes by underlying number: a stored value of
                        // 1 becomes Quartal whatever its name. A null CETP list becomes an empty
                        // one.
                        liste.Add(new KonnektorModel
                        {
                            BenutzenKomfortSignatur = konn.BenutzenKomfortSignatur,
                            CheckKonnektorVerbindung = konn.UeberpruefenKonnektorVerbindung,
                            Aktiv = konn.IstAktiv,
                            BenutztSIS = konn.BenutztSis,
                            IstUpdateTest = konn.IstUpdateTest,
                            IstZertifikatTest = konn.IstZertfikatTest,
                            HWVersion = konn.HardwareVersion,
                            FWVersion = konn.FirmwareVersion,
                            ProduktTypVersion = konn.ProduktTypVersion,
                            HerstellerID = konn.HerstellerId,
                            ClientID = konn.ClientId,
                            KonnektorID = konn.KonnektorId,
                            Hostname = konn.Url,
                            Name = konn.Name,
                            ServiceDienstPort = konn.ServiceDienstPort,
                            TlsPort = konn.TlsPort,
                            ServerZertifikatPfad = konn.ServerZertifikatPfad,
                            ServicesVerbindung = konn.ServicesVerbindung == TiVerbindungTyp.KeinTls ? Authentisierung.Keine : Authentisierung.TlsServerUndClient,
                            ServiceDienstVerbindung = konn.ServiceDienstVerbindung == TiVerbindungTyp.KeinTls ? Authentisierung.Keine : Authentisierung.TlsServerUndClient,
                            CetpDaten = konn.CetpDaten ?? new List<CetpKonfiguration>(),
                            OnlineCheck = (OnlineUeberpruefung)Enum.Parse(typeof(VsdmOnlineCheckTyp), konn.VsdmOnlineCheck.ToString())

                        });
                    }
                }

            }
            catch (TiAdapterException ex)
            {
                // Only TiAdapterException is caught here; any other exception leaves the method
                // neither logged nor wrapped.
                _logger.Fehler(ex, "Beim Abrufen der Konnektoren unter Zuhilfenahme des TiAdapter ist ein Fehler aufgetreten. Eventuell konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden", false);
                throw new KonfigurationsdialogException("Beim Abrufen der Konnektoren unter Zuhilfenahme des TiAdapter ist ein Fehler aufgetreten. Eventuell konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden", ex);
            }

            return liste;
        }

        /// <summary>
        /// Inserts a minimal record and writes the ID the adapter assigned back into the passed
        /// model, the only field of it that changes; the model's ports, certificate path, version
        /// and CETP data are not stored by this call.
        /// </summary>
        internal void HinzufuegenKonnektor(KonnektorModel konnektorModel)
        {
            try
            {
                Konnektor neuerKonnektor = new Konnektor
                {
                    Name = konnektorModel.Name,
                    Url = konnektorModel.Hostname,
                    VsdmOnlineCheck = (VsdmOnlineCheckTyp)Enum.Parse(typeof(OnlineUeberpruefung), konnektorModel.OnlineCheck.ToString()),
                    // Muss gesetzt sein!
                    ServicesVerbindung = TiVerbindungTyp.ServerTlsClientTls,
                    ServiceDienstVerbindung = TiVerbindungTyp.ServerTlsClientTls,
                };

                _tiAdapterClient.EinfuegenKonnektor(neuerKonnektor);

                // Re-reads the whole list to learn the new ID and takes the last entry's, which
                // relies on the adapter listing the inserted connector last. An empty list makes
                // Last() throw InvalidOperationException, which the general catch below handles.
                List<KonnektorModel> alleKonnektorenAusTI = GibAlleKonnektoren();

                if (alleKonnektorenAusTI != null)
                {
                    konnektorModel.KonnektorID = alleKonnektorenAusTI.Last().KonnektorID;
                }
            }
            catch (TiAdapterException ex)
            {
                _logger.Fehler(ex, "Fehler beim Hinzufügen eines Konnektors. Es wurde versucht, über den TiAdapter einen Konnektor hinzuzufügen. Möglicherweise konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden.\n", false);
                throw new KonfigurationsdialogException("Fehler beim Hinzufügen eines Konnektors. Es wurde versucht, über den TiAdapter einen Konnektor hinzuzufügen. Möglicherweise konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden.\n", ex);
            }
            catch (Exception ex)
            {
                // A failure inside GibAlleKonnektoren was already logged and wrapped there, so it
                // is logged again here and reaches the caller wrapped a second time.
                _logger.Fehler(ex, "Fehler beim Hinzufügen eines Konnektors. Es wurde versucht, über den TiAdapter einen Konnektor hinzuzufügen. Möglicherweise konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden.\n", false);
                throw new KonfigurationsdialogException("Fehler beim Hinzufügen eines Konnektors. Es wurde versucht, über den TiAdapter einen Konnektor hinzuzufügen. Möglicherweise konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden.\n", ex);
            }
        }

        /// <summary>
        /// Both catch branches log the same text and wrap the error, so callers only ever see
        /// KonfigurationsdialogException from this method.
        /// </summary>
        internal void LoeschenKonnektor(int konID)
        {
            try
            {
                _tiAdapterClient.LoeschenKonnektor(konID);
            }
            catch (TiAdapterException ex)
            {
                _logger.Fehler(ex, "Fehler beim Löschen eines Konnektors. Es wurde versucht, über den TiAdapter einen Konnektor zu löschen. Möglicherweise konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden.\n", false);
                throw new KonfigurationsdialogException("Fehler beim Löschen eines Konnektors. Es wurde versucht, über den TiAdapter einen Konnektor zu löschen. Möglicherweise konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden.\n", ex);
            }
            catch (Exception ex)
            {
                _logger.Fehler(ex, "Fehler beim Löschen eines Konnektors. Es wurde versucht, über den TiAdapter einen Konnektor zu löschen. Möglicherweise konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden.\n", false);
                throw new KonfigurationsdialogException("Fehler beim Löschen eines Konnektors. Es wurde versucht, über den TiAdapter einen Konnektor zu löschen. Möglicherweise konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden.\n", ex);
            }
        }

        internal int GibAnfangsKonnektorId()
        {
            try
            {
                // Any exception, including a null KonnektorDaten or an uninitialised manager, is
                // swallowed and returns 0, so callers cannot tell a failure from a connector whose
                // ID is 0.
                return _tiAdapterClient.KonnektorDaten.KonnektorId;
            }
            // Wenn noch keinem Konnektor zugeteilt wurde
            catch(Exception ex) {
                return 0;
            }
        }

        /// <summary>
        /// Renaming saves the whole model through AendernKonnektordaten, so every field in it is
        /// written, not only Name. Errors there are already logged and wrapped, so they are logged
        /// again here and wrapped a second time.
        /// </summary>
        internal void UmbenennenKonnektor(KonnektorModel umbenannterKonnektor)
        {
            try
            {
                this.AendernKonnektordaten(umbenannterKonnektor);
            }
            catch (TiAdapterException ex)
            {
                _logger.Fehler(ex, "Beim Umbenennen eines Konnektors ist ein Fehler aufgetreten. Es wurde versucht, über den TiAdapter einen Konnektor umzubenennen.", false);
                throw new KonfigurationsdialogException("Beim Umbenennen eines Konnektors ist ein Fehler aufgetreten. Es wurde versucht, über den TiAdapter einen Konnektor umzubenennen.", ex);
            }
            catch (Exception ex)
            {
                _logger.Fehler(ex, "Beim Umbenennen eines Konnektors ist ein Fehler aufgetreten.", false);
                throw new KonfigurationsdialogException("Beim Umbenennen eines Konnektors ist ein Fehler aufgetreten. Es wurde versucht, über den TiAdapter einen Konnektor umzubenennen.", ex);
            }
        }

        /// <summary>
        /// Builds a complete adapter record from the model, with KonnektorId set, and stores it
        /// through EinfuegenKonnektor, the same call HinzufuegenKonnektor uses to add a new one.
        /// </summary>
        internal void AendernKonnektordaten(KonnektorModel konnektor)
        {
            try
            {
                // ti_konnektor
                Konnektor neuerKonnektor = new Konnektor
                {
                    KonnektorId = konnektor.KonnektorID,
                    Url = konnektor.Hostname,
                    ClientId = konnektor.ClientID,

                };
                // Keine maps to KeinTls and TLS maps back to ServerTlsClientTls, not to the type
                // originally read.
                neuerKonnektor.ServicesVerbindung = konnektor.ServicesVerbindung == Authentisierung.Keine ? TiVerbindungTyp.KeinTls : TiVerbindungTyp.ServerTlsClientTls;
                // The certificate path is kept only when the services connection uses TLS; with
                // Keine it is stored empty.
                neuerKonnektor.ServerZertifikatPfad = konnektor.ServicesVerbindung == Authentisierung.TlsServerUndClient ? konnektor.ServerZertifikatPfad : string.Empty;

                neuerKonnektor.ServiceDienstVerbindung = konnektor.ServiceDienstVerbindung == Authentisierung.Keine ? TiVerbindungTyp.KeinTls : TiVerbindungTyp.ServerTlsClientTls;
                // Ports are stored only when the service connection is not Keine and the model has
                // a value, otherwise 0. Example: ServiceDienstVerbindung Keine with TlsPort 443
                // stores TlsPort 0; TlsServerUndClient with TlsPort null also stores 0.
                neuerKonnektor.TlsPort = konnektor.TlsPort.HasValue && konnektor.ServiceDienstVerbindung != Authentisierung.Keine ? konnektor.TlsPort.Value : 0;
                neuerKonnektor.ServiceDienstPort = konnektor.ServiceDienstPort.HasValue && konnektor.ServiceDienstVerbindung != Authentisierung.Keine ? konnektor.ServiceDienstPort.Value : 0;

                neuerKonnektor.BenutzenKomfortSignatur = konnektor.BenutzenKomfortSignatur;
                neuerKonnektor.Name = konnektor.Name;
                neuerKonnektor.HerstellerId = konnektor.HerstellerID;
                neuerKonnektor.UeberpruefenKonnektorVerbindung = konnektor.CheckKonnektorVerbindung;
                neuerKonnektor.IstAktiv = konnektor.Aktiv;
                neuerKonnektor.BenutztSis = konnektor.BenutztSIS;
                neuerKonnektor.IstUpdateTest = konnektor.IstUpdateTest;
                neuerKonnektor.IstZertfikatTest = konnektor.IstZertifikatTest;

                // Converts by underlying number, the reverse of the reading direction in
                // GibAlleKonnektoren.
                neuerKonnektor.VsdmOnlineCheck = (VsdmOnlineCheckTyp)Enum.Parse(typeof(OnlineUeberpruefung), konnektor.OnlineCheck.ToString());

                // ti_version
                neuerKonnektor.FirmwareVersion = konnektor.FWVersion;
                neuerKonnektor.HardwareVersion = konnektor.HWVersion;
                neuerKonnektor.ProduktTypVersion = konnektor.ProduktTypVersion;

                // ti_cetp
                neuerKonnektor.CetpDaten.Clear();
                // CETP entries are copied from the model as they are; a null list in the model
                // stores none.
                if (konnektor.CetpDaten != null)
                {
                    neuerKonnektor.CetpDaten.AddRange(konnektor.CetpDaten);
                }

                _tiAdapterClient.EinfuegenKonnektor(neuerKonnektor);
            }
            catch (TiAdapterException ex)
            {
                _logger.Fehler(ex, "Beim Speichern der Konnektordaten ist ein Fehler aufgetreten. Es wurde versucht, über den TiAdapter die Konnektordaten zu verändern", false);
                throw new KonfigurationsdialogException("Beim Speichern der Konnektordaten ist ein Fehler aufgetreten. Es wurde versucht, über den TiAdapter die Konnektordaten zu verändern", ex);
            }
            catch (Exception ex)
            {
                _logger.Fehler(ex, "Beim Speichern der Konnektordaten ist ein Fehler aufgetreten.", false);
                throw new KonfigurationsdialogException("Beim Speichern der Konnektordaten ist ein Fehler aufgetreten. Es wurde versucht, über den TiAdapter die Konnektordaten zu verändern", ex);
            }

        }

        /// <summary>
        /// Returns the entry whose ID matches the adapter's current KonnektorDaten, mapped as in
        /// GibAlleKonnektoren but without blanking a path equal to ElWinPfad. With no match the
        /// result is a new, empty KonnektorModel, never null.
        /// </summary>
        internal KonnektorModel GibVerbundenenKonnektor()
        {
            KonnektorModel liste = new KonnektorModel();
            try
            {
                // Only TiAdapterException is caught below; any other error, such as one raised
                // while reading KonnektorDaten in the lambda, propagates unlogged and unwrapped.
                Konnektor konn = _tiAdapterClient.GibAlleKonnektordaten().FirstOrDefault(x => x.KonnektorId == _tiAdapterClient.KonnektorDaten.KonnektorId);

                if (konn != null)
                {
                    liste = new KonnektorModel
                    {
                        BenutzenKomfortSignatur = konn.BenutzenKomfortSignatur,
                        CheckKonnektorVerbindung = konn.UeberpruefenKonnektorVerbindung,
                        Aktiv = konn.IstAktiv,
                        BenutztSIS = konn.BenutztSis,
                        IstUpdateTest = konn.IstUpdateTest,
                        IstZertifikatTest = konn.IstZertfikatTest,
                        HWVersion = konn.HardwareVersion,
                        FWVersion = konn.FirmwareVersion,
                        ProduktTypVersion = konn.ProduktTypVersion,
                        HerstellerID = konn.HerstellerId,
                        ClientID = konn.ClientId,
                        KonnektorID = konn.KonnektorId,
                        Hostname = konn.Url,
                        Name = konn.Name,
                        ServiceDienstPort = konn.ServiceDienstPort,
                        TlsPort = konn.TlsPort,
                        ServerZertifikatPfad = konn.ServerZertifikatPfad,
                        ServicesVerbindung = konn.ServicesVerbindung == TiVerbindungTyp.KeinTls ? Authentisierung.Keine : Authentisierung.TlsServerUndClient,
                        ServiceDienstVerbindung = konn.ServiceDienstVerbindung == TiVerbindungTyp.KeinTls ? Authentisierung.Keine : Authentisierung.TlsServerUndClient,
                        CetpDaten = konn.CetpDaten ?? new List<CetpKonfiguration>(),
                        OnlineCheck = (OnlineUeberpruefung)Enum.Parse(typeof(VsdmOnlineCheckTyp), konn.VsdmOnlineCheck.ToString())
                    };
                }
            }
            catch (TiAdapterException ex)
            {
                _logger.Fehler(ex, "Beim Abrufen des verbundenen Konnektores unter Zuhilfenahme des TiAdapter ist ein Fehler aufgetreten. Eventuell konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden", false);
                throw new KonfigurationsdialogException("Beim Abrufen verbundenen Konnektores unter Zuhilfenahme des TiAdapter ist ein Fehler aufgetreten. Eventuell konnte nicht auf die Datenbank (ti_konnektor.dbf) zugegriffen werden", ex);
            }
            return liste;
        }
    }
}
