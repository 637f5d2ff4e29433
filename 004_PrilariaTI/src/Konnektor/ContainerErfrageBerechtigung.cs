using Prilaria.TI.Ihe;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;


namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// TIP1-A_5024 Erfragen der Zugriffsberechtigung durch den LE.
    /// </summary>
    /// <seealso cref="Prilaria.TI.Konnektor.EpaContainer" />
    [ComVisible(true),
    Guid("19F1F1CD-5950-4785-B802-E522F37E55CA"),
    ClassInterface(ClassInterfaceType.None)]
    public class ContainerErfrageBerechtigung : EpaContainer, IContainerErfrageBerechtigung
    {
        #region Eigenschaften

        /// <summary>
        /// Gets or sets the EHC handle.
        /// </summary>
        /// <value>
        /// The EHC handle.
        /// </value>
        public string EhcHandle { get; set; }

        /// <summary>
        /// Ob die Daten Vers_Docs-Rohdaten (false) oder OID.3.11 entsprechen (true)
        /// </summary>
        /// <value>
        ///   <c>true</c> entspricht OID.3.11; <c>false</c> sind DatenRohdaten.
        /// </value>
        public bool Vers_Docs { get; set; }

        /// <summary>
        /// Ob die Daten LE_Docs-Rohdaten (false), oder OID.3.12 entsprechen
        /// </summary>
        /// <value>
        ///   <c>true</c> entspricht OID.3.12; <c>false</c> sind die Rohdaten.
        /// </value>
        public bool LE_Docs { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [k t document].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [k t document]; otherwise, <c>false</c>.
        /// </value>
        public bool KTR_Docs { get; set; }

        


        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        /// <value>
        /// The expiration date.
        /// </value>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the vorname des Versicherten.
        /// </summary>
        /// <remarks>
        /// OPTIONAL.
        /// Es sind beide Werte (Nachname und Vorname) auszufüllen oder beide leer zu lassen.
        /// </remarks>
        /// <value>
        /// The insurant vorname.
        /// </value>
        public string VersVorname { get; set; }

        /// <summary>
        /// Gets or sets the nachname des Versicherten.
        /// </summary>
        /// <remarks>
        /// OPTIONAL.
        /// Es sind beide Werte (Nachname und Vorname) auszufüllen oder beide leer zu lassen.
        /// </remarks>
        /// <value>
        /// The insurant nachname.
        /// </value>
        public string VersNachname { get; set; }

        /// <summary>
        /// Gets or sets the name der adressierten Einrichtung.
        /// </summary>
        /// <value>
        /// The name of the organization.
        /// </value>
        public string OrganizationName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [vertraulich].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [vertraulich]; otherwise, <c>false</c>.
        /// </value>
        public bool Vertraulich { get; set; }

        /// <summary>
        /// Gets or sets the verfügbaren Dokumentenkategorien auf dem ePA-Aktensystem des Versicherten.
        /// </summary>
        /// <value>
        /// The dokumentkategorien.
        /// </value>
        public List<DmDokumentkategorie> Dokumentkategorien { get; set; }
        #endregion

        public override XElement ToXmlElement(KonnektorKontext meinKontext)
        {
            XElement tmpAuthorizationConfiguration;
            XNamespace namespacePhrm = Namespaces.PHRM13;

            // Only versions starting with "2" use the PHRM20 namespace and the category-based
            // configuration. Everything else uses PHRM13 with the three Docs flags.
            if (!string.IsNullOrWhiteSpace(meinKontext.ServiceVersion) && meinKontext.ServiceVersion.StartsWith("2"))
            {
                namespacePhrm = Namespaces.PHRM20;

                tmpAuthorizationConfiguration = new XElement(namespacePhrm + "AuthorizationConfiguration",
                    new XElement(namespacePhrm + "AuthorizationConfidentiality", Vertraulich ? "extended" : "normal"));

                XElement tmpDocumentCategories = new XElement(namespacePhrm + "DocumentCategoryList");
                // The category list element is always sent, even when it is empty. A null or empty
                // Dokumentkategorien gives an empty DocumentCategoryList.
                if (Dokumentkategorien != null && 0 < Dokumentkategorien.Count)
                {
                    foreach (var kategorie in Dokumentkategorien)
                    {
                        tmpDocumentCategories.Add(new XElement(namespacePhrm + "DocumentCategoryElement", kategorie.Code));
                    }
                }
                tmpAuthorizationConfiguration.Add(tmpDocumentCategories);
                // Only the date part is sent, in the form yyyy-MM-dd. The time of day in
                // ExpirationDate is dropped.
                tmpAuthorizationConfiguration.Add(new XElement(namespacePhrm + "ExpirationDate", ExpirationDate.ToString("yyyy-MM-dd")));
            }
            else
            {
                // The boolean flags are written through XElement's boolean conversion, giving
                // "true" or "false".
                tmpAuthorizationConfiguration = new XElement(namespacePhrm + "AuthorizationConfiguration",
                    new XElement(namespacePhrm + "Vers_Docs", Vers_Docs),
                    new XElement(namespacePhrm + "LE_Docs", LE_Docs),
                    new XElement(namespacePhrm + "KTR_Docs", KTR_Docs),
                    new XElement(namespacePhrm + "ExpirationDate", ExpirationDate.ToString("yyyy-MM-dd")));
            }
            // Child order follows construction: context, EhcHandle, configuration, then
            // RecordIdentifier, then the optional OrganizationName and InsurantName. Reordering
            // these Add calls changes the element sequence.
            XElement ebody = new XElement(namespacePhrm + "RequestFacilityAuthorization",
                meinKontext.ToXmlElement(),
                new XElement(Namespaces.CONN + "EhcHandle", EhcHandle),
                tmpAuthorizationConfiguration);

            ebody.Add(new XElement(namespacePhrm + "RecordIdentifier",
                      new XElement(Namespaces.PHR11 + "InsurantId", new XAttribute("root", "1.2.276.0.76.4.8"), new XAttribute("extension", KVNR)),
                      new XElement(Namespaces.PHR11 + "HomeCommunityId", HomeCommunityId)));
            if (!string.IsNullOrWhiteSpace(OrganizationName))
            {
                ebody.Add(new XElement(namespacePhrm + "OrganizationName", OrganizationName));
            }

            // The name is sent only when both parts are present. If just one is filled in,
            // InsurantName is omitted completely.
            if (!string.IsNullOrWhiteSpace(this.VersVorname) && !string.IsNullOrWhiteSpace(this.VersNachname))
            {
                ebody.Add(new XElement(namespacePhrm + "InsurantName",
                    new XElement(namespacePhrm + "Vorname", VersVorname),
                    new XElement(namespacePhrm + "Nachname", VersNachname)));

            }

            return ebody;
        }
    }
}
