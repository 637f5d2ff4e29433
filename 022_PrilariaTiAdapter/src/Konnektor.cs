using System;
using System.Collections.Generic;

namespace Prilaria.TiAdapter {
    /// <summary>
    /// Konfigurationsdaten eines Konnektors
    /// </summary>
    public class Konnektor {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public Konnektor() {
            KonnektorId = 0;
            Url = "";
            ServiceDienstVerbindung = TiVerbindungTyp.KeinTls;
            // Port 80 goes with the default KeinTls, and TlsPort 443 is used for TLS connections.
            ServiceDienstPort = 80;
            ServicesVerbindung = TiVerbindungTyp.KeinTls;
            TlsPort = 443;
            ClientId = "elwin";
            ServerZertifikatPfad = "";
            ProduktTypVersion = new Version(0, 0, 0, 0);
            BenutzenKomfortSignatur = false;
            Name = "";
            HerstellerId = "";
            HardwareVersion = new Version(0, 0, 0, 0);
            VsdmOnlineCheck = VsdmOnlineCheckTyp.Niemals;
            IstAktiv = false;
            BenutztSis = false;
            // 0 is the default for both logging periods; ToString labels these values as days.
            ZeitraumFehlerLogging = 0;
            ZeitraumEreignisLogging = 0;
            UeberpruefenKonnektorVerbindung = false;
            FirmwareVersion = new Version(0, 0, 0, 0);
            IstUpdateTest = false;
            IstZertfikatTest = false;
            // Only the getter is public, so CETP entries are added to this list and the list
            // itself is never null.
            CetpDaten = new List<CetpKonfiguration>();
        }

        /// <summary>
        /// Konnektor-ID
        /// </summary>
        public int KonnektorId {
            get;
            set;
        }

        /// <summary>
        /// URL des Konnektors
        /// </summary>
        public string Url {
            get;
            set;
        }

        /// <summary>
        /// Client-ID des Konnektors
        /// </summary>
        public string ClientId {
            get;
            set;
        }

        /// <summary>
        /// ProduktTypVersion des Konnektors
        /// </summary>
        public Version ProduktTypVersion {
            get;
            set;
        }

        /// <summary>
        /// Verbindungstyp zum ServiceDienst des Konnektors
        /// </summary>
        public TiVerbindungTyp ServiceDienstVerbindung {
            get;
            set;
        }

        /// <summary>
        /// Verbindungstyp zu den Konnektordiensten
        /// </summary>
        public TiVerbindungTyp ServicesVerbindung {
            get;
            set;
        }

        /// <summary>
        /// Port des ServiceDienstes des Konnektors
        /// </summary>
        public int ServiceDienstPort {
            get;
            set;
        }

        /// <summary>
        /// TLS-Port des Konnektors
        /// </summary>
        public int TlsPort {
            get;
            set;
        }

        /// <summary>
        /// Pfad zum Server-Zertifikat
        /// </summary>
        public string ServerZertifikatPfad {
            get;
            set;
        }

        /// <summary>
        /// Nutzen der Komfort-Signatur
        /// </summary>
        public bool BenutzenKomfortSignatur {
            get;
            set;
        }

        /// <summary>
        /// Name des Konnektors
        /// </summary>
        public string Name {
            get;
            set;
        }

        /// <summary>
        /// Hersteller-ID des Konnektors
        /// </summary>
        public string HerstellerId {
            get;
            set;
        }

        /// <summary>
        /// Modus des VSDM-Online-Checks
        /// </summary>
        public VsdmOnlineCheckTyp VsdmOnlineCheck {
            get;
            set;
        }

        /// <summary>
        /// Hardware-Version des Konnektors
        /// </summary>
        public Version HardwareVersion {
            get;
            set;
        }

        /// <summary>
        /// ist der Konnektor aktiv
        /// </summary>
        public bool IstAktiv {
            get;
            set;
        }

        /// <summary>
        /// Nutzung des SIS im Konnektor
        /// </summary>
        public bool BenutztSis {
            get;
            set;
        }

        /// <summary>
        /// Zeitraum der Fehlermeldungen im LogEntry im Konnektor
        /// </summary>
        public uint ZeitraumFehlerLogging {
            get;
            set;
        }

        /// <summary>
        /// Zeitraum der Ereignisse im LogEntry im Konnektor
        /// </summary>
        public uint ZeitraumEreignisLogging {
            get;
            set;
        }

        /// <summary>
        /// zyklische Konnektor-Überprüfung
        /// </summary>
        public bool UeberpruefenKonnektorVerbindung {
            get;
            set;
        }

        /// <summary>
        /// Firmware-Version des Konnektors
        /// </summary>
        public Version FirmwareVersion {
            get;
            set;
        }

        /// <summary>
        /// ist dies der Testparameter Konnektor
        /// </summary>
        public bool IstUpdateTest {
            get;
            set;
        }

        /// <summary>
        /// ist dies der Testparameter Konnektor
        /// </summary>
        public bool IstZertfikatTest {
            get;
            set;
        }

        /// <summary>
        /// die CETP-Konfiguration
        /// </summary>
        public List<CetpKonfiguration> CetpDaten {
            get;
            private set;
        }

        internal class UserIdDaten {
            public UserIdDaten(DateTime? zeit) {
                UserId = "";
                Iccsn = "";
                // A null time is replaced by the local current time at construction.
                Zeit = zeit.HasValue ? zeit.Value : DateTime.Now;
            }

            public string UserId {
                get;
                set;
            }

            public string Iccsn {
                get;
                set;
            }

            public DateTime Zeit {
                get;
                set;
            }
        }

        /// <summary>
        /// übergibt alle Daten des Konnektors als String
        /// </summary>
        public override string ToString() {
            var ergebnis =
                "Konnektor-ID = " + KonnektorId.ToString() + System.Environment.NewLine +
                "URL = " + Url + System.Environment.NewLine +
                "Client-ID = " + ClientId + System.Environment.NewLine +
                "ProduktTyp- Version = " + ProduktTypVersion?.ToString() + System.Environment.NewLine +
                "Hardware-Version = " + HardwareVersion?.ToString() + System.Environment.NewLine +
                "Firmware-Version = " + FirmwareVersion?.ToString() + System.Environment.NewLine +
                "Konnektor-Verbindungstyp = " + Hilfsfunktionen.GibVerbindungstypNamen(ServicesVerbindung) + System.Environment.NewLine +
                "SDS-Verbindungstyp = " + Hilfsfunktionen.GibVerbindungstypNamen(ServiceDienstVerbindung) + System.Environment.NewLine +
                "SDS-Port= " + ServiceDienstPort.ToString() + System.Environment.NewLine +
                "TLS-Port = " + TlsPort.ToString() + System.Environment.NewLine +
                "Serverzertifikat-Pfad = " + ServerZertifikatPfad + System.Environment.NewLine +
                "BenutzenKomfortSignatur = " + BenutzenKomfortSignatur.ToString() + System.Environment.NewLine +
                "Name = " + Name + System.Environment.NewLine +
                "Hersteller-ID = " + HerstellerId + System.Environment.NewLine +
                "Modus VSDM-Online-Check = " + VsdmOnlineCheck.ToString() + System.Environment.NewLine +
                "Ist Aktiv = " + IstAktiv.ToString() + System.Environment.NewLine +
                "Ist SIS = " + BenutztSis.ToString() + System.Environment.NewLine +
                "Zeitraum Fehler-Logging (Tage) Ist SIS = " + ZeitraumFehlerLogging.ToString() + System.Environment.NewLine +
                "Zeitraum Ereignis-Logging (Tage) Ist SIS = " + ZeitraumEreignisLogging.ToString() + System.Environment.NewLine +
                "Überprüfung Konnektor = " + UeberpruefenKonnektorVerbindung.ToString() + System.Environment.NewLine +
                "Konnektorupdatest = " + IstUpdateTest.ToString() + System.Environment.NewLine +
                "Zertifikattest = " + IstZertfikatTest.ToString() + System.Environment.NewLine +
                "CETP-Konfiguration:";
            // Each CETP entry is added with its own multi-line text after the header line. With no
            // entries, the string ends with "CETP-Konfiguration:".
            foreach (var ap in CetpDaten) {
                ergebnis += System.Environment.NewLine + ap;
            }
            return ergebnis;
        }
    }

    /// <summary>
    /// Informationen eines Admin-Kontos zur Konnektoranmeldung im SDS
    /// </summary>
    public class KonnektorAdmin {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public KonnektorAdmin() {
            KonnektorId = 0;
            Kontoname = "";
            Passwort = "";
        }

        /// <summary>
        /// Konnektor-ID
        /// </summary>
        public int KonnektorId {
            get;
            set;
        }

        /// <summary>
        /// Kontoname des Admin-Kontos
        /// </summary>
        public string Kontoname {
            get;
            set;
        }

        /// <summary>
        /// Passwort des Admin-Kontos
        /// </summary>
        public string Passwort {
            get;
            set;
        }

        /// <summary>
        /// übergibt die Daten der Konnektoradminklasse ohne Klartext-Passwort als String
        /// </summary>
        public override string ToString() {
            return
                "KonnektorID = " + KonnektorId.ToString() + System.Environment.NewLine +
                "Kontoname = " + Kontoname + System.Environment.NewLine +
                "Passwort = " + (string.IsNullOrEmpty(Passwort) ? "" : "********");
        }
    }

    /// <summary>
    /// Status eines Konnektors
    /// </summary>
    public class KonnektorStatusEintrag {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public KonnektorStatusEintrag() {
            Name = "";
            Beschreibung = "";
            Schweregrad = "";
            Typ = "";
            IstAktiv = false;
            // null means no validity start is known; ToString then prints an empty value for it.
            GueltigAb = null;
        }

        /// <summary>
        /// Name des Statuseintrags
        /// </summary>
        public string Name {
            get;
            set;
        }

        /// <summary>
        /// Ausführliche Beschreibung
        /// </summary>
        public string Beschreibung {
            get;
            set;
        }

        /// <summary>
        /// Schweregrad des Eintrags
        /// </summary>
        public string Schweregrad {
            get;
            set;
        }

        /// <summary>
        /// Typ des Eintrags
        /// </summary>
        public string Typ {
            get;
            set;
        }

        /// <summary>
        /// ist der Eintrag noch aktiv
        /// </summary>
        public bool IstAktiv {
            get;
            set;
        }

        /// <summary>
        /// der Eintrag gilt ab Zeitpunkt
        /// </summary>
        public DateTime? GueltigAb {
            get;
            set;
        }

        /// <summary>
        /// übergibt die Daten des Status-Eintrages als String
        /// </summary>
        public override string ToString() {
            return
               "Name = " + Name + System.Environment.NewLine +
               "Beschreibung = " + Beschreibung + System.Environment.NewLine +
               "Schweregrad = " + Schweregrad + System.Environment.NewLine +
               "Typ = " + Typ + System.Environment.NewLine +
               "Ist Aktiv = " + IstAktiv.ToString() + System.Environment.NewLine +
               "Gültig ab = " + GueltigAb.ToString();
        }
    }
}
