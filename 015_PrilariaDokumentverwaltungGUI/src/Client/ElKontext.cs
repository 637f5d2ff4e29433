using System;
using System.Runtime.InteropServices;

namespace Prilaria.Dokumentverwaltung.GUI.Client
{
    /// <summary>
    /// C# Klasse ElKontext
    /// ReSharper disable once InconsistentNaming
    /// </summary>
    [ComVisible(true)]
    [Guid("F1409B20-978A-4AA0-933D-0F1E1ED56C85")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ElKontext : IElKontext
    {
        /// <summary>
        /// Get oder setzt die Aktuelle ELNr
        /// </summary>
        public string ElNr { get; set; }

        /// <summary>
        /// Get oder setzt den Aktuellen Dokumentordner
        /// </summary>
        public string ElPfad { get; set; }

        /// <summary>
        /// Get oder setzt dne Interbase Client Namen, können gruppen sein
        /// </summary>
        public string Mandant { get; set; }

        /// <summary>
        /// Get oder setzt ob Hnd oder Nebenstelle
        /// </summary>
        public bool IstNebenstelle { get; set; }

        /// <summary>
        /// Get oder setzt das Profil Prilaria, Elektronische Krankengeschichte, PVS
        /// </summary>
        public string Profil { get; set; }

        /// <summary>
        /// Get oder setzt die Station
        /// </summary>
        public string Station { get; set; }

        /// <summary>
        /// Get oder setzt die Atz LANR
        /// .</summary>
        public string Lanr { get; set; }

        /// <summary>
        /// Get oder setzt den fenstername der EL
        /// </summary>
        public string ElWinLoc { get; set; }

        /// <summary>
        /// Get oder setzt das Kennkatkürzel des Benutzer
        /// </summary>
        public string Login { get; set; }
    }
}
