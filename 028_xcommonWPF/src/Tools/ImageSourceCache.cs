using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace x.common.WPF.Tools
{
    /// <summary>
    /// Lädt Bilder (Pack-URIs wie "/x.common.wpf;component/Images/…") einmal und gibt danach dieselbe, eingefrorene Instanz.
    /// </summary>
    public class ImageSourceCache
    {
        public static ImageSourceCache Instance { get; } = new ImageSourceCache();

        private readonly Dictionary<string, ImageSource> _images = new Dictionary<string, ImageSource>();

        /// <summary>Das Bild zur URI, oder null für eine leere URI.</summary>
        public ImageSource GetImage(string uri)
        {
            if (string.IsNullOrEmpty(uri)) return null;
            lock (_images)
            {
                if (!_images.TryGetValue(uri, out ImageSource image))
                {
                    var bitmap = new BitmapImage(new Uri(uri.StartsWith("/") ? "pack://application:,,," + uri : uri, UriKind.RelativeOrAbsolute));
                    bitmap.Freeze();
                    image = bitmap;
                    _images[uri] = image;
                }
                return image;
            }
        }
    }
}
