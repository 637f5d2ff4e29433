namespace Prilaria.Connect.Interfaces
{
    /// <summary>
    /// Sitzungskontext des Hosts: Elwin-Pfad, Station und Mandant, aus denen die Pfade der Kommunikation gebildet werden.
    /// </summary>
    public interface IKontext
    {
        string ElPfad { get; set; }
        string Station { get; set; }
        string Mandant { get; set; }
        string Login { get; set; }
        string Lanr { get; set; }
        bool IstNebenstelle { get; set; }
        string ElLokalPfad { get; set; }
    }
}
