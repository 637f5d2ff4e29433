/*
 * WPF value converter that maps a MIME type string to a packaged icon image, using the same icon
 * set as the file-extension converter plus an RTF icon. Matching is case-insensitive, and unknown
 * types get the diskette fallback. Any exception while building the image is caught and turned
 * into null, as is empty or non-string input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Prilaria.Connect.Converter
{
    public class MimeTypeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only non-empty strings are converted; null or values of other types skip to the
            // final return null.
            if (value is string mimeType && !string.IsNullOrEmpty(mimeType))
            {
                var image = new BitmapImage();
                // BeginInit opens the initialisation block that EndInit closes; UriSource must be
                // assigned inside it.
                image.BeginInit();

                // The try covers both the URI assignment and EndInit, so a failure in either
                // returns null instead of propagating into the binding.
                try
                {
                    // Lowercasing lets e.g. "Application/PDF" match the "application/pdf" case.
                    switch (mimeType?.ToLowerInvariant())
                    {
                        case "application/pdf":
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_pdf.png", UriKind.RelativeOrAbsolute);
                            break;
                        case "application/msword": // doc
                        case "application/vnd.openxmlformats-officedocument.wordprocessingml.document": // docx
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_doc.png", UriKind.RelativeOrAbsolute);
                            break;
                        case "application/vnd.ms-excel": // xls
                        case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet": // xlsx
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_xls.png", UriKind.RelativeOrAbsolute);
                            break;
                        // The application/ and text/ forms of RTF share one icon.
                        case "application/rtf":
                        case "text/rtf":
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_rtf.png", UriKind.RelativeOrAbsolute);
                            break;
                        case "text/plain":
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_txt.png", UriKind.RelativeOrAbsolute);
                            break;
                        case "application/zip":
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_zip.png", UriKind.RelativeOrAbsolute);
                            break;
                        case "text/html":
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_html.png", UriKind.RelativeOrAbsolute);
                            break;
                        case "message/rfc822": // eml
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_eml.png", UriKind.RelativeOrAbsolute);
                            break;
                        case "image/jpeg":
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/file_extension_jpg.png", UriKind.RelativeOrAbsolute);
                            break;
                        // Every unlisted type, e.g. "image/png", gets the diskette icon.
                        default:
                            image.UriSource = new Uri("/Prilaria.Connect;component/images/diskette.png", UriKind.RelativeOrAbsolute);
                            break;
                    }

                    image.EndInit();
                    return image;
                }
                catch
                {
                    // The exception is discarded; the binding receives null.
                    return null;
                }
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
