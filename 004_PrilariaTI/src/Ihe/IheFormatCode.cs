/*
 * Maps document categories to format codes. Each instance's Id is a URN that GetValue supplies as
 * the XDS parameter value, the Name is a category code with a "category_" prefix, and the
 * description is a German label.
 */
using Prilaria.TI.Common;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    public class IheFormatCode : Enumeration, IXdsParameter
    {
        /// <summary>
        /// The name suffixes are the same codes that DmDokumentkategorie uses for emp, nfd, eab,
        /// dentalrecord, childsrecord, mothersrecord, vaccination, prescription and eau, so only
        /// these nine categories have a format code here. The trailing release marker is part of
        /// the Id, so a URN with a different suffix matches no instance.
        /// </summary>
        public static readonly IheFormatCode category_emp = new IheFormatCode("urn:gematik:ig:Medikationsplan:r3.1", "category_emp", "Medikationsplan");
        public static readonly IheFormatCode category_nfd = new IheFormatCode("urn:gematik:ig:Notfalldatensatz:r3.1", "category_nfd", "Notfalldaten");
        public static readonly IheFormatCode category_eab = new IheFormatCode("urn:gematik:ig:Arztbrief:r3.1", "category_eab", "eArztbrief");
        public static readonly IheFormatCode category_dentalrecord = new IheFormatCode("urn:gematik:ig:Zahnbonusheft:r4.0", "category_dentalrecord", "Zahnbonusheft");
        public static readonly IheFormatCode category_childsrecord = new IheFormatCode("urn:gematik:ig:Kinderuntersuchungsheft:r4.0", "category_childsrecord", "Kinderuntersuchungsheft");
        public static readonly IheFormatCode category_mothersrecord = new IheFormatCode("urn:gematik:ig:Mutterpass:r4.0", "category_mothersrecord", "Mutterpass");
        public static readonly IheFormatCode category_vaccination = new IheFormatCode("urn:gematik:ig:Impfausweis:r4.0", "category_vaccination", "Impfpass");
        public static readonly IheFormatCode category_prescription = new IheFormatCode("urn:gematik:ig:VerordnungsdatensatzMedikation:r4.0", "category_prescription", "Rezept");
        public static readonly IheFormatCode category_eau = new IheFormatCode("urn:gematik:ig:Arbeitsunfaehigkeitsbescheinigung:r4.0", "category_eau", "Arbeitsunfähigkeitsbescheinigung");

        public IheFormatCode(string id, string name, string beschreibung)
            : base(id, name, beschreibung)
        {
        }

        /// <summary>
        /// Returns the URN, not the category name.
        /// </summary>
        public string GetValue()
        {
            return this.Id;
        }

        /// <summary>
        /// Returns the name, for example "category_eau", not the German label.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

    }
}
