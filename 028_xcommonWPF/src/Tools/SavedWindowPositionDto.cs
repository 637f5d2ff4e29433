/*
 * Plain data holder for a window's integer bounds and whether it is maximized.
 */
namespace x.common.WPF.Tools
{
    public class SavedWindowPositionDto
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool IsMaximized { get; set; }
    }
}
