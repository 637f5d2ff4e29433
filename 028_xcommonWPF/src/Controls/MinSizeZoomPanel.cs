/*
 * Scales its content down uniformly when it is the direct content of a Window that is smaller than
 * a minimum size recorded on that window, and removes the scaling once the window is large enough.
 * The window's size and state events both lead to OnSizeChanged, which reads the minimums from the
 * attached properties, measures the window through Win32 GetWindowRect, and passes a factor to
 * SetZoomFactor or calls ResetZoom. Scaling goes through LayoutTransform, so layout is recomputed
 * at the new scale.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace x.common.WPF.Controls
{
    public class MinSizeZoomPanel : Decorator
    {
        /// <summary>
        /// True only while LayoutTransform holds the ScaleTransform created in SetZoomFactor; the
        /// cast there depends on it.
        /// </summary>
        private bool _isZoomed = false;

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hwnd, ref Rect rectangle);

        /// <summary>
        /// Mirrors the Win32 RECT layout: four 32-bit screen coordinates in physical pixels, filled
        /// by GetWindowRect.
        /// </summary>
        private struct Rect

        {
            public int Left;

            public int Top;

            public int Right;

            public int Bottom;
        }

        public static readonly DependencyProperty OriginalMinWidthProperty = null;

        public static double GetOriginalMinWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(OriginalMinWidthProperty);
        }

        public static void SetOriginalMinWidth(DependencyObject obj, double value)
        {
            obj.SetValue(OriginalMinWidthProperty, value);
        }

        public static readonly DependencyProperty OriginalMinHeightProperty = null;

        public static double GetOriginalMinHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(OriginalMinHeightProperty);
        }

        public static void SetOriginalMinHeight(DependencyObject obj, double value)
        {
            obj.SetValue(OriginalMinHeightProperty, value);
        }

        static MinSizeZoomPanel()
        {
            // Both default to 0.0, which OnSizeChanged treats as no minimum recorded, so zooming
            // stays off until the window sets them.
            OriginalMinWidthProperty = DependencyProperty.RegisterAttached("OriginalMinWidth", typeof(double), typeof(MinSizeZoomPanel), new UIPropertyMetadata(0.0));
            OriginalMinHeightProperty = DependencyProperty.RegisterAttached("OriginalMinHeight", typeof(double), typeof(MinSizeZoomPanel), new UIPropertyMetadata(0.0));
            // Read once, in pixels, and shared by every panel.
            _titleBarHeight = WPF.Tools.WindowTools.GetTitleBarHeight();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Support zooming if we are inside a window
            if (Parent is Window win)
            {
                win.SizeChanged += OnSizeChanged;
                win.StateChanged += WindowOnStateChanged;
            }
        }


        private void WindowOnStateChanged(object sender, EventArgs eventArgs)
        {
            OnSizeChanged(sender, null);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (this.Parent is Window win)
            {
                var minWidth = GetOriginalMinWidth(win);
                // The title bar is taken off so that minHeight and the measured height below both
                // describe the area under the title bar.
                var minHeight = GetOriginalMinHeight(win) - WPF.Tools.WindowTools.ConvertPixelsToDiPixels(_titleBarHeight);

                // Anything below one DIP counts as unset; the method returns without touching a
                // transform already applied.
                if (minWidth < 1.0 || minHeight < 1.0)
                    return;

                var hwndItz = new WindowInteropHelper(win).EnsureHandle();
                var rect = new Rect();
                GetWindowRect(hwndItz, ref rect);

                var width = WPF.Tools.WindowTools.ConvertPixelsToDiPixels(rect.Right - rect.Left);
                var height = WPF.Tools.WindowTools.ConvertPixelsToDiPixels(rect.Bottom - rect.Top - _titleBarHeight);

                if (width < minWidth || height < minHeight)
                {
                    // should resize
                    var xFactor = width / minWidth;
                    var yFactor = height / minHeight;
                    // The smaller ratio wins so the content fits in both directions and keeps its
                    // aspect ratio; for example width 600 with minWidth 800 gives 0.75, height 450
                    // with minHeight 500 gives 0.9, so the zoom is 0.75.
                    var zoomFactor = Math.Min(xFactor, yFactor);
                    SetZoomFactor(zoomFactor);
                }
                else
                {
                    ResetZoom();
                }
            }
        }

        private void SetZoomFactor(double zoomFactor)
        {
            if (_isZoomed)
            {
                ((ScaleTransform)this.LayoutTransform).ScaleX = zoomFactor;
                ((ScaleTransform)this.LayoutTransform).ScaleY = zoomFactor;
            }
            else
            {
                this.LayoutTransform = new ScaleTransform(zoomFactor, zoomFactor);
                _isZoomed = true;
            }
        }

        private void ResetZoom()
        {
            if (_isZoomed)
            {
                this.LayoutTransform = null;
                _isZoomed = false;
            }
        }

        private static int _titleBarHeight;
    }
}
