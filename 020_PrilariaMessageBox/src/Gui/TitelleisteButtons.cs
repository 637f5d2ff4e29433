/*
 * Removes title-bar buttons from a WPF window. Each method reads the window's Win32 style with
 * GetWindowLong and writes it back with one bit cleared using SetWindowLong. Each method works on
 * its own and needs the window's native handle, so callers invoke it after the source is
 * initialized.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Prilaria.MessageBox.Gui
{
    internal class TitelleisteButtons
    {
        private void Window_SourceInitialized(object sender, EventArgs e)
        {

        }

        const int GWL_STYLE = -16;

        //bit values
        const int WS_MAXIMIZEBOX = 0x10000;
        const int WS_MINIMIZEBOX = 0x20000;
        const int WS_SYSMENU     = 0x80000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public static void DisableMinimizeWindowButton(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var compStyle = GetWindowLong(hwnd, GWL_STYLE);

            // Only WS_MINIMIZEBOX is cleared and every other bit is kept; for example, a style
            // with 0x30000 set becomes 0x10000, which leaves the maximize box in place.
            SetWindowLong(hwnd, GWL_STYLE, compStyle & ~WS_MINIMIZEBOX);
        }

        public static void DisableMaximizeWindowButton(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var compStyle = GetWindowLong(hwnd, GWL_STYLE);

            SetWindowLong(hwnd, GWL_STYLE, compStyle & ~WS_MAXIMIZEBOX);
        }

        public static void DisableAllWindowButtons(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            var compStyle = GetWindowLong(hwnd, GWL_STYLE);

            // Clearing WS_SYSMENU removes the system menu, and with it the close box and the other
            // title-bar buttons.
            SetWindowLong(hwnd, GWL_STYLE, compStyle & ~WS_SYSMENU);
        }

    }// end of class
}
