/*
 * Describes the data root, client and patient context that database queries and file paths depend
 * on.
 */
namespace DokumentZugriff.Model
{
    public interface IKontext
    {
        string ElPfad { get; set; }
        string Station { get; set; }
        string Mandant { get; set; }
        bool IstNebenstelle { get; set; }

        string ElNr { get; set; }

        string GetSuffix();
    }

}
