/*
 * Enumerates folder codes as Enumeration instances used as XDS parameters: ten category_1a codes
 * and six care-context codes. Only GetValue is defined here, returning the Id. Unlike the other
 * code classes shown, this type does not override ToString, so displaying an instance gives
 * whatever the base class returns.
 */
using Prilaria.TI.Common;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    public class IheFolderCodeList : Enumeration, IXdsParameter
    {
        /// <summary>
        /// The suffixes 1a1 to 1a10 match the category numbers that DmDokumentkategorie stores for
        /// practitioner through other_non_medical. The name of category_1a1 is a requirement
        /// sentence saying the display name of each category must be configurable, and category_1a2
        /// to category_1a10 have empty names. None of these entries carries a display name here.
        /// </summary>
        public static readonly IheFolderCodeList category_1a1 = new IheFolderCodeList("category_1a1", "Der Anzeigename für jede Kategorie muss konfigurierbar sein.", "");
        public static readonly IheFolderCodeList category_1a2 = new IheFolderCodeList("category_1a2", "", "");
        public static readonly IheFolderCodeList category_1a3 = new IheFolderCodeList("category_1a3", "", "");
        public static readonly IheFolderCodeList category_1a4 = new IheFolderCodeList("category_1a4", "", "");
        public static readonly IheFolderCodeList category_1a5 = new IheFolderCodeList("category_1a5", "", "");
        public static readonly IheFolderCodeList category_1a6 = new IheFolderCodeList("category_1a6", "", "");
        public static readonly IheFolderCodeList category_1a7 = new IheFolderCodeList("category_1a7", "", "");
        public static readonly IheFolderCodeList category_1a8 = new IheFolderCodeList("category_1a8", "", "");
        public static readonly IheFolderCodeList category_1a9 = new IheFolderCodeList("category_1a9", "", "");
        public static readonly IheFolderCodeList category_1a10 = new IheFolderCodeList("category_1a10", "", "");
        /// <summary>
        /// The last six entries use short uppercase ids with German names. Every description in
        /// this class is empty.
        /// </summary>
        public static readonly IheFolderCodeList DMP = new IheFolderCodeList("DMP", "Disease Management Programm", "");
        public static readonly IheFolderCodeList ECR = new IheFolderCodeList("ECR", "Elektronische Fallakte (EFA)", "");
        public static readonly IheFolderCodeList IVA = new IheFolderCodeList("IVA", "Integrierte Versorgung (IVa-Vertrag)", "");
        public static readonly IheFolderCodeList IVB = new IheFolderCodeList("IVB", "Integrierte Versorgung (IVb-Vertrag)", "");
        public static readonly IheFolderCodeList DIAG = new IheFolderCodeList("DIAG", "Medizinischer Fall auf Diagnose Basis", "");
        public static readonly IheFolderCodeList EMERG = new IheFolderCodeList("EMERG", "Notfall-relevante Dokumente", "");


        public IheFolderCodeList(string id, string name, string beschreibung)
            : base(id, name, beschreibung)
        {
        }

        /// <summary>
        /// Returns the folder code, for example "DMP".
        /// </summary>
        public string GetValue()
        {
            return this.Id;
        }
    }
}
