/*
 * Patient record with display helpers. Name joins Vorname and Nachname with a space, and Adresse
 * gives e.g. "Hauptstr. 1, 12345 Musterstadt". Null parts become empty text.
 */
using System;

namespace DokumentZugriff.Model
{
    public class Patient
    {
        public string ElNr { get; set; }

        public string Nachname { get; set; }

        public string Vorname { get; set; }

        public DateTime Geburtsdatum { get; set; }

        public string Ort { get; set; }

        public string Plz { get; set; }

        public string Strasse { get; set; }

        public string Name => this.Vorname + " " + this.Nachname;

        public string Adresse => this.Strasse + ", " + this.Plz + " " + this.Ort;
    }
}
