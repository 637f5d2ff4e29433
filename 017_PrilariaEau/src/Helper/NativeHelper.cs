/*
 * Removes caption features from a WPF window by clearing bits in its Win32 window style. Each
 * method reads GWL_STYLE, masks out one flag and writes the value back.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Prilaria.Eau.Helper
{
    public class NativeHelper
    {
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        const int GWL_STYLE = -16;
        const int WS_MINIMIZEBOX = 0x00020000;
        const int WS_MAXIMIZEBOX = 0x00010000;
        const int WS_SYSMENU = 0x80000;

        private void Window_SourceInitialized(object sender, EventArgs e)
        {

        }

        public static void DisableMinimizeWindowButton(Window window)
        {
            // WindowInteropHelper.Handle is IntPtr.Zero until the window's native source exists,
            // so these calls only work after SourceInitialized has run.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, (value & ~WS_MINIMIZEBOX));
        }
        public static void DisableMaximizeWindowButton(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, (value & ~WS_MAXIMIZEBOX));
        }
        /// <summary>
        /// Clearing WS_SYSMENU drops the system menu. With it go the minimize, maximize and close
        /// buttons of the caption.
        /// </summary>
        public static void DisableAllWindowButtons(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, (value & ~WS_SYSMENU));
        }
    }

}
