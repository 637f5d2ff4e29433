/*
 * Enumerates attachment types, grouped by format family; Unbekannt comes first, so it is the
 * enum's default value (0).
 */
namespace Prilaria.Connect
{
    public enum AnhangTyp
    {
        Unbekannt,
        eArztbriefPdfSigned,
        eArztbriefPdfUnsigned,
        eArztbriefXml,
        eArztbriefAnhang,

        DaleUvAuftragsdatei,
        DaleUvNutzdaten,
        DaleUvQuittung,

        LdtBefund,
        LdtPdfBefund,

        eDmpBegleitdatei,
        eDmpArchiv,
        eDmpQuittung,

        Ets,
    }
}
