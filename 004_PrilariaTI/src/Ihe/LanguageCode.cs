/*
 * Lists language and country pairs as enum members, each named by joining a lowercase language
 * code to an uppercase country code and each carrying a German label in its Description attribute.
 * Members take integer values in declaration order, starting at zero with deDE.
 */
namespace Prilaria.TI.Ihe
{
    using System.ComponentModel;

    /// <summary>
    /// Sprachcodes
    /// </summary>
    public enum LanguageCode
    {
        /// <summary>
        /// Code that reads this member through DescriptionAttribute gets this label instead of the
        /// member name.
        /// </summary>
        [Description("deutsch, Deutschland")]
        deDE,
        [Description("englisch, Vereinigtes Königreich")]
        enGB,
        [Description("bulgarisch, Bulgarien")]
        bgBG,
        [Description("tschechisch, Tschechien")]
        csCZ,
        [Description("dänisch, Dänemark")]
        daDK,
        /// <summary>
        /// One language can appear with several countries, as German does here, and each pair is
        /// its own member.
        /// </summary>
        [Description("deutsch, Österreich")]
        deAT,
        [Description("deutsch, Schweiz")]
        deCH,
        [Description("deutsch, Liechtenstein")]
        deLI,
        [Description("deutsch, Luxemburg")]
        deLU,
        [Description("griechisch, Griechenland")]
        elGR,
        [Description("spanisch, Spanien")]
        esES,
        [Description("estnisch, Estland")]
        etEE,
        [Description("finnisch, Finnland")]
        fiFI,
        [Description("französisch, Frankreich")]
        frFR,
        [Description("französisch, Schweiz")]
        frCH,
        [Description("französisch, Luxemburg")]
        frLU,
        [Description("irisch, Irland")]
        gaIE,
        [Description("kroatisch, Kroatien")]
        hrHR,
        [Description("ungarisch, Ungarn")]
        huHU,
        [Description("isländisch, Island")]
        isIS,
        [Description("italienisch, Italien")]
        itIT,
        [Description("italienisch, Schweiz")]
        itCH,
        [Description("litauisch, Litauen")]
        ltLT,
        [Description("luxemburgisch, Luxemburg")]
        luLU,
        [Description("lettisch, Lettland")]
        lvLV,
        [Description("maltesisch, Malta")]
        mtMT,
        [Description("niederländisch, Niederlande")]
        nlNL,
        [Description("norwegisch, Norwegen")]
        noNO,
        [Description("polnisch, Polen")]
        plPL,
        [Description("portugiesisch, Portugal")]
        ptPT,
        [Description("rätoromanisch, Schweiz")]
        rmCH,
        [Description("rumänisch, Rumänien")]
        roRO,
        [Description("slowakisch, Slowakei")]
        skSK,
        [Description("slowenisch, Slowenien")]
        slSI,
        /// <summary>
        /// Adding new members at the end keeps the numeric values of existing ones; inserting a
        /// member earlier shifts every value after it.
        /// </summary>
        [Description("schwedisch, Schweden")]
        svSE,
    }
}
