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

    /// <summary>
    /// Kind of link to the target document (IHE XDS association types).
    /// </summary>
    public enum RelationshipTyp
    {
        APND,
        RevisionOf,
        AlternativeTo,
        TeilVon,
        SetzeEinMit,
        SetzeAuf,
        CopyOf
    }
}
