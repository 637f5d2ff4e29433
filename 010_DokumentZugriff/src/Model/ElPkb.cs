/*
 * Holds a patient's first and last te_<n> table number as text.
 */
namespace DokumentZugriff.Model
{
    public class ElPkb
    {
        public string TeFirst { get; internal set; }

        public string TeLast { get; internal set; }
    }
}
