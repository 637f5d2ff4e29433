/*
 * Holds the format, bit depth, quality and file path of one saved page.
 */
using LEADLib;

namespace Prilaria.Dokumentscan.WinForms
{
    public class SaveSettings
    {
        public FileConstants Format { get; set; }
        public short BitPerPixel { get; set; }
        public short Quality { get; set; }
        public string Path { get; set; }
    }
}
