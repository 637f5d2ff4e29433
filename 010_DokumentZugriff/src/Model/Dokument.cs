/*
 * Holds one document entry from a te_<n> table, plus the user's selection flag.
 */
namespace DokumentZugriff.Model
{
    using System;

    public class Dokument
    {
        public bool Selektiert { get; set; }

        public string ElNr { get; set; }

        public DateTime Datum { get; set; }

        public string Beschreibung { get; set; }

        public string Typ { get; set; }

        public string Dateiname { get; set; }
    }
}
