using System;

namespace Prilaria.ERezept
{
    /// <summary>
    /// Klasse zum Speichern des aktuellen eingestellten KVK-Umgebung.
    /// </summary>
    internal class Umgebung
    {
        /// <summary>
        /// Created eagerly, so every caller shares one environment and one time override for the
        /// whole process.
        /// </summary>
        private static readonly Umgebung _instanz = new Umgebung();
        /// <summary>
        /// Null means the system clock is used; once set, all date-dependent profile choices follow
        /// the pinned value instead.
        /// </summary>
        private DateTime? _aktuelleZeit; 

        /// <summary>
        /// Private so Instanz stays the only instance; a fresh process always starts on PU.
        /// </summary>
        private Umgebung()
        {
            Typ = UmgebungTyp.PU;
        }

        /// <summary>
        /// Singleton-Instanz der Umgebung.
        /// </summary>
        public static Umgebung Instanz => _instanz;

        /// <summary>
        /// Aktueller Typ der KVK-Umgebung.
        /// </summary>
        public UmgebungTyp Typ { get; set; }

        /// <summary>
        /// Setzt den aktuellen Umgebungstyp für den Integer-Wert.
        /// </summary>
        /// <param name="typ">Integer-Wert des Umgebungstyps.</param>
        public void SetzenTyp(int typ)
        {
            // Accepts 1 to 4 as the inverse of TypAlsInt; any other value is ignored and leaves
            // Typ unchanged, without an exception.
            switch (typ)
            {
                case 1:
                    Typ = UmgebungTyp.PU;
                    break;
                case 2:
                    Typ = UmgebungTyp.RU;
                    break;
                case 3:
                    Typ = UmgebungTyp.Titus;
                    break;

                case 4:
                    Typ = UmgebungTyp.RUErp;
                    break;
            }
        }

        /// <summary>
        /// Gibt den Umgebungstyp als Integer zurück.
        /// </summary>
        public int TypAlsInt
        {
            get
            {
                switch (this.Typ)
                {
                    case UmgebungTyp.PU:
                        return 1;
                    case UmgebungTyp.RU:
                        return 2;
                    case UmgebungTyp.Titus:
                        return 3;
                    case UmgebungTyp.RUErp:
                        return 4;
                    default:
                        // Undefined enum values map to 1, so TypAlsInt can report PU while the URL
                        // getters return empty strings for that value.
                        return 1; // Standard PU
                }
            }
        }

        /// <summary>
        /// Gibt die IDP-URL abhängig vom Umgebungstyp zurück.
        /// </summary>
        public string IdpUrl
        {
            get
            {
                string url = "";
                // RU and RUErp share the reference IDP but reach different Fachdienst hosts; an
                // undefined Typ yields an empty string.
                switch (Typ)
                {
                    case UmgebungTyp.PU:
                        url = "https://idp.zentral.idp.splitdns.ti-dienste.de";
                        break;
                    case UmgebungTyp.RU:
                    case UmgebungTyp.RUErp:
                        url = "https://idp-ref.zentral.idp.splitdns.ti-dienste.de";
                        break;
                    case UmgebungTyp.Titus:
                        url = "https://idp.erezept-instanz1.titus.gematik.solutions";
                        break;
                }

                return url;
            }
        }

        /// <summary>
        /// Gibt die Fachdienst-URL abhängig vom Umgebungstyp zurück.
        /// </summary>
        public string FachdienstUrl
        {
            get
            {
                string url = "";
                switch (Typ)
                {
                    case UmgebungTyp.PU:
                        url = "https://erp.zentral.erp.splitdns.ti-dienste.de";
                        break;
                    case UmgebungTyp.RU:
                        url = "https://erp-ref.zentral.erp.splitdns.ti-dienste.de";
                        break;
                    case UmgebungTyp.RUErp:
                        url = "https://erp-dev.zentral.erp.splitdns.ti-dienste.de";
                        break;
                    case UmgebungTyp.Titus:
                        url = "https://fd.erezept-instanz1.titus.gematik.solutions";
                        break;
                }

                return url;
            }
        }

        /// <summary>
        /// Gibt die IDP Client-Id der Umgebung zurück
        /// </summary>
        public string IdpClientId
        {
            get
            {
                string clientId = "";
                // RUErp reuses the RU client id, and UserAgent embeds this value, so both change
                // with the environment.
                switch (Typ)
                {
                    case UmgebungTyp.PU:
                        clientId = "IDP_CLIENT_ID_PU";
                        break;
                    case UmgebungTyp.RU:
                    case UmgebungTyp.RUErp:
                        clientId = "IDP_CLIENT_ID_RU";
                        break;
                    case UmgebungTyp.Titus:
                        clientId = "gematikTestPs";
                        break;
                }
                return clientId;
            }
        }

        /// <summary>
        /// Gibt die Redirect-URI der Umgebung zurück.
        /// </summary>
        public string IdpRedirectUri
        {
            get
            {
                // Only Titus has its own redirect URI; PU, RU and RUErp share one.
                if (Typ == UmgebungTyp.Titus)
                    return "http://test-ps.gematik.de/erezept";
                else
                    return "http://prilaria.el.idp";
            }
        }

        /// <summary>
        /// Gibt den UserAgent zurück.
        /// </summary>
        public string UserAgent
        {
            get
            {
                // For PU this gives "ElapheLongissima/24.1 Prilaria GmbH/IDP_CLIENT_ID_PU".
                return "ElapheLongissima/24.1 Prilaria GmbH/" + IdpClientId;
            }
        }

        /// <summary>
        /// URL für den Konnektor 2 
        /// </summary>
        public string TitusKonnektorUrl
        {
            get
            {
                return "https://kon-instanz2.titus.gematik.solutions";
            }
        }

        /// <summary>
        /// Serverzertifikat für die Titus-Umgebung.
        /// </summary>
        public string TitusServerZertifikat
        {
            get
            {
                // Relative path, returned regardless of Typ; resolving it against a directory is
                // left to the caller.
                return @"TI\Keys\puppetry-konnektor-tls.cer";
            }
        }

        /// <summary>
        /// Clientzertifikat für die Titus-Umgebung.
        /// </summary>
        public string TitusClientZertifikat
        {
            get
            {
                return @"TI\Keys\ps_erp_vps_prilaria_02.p12";
            }
        }

        /// <summary>
        /// Für alle Umgebungen als Konstante gültig.
        /// </summary>
        public TimeSpan AccessTokenDauer
        {
            get
            {
                // Five minutes, the same for every Typ.
                return new TimeSpan(0, 5, 0);
            }
        }

        /// <summary>
        /// Gibt die Version der KBV-ErP-Datei zurück.
        /// </summary>
        public Version KbvErpVersion
        {
            get
            {
                // Strict less-than: from ProfilWechselZeit onward 1.1.0 applies. KbvForVersion,
                // ErstValidierungsDatei and XsltDatei use the same test, so all four switch
                // together and must stay in step.
                if (AktuelleZeit < ProfilWechselZeit)
                    return new Version(1, 0, 2);
                else
                    return new Version(1, 1, 0);                    
            }
        }

        /// <summary>
        /// Gibt die Version der KBV-FOR-Datei zurück.
        /// </summary>
        public Version KbvForVersion
        {
            get
            {
                if (AktuelleZeit < ProfilWechselZeit)
                    return new Version(1, 0, 3);
                else
                    return new Version(1, 1, 0);
            }
        }

        /// <summary>
        /// Gibt die aktuelle Zeit zurück.
        /// </summary>
        public DateTime AktuelleZeit
        {
            get
            {
                if (_aktuelleZeit.HasValue)
                    return _aktuelleZeit.Value;
                else
                    return DateTime.Now;
            }
            set
            {
                _aktuelleZeit = value;
            }
        }

        /// <summary>
        /// Gibt die Profilewechselzeit für die KBV-Profile zurück.
        /// </summary>
        public DateTime ProfilWechselZeit
        {
            get
            {
                // One second after midnight, with unspecified DateTimeKind, so it is compared as
                // local time against DateTime.Now or the override.
                return new DateTime(2023, 7, 1, 0, 0, 1);
            }
        }
        
        /// <summary>
        /// Gibt die KBV-PS-Prüfnummer zurück.
        /// </summary>
        public string KbvPruefNummer
        {
            get
            {
                return "Y/400/1904/36/135";
            }
        }

        /// <summary>
        /// Gibt die Namen der ErstValidierungsdatei abhängig von der Aktuellen Zeit zurück.
        /// </summary>
        public string ErstValidierungsDatei
        {
            get
            {
                // With AktuelleZeit one second before the switch this returns erp_test.xml,
                // exactly at the switch erp_test110.xml.
                if (AktuelleZeit < ProfilWechselZeit)
                    return "erp_test.xml";
                else
                    return "erp_test110.xml";
            }
        }

        /// <summary>
        /// Gibt den Dateinamen der XSLT-Datei abhängig von der aktuellen Zeit zurück.
        /// </summary>
        public string XsltDatei
        {
            get
            {
                if (AktuelleZeit < ProfilWechselZeit)
                    return "ERP_Stylesheet.xslt";
                else
                    return "ERP_Stylesheet110.xslt";
            }
        }

        /// <summary>
        /// Gibt den Löschzeitraum für Tasks zurück.
        /// </summary>
        public int LoeschZeitraumFuerTask
        {
            get
            {
                return 120;
            }
        }

        /// <summary>
        /// Gibt an, ob Namen verglichen werden sollen (ab dem 01.04.2023).
        /// </summary>
        public bool IstVergleichenNamen
        {
            get
            {
                // Reads DateTime.Now directly, so setting AktuelleZeit does not affect this flag.
                if (DateTime.Now > new DateTime(2023, 3, 31, 23, 59, 59))
                    return true;
                else
                    return false;
            }
        }
    }
}
