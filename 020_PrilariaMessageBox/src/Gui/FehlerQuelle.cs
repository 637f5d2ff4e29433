/*
 * Holds three strings, Datei, Methode and Zeile, that describe one entry of an error's Verlauf in
 * FehlerInfo; the default constructor sets all three to empty strings.
 */
namespace Prilaria.MessageBox.Gui
{
    internal class FehlerQuelle
    {
        public FehlerQuelle()
        {
            Datei   = string.Empty;
            Methode = string.Empty;
            Zeile   = string.Empty;
        }

        public FehlerQuelle(string datei, string methode, string zeile) : this()
        {
            Datei   = datei;
            Methode = methode;
            Zeile   = zeile;
        }

        public string Datei { get; private set; }

        public string Methode { get; private set; }

        public string Zeile { get; private set; }

    }// end of class
}
