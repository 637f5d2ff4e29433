/*
 * Carries the data for an error report: client, identifiers, workplace, paths, form name, remark,
 * header text and a flag. The internal constructor sets every string to empty and the flag to
 * false. Both public constructors chain to it and then overwrite the values they take. The short
 * constructor keeps elPfad only if an elwin.exe file exists in that folder.
 */
namespace Prilaria.MessageBox.Kontrakt.DTOs
{
    public class FehlerReportParameter
    {
        /// <summary>
        /// Defaults for every field, so a value a public constructor does not set ends up as an
        /// empty string rather than null.
        /// </summary>
        internal FehlerReportParameter()
        {
            this.Mandant = "";
            this.Lanr = "";
            this.Arbeistplatz = "";
            this.ElNummer = "";
            this.ElPfad = "";
            this.ElLokalPfad = "";
            this.Zusatzbemerkung = "";
            this.FormularName = "";
            this.FehlermeldungKopf = "";
            this.IstApperrorEintrag = false;
        }

        public FehlerReportParameter(string mandant, string lanr, string elPfad, string elLokalPfad, bool istApperrorEintrag) : this()
        {
            this.Mandant = mandant;
            this.Lanr = lanr;

            // Example: if elPfad is C:\X and C:\X\elwin.exe exists, ElPfad becomes C:\X; otherwise
            // it becomes empty. A null elPfad makes Path.Combine throw.
            if (System.IO.File.Exists(System.IO.Path.Combine(elPfad, "elwin.exe")))
            {
                this.ElPfad = elPfad;
            }
            else
            {
                this.ElPfad = "";
            }
            this.ElLokalPfad = elLokalPfad;
            this.IstApperrorEintrag = istApperrorEintrag;
        }

        /// <summary>
        /// The long form stores elPfad without the file check and overwrites every default, so a
        /// null passed in stays null.
        /// </summary>
        public FehlerReportParameter(string mandant, string lanr, string arbeitsplatz, string elNummer, string elPfad, string elLokalPfad, string formularName, string zusatzbemerkung, string fehlermeldungKopf, bool istApperrorEintrag) : this()
        {
            this.Mandant = mandant;
            this.Lanr = lanr;
            this.Arbeistplatz = arbeitsplatz;
            this.ElNummer = elNummer;
            this.ElPfad = elPfad;
            this.ElLokalPfad = elLokalPfad;
            this.FormularName = formularName;
            this.Zusatzbemerkung = zusatzbemerkung;
            this.FehlermeldungKopf = fehlermeldungKopf;
            this.IstApperrorEintrag = istApperrorEintrag;
        }

        /// <summary>
        /// Mandant, Lanr, ElPfad, ElLokalPfad and IstApperrorEintrag have private setters, so they
        /// are fixed after construction; the others stay writable.
        /// </summary>
        public string Mandant { get; private set; }
        public string Lanr { get; private set; }
        public string Arbeistplatz { get; set; }
        public string ElNummer { get; set; }
        public string ElPfad { get; private set; }
        public string ElLokalPfad { get; private set; }
        public string FormularName { get; set; }
        public string Zusatzbemerkung { get; set; }
        public string FehlermeldungKopf { get; set; }
        public bool IstApperrorEintrag { get; private set; }
    }
}
