/*
 * Holds patient master data as plain properties. Fullname and ToString are built on each call from
 * the name, birth date and sex.
 */
using System;

namespace Prilaria.Connect.Common.Models
{
    /// <summary>
    /// U is the first member and therefore the value a new Patient's Geschlecht holds until it is
    /// set.
    /// </summary>
    public enum PatientGeschlecht
    {
        U,
        M,
        W,
        X
    }

    public class Patient
    {
        /// <summary>
        /// Interne ID des Patienten im Verzeichnis PATIENT
        /// </summary>
        public string PatNr { get; set; }

        public string Vorname { get; set; }

        public string Nachname { get; set; }

        public string Titel { get; set; }

        public string Namenszusatz { get; set; }

        /// <summary>
        /// An unset GebDatum is DateTime.MinValue, and ToString then prints that date.
        /// </summary>
        public DateTime GebDatum { get; set; }

        public PatientGeschlecht Geschlecht { get; set; }

        public string Plz { get; set; }

        public string Ort { get; set; }

        public string Strasse { get; set; }

        public string Hausnummer { get; set; }

        public string Adresse { get; set; }

        public string KassenIk { get; set; }

        public string KassenVknr { get; set; }

        public string VersNr { get; set; }

        public string Status { get; set; }

        public string StatusErg { get; set; }

        public string BesonderePersonenGruppe { get; set; }

        public string DmpKennzeichen { get; set; }

        public string VersichertenArt { get; set; }

        public string Fullname
        {
            get
            {
                // Null name parts concatenate as empty text, so missing names give ", Vorname",
                // "Nachname, " or ", ".
                return Nachname + ", " + Vorname;
            }
        }

        public override string ToString()
        {
            // Lines are separated by \n, and ToShortDateString follows the current culture's date
            // pattern.
            return $"Vorname: {Vorname}\nNachname: {Nachname}\nGeburtsdatum: {GebDatum.ToShortDateString()}\nGeschlecht: {Geschlecht}";
        }
    }
}
