using System.Xml.Linq;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Exposed to COM without a class interface, so COM clients use only IKonnektorKontext; the
    /// Guid must stay fixed for registered clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("17FA6CF0-CDA9-4ADB-83E6-61C5A57D27B6")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KonnektorKontext : IKonnektorKontext
    {
        /// <summary>
        /// ClientSystemId 
        /// </summary>
        public string ClientSystemId { get; set; }
        /// <summary>
        /// MandantId (Mandantenschaft) (Opt) ID des Mandanten
        /// </summary>
        public string MandantId { get; set; }
        /// <summary>
        /// UserId (Opt) Nutzer, z.B. Abrechnungsplatz, Desktop-PC
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// WorkplaceId (Opt) Hardware, an der der Nutzer arbeitet.
        /// </summary>
        public string WorkplaceId { get; set; }
        
        /// <summary>
        /// Client-Zertifikat-Datei für Mutual TLS
        /// </summary>
        public string ZertifikatsDatei { get; set; }

        /// <summary>
        /// Client Zertifikat-Password/ Kennwort
        /// </summary>
        public string ZertifikatsKennwort { get; set; }

        /// <summary>
        /// Server Zertifikat-Datei für Server TLS
        /// </summary>
        public string ServerZertifikatsDatei
        {
            get;
            set;
        }

        public string Konnektoradresse
        {
            get;
            set;
        }
      
        public string ServiceVersion
        {
            get;
            set;
        }

        public string ProduktTypVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the call context element the connector calls take.
        /// </summary>
        public XElement ToXmlElement()
        {
            // MandantId and ClientSystemId are always written, even when empty; WorkplaceId and
            // UserId only when they hold text.
            var messageContextElement = new XElement(Namespaces.CCTX + "Context",
                new XElement(Namespaces.CONN + "MandantId", MandantId),
                new XElement(Namespaces.CONN + "ClientSystemId", ClientSystemId));

            if (!string.IsNullOrWhiteSpace(WorkplaceId))
                messageContextElement.Add(
                    new XElement(Namespaces.CONN + "WorkplaceId", WorkplaceId));

            if (!string.IsNullOrWhiteSpace(UserId))
                messageContextElement.Add(
                    new XElement(Namespaces.CONN + "UserId", UserId));

            return messageContextElement;
        }


    }
}
