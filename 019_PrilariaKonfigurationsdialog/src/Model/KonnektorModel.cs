/*
 * Mutable data holder for one connector's settings in the configuration dialog. The constructor
 * gives every property a non-null starting value. Flags start off, versions at 0.0 and strings
 * empty, except ClientID. Ports start at 80 and 443, and both connection settings start at
 * TlsServerUndClient. The online check starts at Quartal, and the CETP list starts empty.
 */
using System;
using System.Collections.Generic;
using Prilaria.TiAdapter;

namespace Prilaria.Konfigurationsdialog.Model
{
    internal class KonnektorModel
    {
        public KonnektorModel()
        {
            BenutzenKomfortSignatur = false;
            Aktiv = false;
            BenutztSIS = false;
            IstUpdateTest = false;
            IstZertifikatTest = false;
            CheckKonnektorVerbindung = false;
            // new Version() yields 0.0 rather than null, so comparisons and ToString work before
            // real versions are assigned.
            HWVersion = new Version();
            FWVersion = new Version();
            ProduktTypVersion = new Version();
            HerstellerID = String.Empty;
            // ClientID is the only string property with a non-empty default.
            ClientID = "elwin";
            KonnektorID = 0;
            Hostname = String.Empty;
            Name = String.Empty;
            ClientZertifikatPasswort = String.Empty;
            ClientZertifikatPfad = String.Empty;
            ServerZertifikatPfad = String.Empty;
            // Both ports are nullable Int32, so they may later hold null, but they start at the
            // plain HTTP and HTTPS ports.
            ServiceDienstPort = 80;
            TlsPort = 443;
            ServicesVerbindung = Authentisierung.TlsServerUndClient;
            ServiceDienstVerbindung = Authentisierung.TlsServerUndClient;
            OnlineCheck = OnlineUeberpruefung.Quartal;
            CetpDaten = new List<CetpKonfiguration>();
        }

        public Boolean BenutzenKomfortSignatur { get; set; }
        public Boolean Aktiv { get; set; }
        public Boolean BenutztSIS { get; set; }
        public Boolean IstUpdateTest { get; set; }
        public Boolean IstZertifikatTest { get; set; }
        public Boolean CheckKonnektorVerbindung { get; set; }
        public Version HWVersion { get; set; }
        public Version FWVersion { get; set; }
        public Version ProduktTypVersion { get; set; }
        public String HerstellerID { get; set; }
        public String ClientID { get; set; }
        public Int32 KonnektorID { get; set; }
        public String Hostname { get; set; }
        public String Name { get; set; }
        public String ClientZertifikatPasswort { get; set; }
        public String ClientZertifikatPfad { get; set; }
        public String ServerZertifikatPfad { get; set; }
        public Int32? ServiceDienstPort { get; set; }
        public Int32? TlsPort { get; set; }
        public Authentisierung ServicesVerbindung { get; set; }
        public Authentisierung ServiceDienstVerbindung { get; set; }
        public OnlineUeberpruefung OnlineCheck { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add entries without a null check unless the
        /// setter is given null.
        /// </summary>
        public List<CetpKonfiguration> CetpDaten { get; set; }
    }
}
