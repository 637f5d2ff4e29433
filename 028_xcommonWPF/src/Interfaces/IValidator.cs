using System.Collections.Generic;

namespace x.common.WPF.Interfaces
{
    /// <summary>
    /// Prüft einen Wert; null oder leer heißt: keine Fehler.
    /// </summary>
    public interface IValidator<T>
    {
        IEnumerable<string> GetValueValidationErrors(T value);
    }

    /// <summary>
    /// Prüft zusätzlich schon während der Eingabe (unfertige Eingaben sind dort noch erlaubt).
    /// </summary>
    public interface IExtendedValidator<T> : IValidator<T>
    {
        IEnumerable<string> GetImmediateValidationErrors(T value);
    }

    /// <summary>
    /// Control, dessen Validierungsfehler ein ValidationAdorner anzeigt.
    /// </summary>
    public interface IAdvancedValidationControl
    {
        string[] ValidationErrors { get; }

        bool ValidateWithBubble { get; }
    }
}
