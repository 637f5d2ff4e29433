using System;
using System.Security.Cryptography;
using System.Text;

namespace Prilaria.TiAdapter {
    /// <summary>
    /// Konfigurationsdaten eines KIM-Kontos
    /// </summary>
    public class MailKonto {
        private string _adresse;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public MailKonto() {
            _adresse = "";
            Passwort = "";
            ClientmodulId = 0;
            Id = "";
            Lanr = "";
            Bemerkung = "";
            Info = "";
            Typ = KontoTyp.Unbekannt;
            Status = KontoStatusTyp.Unbekannt;
            ElMandant = "";
            IstHbaZertifikat = false;
            Iccsn = "";
        }

        /// <summary>
        /// Mail-Adresse
        /// </summary>
        public string Adresse {
            get {
                return _adresse;
            }
            // The ID is recomputed only when the address changes other than by letter case.
            // Setting null throws in ToLowerInvariant, because null does not compare equal to the
            // stored "".
            set {
                if (string.Compare(value, _adresse, true) != 0) {
                    _adresse = value;
                    var crypt = MD5.Create();
                    // The MD5 hash of the lowercased address gives a stable 32-character lowercase
                    // hex ID, so addresses that differ only in case share one ID. Non-ASCII
                    // characters are replaced with '?' before hashing.
                    var hash = crypt.ComputeHash(Encoding.ASCII.GetBytes(_adresse.ToLowerInvariant()));
                    Id = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
                }
            }
        }

        /// <summary>
        /// Passwort für die Monitor-Authentifikation
        /// </summary>
        public string Passwort {
            get;
            set;
        }

        /// <summary>
        /// Client-Modul ID an das das Konto gebunden ist
        /// </summary>
        public int ClientmodulId {
            get;
            set;
        }

        /// <summary>
        /// Kontotyp des Kontos
        /// </summary>
        public KontoTyp Typ {
            get;
            set;
        }

        /// <summary>
        /// Status des Mail-Kontos
        /// </summary>
        public KontoStatusTyp Status {
            get;
            set;
        }

        /// <summary>
        /// ID des Kontos
        /// </summary>
        public string Id {
            get;
            private set;
        }

        /// <summary>
        /// LANR des Nutzers
        /// </summary>
        public string Lanr {
            get;
            set;
        }

        /// <summary>
        /// Bemerkung zum Konto
        /// </summary>
        public string Bemerkung {
            get;
            set;
        }

        /// <summary>
        /// Info
        /// </summary>
        public string Info {
            get;
            set;
        }

        /// <summary>
        /// EL-Mandant
        /// nur wenn die LANR mehrfach verwendet wird
        /// </summary>
        public string ElMandant {
            get;
            set;
        }

        /// <summary>
        /// ist das Zertifikat im Konto ein HBA-Zertifikat
        /// </summary>
        public bool IstHbaZertifikat {
            get;
            set;
        }

        /// <summary>
        /// ICCSN der Karte, mit der das Konto angelegt wurde
        /// </summary>
        public string Iccsn {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten des Kontos als String
        /// </summary>
        public override string ToString() {
            return
                "Adresse = " + Adresse + System.Environment.NewLine +
                "Passwort = " + (string.IsNullOrEmpty(Passwort) ? "" : "********") + System.Environment.NewLine +
                "ClientmodulId = " + ClientmodulId.ToString() + System.Environment.NewLine +
                "Typ = " + Typ.ToString() + System.Environment.NewLine +
                "Status = " + Status.ToString() + System.Environment.NewLine +
                "ID = " + Id + System.Environment.NewLine +
                "LANR = " + Lanr + System.Environment.NewLine +
                "Bemerkung = " + Bemerkung + System.Environment.NewLine +
                "Info = " + Info + System.Environment.NewLine +
                "ElMandant = " + ElMandant + System.Environment.NewLine +
                "IstHbaZertifikat = " + IstHbaZertifikat.ToString() + System.Environment.NewLine +
                "ICCSN = " + Iccsn;
        }
    }
}
