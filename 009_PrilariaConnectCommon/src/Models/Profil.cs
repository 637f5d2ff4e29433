/*
 * Holds a profile's Id, Beschreibung, Lanr and Lkz, plus a separately stored HatLkz flag. ToString
 * prints "Profil:" followed by Id and Beschreibung.
 */
namespace Prilaria.Connect.Common.Models
{
    public class Profil
    {
        public string Id { get; set; }

        public string Beschreibung { get; set; }

        public string Lanr { get; set; }

        public bool HatLkz { get; set; }

        public string Lkz { get; set; }

        public override string ToString()
        {
            return $"Profil: {Id} {Beschreibung}";
        }
    }
}
