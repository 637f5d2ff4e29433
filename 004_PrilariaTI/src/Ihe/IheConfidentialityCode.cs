/*
 * Lists confidentiality codes as static instances of the shared Enumeration base. The third
 * constructor argument puts them into three groups: ePA confidentiality, the data subject's own
 * rating, and a general N/R/V scale. GetValue supplies the Id for the IXdsParameter contract,
 * while ToString gives the readable Name. The code that is sent and the text that is shown
 * therefore differ.
 */
using Prilaria.TI.Common;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    public class IheConfidentialityCode : Enumeration, IXdsParameter
    {
        /// <summary>
        /// The third argument, stored as beschreibung, names the group rather than describing the
        /// single code. LEI, KTR, PAT and LEÄ share one group.
        /// </summary>
        public static readonly IheConfidentialityCode LEI = new IheConfidentialityCode("LEI", "Dokument einer Leistungserbringerinstitution", "ePA-Vertraulichkeit");
        public static readonly IheConfidentialityCode KTR = new IheConfidentialityCode("KTR", "Dokument eines Kostenträgers", "ePA-Vertraulichkeit");
        public static readonly IheConfidentialityCode PAT = new IheConfidentialityCode("PAT", "Dokument eines Versicherten", "ePA-Vertraulichkeit");
        /// <summary>
        /// The Id contains a non-ASCII letter, and GetValue returns it as is.
        /// </summary>
        public static readonly IheConfidentialityCode LEÄ = new IheConfidentialityCode("LEÄ", "Leistungserbringeräquivalentes Dokument eines Versicherten oder Kostenträgers", "ePA-Vertraulichkeit");

        /// <summary>
        /// PV, PR and PN form the second group; their names rate confidentiality from blocked
        /// ("gesperrt") down to usual.
        /// </summary>
        public static readonly IheConfidentialityCode PV = new IheConfidentialityCode("PV", "gesperrt", "Betroffeneneinschätzung der Vertraulichkeitsstufe");
        public static readonly IheConfidentialityCode PR = new IheConfidentialityCode("PR", "erhöhte Vertraulichkeit", "Betroffeneneinschätzung der Vertraulichkeitsstufe");
        public static readonly IheConfidentialityCode PN = new IheConfidentialityCode("PN", "übliche Vertraulichkeit", "Betroffeneneinschätzung der Vertraulichkeitsstufe");

        /// <summary>
        /// N, R and V use single-letter ids with English names.
        /// </summary>
        public static readonly IheConfidentialityCode N = new IheConfidentialityCode("N", "normal", "Confidentiality");
        public static readonly IheConfidentialityCode R = new IheConfidentialityCode("R", "restricted", "Confidentiality");
        public static readonly IheConfidentialityCode V = new IheConfidentialityCode("V", "very restricted", "Confidentiality");

        public IheConfidentialityCode(string id, string name, string beschreibung)
            : base(id, name, beschreibung)
        {
        }

        /// <summary>
        /// Returns the code, for example "PR", not the readable name.
        /// </summary>
        public string GetValue()
        {
            return this.Id;
        }

        /// <summary>
        /// Returns the display text, for example "erhöhte Vertraulichkeit" for PR.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
