/*
 * Builds the SOAP envelopes that derived service classes send to the connector. A caller first
 * asks CreateContextHeader for an optional context header. It then passes that header, the body,
 * the action and the target address to CreateSoapRequest. CreateSoapRequest wraps them in one
 * envelope with WS-Addressing headers, logs it at Debug level and returns it. The XML namespaces
 * used throughout come from the Namespaces class.
 */
using System;
using System.Xml.Linq;

namespace Prilaria.TI.Konnektor.DienstRef
{
    public abstract class KonnektorService
    {
        /// <summary>
        /// Can be set by callers, but nothing in this class reads it. The address written into a
        /// request is the ToAdress argument given to CreateSoapRequest.
        /// </summary>
        public string Endpoint { get; set; }
        protected const bool SCHREIBE_REQUESTS_IN_DATEI = false;
        protected const bool SCHREIBE_RESPONSES_IN_DATEI = false;
        protected const string KONNEKTORNAME = "-";

        /// <summary>
        /// Returns a new document on each call. Body, ctxHeader and homeCommunityBlock are inserted
        /// as given. Any of them left null is skipped by LINQ to XML, so the envelope simply lacks
        /// that element.
        /// </summary>
        protected XDocument CreateSoapRequest(XElement body, string Action, string ToAdress, XElement ctxHeader = null, XElement homeCommunityBlock = null)
        {
            // A fresh GUID on every call gives each request its own MessageID, written as "uuid:"
            // followed by the GUID.
            Guid tempID = System.Guid.NewGuid();
            XElement action = null;

            // An empty or whitespace action produces no Action element at all, rather than an
            // empty one.
            if (!string.IsNullOrWhiteSpace(Action))
            {
                action = new XElement(Namespaces.SOAPADR + "Action", Action);
            }


            XDeclaration decl = new XDeclaration("1.0", "UTF-8", "yes");

            // All prefixes are declared once on the Envelope, so nested body and header elements
            // in these namespaces serialize with the short prefixes instead of repeating
            // declarations. The header order is: home community block, Action, MessageID, To,
            // ReplyTo with the anonymous address, then the context header.
            XDocument sendDoc = new XDocument(decl,
                new XElement(Namespaces.SOAPENV + "Envelope",
                  new XAttribute(XNamespace.Xmlns + "xsi", Namespaces.xsi),
                  new XAttribute(XNamespace.Xmlns + "xsd", Namespaces.xsd),
                  new XAttribute(XNamespace.Xmlns + "soap", Namespaces.SOAPENV),
                  new XAttribute(XNamespace.Xmlns + "cctx", Namespaces.CCTX),
                  new XAttribute(XNamespace.Xmlns + "cardcmn", Namespaces.CARDCMN),
                  new XAttribute(XNamespace.Xmlns + "conn", Namespaces.CONN),
                  new XAttribute(XNamespace.Xmlns + "card", Namespaces.CARD),
                  new XAttribute(XNamespace.Xmlns + "dss", Namespaces.dss),
                  new XAttribute(XNamespace.Xmlns + "sig", Namespaces.SIG),
                  new XAttribute(XNamespace.Xmlns + "sp", Namespaces.sp),
                  new XAttribute(XNamespace.Xmlns + "nfd", Namespaces.NFD),
                  new XAttribute(XNamespace.Xmlns + "vr", Namespaces.vr),
                  new XAttribute(XNamespace.Xmlns + "ihexds", Namespaces.ihexds),
                  new XElement(Namespaces.SOAPENV + "Header",
                    homeCommunityBlock, //Config Dokument 6.2
                    action,
                    new XElement(Namespaces.SOAPADR + "MessageID", "uuid:" + tempID.ToString()),
                    new XElement(Namespaces.SOAPADR + "To", ToAdress),
                    new XElement(Namespaces.SOAPADR + "ReplyTo", new XElement(Namespaces.SOAPADR + "Address", "http://www.w3.org/2005/08/addressing/anonymous")),  //Config Dokument 6.4
                    ctxHeader
                  ),
                  new XElement(Namespaces.SOAPENV + "Body",
                    body
                  )
                )
            );
            // The whole envelope, including header values such as the insurant id, goes to the log
            // at Debug level before it is returned.
            Logger.Write(sendDoc.ToString(), LogLevel.Debug);
            return sendDoc;
        }

        /// <summary>
        /// Returns null when no context is given, and CreateSoapRequest then leaves the context
        /// header out. A null PatientId makes the XAttribute constructor throw.
        /// </summary>
        protected XElement CreateContextHeader(KonnektorKontext meinKontext, string PatientId, string HomeCommunityId)
        {
            if (meinKontext == null) { return null; }

            XElement ctxHeader;
            // Only versions starting with "2." select PHRS20, so "2.0.1" does, while "1.3.0" or a
            // bare "2" fall to PHRS13. A null ServiceVersion throws here.
            if (meinKontext.ServiceVersion.StartsWith("2."))
            {
                // Both branches build the same structure. Only ContextHeader and RecordIdentifier
                // change namespace. InsurantId and HomeCommunityId stay in PHR11, and the root
                // attribute is a fixed value.
                ctxHeader = new XElement(Namespaces.PHRS20 + "ContextHeader",
                               meinKontext.ToXmlElement(),
                                 new XElement(Namespaces.PHRS20 + "RecordIdentifier",
                                   new XElement(Namespaces.PHR11 + "InsurantId",
                                     new XAttribute("root", "1.2.276.0.76.4.8"),
                                     new XAttribute("extension", PatientId)),
                                   new XElement(Namespaces.PHR11 + "HomeCommunityId", HomeCommunityId)
                                   )
                               );
            }
            else
            {
                ctxHeader = new XElement(Namespaces.PHRS13 + "ContextHeader",
                                meinKontext.ToXmlElement(),
                                  new XElement(Namespaces.PHRS13 + "RecordIdentifier",
                                    new XElement(Namespaces.PHR11 + "InsurantId",
                                      new XAttribute("root", "1.2.276.0.76.4.8"),
                                      new XAttribute("extension", PatientId)),
                                    new XElement(Namespaces.PHR11 + "HomeCommunityId", HomeCommunityId)
                                    )
                                );
            }

            return ctxHeader;
        }
    }
}
