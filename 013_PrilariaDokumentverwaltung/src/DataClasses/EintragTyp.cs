using System.Collections.Generic;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>
    /// Entry types of the EL record as stored in te__bed and dok__bed.
    /// </summary>
    public static class EintragTyp
    {
        public const string Dokument = "Dokument";
        public const string Brief = "Brief";
        public const string Befund = "Befund";
        public const string Videobild = "Videobild";
        public const string LabDok = "LabDok";
        public const string Wichtig = "Wichtig";
        public const string EArztA = "EArztA";
        public const string EArztE = "EArztE";
        public const string Xarchiv = "Xarchiv";
        public const string Okfe = "Okfe";
        public const string MediDok = "MediDok";
        public const string AdAkta = "AdAkta";
        public const string Archilino = "Archilino";
        public const string Archifix = "Archifix";
        public const string ElArchiv = "ElArchiv";

        /// <summary>Entries whose content is their text rather than a file.</summary>
        public static readonly List<string> TextTypen = new List<string> { Wichtig };
    }
}
