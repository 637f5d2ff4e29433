/*
 * Base for containers that serialize themselves through ToXmlElement. It holds the shared
 * identifiers plus helpers that build Slot, Description and author Classification elements. Every
 * FillSlotValue overload returns null for missing or empty input, and XElement.Add ignores null,
 * so callers add the result unconditionally and the slot simply disappears. The overloads differ
 * in how they render values: code-system suffixed, percent-wrapped, via GetValue, raw, or as a
 * timestamp.
 */
namespace Prilaria.TI.Konnektor
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Linq;
    using Prilaria.TI.Ihe;
    using System;

    public abstract class EpaContainer : Prilaria.Common.BindableBase, IEpaContainer
    {
        /// <summary>
        /// Shared objectType for the classifications built here and in ContainerSubmissionSet.
        /// </summary>
        public const string ObjectTypeRegistryObjectClassification = "urn:oasis:names:tc:ebxml-regrep:ObjectType:RegistryObject:Classification";

        public abstract XElement ToXmlElement(KonnektorKontext kontext);

        public string HomeCommunityId { get; set; }
        public string KVNR { get; set; }
        public string EntryUuid { get; set; }
        public string Kommentare { get; set; }

        /// <summary>
        /// Appends a fixed suffix to KVNR, so "K1" gives "K1^^^&amp;1.2.276.0.76.4.8&amp;ISO". A
        /// null KVNR yields the suffix alone, because concatenation treats null as empty.
        /// </summary>
        public string getIhePatientId()
        {
            return this.KVNR + "^^^&1.2.276.0.76.4.8&ISO";
        }

        /// <summary>
        /// Renders each value as "('value^^codeSystem')", so GetValue "X" with CodeSystem "S" gives
        /// "('X^^S')".
        /// </summary>
        internal XElement FillSlotValue(IEnumerable<IheValueEnum> tParm, string XdsDocumentEntryParameterName)
        {
            if (tParm == null || 1 > tParm.Count()) { return null; }

            XElement Slot = new XElement(Namespaces.ns6 + "Slot", new XAttribute("name", XdsDocumentEntryParameterName));
            XElement ValueList = new XElement(Namespaces.ns6 + "ValueList");

            foreach (IheValueEnum tv in tParm)
            {
                XElement valueElement = new XElement(Namespaces.ns6 + "Value", "('" + tv.GetValue() + "^^" + tv.CodeSystem + "')");
                ValueList.Add(valueElement);
            }

            Slot.Add(ValueList);
            return Slot;
        }
        /// <summary>
        /// With a blank Id, "abc" becomes "('%abc%')"; with Id "S" it becomes "('abc^^S')".
        /// </summary>
        internal XElement FillSlotValue(IEnumerable<string> tParm, string Id, string XdsDocumentEntryParameterName)
        {
            if (tParm == null || 1 > tParm.Count()) { return null; }

            XElement Slot = new XElement(Namespaces.ns6 + "Slot", new XAttribute("name", XdsDocumentEntryParameterName));
            XElement ValueList = new XElement(Namespaces.ns6 + "ValueList");

            foreach (string value in tParm)
            {
                XElement valueElement;
                if (string.IsNullOrWhiteSpace(Id))
                {
                    valueElement = new XElement(Namespaces.ns6 + "Value", "('%" + value + "%')");
                }
                else
                {
                    valueElement = new XElement(Namespaces.ns6 + "Value", "('" + value + "^^" + Id + "')");
                }
                ValueList.Add(valueElement);
            }

            Slot.Add(ValueList);
            return Slot;
        }

        internal XElement FillSlotValue(IEnumerable<IXdsParameter> tParm, string XdsDocumentEntryParameterName)
        {
            if (tParm == null || 1 > tParm.Count()) { return null; }

            XElement Slot = new XElement(Namespaces.ns6 + "Slot", new XAttribute("name", XdsDocumentEntryParameterName));
            XElement ValueList = new XElement(Namespaces.ns6 + "ValueList");

            foreach (IXdsParameter tv in tParm)
            {
                // The parameter's GetValue result is written unchanged.
                XElement valueElement = new XElement(Namespaces.ns6 + "Value", tv.GetValue());
                ValueList.Add(valueElement);
            }

            Slot.Add(ValueList);
            return Slot;
        }

        /// <summary>
        /// Null or whitespace returns null. Otherwise the value is wrapped in a one-item List,
        /// which binds to the List&lt;string&gt; overload below and is written unquoted.
        /// </summary>
        internal XElement FillSlotValue(string Value, string XdsName)
        {
            if (string.IsNullOrWhiteSpace(Value)) { return null; }

            return this.FillSlotValue(new List<string> { Value }, XdsName);
        }

        /// <summary>
        /// Writes one Value per entry as given, so empty strings inside the list still produce
        /// empty Value elements.
        /// </summary>
        internal XElement FillSlotValue(List<string> Value, string XdsName)
        {
            if (Value == null || 1 > Value.Count) { return null; }
            XElement Slot = new XElement(Namespaces.ns6 + "Slot", new XAttribute("name", XdsName));
            XElement ValueList = new XElement(Namespaces.ns6 + "ValueList");

            foreach(string val in Value)
            {
                XElement valueElement = new XElement(Namespaces.ns6 + "Value", val);
                ValueList.Add(valueElement);
            }
            
            Slot.Add(ValueList);
            return Slot;
        }
        internal XElement FillSlotValue(DateTime? Value, string XdsName)
        {
            if (!Value.HasValue) { return null; }

            XElement Slot = new XElement(Namespaces.ns6 + "Slot", new XAttribute("name", XdsName));
            XElement ValueList = new XElement(Namespaces.ns6 + "ValueList");
            // Formats fourteen digits from year to second, with no time-zone conversion.
            XElement valueElement = new XElement(Namespaces.ns6 + "Value", Value.Value.ToString("yyyyMMddHHmmss"));
            ValueList.Add(valueElement);
            Slot.Add(ValueList);
            return Slot;
        }

        internal XElement FillDescription()
        {
            // Kommentare must be non-null, since XAttribute rejects a null value.
            return new XElement(Namespaces.ns6 + "Description", new XElement(Namespaces.ns6 + "LocalizedString", new XAttribute("value", this.Kommentare)));

        }

        /// <summary>
        /// Builds one Classification per author, carrying a slot per author property; the ids are
        /// "author_0", "author_1", … in the order of the authors.
        /// </summary>
        internal List<XElement> FillAuthorClassification(string classificationScheme, string classifiedObject, ICollection<IheAutor> Autor)
        {
            // Returns null rather than an empty list.
            if (Autor == null || 1 > Autor.Count) { return null; }

            List<XElement> Classifications = new List<XElement>();

            foreach (IheAutor xdsAuthor in Autor)
            {
                XElement Classification = new XElement(Namespaces.ns6 + "Classification");

                Classification.Add(new XAttribute("classificationScheme", classificationScheme));
                Classification.Add(new XAttribute("classifiedObject", classifiedObject));
                Classification.Add(new XAttribute("objectType", ObjectTypeRegistryObjectClassification));
                // Count is read before the add on the next line, which is why the first id is
                // author_0.
                Classification.Add(new XAttribute("id", "author_" + Classifications.Count));
                Classifications.Add(Classification);

                List<IHEXDSauthorRole> rollen = xdsAuthor.Rolle;
                // The role slot is written only when roles exist, with one Value per role from
                // GetIheString.
                if (rollen != null && 0 < rollen.Count)
                {
                    List<string> sRolle = new List<string>();
                    foreach (IHEXDSauthorRole rolle in rollen)
                    {
                        sRolle.Add(rolle.GetIheString());
                    }
                    var x = this.FillSlotValue(sRolle, "authorRole");
                    Classification.Add(x);
                }
                Classification.Add(this.FillSlotValue(xdsAuthor.GetPersonStringValue(), "authorPerson"));
                // Institution is written only for the scheme ContainerSubmissionSet passes for its
                // author. Classifications under any other scheme get only role and person slots.
                if ("urn:uuid:a7058bb9-b4e4-4307-ba5b-e3f0ab85e12d" == classificationScheme)
                {
                    Classification.Add(this.FillSlotValue(xdsAuthor.Institution, "authorInstitution"));
                }     
            }

            return Classifications;
        }
    }
}
