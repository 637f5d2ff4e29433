/*
 * Plain data holder for one row of the el_af address table, with every column exposed as a string
 * property.
 */
namespace Prilaria.Epa.DbModels
{
    /// <summary>A doctor or institution of EL's address table el_af.</summary>
    public class ElAf
    {
        /// <summary>
        /// None of the properties is checked or converted here, so Id, PLZ and Lanr stay text as
        /// read.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string Vorname { get; set; }
        public string Titel { get; set; }
        public string Geschlecht { get; set; }
        public string Fach { get; set; }
        public string Institution { get; set; }
        public string Strasse { get; set; }
        public string PLZ { get; set; }
        public string Ort { get; set; }
        public string Telefon { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Lanr { get; set; }
    }
}
