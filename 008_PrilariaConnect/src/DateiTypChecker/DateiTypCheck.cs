using System.IO;

namespace DateiTypChecker
{
    /// <summary>
    /// MIME-Typ einer Datei: zuerst aus den ersten Bytes (Signatur), sonst aus der Endung (MimeKit), sonst application/octet-stream.
    /// </summary>
    public class DateiTypCheck
    {
        public string GibMimeType(string pfad)
        {
            var kopf = new byte[8];
            using (var datei = File.OpenRead(pfad))
            {
                datei.Read(kopf, 0, kopf.Length);
            }

            if (kopf[0] == 0x25 && kopf[1] == 0x50 && kopf[2] == 0x44 && kopf[3] == 0x46)
                return "application/pdf";
            if (kopf[0] == 0x89 && kopf[1] == 0x50 && kopf[2] == 0x4E && kopf[3] == 0x47)
                return "image/png";
            if (kopf[0] == 0xFF && kopf[1] == 0xD8 && kopf[2] == 0xFF)
                return "image/jpeg";
            if (kopf[0] == 0x50 && kopf[1] == 0x4B && kopf[2] == 0x03 && kopf[3] == 0x04)
                return Path.GetExtension(pfad).ToLowerInvariant() == ".zip" ? "application/zip" : MimeKit.MimeTypes.GetMimeType(pfad);
            return MimeKit.MimeTypes.GetMimeType(pfad);
        }
    }
}
