/*
 * Carries the input for FehlerReport as plain settable properties. Nothing is checked here, and
 * every string and the Meldungen array stay null until a caller sets them.
 */
namespace RtfModul
{
    /// <summary>
    /// Die Angaben, aus denen FehlerReport den Fehlerreport erstellt.
    /// </summary>
    public class FehlerReportDaten
    {
        public string Mandant { get; set; }
        public string Lanr { get; set; }
        public string Arbeistplatz { get; set; }
        public string ElNummer { get; set; }
        public string ElLokalPfad { get; set; }
        public string ElPfad { get; set; }
        public string Zusatzbemerkung { get; set; }
        public string FormularName { get; set; }
        public string FehlermeldungKopf { get; set; }
        public string[] Meldungen { get; set; }
    }
}
