using System.Xml.Linq;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// TIP1-A_4341 Herunterladen von Dokumenten: Zugriffsart Versicherter
    /// TIP1-A_5101 Herunterladen von Dokumenten: Zugriffsart Leistungserbringer
    /// </summary>
    /// <seealso cref="Prilaria.TI.Konnektor.EpaContainer" />
    public class ContainerEpaDokumentHerunterladen : EpaContainer
    {
        #region Eigenschaften
        /// <summary>
        /// Gets or sets the document unique identifier.
        /// </summary>
        /// <value>
        /// The document unique identifier.
        /// </value>
        public string DocumentUniqueId { get; set; }

        #endregion

        public override XElement ToXmlElement(KonnektorKontext kontext)
        {
            XElement retVal = new XElement(Namespaces.ihexds + "RetrieveDocumentSetRequest",
                new XElement(Namespaces.ihexds + "DocumentRequest",
                    // hier ist der "lokale Teil" ("eigene Hcid") angegeben.
                    new XElement(Namespaces.ihexds + "RepositoryUniqueId", this.HomeCommunityId != null && this.HomeCommunityId.StartsWith("urn:oid:", System.StringComparison.OrdinalIgnoreCase) ? this.HomeCommunityId.Substring(8) : this.HomeCommunityId),
                    // hier kann man ein einzelnes Dokument abgerufen werden
                    // es ist aber auch möglich mehrere anzufordern.
                    string.IsNullOrWhiteSpace(DocumentUniqueId) ? null : new XElement(Namespaces.ihexds + "DocumentUniqueId", DocumentUniqueId)
                    )
                );
            return retVal;
        }
    }
}
