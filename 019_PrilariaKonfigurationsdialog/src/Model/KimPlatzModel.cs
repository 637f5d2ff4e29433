/*
 * Holds one KIM workplace entry: client, workplace, client module URL, POP3 and SMTP ports and a
 * certificate path. The constructor sets strings to empty and both ports to 0.
 */
namespace Prilaria.Konfigurationsdialog.Model
{
    internal class KimPlatzModel
    {
        public KimPlatzModel()
        {
            ElMandant = string.Empty;
            Arbeitsplatz = string.Empty;
            ClientModulUrl = string.Empty;
            Pop3Port = 0;
            SmtpPort = 0;
            ZertifikatPfad = string.Empty;
        }

        public string ElMandant { get; set; }
        public string Arbeitsplatz { get; set; }
        public string ClientModulUrl { get; set; }
        public int Pop3Port { get; set; }
        public int SmtpPort { get; set; }
        public string ZertifikatPfad { get; set; }
    }
}
