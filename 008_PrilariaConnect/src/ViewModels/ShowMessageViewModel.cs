namespace Prilaria.Connect.ViewModels
{
    /// <summary>
    /// Anzeige einer einzelnen .eml-Datei: Inhalt, Anhänge öffnen und speichern wie in MessageViewModel.
    /// </summary>
    public class ShowMessageViewModel : MessageViewModel
    {
    }
}
