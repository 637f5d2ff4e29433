/*
 * Hides the minimize or maximize button or the system menu of a WPF window by clearing one Win32
 * style bit through user32 GetWindowLong and SetWindowLong; each public method passes its flag to
 * EntferneStil.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Prilaria.Connect.Helper
{
    /// <summary>
    /// Entfernt Schaltflächen und Systemmenü aus der Titelleiste eines Fensters (user32, nur unter Windows).
    /// </summary>
    public static class NativeHelper
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public static void HideMinimizeWindowButton(Window window) => EntferneStil(window, WS_MINIMIZEBOX);

        public static void HideMaximizeWindowButton(Window window) => EntferneStil(window, WS_MAXIMIZEBOX);

        public static void HideWindowMenu(Window window) => EntferneStil(window, WS_SYSMENU);

        private static void EntferneStil(Window window, int stil)
        {
            // The handle is zero until the native window exists, so these methods only work once
            // the window has been created.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            // Read, modify, write keeps all other style bits; & ~stil clears just the given bit,
            // so repeating a call changes nothing.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~stil);
        }
    }
}
