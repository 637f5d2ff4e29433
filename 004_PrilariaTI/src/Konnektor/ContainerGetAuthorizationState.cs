/*
 * Builds the XML request element for an authorization-state query. It holds the caller's context
 * element, a record identifier made from KVNR and HomeCommunityId, and a fixed user-agent string.
 */
namespace Prilaria.TI.Konnektor
{
    using System.Xml.Linq;

    public class ContainerGetAuthorizationState : EpaContainer
    {
        public const string UserAgent = "Elaphe_Longissima/v22.4/Prilaria";

        public override XElement ToXmlElement(KonnektorKontext meinKontext)
        {
            XNamespace phrm20 = Namespaces.PHRM20;
            XElement requestElement = new XElement(phrm20 + "GetAuthorizationState", meinKontext.ToXmlElement());

            // KVNR becomes the extension attribute under a fixed root. It must be set first, since
            // XAttribute rejects a null value.
            requestElement.Add(new XElement(phrm20 + "RecordIdentifier",
                new XElement(Namespaces.PHR11 + "InsurantId",
                    new XAttribute("root", "1.2.276.0.76.4.8"),
                    new XAttribute("extension", this.KVNR)),
                new XElement(Namespaces.PHR11 + "HomeCommunityId", this.HomeCommunityId)));

            requestElement.Add(new XElement(phrm20 + "UserAgent", UserAgent));

            return requestElement;
        }
    }
}
