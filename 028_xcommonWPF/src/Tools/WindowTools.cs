/*
 * Static helpers that connect Win32 window metrics and rectangles, which are in physical pixels,
 * with WPF positions, which are in device-independent units of 1/96 inch. GetTitleBarHeight and
 * GetWindowRect work in pixels. ConvertPixelsToDiPixels and the device transform in
 * CenterWindowOnOwner turn those pixels into WPF units.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace x.common.WPF.Tools
{
    public static class WindowTools
    {
        /// <summary>
        /// Index values passed to GetSystemMetrics; GetTitleBarHeight adds up the three results.
        /// </summary>
        private const int SM_CYCAPTION = 4;
        private const int SM_CYSIZEFRAME = 33;
        private const int SM_CXPADDEDBORDER = 92;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        /// <summary>
        /// Fills rect with the outer bounds of the native window in screen pixels and returns false
        /// when the handle cannot be queried.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hwnd, out RECT rect);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int Left, Top, Right, Bottom; }

        /// <summary>Höhe von Titelleiste und oberem Rahmen in physischen Pixeln.</summary>
        public static int GetTitleBarHeight()
        {
            return GetSystemMetrics(SM_CYCAPTION) + GetSystemMetrics(SM_CYSIZEFRAME) + GetSystemMetrics(SM_CXPADDEDBORDER);
        }

        /// <summary>Physische Pixel in geräteunabhängige (1/96 Zoll) nach der DPI des Systems.</summary>
        public static double ConvertPixelsToDiPixels(double pixels)
        {
            double dpiY = 96.0;
            if (Application.Current?.MainWindow != null)
            {
                // With a main window, its DPI scale is used. At 150 % scaling DpiScaleY is 1.5, so
                // dpiY is 144 and 30 pixels become 30 * 96 / 144 = 20 units.
                dpiY = 96.0 * VisualTreeHelper.GetDpi(Application.Current.MainWindow).DpiScaleY;
            }
            else
            {
                // Without a main window, a temporary HwndSource supplies the device transform and
                // is disposed right after its vertical scale is read.
                using (var source = new HwndSource(new HwndSourceParameters()))
                {
                    dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
                }
            }
            return pixels * 96.0 / dpiY;
        }

        /// <summary>Das Fenster, in dem das Element steht, oder null.</summary>
        public static Window FindParentWindow(DependencyObject element)
        {
            return element == null ? null : Window.GetWindow(element);
        }

        /// <summary>Stellt das Fenster mittig über das (native) Besitzerfenster.</summary>
        public static void CenterWindowOnOwner(Window window, IntPtr owner)
        {
            if (owner == IntPtr.Zero || !GetWindowRect(owner, out RECT rect)) return;
            var source = PresentationSource.FromVisual(window);
            // A window that has no presentation source yet gets the identity matrix, so the
            // owner's pixels are used unchanged as WPF units.
            Matrix fromDevice = source?.CompositionTarget?.TransformFromDevice ?? Matrix.Identity;
            Point topLeft = fromDevice.Transform(new Point(rect.Left, rect.Top));
            Point bottomRight = fromDevice.Transform(new Point(rect.Right, rect.Bottom));
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            // Offsets the window by half of the free space. Before layout, ActualWidth and
            // ActualHeight are 0, which puts the window's top-left corner at the owner's center.
            window.Left = topLeft.X + (bottomRight.X - topLeft.X - window.ActualWidth) / 2;
            window.Top = topLeft.Y + (bottomRight.Y - topLeft.Y - window.ActualHeight) / 2;
        }
    }
}
