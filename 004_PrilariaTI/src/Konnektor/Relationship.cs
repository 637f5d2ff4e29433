using System.Xml.XPath;
using System.Xml.Serialization;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Links a document to a target by relation type; the target is not validated.
    /// </summary>
    public class Relationship
    {
        public string RelationTarget { get; set; }

        public RelationshipTyp RelationTyp { get; set; }
    }


}
