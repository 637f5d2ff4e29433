/*
 * Plain data classes for a connector status report, a Mandant's settings, an Nfd result, PIN state
 * and PIN change outcome, KomfortSignatur mode and activation, and a signing request with its
 * result. Each constructor sets every property, and all of them except ZertfikatZeitstempel get
 * non-null defaults (empty strings, empty byte arrays, zero, false, or an Unbekannt or
 * NichtGesetzt enum value). Because of this, the ToString overrides can concatenate values without
 * null checks. Each ToString renders "Name = value" lines joined with Environment.NewLine.
 * KonnektorStatus also turns connector error codes into German descriptions through
 * GibBeschreibung.
 */
using System.Collections.Generic;

namespace Prilaria.TiAdapter
{
    /// <summary>
    /// Aggregates the connector's TI and SIS online flags with its list of individual status
    /// entries.
    /// </summary>
    public class KonnektorStatus
    {
        /// <summary>
        /// Starts with both connections reported offline and an empty entry list, so a status that
        /// was never filled reads as "nothing online, no conditions".
        /// </summary>
        public KonnektorStatus()
        {
            IstTiOnline = false;
            IstSisOnline = false;
            Eintraege = new List<KonnektorStatusEintrag>();
        }

        public bool IstTiOnline { get; set; }
        public bool IstSisOnline { get; set; }
        /// <summary>
        /// The private setter means outside code cannot replace the list created in the
        /// constructor, only add entries to it or remove them.
        /// </summary>
        public List<KonnektorStatusEintrag> Eintraege { get; private set; }

        /// <summary>
        /// Maps a raw error-condition string to a German description. The input is upper-cased,
        /// trimmed and split on spaces and '(' with empty pieces dropped, so n[0] is the code and
        /// any later tokens are its arguments. For example, "EC_CardTerminal_Not_Available (CT1)"
        /// becomes ["EC_CARDTERMINAL_NOT_AVAILABLE", "CT1)"]. An unknown code returns "". A null
        /// name throws on ToUpper, and an empty or whitespace-only name leaves n empty, so n[0]
        /// throws IndexOutOfRangeException. The method reads no instance state.
        /// </summary>
        internal string GibBeschreibung(string name)
        {
            var name_output = "";
            var n = (name.ToUpper().Trim()).Split(new char[] { ' ', '(' }, System.StringSplitOptions.RemoveEmptyEntries);

            // The '-' in the GSMC-KT code is not a split character, so that code stays one token
            // and can match its case label.
            switch (n[0])
            {
                case "EC_CONNECTOR_SOFTWARE_OUT_OF_DATE":
                    name_output = "Für den Konnektor existiert einen Update mit einer neueren Version.";
                    break;

                case "EC_TIME_SYNC_NOT_SUCCESSFUL":
                    name_output = "Der letzte Synchronisationsversuch der Systemzeit war nicht erfolgreich.";
                    break;

                case "EC_TSL_UPDATE_NOT_SUCCESSFUL":
                    name_output = "Das letzte Update der TSL war nicht erfolgreich.";
                    break;

                case "EC_TSL_EXPIRING":
                    name_output = "Die TSL läuft in spätestens 7 tagen ab.";
                    break;

                case "EC_TSL_TRUST_ANCHOR_EXPIRING":
                    name_output = "Die Gültigkeit des TSL-Vertrauensankers ist noch nicht abgelaufen, läuft aber innerhalb von 30 Tagen ab.";
                    break;

                case "EC_LOG_OVERFLOW":
                    name_output = "Abgelaufene Einträge in den Loggingprotokollen können nicht gelöscht werden. Der Speicher für die Loggingeinträge ist voll.";
                    break;

                case "EC_CRL_EXPIRING":
                    name_output = "Das CRL-Zertifikat läuft in spätestens 3 Tageb ab.";
                    break;

                case "EC_TIME_SYNC_PENDING_WARNING":
                    name_output = "Fehler bei der Synchronisierung der Systemzeit.";
                    break;

                case "EC_TSL_OUT_OF_DATE_WITHIN_GRACE_PERIOD":
                    name_output = "Die TSL ist nicht mehr aktuell und eine neue TSL ist nicht verfügbar.";
                    break;

                case "EC_NO_VPN_TI_CONNECTION":
                    name_output = "Es konnte kein sicherer Kanal in die Telematikinfrastruktur aufgebaut werden.";
                    break;

                case "EC_NO_VPN_SIS_CONNECTION":
                    name_output = "Es konnte kein sicherer Kanal zum Sicheren Internet Services aufgebaut werden.";
                    break;

                case "EC_NO_ONLINE_CONNECTION":
                    name_output = "Der Konnektor kann Dienste im Transportnetz nicht erreichen.";
                    break;

                case "EC_IP_ADRESSES_NOT_AVAILABLE":
                    name_output = "Die IP-Adressen des Konnektors sind nicht oder falsch gesetzt.";
                    break;

                case "EC_CRL_OUT_OF_DATE":
                    name_output = "Das CRL-Zerifikat ist abgelaufen.";
                    break;

                case "EC_FIREWALL_NOT_RELIABLE":
                    name_output = "Die Firewall-Regeln konnten nicht fehlerfrei generiert werden oder beim Laden der Firewall-Regeln ist ein Fehler aufgetreten.";
                    break;

                case "EC_RANDOM_GENERATOR_NOT_RELIABLE":
                    name_output = "Der Zufallszahlengenerator kann die Anforderungen an die zu erzeugende Entropie nicht erfüllen.";
                    break;

                case "EC_SECURE_KEYSTORE_NOT_AVAILABLE":
                    name_output = "Der sichere Zertifikats- und Schlüsselspeicher des Konnektors (gSMC-K oder Truststore) ist nicht verfügbar";
                    break;

                case "EC_SECURITY_LOG_NOT_WRITABLE":
                    name_output = "Das Sicherheitsloggig-Protokoll kann nicht geschrieben werden.";
                    break;

                case "EC_SOFTWARE_INTEGRITY_CHECK_FAILED":
                    name_output = "Eine oder mehrere konnektorinterne Integritätsprüfungen der aktiven Konnektorbestandteile sind fehlgeschlagen.";
                    break;

                case "EC_TIME_DIFFERENCE_INTOLERABLE":
                    name_output = "Es existiert eine zu große Abweichung zwischen lokaler und NTP-Zeit.";
                    break;

                case "EC_TIME_SYNC_PENDING_CRITICAL":
                    name_output = "Es ist ein Fehler bei der Synchronisation der Systemzeit aufgetreten.";
                    break;

                case "EC_TSL_TRUST_ANCHOR_OUT_OF_DATE":
                    name_output = "Die Gültigkeit des TSL-Vertrauensankers ist abgelaufen";
                    break;

                case "EC_TSL_OUT_OF_DATE_BEYOND_GRACE_PERIOD":
                    name_output = "Die TSL-Zertfikat ist abgelaufen.";
                    break;

                case "EC_CRYPTOPERATION_ALARM":
                    name_output = "Es wurde ein potentieller Missbrauch einer Kryptooperation erkannt.";
                    break;

                case "EC_BNETZA_VL_UPDATE_NOT_SUCCESSFUL":
                    name_output = "Das letzte Update der BNetzA-VL war nicht erfolgreich.";
                    break;

                case "EC_BNETZA_VL_NOT_VALID":
                    name_output = "Das letzte Update der BNetzA-VL war nicht in Ordnung.";
                    break;

                case "EC_TLS_CERTIFICATE_SECURITY":
                    name_output = "Die Sicherheit des aktuelle TLS-Zertifikats wurde verletzt.";
                    break;

                // Only the first argument token is appended, and any further tokens are dropped.
                // The argument keeps its closing ')' from the split, which closes the parenthesis
                // opened here, e.g. "(X)" gives "...Fehlerzustand (X)".
                case "EC_OTHER_ERROR_STATE":
                    name_output = "Herstellerspezifische Fehlerzustand (" + n[1];
                    break;

                case "EC_FW_NOT_VALID_STATUS_BLOCKED":
                    name_output = "Die Konnektor-Firmware muss aktualisiert werden. Der Zugang zur Telematikinfrastruktur ist momentan nicht erlaubt.";
                    break;

                // The next three cases read n[1], so the code must be followed by at least one
                // argument token, or indexing throws. The ')' still attached to that token closes
                // the "(" written into the text.
                case "EC_CARDTERMINAL_GSMC-KT_CERTIFICATE_EXPIRES_SOON":
                    name_output = "Das Zertifikat der gSMC-KT im Kartenterminal(" + n[1] + " läuft in weniger als 5 Wochen ab.";
                    break;

                case "EC_CARDTERMINAL_SOFTWARE_OUT_OF_DATE":
                    name_output = "Die Firmeware des Kartenterminals(" + n[1] + " ist nicht mehr aktuell.";
                    break;

                case "EC_CARDTERMINAL_NOT_AVAILABLE":
                    name_output = "Das des Kartenterminals(" + n[1] + " ist nicht mehr erreichbar.";
                    break;

                // Unlike the other cases, all tokens after the code are kept. Blanking n[0] and
                // joining with spaces leaves a leading space, which Trim removes. Any '(' that
                // separated later tokens is not restored, only spaces are. For example,
                // "EC_FEATUREORTUC_NOT_AVAILABLE (Sign Doc)" gives "SIGN DOC)".
                case "EC_FEATUREORTUC_NOT_AVAILABLE":
                    n[0] = "";
                    var n_string = string.Join(" ", n).Trim();
                    name_output = "Der Dienst oder die Operation(" + n_string + " sind nicht verfügbar.";
                    break;
            }

            return name_output;
        }

        /// <summary>
        /// Writes the two online flags, then a "Zustände:" header, then each entry preceded by a
        /// "-----" separator line. With no entries, the text ends at the header.
        /// </summary>
        public override string ToString()
        {
            var output = "IstTiOnline = " + IstTiOnline.ToString() + System.Environment.NewLine +
                "IstSisOnline = " + IstSisOnline.ToString() + System.Environment.NewLine +
                "Zustände:";

            // A null entry adds only the separator, because the null-conditional call yields null
            // and concatenating null adds nothing.
            foreach (var i in Eintraege)
            {
                output = output + System.Environment.NewLine + "-----"
                    + System.Environment.NewLine + i?.ToString();
            }

            return output;
        }
    }

    /// <summary>
    /// Identifies a Mandant: its TI and EL names, the SMC-B ICCSN, the connector id and the
    /// Stammarbeitsplatz.
    /// </summary>
    public class Mandant
    {
        public Mandant()
        {
            TiMandant = "";
            SmcbIccsn = "";
            ElMandant = "";
            // Zero is the default here, so a Mandant that never had its connector assigned shows
            // "Konnektor-ID = 0".
            KonnektorId = 0;
            Stammarbeitsplatz = "";
        }

        public string TiMandant { get; set; }
        public string SmcbIccsn { get; set; }
        public string ElMandant { get; set; }
        public int KonnektorId { get; set; }
        public string Stammarbeitsplatz { get; set; }

        /// <summary>
        /// The output order differs from the declaration order: EL-Mandant is printed before the
        /// SMC-B ICCSN.
        /// </summary>
        public override string ToString()
        {
            return "TI-Mandant = " + TiMandant + System.Environment.NewLine +
                "EL-Mandant = " + ElMandant + System.Environment.NewLine +
                "SMC-B ICCSN = " + SmcbIccsn + System.Environment.NewLine +
                "Konnektor-ID = " + KonnektorId.ToString() + System.Environment.NewLine +
                "Stammarbeitsplatz = " + Stammarbeitsplatz;
        }
    }

    /// <summary>
    /// Holds a returned XML document together with the status of the certificate check and the time
    /// of that check.
    /// </summary>
    public class NfdErgebnis
    {
        public NfdErgebnis()
        {
            DokumentXml = "";
            ZertfikatStatus = ZertifikatErgebnisTyp.Unbekannt;
            // Left null rather than given a default, so callers must test HasValue before reading
            // the timestamp.
            ZertfikatZeitstempel = null;
        }

        public string DokumentXml { get; set; }
        public ZertifikatErgebnisTyp ZertfikatStatus { get; set; }
        public System.DateTime? ZertfikatZeitstempel { get; set; }

        /// <summary>
        /// An absent timestamp prints as nothing after the "=" sign. A present one uses
        /// DateTime.ToString, which formats with the current culture.
        /// </summary>
        public override string ToString()
        {
            return "Dokument-XML = " + DokumentXml + System.Environment.NewLine +
                "ZertfikatStatus = " + ZertfikatStatus.ToString() + System.Environment.NewLine +
                "ZertfikatZeitstempel = " +
                (ZertfikatZeitstempel.HasValue ? ZertfikatZeitstempel.Value.ToString() : "");
        }
    }

    /// <summary>
    /// Reports a PIN's status and how many entry attempts remain.
    /// </summary>
    public class PinStatus
    {
        public PinStatus()
        {
            Status = PinStatusTyp.Unbekannt;
            // Zero attempts is also the default, so a zero only means something when Status is not
            // Unbekannt.
            VerbleibendeVersuche = 0;
        }

        public PinStatusTyp Status { get; set; }
        public int VerbleibendeVersuche { get; set; }

        public override string ToString()
        {
            return "Status = " + Status.ToString() + System.Environment.NewLine +
                "Versuche = " + VerbleibendeVersuche.ToString();
        }
    }

    /// <summary>
    /// Outcome of a PIN change, with the attempts left afterwards. Its defaults follow the same
    /// pattern as PinStatus.
    /// </summary>
    public class PinAenderung
    {
        public PinAenderung()
        {
            Ergebnis = PinErgebnisTyp.Unbekannt;
            VerbleibendeVersuche = 0;
        }

        public PinErgebnisTyp Ergebnis { get; set; }
        public int VerbleibendeVersuche { get; set; }

        public override string ToString()
        {
            return "Ergebnis = " + Ergebnis.ToString() + System.Environment.NewLine +
                   "Versuche = " + VerbleibendeVersuche.ToString();
        }
    }

    /// <summary>
    /// Describes the KomfortSignatur mode: whether it is on and possible, and its maximum and
    /// remaining signature count and time.
    /// </summary>
    public class KomfortSignaturModus
    {
        public KomfortSignaturModus()
        {
            IstKomfortSignaturAn = false;
            IstKomfortSignaturMoeglich = false;
            MaximaleAnzahl = 0;
            VerbleibendeAnzahl = 0;
            // TimeSpan(0, 0, 0) is zero duration, the same value as TimeSpan.Zero. Both time
            // limits start empty, like the counts.
            MaximaleZeit = new System.TimeSpan(0, 0, 0);
            VerbleibendeZeit = new System.TimeSpan(0, 0, 0);
            DarfBenutztWerden = false;
        }

        public int MaximaleAnzahl { get; set; }
        public int VerbleibendeAnzahl { get; set; }
        public System.TimeSpan MaximaleZeit { get; set; }
        public System.TimeSpan VerbleibendeZeit { get; set; }
        public bool IstKomfortSignaturAn { get; set; }
        public bool IstKomfortSignaturMoeglich { get; set; }
        public bool DarfBenutztWerden { get; set; }

        public override string ToString()
        {
            return "MaximaleAnzahl = " + MaximaleAnzahl.ToString() + System.Environment.NewLine +
                                     "VerbleibendeAnzahl = " + VerbleibendeAnzahl.ToString() + System.Environment.NewLine +
                                     "MaximaleZeit = " + MaximaleZeit.ToString() + System.Environment.NewLine +
                                     "VerbleibendeZeit = " + VerbleibendeZeit.ToString() + System.Environment.NewLine +
                                     "IstKomfortSignaturAn = " + IstKomfortSignaturAn.ToString() + System.Environment.NewLine +
                                     "IstKomfortSignaturMoeglich = " + IstKomfortSignaturMoeglich.ToString();
        }
    }

    /// <summary>
    /// Outcome of activating KomfortSignatur: the user ids before and after, whether activation
    /// happened, whether the card was read again, and the card handle used.
    /// </summary>
    public class AktivierungKomfortSignatur
    {
        public AktivierungKomfortSignatur()
        {
            UserIdAlt = "";
            UserIdNeu = "";
            IstAktiviert = false;
            WurdeNeuEingelesen = false;
            KartenHandle = "";
        }

        public string UserIdAlt { get; set; }
        public string UserIdNeu { get; set; }
        public bool IstAktiviert { get; set; }
        public bool WurdeNeuEingelesen { get; set; }
        public string KartenHandle { get; set; }

        public override string ToString()
        {
            return "User-ID (alt) = " + UserIdAlt + System.Environment.NewLine +
                "User-ID (neu) = " + UserIdNeu + System.Environment.NewLine +
                "IstAktiviert = " + IstAktiviert.ToString() + System.Environment.NewLine +
                "WurdeNeuEingelesen = " + WurdeNeuEingelesen.ToString() + System.Environment.NewLine +
                "Kartenhandle = " + KartenHandle;
        }
    }

    /// <summary>
    /// Input for a signing request. It carries document metadata, the raw bytes to sign and options
    /// for the signature.
    /// </summary>
    public class SignierenParameter
    {
        public SignierenParameter()
        {
            DokumentId = "";
            DokumentBeschreibung = "";
            DokumentBeschreibungProtokoll = "";
            DokumentMimeTyp = "";
            DokumentTyp = "";
            // NichtGesetzt marks that no signature type was chosen yet. Callers are expected to
            // set SignaturTyp before submitting the request.
            SignaturTyp = SignaturTypTyp.NichtGesetzt;
            EinfuegenSperrinformation = false;
            EinfuegenDokumentInSignatur = false;
            SignaturRichtlinie = "";
            // An empty array rather than null, because ToString reads EingabeDaten.Length
            // directly. A caller that assigns null to it makes ToString throw.
            EingabeDaten = new byte[0];
        }

        public string DokumentId { get; set; }
        public string DokumentBeschreibung { get; set; }
        public string DokumentMimeTyp { get; set; }
        public byte[] EingabeDaten { get; set; }
        public SignaturTypTyp SignaturTyp { get; set; }
        public bool EinfuegenSperrinformation { get; set; }
        public bool EinfuegenDokumentInSignatur { get; set; }
        public string SignaturRichtlinie { get; set; }
        public string DokumentTyp { get; set; }
        public string DokumentBeschreibungProtokoll { get; set; }

        /// <summary>
        /// Only the byte count of EingabeDaten is printed, not its contents, so the output shows
        /// the payload size without the document data.
        /// </summary>
        public override string ToString()
        {
            return "Dokument-ID = " + DokumentId + System.Environment.NewLine +
                "DokumentBeschreibung = " + DokumentBeschreibung + System.Environment.NewLine +
                "DokumentBeschreibungProtokoll = " + DokumentBeschreibungProtokoll + System.Environment.NewLine +
                "DokumentMimeTyp = " + DokumentMimeTyp + System.Environment.NewLine +
                "DokumentTyp = " + DokumentTyp + System.Environment.NewLine +
                "EingabeDaten(Bytes) = " + EingabeDaten.Length.ToString() + System.Environment.NewLine +
                "SignaturTyp = " + SignaturTyp.ToString() + System.Environment.NewLine +
                "EinfuegenSperrinformation = " + EinfuegenSperrinformation.ToString() + System.Environment.NewLine +
                "EinfuegenDokumentInSignatur = " + EinfuegenDokumentInSignatur.ToString() + System.Environment.NewLine +
                "SignaturRichtlinie = " + SignaturRichtlinie;
        }
    }

    /// <summary>
    /// Result of a signing call: the signed bytes, a success flag with an error message, and the
    /// card handle and user id that were used.
    /// </summary>
    public class SignierenErgebnis
    {
        public SignierenErgebnis()
        {
            DokumentId = "";
            // Starts as an empty array for the same reason as EingabeDaten: ToString reads
            // SignierteDaten.Length without a null check.
            SignierteDaten = new byte[0];
            // Defaults to false, so a result that was never filled in reads as a failed signing
            // with an empty error message.
            WarSignierungErfolgreich = false;
            Fehlermeldung = "";
            KartenHandle = "";
            UserId = "";
        }

        public string DokumentId { get; set; }
        public byte[] SignierteDaten { get; set; }
        public bool WarSignierungErfolgreich { get; set; }
        public string Fehlermeldung { get; set; }
        public string KartenHandle { get; set; }
        public string UserId { get; set; }

        /// <summary>
        /// Like the request, the signed data appears only as its byte count.
        /// </summary>
        public override string ToString()
        {
            return "Dokument-ID = " + DokumentId + System.Environment.NewLine +
                "SignierteDaten(Bytes) = " + SignierteDaten.Length.ToString() + System.Environment.NewLine +
                "WarSignierungErfolgreich = " + WarSignierungErfolgreich.ToString() + System.Environment.NewLine +
                "Fehlermeldung = " + Fehlermeldung + System.Environment.NewLine +
                "Kartenhandle = " + KartenHandle + System.Environment.NewLine +
                "User-ID = " + UserId;
        }
    }
}
