namespace Prilaria.Konfigurationsdialog.Data
{
    /// <summary>
    /// What the host passes at the start: EL installation path, EL-Mandant and workstation.
    /// </summary>
    public class Verbindungsinformationen
    {
        public string ElPfad { get; set; }
        public string Elmandant { get; set; }
        public string Arbeitsplatz { get; set; }
    }
}
