/*
 * WPF value converter that turns a file path into an icon image. It takes the path's extension,
 * lowercases it and picks a packaged PNG resource, falling back to a generic diskette icon for any
 * extension it does not list. Non-string or empty input yields null, and only the source-to-target
 * direction is implemented.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Prilaria.Connect.Converter
{
    public class FileExtensionIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern match rejects null and non-string values, and the empty check rejects
            // ""; both fall through to return null.
            if (value is string filePath && !string.IsNullOrEmpty(filePath))
            {
                // GetExtension keeps the leading dot and returns "" when the path has none, e.g.
                // "Brief.PDF" gives ".pdf", while "README" gives "" and lands in the default case.
                var extension = Path.GetExtension(filePath)?.ToLowerInvariant();
                var image = new BitmapImage();
                // UriSource has to be set between BeginInit and EndInit, so the switch sits inside
                // that block.
                image.BeginInit();

                // The case labels are all lowercase, so matching relies on the ToLowerInvariant
                // call above.
                switch (extension)
                {
                    case ".pdf":
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_pdf.png", UriKind.RelativeOrAbsolute);
                        break;
                    case ".doc":
                    case ".docx":
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_doc.png", UriKind.RelativeOrAbsolute);
                        break;
                    case ".xls":
                    case ".xlsx":
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_xls.png", UriKind.RelativeOrAbsolute);
                        break;
                    case ".txt":
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_txt.png", UriKind.RelativeOrAbsolute);
                        break;
                    case ".zip":
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_zip.png", UriKind.RelativeOrAbsolute);
                        break;
                    case ".htm":
                    case ".html":
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_html.png", UriKind.RelativeOrAbsolute);
                        break;
                    case ".eml":
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_eml.png", UriKind.RelativeOrAbsolute);
                        break;
                    case ".jpg":
                    case ".jpeg":
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_jpg.png", UriKind.RelativeOrAbsolute);
                        break;
                    // Any extension not listed, including an empty one, gets the diskette icon.
                    default:
                        image.UriSource = new Uri("/Prilaria.Connect;component/images/diskette.png", UriKind.RelativeOrAbsolute);
                        break;
                }

                image.EndInit();
                return image;
            }

            return null;
        }

        /// <summary>
        /// Reverse conversion always throws, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
