// Stand-in for the TWAIN scanner behind the LEADTOOLS control: one source, "Ordnerscanner", whose pages are the image
// files (bmp, gif, jpg, png, tif) in the folder "Scanner" beside the program (AppDomain base directory). Each
// TwainAcquire scans the next of those files, in name order, into the control's page; after the last it starts again
// with the first. With that folder empty or missing no source is installed: IsTwainAvailable is false, and callers
// take their own no-scanner path; selecting or acquiring fails.
using System;
using System.IO;
using System.Linq;

namespace AxLEADLib
{
    public partial class AxLEAD
    {
        private const short KeineQuelle = -1;
        private const string Quelle = "Ordnerscanner";
        private static readonly string[] BildEndungen = { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff" };

        // The folder whose image files are the pages of the source.
        private static string ScannerOrdner => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scanner");

        private int _naechsteSeite;

        public string TwainSourceName { get; set; } = string.Empty;

        public short TwainSourceCount { get; private set; }

        public bool IsTwainAvailable(int hWnd)
        {
            return TwainQuellen().Length > 0;
        }

        public short TwainEnumSources(int hWnd)
        {
            TwainSourceCount = (short)TwainQuellen().Length;
            return 0;
        }

        public string get_TwainSourceList(short iIndex)
        {
            return TwainQuellen()[iIndex];
        }

        /// <summary>
        /// The one source is the only choice: TwainSourceName becomes its name. With no source there is nothing to
        /// pick; TwainSourceName stays.
        /// </summary>
        public short TwainSelect(int hWnd)
        {
            var quellen = TwainQuellen();
            if (quellen.Length == 0)
                return KeineQuelle;
            TwainSourceName = quellen[0];
            return 0;
        }

        /// <summary>
        /// Scans the next page into the control, as Load does with its file.
        /// </summary>
        public short TwainAcquire(int hWnd)
        {
            var seiten = Seiten();
            if (seiten.Length == 0)
                throw new InvalidOperationException("Es ist kein TWAIN-Scanner angeschlossen.");
            var seite = seiten[_naechsteSeite % seiten.Length];
            _naechsteSeite = (_naechsteSeite + 1) % seiten.Length;
            return Load(seite, 0, 1, 1);
        }

        private static string[] TwainQuellen()
        {
            return Seiten().Length > 0 ? new[] { Quelle } : new string[0];
        }

        private static string[] Seiten()
        {
            if (!Directory.Exists(ScannerOrdner))
                return new string[0];
            return Directory.GetFiles(ScannerOrdner)
                .Where(datei => BildEndungen.Contains(Path.GetExtension(datei).ToLowerInvariant()))
                .OrderBy(datei => datei, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
    }
}
