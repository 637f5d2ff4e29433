/*
 * Builds MimeKit attachment parts for outgoing mail from a file on disk, a byte array or a stream,
 * and wraps each part in an Anhang that also keeps a path or name and a type tag.
 * GetAnhangFromFile picks a media type from the file extension, loads the bytes into memory and
 * marks the part as a Base64-encoded attachment. The Unsigned, Signed and Numbered variants call
 * it and then add a Content-Description header and set Typ, while the other factories build their
 * parts on their own. Name and ContentType read back from the wrapped part and give an empty
 * string when no part is set.
 */
using Prilaria.Common;
using System;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;
using System.IO;

namespace Prilaria.Connect
{
    public class Anhang
    {
        /// <summary>
        /// Builds one regex character class from every character the platform forbids in file names
        /// and paths, escaped so characters like the backslash are matched literally, then replaces
        /// each occurrence with replaceChar; for example "a:b.pdf" with "-" becomes "a-b.pdf" on
        /// Windows.
        /// </summary>
        private string RemoveInvalidFilePathCharacters(string filename, string replaceChar)
        {
            string regexSearch = new string(System.IO.Path.GetInvalidFileNameChars()) + new string(System.IO.Path.GetInvalidPathChars());
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(filename, replaceChar);
        }

        /// <summary>
        /// The MimeKit part carrying content and headers; it stays null until a factory or caller
        /// sets it, and Name and ContentType then return empty strings.
        /// </summary>
        public MimePart Attachment { get; set; }
        public string Name
        {
            get
            {
                if (Attachment != null)
                {
                    // A part without a file name is shown as "Unbekannt".
                    string name = Attachment.FileName ?? "Unbekannt";

                    // The file name is taken as UTF-8 bytes and run through RFC 2047 decoding, so
                    // encoded words in the header become readable text; plain names pass through
                    // unchanged.
                    name = MimeKit.Utils.Rfc2047.DecodeText(Encoding.UTF8.GetBytes(name));


                    // The FileInfo is built only as a test: if the platform rejects the decoded
                    // name as a path and throws, the invalid characters are replaced with "-"; a
                    // name that passes is returned as decoded.
                    try
                    {
                        FileInfo fileInfo = new FileInfo(name);
                    }
                    catch (Exception ex)
                    {
                        return RemoveInvalidFilePathCharacters(name, "-");
                    }



                    return name;
                }
                else
                    return string.Empty;
            }
        }
        public string ContentType
        {
            get
            {
                if (Attachment != null)
                {
                    // Joins only media type and subtype, for example "application/pdf", so
                    // parameters such as charset or name are left out.
                    var ct = Attachment.ContentType;
                    return ct.MediaType + "/" + ct.MediaSubtype;
                }
                else
                    return string.Empty;
            }
        }
        /// <summary>
        /// Holds the full source path for the file-based factories, the given name for the stream
        /// factory and a fixed file name for GetEarztbriefSigned.
        /// </summary>
        public string Datei { get; set; }
        public AnhangTyp Typ { get; set; }

        /// <summary>
        /// Returns null when the file does not exist. The extension match is exact and
        /// case-sensitive, so "brief.PDF" falls to the default and becomes
        /// application/octet-stream.
        /// </summary>
        public static Anhang GetAnhangFromFile(string filename)
        {
            if (System.IO.File.Exists(filename))
            {
                Anhang a = new Anhang();
                a.Datei = filename;
                MimePart attachment = null;
                var ext = Path.GetExtension(filename);
                switch (ext)
                {
                    case ".pdf":
                        attachment = new MimePart("application", "pdf"); 
                        break;
                    case ".xml":
                        attachment = new MimePart("application", "xml");
                        break;
                    case ".txt":
                        attachment = new MimePart("text", "plain");
                        break;
                    default:
                        attachment = new MimePart("application", "octet-stream");
                        break;
                }
                // The file is read completely and closed here, and the part keeps only the
                // in-memory copy. The ContentEncoding default value marks that content as not yet
                // encoded, and the Base64 transfer encoding set below is applied when the message
                // is written.
                var fs = new MemoryStream(File.ReadAllBytes(filename));
                attachment.Content = new MimeContent(fs, new ContentEncoding());
                attachment.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
                attachment.ContentTransferEncoding = ContentEncoding.Base64;
                // Only the name part of the path goes into the header, so "C:\briefe\x.pdf" gives
                // "x.pdf".
                attachment.FileName = Path.GetFileName(filename);
                a.Attachment = attachment;
                return a;
            }
            return null;
        }

        /// <summary>
        /// Marks the part as an unsigned eArztbrief PDF in Content-Description and Typ and renames
        /// it.
        /// </summary>
        public static Anhang GetAnhangFromFileUnsigned(string filename)
        {
            Anhang a = Anhang.GetAnhangFromFile(filename);
            if (a != null)
            {
                a.Attachment.Headers.Add(HeaderId.ContentDescription, "eAB-PDF-unsigned");
                a.Typ = AnhangTyp.eArztbriefPdfUnsigned;
                // The fixed name replaces the source name, so Name later returns "eArztbrief.pdf"
                // while Datei still holds the original path.
                a.Attachment.FileName = "eArztbrief.pdf";
            }

            return a;
        }

        /// <summary>
        /// Signed counterpart of GetAnhangFromFileUnsigned, with "eAB-PDF-signed" as the
        /// description and "eArztbrief-signed.pdf" as the file name; it returns null when the file
        /// is missing.
        /// </summary>
        public static Anhang GetAnhangFromFileSigned(string filename)
        {
            Anhang a = Anhang.GetAnhangFromFile(filename);
            if (a != null)
            {
                a.Attachment.Headers.Add(HeaderId.ContentDescription, "eAB-PDF-signed");
                a.Typ = AnhangTyp.eArztbriefPdfSigned;
                a.Attachment.FileName = "eArztbrief-signed.pdf";
            }

            return a;
        }
        /// <summary>
        /// Builds the signed PDF part from bytes without reading a file. The result carries the
        /// same headers and Typ as GetAnhangFromFileSigned, but Datei holds the fixed file name
        /// instead of a path. A null array throws in the MemoryStream constructor.
        /// </summary>
        public static Anhang GetEarztbriefSigned(byte[] pdf)
        {
            Anhang a = new Anhang();
            MimePart attachment = null;
            a.Datei = "eArztbrief-signed.pdf";
            attachment = new MimePart("application", "pdf");
            var fs = new MemoryStream(pdf);
            attachment.Content = new MimeContent(fs, new ContentEncoding());
            attachment.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
            attachment.ContentTransferEncoding = ContentEncoding.Base64;
            attachment.FileName = "eArztbrief-signed.pdf";
            a.Attachment = attachment;  
            a.Attachment.Headers.Add(HeaderId.ContentDescription, "eAB-PDF-signed");
            a.Typ = AnhangTyp.eArztbriefPdfSigned;
            a.Attachment.FileName = "eArztbrief-signed.pdf";
            a.Attachment = attachment;
            return a;
        }

        /// <summary>
        /// Keeps the source file name and adds a description with the number formatted to at least
        /// two digits: 3 gives "eAB-Anhang-03", 12 gives "eAB-Anhang-12" and 123 gives
        /// "eAB-Anhang-123". Returns null when the file is missing.
        /// </summary>
        public static Anhang GetAnhangFromFileNumbered(string filename, int number)
        {
            Anhang a = Anhang.GetAnhangFromFile(filename);
            if (a != null)
            {
                a.Attachment.Headers.Add(HeaderId.ContentDescription, "eAB-Anhang-" + number.ToString("00"));
                a.Typ = AnhangTyp.eArztbriefAnhang;
            }

            return a;
        }

        /// <summary>
        /// Unlike the file factories this one has no existence check and never returns null. The
        /// caller's stream becomes the part's content, so it must stay open and readable until the
        /// message is written. The part is tagged "eAB-XML" with Typ eArztbriefXml whatever the
        /// extension is.
        /// </summary>
        public static Anhang GetAnhangFromStream(System.IO.Stream stream, string filename)
        {
            Anhang a = new Anhang();
            a.Datei = filename;
            MimePart attachment = null;
            var ext = Path.GetExtension(filename);
            switch (ext)
            {
                case ".pdf":
                    attachment = new MimePart("application", "pdf");
                    break;
                case ".xml":
                    attachment = new MimePart("application", "xml");
                    break;
                case ".txt":
                    attachment = new MimePart("text", "plain");
                    break;
                default:
                    attachment = new MimePart("application", "octet-stream");
                    break;
            }
            attachment.Content = new MimeContent(stream, new ContentEncoding());
            attachment.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
            attachment.ContentTransferEncoding = ContentEncoding.Base64;
            attachment.FileName = Path.GetFileName(filename);
            attachment.Headers.Add(HeaderId.ContentDescription, "eAB-XML");
            a.Attachment = attachment;
            a.Typ = AnhangTyp.eArztbriefXml;
            return a;
        }

        // Aufträge der Variante UV
        public static Anhang GetAnhangFromDaleUvAuftrag(string filename)
        {
            // Returns null when the file is missing. The part is text/plain with charset utf-8,
            // and the file name goes into both the Content-Type name parameter and the
            // disposition. Typ is not set and keeps its default value.
            if (System.IO.File.Exists(filename))
            {
                Anhang a = new Anhang();
                a.Datei = filename;
                MimePart attachment = new MimePart("text", "plain");
                attachment.ContentType.Charset = "utf-8";
                attachment.ContentType.Name = Path.GetFileName(filename);
                var fs = new MemoryStream(File.ReadAllBytes(filename));
                attachment.Content = new MimeContent(fs, new ContentEncoding());
                attachment.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
                attachment.ContentTransferEncoding = ContentEncoding.Base64;
                attachment.FileName = Path.GetFileName(filename);
                attachment.Headers.Add(HeaderId.ContentDescription, "DALE-UV-Auftragsdatei");
                a.Attachment = attachment;
                return a;
            }
            return null;
        }
        /// <summary>
        /// Built like the order file above, but as application/xml without a charset and described
        /// as "DALE-UV-Nutzdaten"; returns null when the file is missing.
        /// </summary>
        public static Anhang GetAnhangFromDaleUvNutzdaten(string filename)
        {
            if (System.IO.File.Exists(filename))
            {
                Anhang a = new Anhang();
                a.Datei = filename;
                MimePart attachment = new MimePart("application", "xml");
                attachment.ContentType.Name = Path.GetFileName(filename);
                var fs = new MemoryStream(File.ReadAllBytes(filename));
                attachment.Content = new MimeContent(fs, new ContentEncoding());
                attachment.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
                attachment.ContentTransferEncoding = ContentEncoding.Base64;
                attachment.FileName = Path.GetFileName(filename);
                attachment.Headers.Add(HeaderId.ContentDescription, "DALE-UV-Nutzdaten");
                a.Attachment = attachment;
                return a;
            }
            return null;
        }

    }
}
