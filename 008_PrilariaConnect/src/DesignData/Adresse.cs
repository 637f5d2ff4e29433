/*
 * Pairs a mail address string with a display text, both null until assigned.
 */
namespace Prilaria.Connect.DesignData
{
    public class Adresse
    {
        public string Mail { get; set; }
        public string Display { get; set; }
    }
}
