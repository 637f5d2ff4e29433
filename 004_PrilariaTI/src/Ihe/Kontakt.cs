/*
 * Pairs a contact type with its value text; IheAutor keeps a list of these as Telekommunikation.
 */
namespace Prilaria.TI.Ihe
{
    public class Kontakt
    {
        public KontaktTyp Typ { get; set; }
        public string Wert { get; set; }
    }
}
