/*
 * Builds the body of a request that removes one document, picking the XML shape from the context's
 * service version. Version 1 addresses the document by repository and unique id, and version 2
 * addresses it by entry UUID.
 */
using System;
using System.Xml.Linq;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// TIP1-A_4419 Löschen von ePA-Dokumenten.
    /// </summary>
    /// <seealso cref="Prilaria.TI.Konnektor.EpaContainer" />
    public class ContainerEpaLoeschen : EpaContainer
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
            // An empty or missing version falls back to the version 1 body, and so does any value
            // not starting with "2". For example, "2.0" selects version 2, while "1.5" selects
            // version 1.
            if ( string.IsNullOrWhiteSpace( kontext.ServiceVersion) || !kontext.ServiceVersion.StartsWith("2"))
            {
                return GetV1Body();
            }
            else
            {
                return GetV2Body();
            }
        }

        private XElement GetV1Body()
        {
            string hcid = this.HomeCommunityId;
            if (!string.IsNullOrWhiteSpace(hcid) && hcid.StartsWith("urn:oid:"))
            {
                // Strips the 8-character "urn:oid:" prefix, so "urn:oid:1.2.3" becomes "1.2.3";
                // the repository id is sent as a bare OID.
                hcid = hcid.Substring(8);
            }

            return new XElement(Namespaces.ns18 + "RemoveDocumentsRequest",
                new XElement(Namespaces.ihexds + "DocumentRequest",
                    new XElement(Namespaces.ihexds + "RepositoryUniqueId", hcid),
                    new XElement(Namespaces.ihexds + "DocumentUniqueId", DocumentUniqueId)
                    )
                );
        }

        private XElement GetV2Body()
        {
            // DocumentUniqueId is ignored here; the object to remove is named only by EntryUuid.
            XElement retVal = new XElement(Namespaces.ns10 + "RemoveObjectsRequest",
                new XElement(Namespaces.ns6 + "ObjectRefList",
                    new XElement(Namespaces.ns6 + "ObjectRef",
                        new XAttribute("id", this.EntryUuid)
                        )
                    )
                );
            return retVal;
        }
    }
}
