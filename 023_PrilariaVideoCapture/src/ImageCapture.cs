/*
 * Holds one captured bitmap with its temporary path, description and index; ToString returns only
 * the index, so any display that falls back to ToString shows just the number.
 */
using System.Windows.Media.Imaging;

namespace Prilaria.VideoCapture
{
    public class ImageCapture
    {
        public BitmapImage Image { get; set; }

        public string TempPfad { get; set; }

        public string Beschreibung { get; set; }

        public int Index { get; set; }

        public override string ToString()
        {
            return Index.ToString();
        }
    }
}
