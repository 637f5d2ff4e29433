using System;
using System.Windows;

namespace Prilaria.Common.Wpf
{
    /// <summary>
    /// Ablage für Position, Größe und Maximiert-Zustand eines Fensters, je Formularname.
    /// </summary>
    public interface IFormDimStore
    {
        void SaveDim(string formName, Rect dimension, bool maximized);

        /// <summary>
        /// Rect.Empty, wenn nichts abgelegt ist.
        /// </summary>
        Tuple<Rect, bool> LoadDim(string formName);
    }
}
