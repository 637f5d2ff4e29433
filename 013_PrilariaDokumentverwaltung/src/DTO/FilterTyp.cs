/*
 * Defines seven named filter kinds, Art through ElDok, as one enumeration.
 */
namespace Prilaria.Dokumentverwaltung.DTO
{
    public enum FilterTyp
    {
        Art,
        Typ,
        Fachrichtung,
        Ort,
        Autor,
        Dokument,
        ElDok
    }
}
