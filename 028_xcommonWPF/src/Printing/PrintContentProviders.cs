using System.Collections.Generic;
using System.Windows;

namespace x.common.WPF.Printing
{
    /// <summary>Liefert Kopf- und Fußzeile jeder Seite (pageCount 0: Gesamtzahl noch unbekannt).</summary>
    public interface IPaginatedPrintContentProvider
    {
        UIElement GetHeader(int pageNumber, int pageCount);

        UIElement GetFooter(int pageNumber, int pageCount);
    }

    /// <summary>
    /// Inhalt eines MatrixPrinter: Ecke oben links, Spalten- und Zeilenköpfe und die Datenzeilen.
    /// </summary>
    public interface IMatrixPrintContentProvider : IPaginatedPrintContentProvider
    {
        /// <param name="isContinuation">true für die Fortsetzung einer Tabelle, deren erste Spalten schon gedruckt sind</param>
        UIElement GetTopLeftCorner(bool isContinuation);

        IEnumerable<UIElement> GetColumnHeaders();

        /// <param name="isContinuation">true für die Zeilenköpfe einer Fortsetzungstabelle</param>
        IEnumerable<UIElement> GetRowHeaders(bool isContinuation);

        /// <summary>Je Zeile die Zellen in Spaltenreihenfolge.</summary>
        IEnumerable<IEnumerable<UIElement>> GetData();
    }

    /// <summary>Zusätzlicher Inhalt nach der Matrix (Elemente untereinander; ManualPageBreak erzwingt eine neue Seite).</summary>
    public interface IAdditionalContentProvider
    {
        IEnumerable<UIElement> GetAdditionalContent();
    }

    /// <summary>
    /// Seitenumbruch im zusätzlichen Inhalt; mit OnlyIfLessRemainingSpaceAvailableThan (Anteil der Seite) nur dann,
    /// wenn weniger Platz übrig ist. NaN: immer.
    /// </summary>
    public class ManualPageBreak : FrameworkElement
    {
        public double OnlyIfLessRemainingSpaceAvailableThan { get; set; } = double.NaN;
    }
}
