/*
 * Holds the settings of one KIM service entry: client, service URL, four port numbers, and the
 * path and password of the client module certificate. The constructor sets every string to empty
 * and every port to 0, so no property starts null.
 */
namespace Prilaria.Konfigurationsdialog.Model
{
    internal class KimDienstModel
    {
        public KimDienstModel()
        {
            ElMandant = string.Empty;
            DienstUrl = string.Empty;
            Pop3Port = 0;
            SmtpPort = 0;
            VzdPort = 0;
            ManagementPort = 0;
            ClientModulZertifikatPfad = string.Empty;
            ClientModulZertifikatPasswort = string.Empty;
        }

        public string ElMandant { get; set; }
        public string DienstUrl { get; set; }
        public int Pop3Port { get; set; }
        public int SmtpPort { get; set; }
        public int VzdPort { get; set; }
        public int ManagementPort { get; set; }
        public string ClientModulZertifikatPfad { get; set; }
        public string ClientModulZertifikatPasswort { get; set; }

    }
}
