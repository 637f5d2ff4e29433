/*
 * Plain settable container for connection settings: host name, certificate path and password,
 * client id, Mandant.
 */
namespace Prilaria.Eau
{
    public class Konnektordaten
    {
        public string Hostname { get; set; }
        public string CertPath { get; set; }
        public string CertPass { get; set; }
        public string Clientid { get; set; }
        public string Mandant { get; set; }

        public Konnektordaten()
        {

        }

    }
}
