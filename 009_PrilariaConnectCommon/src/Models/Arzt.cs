/*
 * Holds Vorname, Nachname, Lanr and Titel strings. ToString joins the two names and the Lanr in
 * parentheses, leaves out Titel, and prints null parts as empty text.
 */
using Prilaria.Common;

namespace Prilaria.Connect.Common.Models
{
    public class Arzt
    {
        public string Vorname { get; set; }

        public string Nachname { get; set; }

        public string Lanr { get; set; }

        public string Titel { get; set; }

        public override string ToString()
        {
            return Vorname + " " + Nachname + " (LANR: " + Lanr + ")";
        }
    }
}
