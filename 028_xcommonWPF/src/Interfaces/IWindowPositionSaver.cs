using x.common.WPF.Tools;

namespace x.common.WPF.Interfaces
{
    /// <summary>
    /// Speichert und lädt die Position eines Fensters unter einem Schlüssel.
    /// </summary>
    public interface IWindowPositionSaver
    {
        void Save(string key, SavedWindowPositionDto position);

        /// <summary>
        /// Liefert null, wenn zum Schlüssel nichts gespeichert ist.
        /// </summary>
        SavedWindowPositionDto Load(string key);
    }
}
