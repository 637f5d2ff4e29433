/*
 * Provides two document entry status values. Each Id is a status URN already wrapped in
 * parentheses and single quotes, which GetValue returns as is. ToString gives the bare name.
 */
using Prilaria.TI.Common;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    public class IheDocumentEntryStatus : Enumeration, IXdsParameter
    {
        /// <summary>
        /// The description is empty for both values. A caller that needs the plain URN has to
        /// remove the wrapping itself.
        /// </summary>
        public static readonly IheDocumentEntryStatus Approved = new IheDocumentEntryStatus("('urn:oasis:names:tc:ebxml-regrep:StatusType:Approved')", "Approved", "");
        public static readonly IheDocumentEntryStatus Deprecated = new IheDocumentEntryStatus("('urn:oasis:names:tc:ebxml-regrep:StatusType:Deprecated')", "Deprecated", "");


        public IheDocumentEntryStatus(string id, string name, string beschreibung)
            : base(id, name, beschreibung)
        {
        }

        public string GetValue()
        {
            return this.Id;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
