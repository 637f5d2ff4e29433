using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace x.common.WPF.Dialogs
{
    /// <summary>
    /// Fenster, das nur sein Besitzerfenster sperrt: ShowModalToOwner zeigt es ohne zu blockieren und gibt den Besitzer
    /// beim Schließen wieder frei.
    /// </summary>
    public class ModalWindow : Window
    {
        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool enable);

        public ModalWindow()
        {
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public void ShowModalToOwner(Window owner)
        {
            if (owner == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Show();
                return;
            }
            Owner = owner;
            ShowModalToOwner(new WindowInteropHelper(owner).EnsureHandle());
        }

        public void ShowModalToOwner(IntPtr owner)
        {
            if (owner != IntPtr.Zero)
            {
                new WindowInteropHelper(this).Owner = owner;
                EnableWindow(owner, false);
                Closed += (o, e) => EnableWindow(owner, true);
                // Vor dem Schließen wieder freigeben, sonst aktiviert Windows ein anderes Fenster.
                Closing += (o, e) => { if (!e.Cancel) EnableWindow(owner, true); };
            }
            Show();
        }
    }
}
