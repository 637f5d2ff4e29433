/*
 * Checks whether a file's first bytes match the signatures known for a MIME type, and derives a
 * MIME type from those bytes with a fallback to the file name. DateiEndungEntsprichtDateiTyp maps
 * the extension to a type through MimeTypeZuEndung and then compares the header through
 * DateiEntsprichtMimeType. GibMimeType tests the header against the entries of MimeTypeHeaderDict.
 * A null result means no signature is known for the type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DateiTypChecker.Interface;

namespace DateiTypChecker
{
    public class DateiTypCheck : IDateiTypCheck
    {
        /// <summary>
        /// The key is the extension with its dot, compared ignoring case; the value is the MIME
        /// type that is then looked up in MimeTypeHeaderDict.
        /// </summary>
        private static readonly Dictionary<string, string> MimeTypeZuEndung = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".pdf", "application/pdf" }, { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" }, { ".bmp", "image/bmp" }, { ".tif", "image/tiff" }, { ".tiff", "image/tiff" },
            { ".xml", "application/xml" }, { ".zip", "application/zip" }
        };

        /// <summary>
        /// A type may list several signatures, and a header matches when it starts with any one of
        /// them.
        /// </summary>
        public Dictionary<string, List<byte[]>> MimeTypeHeaderDict { get; } = new Dictionary<string, List<byte[]>>(StringComparer.OrdinalIgnoreCase)
        {
            { "application/pdf", new List<byte[]> { Encoding.ASCII.GetBytes("%PDF") } },
            { "image/png", new List<byte[]> { new byte[] { 0x89, 0x50, 0x4E, 0x47 } } },
            { "image/jpeg", new List<byte[]> { new byte[] { 0xFF, 0xD8, 0xFF } } },
            { "image/gif", new List<byte[]> { Encoding.ASCII.GetBytes("GIF8") } },
            { "image/bmp", new List<byte[]> { Encoding.ASCII.GetBytes("BM") } },
            { "image/tiff", new List<byte[]> { new byte[] { 0x49, 0x49, 0x2A, 0x00 }, new byte[] { 0x4D, 0x4D, 0x00, 0x2A } } },
            { "application/xml", new List<byte[]> { Encoding.ASCII.GetBytes("<?xml"), new byte[] { 0xEF, 0xBB, 0xBF, 0x3C } } },
            { "application/zip", new List<byte[]> { new byte[] { 0x50, 0x4B, 0x03, 0x04 } } }
        };

        /// <summary>Null when the extension has no known header or the file cannot be read.</summary>
        public bool? DateiEndungEntsprichtDateiTyp(string pfad)
        {
            if (!MimeTypeZuEndung.TryGetValue(Path.GetExtension(pfad) ?? "", out var mimeType) || !File.Exists(pfad))
                return null;
            var kopf = new byte[8];
            int gelesen;
            using (var stream = File.OpenRead(pfad))
            {
                gelesen = stream.Read(kopf, 0, kopf.Length);
            }
            // Take(gelesen) drops the unread tail. A file shorter than a signature therefore
            // yields false for it instead of being compared against zero bytes.
            return DateiEntsprichtMimeType(kopf.Take(gelesen).ToArray(), mimeType);
        }

        /// <summary>
        /// MIME-Typ einer Datei: zuerst aus den ersten Bytes (Signatur), sonst aus der Endung (MimeKit).
        /// </summary>
        public string GibMimeType(string pfad)
        {
            var kopf = new byte[8];
            using (var datei = File.OpenRead(pfad))
            {
                datei.Read(kopf, 0, kopf.Length);
            }

            // The XML entry is skipped here, so XML is named only by the extension fallback.
            var mimeType = MimeTypeHeaderDict.FirstOrDefault(m => m.Key != "application/xml" && DateiEntsprichtMimeType(kopf, m.Key) == true).Key;
            // A ZIP header counts only with a .zip extension. For example, report.docx with that
            // header falls through to MimeKit's lookup by file name.
            if (mimeType == "application/zip" && Path.GetExtension(pfad).ToLowerInvariant() != ".zip")
                mimeType = null;
            return mimeType ?? MimeKit.MimeTypes.GetMimeType(pfad);
        }

        public bool? DateiEntsprichtMimeType(byte[] inhalt, string mimeType)
        {
            // Parameters after ';' are cut off, so "image/png; name=a" is looked up as
            // "image/png".
            if (inhalt == null || mimeType == null || !MimeTypeHeaderDict.TryGetValue(mimeType.Split(';')[0].Trim(), out var koepfe))
                return null;
            return koepfe.Any(kopf => inhalt.Length >= kopf.Length && kopf.SequenceEqual(inhalt.Take(kopf.Length)));
        }
    }
}
