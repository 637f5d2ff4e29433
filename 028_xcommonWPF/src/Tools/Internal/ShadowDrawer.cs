using System.Windows;
using System.Windows.Media;

namespace x.common.WPF.Tools.Internal
{
    /// <summary>
    /// Zeichnet einen weichen Schatten unter ein Rechteck.
    /// </summary>
    internal static class ShadowDrawer
    {
        private const double ShadowSize = 4;

        private static readonly Brush BottomBrush = CreateBrush(new Point(0, 0), new Point(0, 1));
        private static readonly Brush RightBrush = CreateBrush(new Point(0, 0), new Point(1, 0));

        private static Brush CreateBrush(Point start, Point end)
        {
            var brush = new LinearGradientBrush(Color.FromArgb(0x40, 0, 0, 0), Color.FromArgb(0, 0, 0, 0), start, end);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Zeichnet den Schatten unten und rechts; false, wenn das Rechteck zu klein dafür ist.
        /// </summary>
        public static bool DrawShadow(DrawingContext dc, double left, double top, double width, double height)
        {
            if (width <= ShadowSize || height <= ShadowSize)
                return false;
            dc.DrawRectangle(BottomBrush, null, new Rect(left + ShadowSize, top + height, width - ShadowSize, ShadowSize));
            dc.DrawRectangle(RightBrush, null, new Rect(left + width, top + ShadowSize, ShadowSize, height - ShadowSize));
            return true;
        }
    }
}
