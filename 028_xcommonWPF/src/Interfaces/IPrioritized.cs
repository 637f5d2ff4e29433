namespace x.common.WPF.Interfaces
{
    /// <summary>
    /// Element mit einer Priorität (höher = wichtiger), z.B. für die Kontextleiste.
    /// </summary>
    public interface IPrioritized
    {
        int Priority { get; }
    }
}
