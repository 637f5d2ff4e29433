/*
 * Window base class that combines property-change notification with storing and restoring the
 * window's bounds and maximized state through an IFormDimStore, keyed by FormName.
 * SaveFormDimension and RestoreFormDimension do nothing until FormDimStore is set. The title-bar
 * button methods change the native window style and need the window handle to exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Prilaria.Common.Wpf
{
    /// <summary>
    /// Basisfenster der Prilaria-Dialoge: INotifyPropertyChanged, Ablage der Fenstergröße über
    /// <see cref="FormDimStore"/> und Abschalten der Titelleisten-Schaltflächen.
    /// </summary>
    public class WindowBase : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// GetWindowLong index of the window style, and the style bits that show the maximize and
        /// minimize buttons.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Ablage der Fenstergröße; ohne Ablage tun Save-/RestoreFormDimension nichts.
        /// </summary>
        public IFormDimStore FormDimStore { get; set; }

        /// <summary>
        /// Name, unter dem die Fenstergröße abgelegt wird (Tabellenfeld mit 16 Zeichen).
        /// </summary>
        protected virtual string FormName
        {
            get
            {
                string name = GetType().Name;
                // Type names longer than 16 characters are cut, so PatientenStammdatenDialog is
                // stored as PatientenStammda. Two classes that share their first 16 characters
                // share one entry.
                return name.Length > 16 ? name.Substring(0, 16) : name;
            }
        }

        /// <summary>
        /// Geräte-Pixel je WPF-Einheit des Bildschirms, auf dem das Fenster steht (1 bei 96 dpi).
        /// </summary>
        public double ScaleValue
        {
            get
            {
                var source = PresentationSource.FromVisual(this);
                // Uses the horizontal scale, which is 1.25 at 120 dpi. Before the window has a
                // presentation source, the value is 1.0.
                return source?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
            }
        }

        public void SaveFormDimension()
        {
            if (FormDimStore == null)
            {
                return;
            }

            bool maximiert = WindowState == WindowState.Maximized;
            // When the window is maximized, RestoreBounds keeps the normal size and position, so a
            // later restore does not open at screen size.
            Rect dimension = maximiert ? RestoreBounds : new Rect(Left, Top, ActualWidth, ActualHeight);
            FormDimStore.SaveDim(FormName, dimension, maximiert);
        }

        public void RestoreFormDimension()
        {
            if (FormDimStore == null)
            {
                return;
            }

            var gespeichert = FormDimStore.LoadDim(FormName);
            // A missing entry or Rect.Empty leaves the window's current bounds unchanged.
            if (gespeichert == null || gespeichert.Item1.IsEmpty)
            {
                return;
            }

            Left = gespeichert.Item1.Left;
            Top = gespeichert.Item1.Top;
            Width = gespeichert.Item1.Width;
            Height = gespeichert.Item1.Height;
            // Maximizing after the bounds are set keeps those bounds as the size the window
            // returns to when it is un-maximized.
            if (gespeichert.Item2)
            {
                WindowState = WindowState.Maximized;
            }
        }

        public void DisableMaximizeWindowButton()
        {
            EntferneStil(WS_MAXIMIZEBOX);
        }

        public void DisableMinimizeWindowButton()
        {
            EntferneStil(WS_MINIMIZEBOX);
        }

        private void EntferneStil(int stil)
        {
            // The handle is IntPtr.Zero until the native window exists, so call the Disable
            // methods from SourceInitialized or later.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Reads the current style, clears only the given bit and writes the style back,
            // leaving the other bits as they were.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~stil);
        }

        protected bool SetProperty<T>(ref T feld, T wert, [CallerMemberName] string propertyName = null)
        {
            // Values that are equal by EqualityComparer<T>.Default raise no event and return
            // false.
            if (EqualityComparer<T>.Default.Equals(feld, wert))
            {
                return false;
            }

            feld = wert;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
