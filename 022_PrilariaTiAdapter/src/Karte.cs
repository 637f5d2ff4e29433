using System;

namespace Prilaria.TiAdapter {
    /// <summary>
    /// Informationen über eine eingesteckte Karte
    /// </summary>
    public class Karte {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public Karte() {
            Handle = "";
            Typ = KarteTyp.Unbekannt;
            Kvnr = "";
            Iccsn = "";
            Inhaber = "";
            Terminal = "";
            Slot = 0;
            // Three parts only. The copy constructor copies just Major, Minor and Build, so any
            // Revision is lost.
            ObjektVersion = new System.Version(0, 0, 0);
            EinsteckZeit = DateTime.MinValue;
        }

        /// <summary>
        /// Kopiekonstruktor
        /// </summary>
        /// <param name="karte"></param>
        public Karte(Karte karte) {
            Handle = karte.Handle;
            Typ = karte.Typ;
            Kvnr = karte.Kvnr;
            Iccsn = karte.Iccsn;
            Inhaber = karte.Inhaber;
            Terminal = karte.Terminal;
            Slot = karte.Slot;
            ObjektVersion = karte.ObjektVersion.Build < 0
                ? new System.Version(karte.ObjektVersion.Major, karte.ObjektVersion.Minor)
                : new System.Version(karte.ObjektVersion.Major, karte.ObjektVersion.Minor, karte.ObjektVersion.Build);
            EinsteckZeit = karte.EinsteckZeit;
        }

        /// <summary>
        /// der Handle zur Referenzierung der Karte
        /// </summary>
        public string Handle {
            get;
            set;
        }

        /// <summary>
        /// Kartentyp
        /// </summary>
        public KarteTyp Typ {
            get;
            set;
        }

        /// <summary>
        /// Kartenserialnummer (ICCSN)
        /// </summary>
        public string Iccsn {
            get;
            set;
        }

        /// <summary>
        /// BearbeiterID (z.B. KVNR, LANR)
        /// </summary>
        public string Kvnr {
            get;
            set;
        }

        /// <summary>
        /// Besitzer der Karte (nur bei der EGK zu finden)
        /// </summary>
        public string Inhaber {
            get;
            set;
        }

        /// <summary>
        /// die MAC-Adresse des Kartenterminals als Identifikation
        /// </summary>
        public string Terminal {
            get;
            set;
        }

        /// <summary>
        /// Kartenslot am Terminal
        /// </summary>
        public int Slot {
            get;
            set;
        }

        /// <summary>
        /// die Objektversion des Konnektors
        /// </summary>
        public System.Version ObjektVersion {
            get;
            set;
        }

        /// <summary>
        /// Einsteckzeit der Karte
        /// </summary>
        public DateTime EinsteckZeit {
            get;
            set;
        }

        /// <summary>
        /// übergibt den Kartentyp in TI-Schreibweise
        /// </summary>
        /// <param name="ktyp"></param>
        /// <returns></returns>
        public static string KartentypToTityp(KarteTyp ktyp) {
            var ergebnis = "";
            switch (ktyp) {
                case KarteTyp.Egk:
                    ergebnis = "EGK";
                    break;
                case KarteTyp.Hba:
                    ergebnis = "HBA";
                    break;
                case KarteTyp.Kvk:
                    ergebnis = "KVK";
                    break;
                case KarteTyp.Smcb:
                    // The TI spelling uses a hyphen, "SMC-B", unlike the enum name Smcb.
                    ergebnis = "SMC-B";
                    break;
                case KarteTyp.Terminal:
                    ergebnis = "KT";
                    break;
            }
            return ergebnis;
        }

        /// <summary>
        /// übergibt alle Kartendaten als String
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return
                "Handle = " + Handle + System.Environment.NewLine +
                "Typ = " + KartentypToTityp(Typ) + System.Environment.NewLine +
                "ICCSN = " + Iccsn + System.Environment.NewLine +
                "KV-Nummer = " + Kvnr + System.Environment.NewLine +
                "Inhaber = " + Inhaber + System.Environment.NewLine +
                "Terminal = " + Terminal + System.Environment.NewLine +
                "Slot = " + Slot.ToString() + System.Environment.NewLine +
                "Objektversion = " + ObjektVersion?.ToString() + System.Environment.NewLine +
                "Einsteckzeit = " + EinsteckZeit.ToString();
        }
    }

    /// <summary>
    /// Kartendaten mit Informationen ob die Karte schon gesteckt war
    /// </summary>
    public class KarteAnforderung {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public KarteAnforderung() {
            // Starts with an empty Karte so that ToString does not fail on KarteDaten before it is
            // set.
            KarteDaten = new Karte();
            WarBreitsGesteckt = false;
        }

        /// <summary>
        /// Kartendaten
        /// </summary>
        public Karte KarteDaten {
            get;
            set;
        }

        /// <summary>
        /// Information ob die Karte schon vorher gesteckt war
        /// </summary>
        public bool WarBreitsGesteckt {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Datenfelder als String
        /// </summary>
        public override string ToString() {
            return
                "Karte war gesteckt = " + WarBreitsGesteckt.ToString() + System.Environment.NewLine +
                KarteDaten.ToString();
        }
    }
}
