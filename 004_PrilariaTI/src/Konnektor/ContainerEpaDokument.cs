using Prilaria.TI.Konnektor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Prilaria.TI.Ihe;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// TIP1-A_4355 Upload von Dokumenten: Zugriffsart
    /// </summary>
    /// <seealso cref="Prilaria.TI.Konnektor.EpaContainer" />
    public class ContainerEpaDokument : EpaContainer
    {

        #region Konstruktor(en)

        /// <summary>
        /// Starts every list empty and every string blank, so the getters and the XML builder below
        /// can run on a fresh instance without null checks on these members. CreationTime is taken
        /// as now, in UTC.
        /// </summary>
        public ContainerEpaDokument() : base()
        {
            this.CreationTime = VarDateTime.Now().ToUniversalTime();
            this.DocumentEntryUniqueId = "";
            this.EntryUuid = "";
            this.Titel = "";
            this.MimeType = "";
            this.Autor = new ObservableCollection<IheAutor>();
            this.ConfidentialityCode = new ObservableCollection<IHEXDSconfidentialityCode>();
            this.Ereignis = new ObservableCollection<IHEXDSeventCodeList>();
            this.ReferenceIdList = new List<string>();
        }
        #endregion

        #region Eigenschaften 
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ContainerEpaDokument"/> is status.
        /// </summary>
        /// <remarks>
        /// Nur bei Nutzung von <see cref="AccessType.Versicherter"/> muss dieser Parameter verwendet werden, und dann steht hier immer true. Die Bestätigung des Dokuments wird genutzt, um Dokumente aus der Warteschlange des Versicherten abzurufen.
        /// </remarks>
        /// <value>
        ///   <c>true</c> der Versicherte bestätigt den Empfang des Dokumentes; <c>false</c> sonst.
        /// </value>
        public bool Status { get; set; }

        public ObservableCollection<IheAutor> Autor { get; set; }

        /// <summary>
        /// Gets or sets the confidentiality code.
        /// </summary>
        /// <value>
        /// The confidentiality code.
        /// </value>
        public ObservableCollection<IHEXDSconfidentialityCode> ConfidentialityCode { get; set; }

        /// <summary>
        /// Gets or sets the content type code.
        /// </summary>
        /// <value>
        /// The content type code.
        /// </value>
        public IHEXDScontentTypeCode ContentTypeCode { get; set; }

        /// <summary>
        /// Gets or sets the document entry unique identifier.
        /// </summary>
        /// <value>
        /// The document entry unique identifier.
        /// </value>
        public string DocumentEntryUniqueId { get; set; }

        

        /// <summary>
        /// Gets or sets the ereignis.
        /// </summary>
        /// <value>
        /// The ereignis.
        /// </value>
        public ObservableCollection<IHEXDSeventCodeList> Ereignis { get; set; }

        /// <summary>
        /// Gets or sets the typ.
        /// </summary>
        /// <value>
        /// The typ.
        /// </value>
        public IHEXDSclassCode Typ { get; set; }

        public IHEXDSformatCodeDE FormatCode { get; set; }
        /// <summary>
        /// Gets or sets the einrichtungsart.
        /// </summary>
        /// <value>
        /// The einrichtungsart.
        /// </value>
        public IHEXDShealthcareFacilityTypeCode Einrichtungsart { get; set; }


        /// <summary>
        /// Gets or sets the end zum Zeitpunkt X.
        /// </summary>
        /// <value>
        /// The end zum Zeitpunkt X.
        /// </value>
        public VarDateTime? CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the fachrichtung.
        /// </summary>
        /// <value>
        /// The fachrichtung.
        /// </value>
        public IHEXDSpracticeSettingCode Fachrichtung { get; set; }


        /// <summary>
        /// Gets or sets the Dokumentenart.
        /// </summary>
        public IHEXDStypeCode Art { get; set; }

        /// <summary>
        /// Gets or sets the URI.
        /// </summary>
        /// <value>
        /// The URI.
        /// </value>
        public string URI { get; set; }

        public string Hash { get; set; }

        /// <summary>
        /// Gets or sets the mime type.
        /// </summary>
        /// <value>
        /// The mime type.
        /// </value>
        public string MimeType { get; set; }

        /// <summary>
        /// Gets or sets the reference identifier list.
        /// </summary>
        /// <value>
        /// The reference identifier list.
        /// </value>
        public List<string> ReferenceIdList { get; set; }
        /// <summary>
        /// Gets or sets the relation.
        /// </summary>
        /// <value>
        /// The relation.
        /// </value>
        public Relationship Relation { get; set; }

        /// <summary>
        /// Gets or sets the sprache.
        /// </summary>
        /// <value>
        /// The sprache.
        /// </value>
        public LanguageCode? Sprache { get; set; }

        /// <summary>
        /// Gets or sets the start.
        /// </summary>
        /// <value>
        /// The start.
        /// </value>
        public VarDateTime? Start { get; set; }
        /// <summary>
        /// Gets or sets the stop.
        /// </summary>
        /// <value>
        /// The stop.
        /// </value>
        public VarDateTime? Stop { get; set; }

        /// <summary>
        /// Gets or sets the titel.
        /// </summary>
        /// <value>
        /// The titel.
        /// </value>
        public string Titel { get; set; }

        #endregion

        /// <summary>
        /// Gets the bezeichnung.
        /// </summary>
        /// <value>
        /// The bezeichnung.
        /// </value>
        public string Bezeichnung
        {
            // Title wins over URI, and URI wins over the fallback "unbekannt". The order of the
            // two checks sets that priority.
            get
            {
                string bezeichnung = "unbekannt";
                if (!string.IsNullOrWhiteSpace(this.URI))
                {
                    bezeichnung = this.URI;
                }
                if (!string.IsNullOrWhiteSpace(this.Titel))
                {
                    bezeichnung = this.Titel;
                }
                return bezeichnung;
            }
        }

        public string Autoren
        {
            get 
            {
                string autorenstring = "unbekannt";
                if ( this.Autor != null &&  0< this.Autor.Count)
                {
                    // Relies on IheAutor.ToString(). Authors are joined one per line with CRLF.
                    autorenstring = string.Join( "\r\n", this.Autor);

                }

                return autorenstring;
            }
        }
        /// <summary>
        /// Gets the name des Autors in lang form. ohne XML-Tags. Titel, vorname nachname, institutsname und abteilungsname werden durch Kommas getrennt.
        /// </summary>
        public string AutorenLang
        {
            get
            {
                string autorenstring = "unbekannt";
                if (this.Autor != null && 0 < this.Autor.Count)
                {
                    autorenstring = string.Join(", ", this.Autor.Select(autor => autor.GetLangForm()));

                }

                return autorenstring;
            }
        }


        /// <summary>
        /// Dokumenteninhalt in Bytes. Wird verwendet, wenn der Inhalt z.B. über mehrere Read-Methoden in den Speicher geladen werden muss.
        /// </summary>
        public byte[] ByteInhalt { get; set; }

        /// <summary>
        /// Entweder URI oder der vollständige Dateipfad werden genutzt.
        /// Dateinhalt, der hochgeladen werden soll.
        /// </summary>
        /// <value>
        /// The dateipfad.
        /// </value>
        public string Dateipfad { get; set; }


        /// <summary>
        /// Fills the external identifier.
        /// </summary>
        /// <param name="identificationScheme">The identification scheme.</param>
        /// <param name="value">The wert.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        private XElement FillExternalIdentifierDocumentEntry(string identificationScheme, string value, string id)
        {
           
            // registryObject must equal the ExtrinsicObject id, so that the identifier points at
            // this entry.
            return new XElement(Namespaces.ns6 + "ExternalIdentifier", new XAttribute("registryObject", "DocumentEntry-" + ((this.i).ToString())),
                                                               new XAttribute("identificationScheme", identificationScheme),
                                                               new XAttribute("value", value),
                                                               new XAttribute("objectType", "urn:oasis:names:tc:ebxml-regrep:ObjectType:RegistryObject:ExternalIdentifier"),
                                                               new XAttribute("id", id));
        }




        public override XElement ToXmlElement(KonnektorKontext kontext)
        {
            // A single document always gets index 1, so its ids are "DocumentEntry-1".
            return FillExtrinsicObject1(1);
        }





        /// <summary>
        /// Index shared by every element id and reference in one DocumentEntry.
        /// FillExtrinsicObject1 sets it before anything else, so the ExtrinsicObject id,
        /// classifiedObject and registryObject all read "DocumentEntry-&lt;i&gt;". With i = 3 they
        /// are all "DocumentEntry-3".
        /// </summary>
        int i = 1;


        /// <summary>
        /// Fills the extrinsic object.
        /// </summary>
        /// <returns></returns>
        public XElement FillExtrinsicObject1(int i)
        {

            // This must be the first step. Every helper called below reads this.i, so changing the
            // order would leave some references pointing at the index from an earlier call.
            this.i = i;
            Console.WriteLine("ContainerEpaDokument.FillExtrinsicObject1");
            XElement tmp = new XElement(Namespaces.ns6 + "ExtrinsicObject");
            tmp.Add(new XAttribute("mimeType", this.MimeType));
            
            tmp.Add(new XAttribute("objectType", IheDocumentEntryType.Stable.Id));
            
            tmp.Add(new XAttribute("id", "DocumentEntry-" + ((this.i).ToString())));
            tmp.Add(this.HomeCommunityId == null ? null : new XAttribute("home", this.HomeCommunityId));
            
            tmp.Add(new XComment("DocumentEntry.creationTime"));
            // CreationTime is nullable. When it is null, ToString() on the nullable yields an
            // empty string, and the slot is written with an empty value.
            tmp.Add(this.FillSlotValue(this.CreationTime.ToString(), "creationTime"));


            tmp.Add(new XComment("DocumentEntry.languageCode"));
            // The language slot is always "de-DE". The Sprache property is not read here.
            tmp.Add(this.FillSlotValue("de-DE", "languageCode")); 

            tmp.Add(this.FillSlotValue(this.URI, "URI"));
            


            // If only Start is set, it is written as both serviceStartTime and serviceStopTime. A
            // one-day service then has a stop time equal to its start. If Stop is set, it is
            // written after this block, so serviceStopTime appears at most once.
            if (this.Start.HasValue)
            {
                tmp.Add(new XComment("DocumentEntry.serviceStartTime"));
                tmp.Add(this.FillSlotValue(this.Start.ToString(), "serviceStartTime"));
                if (!this.Stop.HasValue)
                {
                    tmp.Add(new XComment("DocumentEntry.serviceStopTime"));
                    tmp.Add(this.FillSlotValue(this.Start.ToString(), "serviceStopTime"));
                }
            }
            if (this.Stop.HasValue)
            {
                tmp.Add(new XComment("DocumentEntry.serviceStopTime"));
                tmp.Add(this.FillSlotValue(this.Stop.ToString(), "serviceStopTime"));
            }
            
            tmp.Add(new XComment("DocumentEntry.Title"));
            tmp.Add(this.FillNameString(Titel));

            // Adding Document Category
            tmp.Add(new XComment("DocumentEntry.classCode"));
            // FillClassification returns null when its code is null, and XElement.Add ignores
            // null. So when Typ, FormatCode or Art is unset, its classification is simply left out
            // and no exception is thrown.
            tmp.Add(this.FillClassification(
                                        this.Typ,
                                        "urn:uuid:41a5887f-8865-4c09-adf7-e362475b143a",
                                        "class_5"));

            // Adding Confidentiality Level
            if (ConfidentialityCode != null && 0 < this.ConfidentialityCode.Count)
            {
                tmp.Add(new XComment("DocumentEntry.confidentialityCode"));
                // Only the first confidentiality code is sent, even if more are listed. Its code
                // is part of the id, for example "confidentiality_N" when Code is "N".
                var teilnameart = this.ConfidentialityCode.First();
                tmp.Add(this.FillClassification(teilnameart,
                "urn:uuid:f4f85eac-e6cb-4883-b524-f2705394840f",
                "confidentiality_" + teilnameart.Code));

            }



            // Adding FormatCode
            tmp.Add(new XComment("DocumentEntry.formatCode"));
            tmp.Add(this.FillClassification(
                                        this.FormatCode,
                                        "urn:uuid:a09d5840-386c-46f2-b5ad-9c3699a4309d",
                                        "formatCode_1"));






            // Adding Healtcarefacility Type
            if (this.Einrichtungsart != null )
            {
                tmp.Add(new XComment("DocumentEntry.healthCareFacilityTypeCode"));
                IHEXDShealthcareFacilityTypeCode tmpHealthType = this.Einrichtungsart;
                tmp.Add(this.FillClassification(
                                        tmpHealthType,
                                        "urn:uuid:f33fb8ac-18af-42cc-ae0e-ed0b0bdb91e1",
                                        "healthCare_2"));
            }

            tmp.Add(new XComment("DocumentEntry.authorPerson und authorRole"));
            tmp.Add(this.FillAuthorClassificationDocumentEntry());

            if (Fachrichtung != null)
            {
                tmp.Add(new XComment("DocumentEntry.practiceSettingCode"));
                IHEXDSpracticeSettingCode tmpSpeciality = this.Fachrichtung;
                tmp.Add(this.FillClassification(
                                        tmpSpeciality,
                                        "urn:uuid:cccf5598-8b07-4b77-a05e-ae952c785ead",
                                        "practice_3"));
            }
            

            // Adding TypeOfClinicAct

            tmp.Add(new XComment("DocumentEntry.typeCode"));
            tmp.Add(this.FillClassification(
                        this.Art,
                        "urn:uuid:f0306f51-975f-434e-a61c-c59651d33983",
                        "type_7")
            );

            if (this.Ereignis != null && 0 < this.Ereignis.Count)
            {
                // As with confidentiality, only the first event code is written, and no XML
                // comment marks it.
                var ereignis = this.Ereignis.First();
                tmp.Add(this.FillClassification(ereignis,
                "urn:uuid:2c6b8cb7-8b2a-4051-b291-b1ae6a575ef4",
                "event_6"));
            }

            Console.WriteLine("Patientenobjekt wird befüllt...");
            // Adding patient id
            XElement tmpEI = this.FillExternalIdentifierDocumentEntry("urn:uuid:58a6f841-87b3-4a3e-92fd-a8ffeff98427", this.getIhePatientId(), "patientId");
            // The patientId and uniqueId identifiers each carry a Name element with the XDS
            // attribute label, next to their scheme UUID.
            tmpEI.Add(this.FillNameString("XDSDocumentEntry.patientId"));
            tmp.Add(tmpEI);

            Console.WriteLine("DocumentUniqueId wird befüllt...");
            // The uniqueId identifier is written only when an id is given. A blank
            // DocumentEntryUniqueId leaves it out completely instead of sending an empty value.
            if (!String.IsNullOrWhiteSpace(DocumentEntryUniqueId))
            {
                XElement tmp2 = this.FillExternalIdentifierDocumentEntry("urn:uuid:2e82c1f6-a085-4c72-9da3-8640a32e42ab",
                                                                                                                this.DocumentEntryUniqueId,
                                                                                                                "uniqueId");
                tmp2.Add(this.FillNameString("XDSDocumentEntry.uniqueId"));
                tmp.Add(tmp2);
            }


            return tmp;
        }










        /// <summary>
        /// Fills the classification.
        /// </summary>
        /// <param name="IheParameter">The ihe parameter.</param>
        /// <param name="ClassificationScheme">The classification scheme.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        private XElement FillClassification(IheValueEnum IheParameter, string ClassificationScheme, string id)
        {
            
            // A null code gives null, which XElement.Add skips. This is what makes every
            // classification optional for the caller.
            if (IheParameter == null)
                return null;

            // The classification is tied to its entry through classifiedObject. It must use the
            // same "DocumentEntry-<i>" as the ExtrinsicObject id.
            return new XElement(Namespaces.ns6 + "Classification", new XAttribute("classificationScheme", ClassificationScheme),
                                                               new XAttribute("classifiedObject", "DocumentEntry-" + ((this.i).ToString())),
                                                               new XAttribute("nodeRepresentation", IheParameter.Code),
                                                               new XAttribute("objectType", ObjectTypeRegistryObjectClassification),
                                                               new XAttribute("id", id),
                                                               FillSlotValue(IheParameter.CodeSystem, codingScheme),
                                                               FillNameString(IheParameter.DisplayName));
        }

 





        /// <summary>
        /// code für CodingScheme
        /// </summary>
        private const string codingScheme = "codingScheme";


        private XElement FillNameString(string value)
        {
            
            XElement tmp = new XElement(Namespaces.ns6 + "Name");
            XElement tmp2 = new XElement(Namespaces.ns6 + "LocalizedString");
            tmp2.Add(new XAttribute("value", value));
            tmp.Add(tmp2);
            return tmp;
        }



        private List<XElement> FillAuthorClassificationDocumentEntry()
        {
            Console.WriteLine("ContainerEpaDokument.FillAuthorClassificationDocumentEntry()");
            return FillAuthorClassification("urn:uuid:93606bcf-9494-43ec-9b4e-a7748d1a838d", "DocumentEntry-" + ((this.i).ToString()), this.Autor);
        }
    }
}
