namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>
    /// The EL session the document management runs in: patient, paths, mandant, profile, station.
    /// </summary>
    public class Kontext
    {
        public string ElNr { get; set; }
        public string ElPfad { get; set; }
        public string Mandant { get; set; }
        public bool IstNebenstelle { get; set; }
        public string Profil { get; set; }
        public string Station { get; set; }
        public string Lanr { get; set; }
        public string ElWinLocPfad { get; set; }
        public string Login { get; set; }
    }
}
