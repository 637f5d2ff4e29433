/*
 * Holds one physician's identifiers and address data as strings. The constructor sets every field
 * to empty. Lanr and Bsnr pass through the Left extension with 9 on every assignment, and
 * GesamtName joins title, first and last name with single spaces.
 */
using Prilaria.Amts.Helper;

namespace Prilaria.Amts.Bo
{
    /// <summary>
    /// Entält die Arztdaten wie sie f+r die RZL gebraucht werden.
    /// </summary>
    class Arztdaten
    {
        string _lanr;
        string _bsnr;

        public Arztdaten()
        {
            Lanr = "";
            Bsnr = "";
            Nachname = "";
            Vorname = "";
            Titel = "";
            Ort = "";
            Plz = "";
            Strasse = "";
            Hausnummer = "";
            Telefon = "";
            Email = "";
        }

        public string Lanr
        {
            get => _lanr;
            set
            {
                // Applied on every assignment, including the empty string set in the constructor.
                _lanr  = value.Left(9);
            }
        }

        public string Bsnr
        {
            get => _bsnr;
            set
            {
                _bsnr = value.Left(9);
            }
        }

        public string Nachname { get; set; }

        public string Vorname { get; set; }

        public string Titel { get; set; }

        public string Ort { get; set; }

        public string Plz { get; set; }

        public string Strasse { get; set; }

        public string Hausnummer { get; set; }

        public string Telefon { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Spaces are added even for empty parts, so a fresh instance yields two spaces and Titel
        /// "" with names "A" and "B" yields " A B".
        /// </summary>
        public string GesamtName => Titel + " " + Vorname + " " + Nachname;

    }
}
