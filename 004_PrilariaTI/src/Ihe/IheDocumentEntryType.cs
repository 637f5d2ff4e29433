/*
 * Offers the two document entry types as Enumeration instances whose Id is a urn:uuid string.
 * GetValue returns that URN as the XDS parameter value, and ToString returns the name.
 */
using Prilaria.TI.Common;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    public class IheDocumentEntryType : Enumeration, IXdsParameter
    {
        /// <summary>
        /// Name and description are the same text. OnDemand's name is written "On-Demand", with a
        /// hyphen that the field name lacks.
        /// </summary>
        public static readonly IheDocumentEntryType Stable = new IheDocumentEntryType("urn:uuid:7edca82f-054d-47f2-a032-9b2a5b5186c1", "Stable", "Stable");
        public static readonly IheDocumentEntryType OnDemand = new IheDocumentEntryType("urn:uuid:34268e47-fdf5-41a6-ba33-82133c465248", "On-Demand", "On-Demand");
        
        public IheDocumentEntryType(string id, string name, string beschreibung)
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
