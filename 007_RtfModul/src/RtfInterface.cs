using System.Diagnostics;
using System.IO;
using System.Text;

namespace RtfModul
{
    /// <summary>
    /// Öffentlicher Zugang zum RTF-Modul.
    /// </summary>
    public class RtfInterface
    {
        /// <summary>
        /// Erstellt den Fehlerreport, speichert ihn als RTF-Datei unter FehlerReport.FehlerdateiPfad
        /// und öffnet ihn mit dem für RTF eingestellten Programm. Liefert den Pfad der Datei.
        /// </summary>
        public string AnzeigenFehlerReport(FehlerReportDaten daten, bool apperrorEintrag)
        {
            var report   = new FehlerReport(daten, apperrorEintrag);
            var dokument = report.ErstellenFehlerDokument();
            var pfad     = report.FehlerdateiPfad;

            // Der Schreiber liefert reines ASCII (Umlaute als \uN).
            File.WriteAllText(pfad, new RtfSchreiber().Erstellen(dokument), Encoding.ASCII);

            Process.Start(pfad);

            return pfad;
        }
    }
}
