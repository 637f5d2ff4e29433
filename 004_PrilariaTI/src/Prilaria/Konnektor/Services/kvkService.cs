/*
 * Sends a card-reading SOAP request over HTTP and returns the response XML as text. ReadKVK wraps
 * the card handle and the caller context in a SOAP envelope, posts it to Endpoint with any
 * configured client certificates, and waits synchronously for the reply, which it parses. Endpoint
 * and Kontext must be set before ReadKVK runs. A private helper turns base64 text holding gzip
 * data into a string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.Linq;
using Prilaria.TI.Konnektor;
using System.Security.Cryptography;
using MimeKit;


namespace Prilaria.Konnektor.Services
{
    /// <summary>
    /// Ruft die Karteninformationen und Content-Information vom KVK.Service
    /// und liest die Versichertendaten darüber aus.
    /// </summary>
    public class KvkService
    {
        /// <summary>
        /// Sent as the SOAPAction header value with each request.
        /// </summary>
        private const string ReadKVKAction = "http://ws.gematik.de/conn/vsds/KvkService/v4.0#ReadVDT";
        /// <summary>
        /// Public and mutable. Every certificate in here is attached to each request, and an empty
        /// collection sends none.
        /// </summary>
        public X509CertificateCollection myClientCertificates = new X509CertificateCollection();
        public string Endpoint { get; set; }
        public KonnektorKontext Kontext { get; set; }

        public KvkService()
        {
        }


        /// <summary>
        /// CardHandle goes into the KVKHandle element, with the element from Kontext.ToXmlElement()
        /// placed next to it. The result is the whole response envelope's root element rendered as
        /// indented text, not just the body.
        /// </summary>
        public string ReadKVK(string CardHandle)
        {
            XNamespace soapEnv = "http://schemas.xmlsoap.org/soap/envelope/";

            // The envelope is serialised with XDocument.ToString, which leaves out the
            // XDeclaration, and is sent as UTF-8 text/xml.
            StringContent requestPayload = new StringContent(
             new XDocument(
                 new XDeclaration("1.0", "UTF-8", "yes"),
                 new XElement(soapEnv + "Envelope",
                     new XAttribute(XNamespace.Xmlns + "soap", soapEnv),
                     new XAttribute(XNamespace.Xmlns + "cctx", Namespaces.CCTX),
                     new XAttribute(XNamespace.Xmlns + "conn", Namespaces.CONN),
                     new XAttribute(XNamespace.Xmlns + "kvk", Namespaces.KVK),
                     new XElement(soapEnv + "Body",
                        new XElement(Namespaces.KVK + "ReadKVK",
                            new XElement(Namespaces.KVK + "KVKHandle", CardHandle),
                            Kontext.ToXmlElement()
                     )))).ToString(), Encoding.UTF8, "text/xml");


            requestPayload.Headers.Add("SOAPAction", ReadKVKAction);

            // A new handler and client are built on each call, so changes to the certificates or
            // Endpoint apply to the next call. Server certificate checks are delegated to
            // Krypto.RemoteCertificateValidationCallback.
            var httpHandler = new System.Net.Http.WebRequestHandler();
            httpHandler.ServerCertificateValidationCallback += Krypto.RemoteCertificateValidationCallback;
            if (myClientCertificates != null && 0 < myClientCertificates.Count)
            {
                httpHandler.ClientCertificates.AddRange(myClientCertificates);
            }
            System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(httpHandler);

            client.DefaultRequestHeaders.Add("User-Agent", "EL");
            // Blocks until the POST completes. Any status code leads on to parsing.
            HttpResponseMessage result = client.PostAsync(Endpoint, requestPayload).Result;

            // A response body that is not XML makes XDocument.Parse throw.
            return XDocument.Parse(result.Content.ReadAsStringAsync().Result).Root.ToString();
        }

        /// <summary>
        /// Decodes base64, decompresses gzip and turns the bytes into text with Encoding.Default,
        /// so how non-ASCII characters come out depends on the machine's default encoding. Input
        /// that is not valid base64 throws FormatException.
        /// </summary>
        private static string GetXmlFromBase64Gzip(string base64Gzip)
        {
            byte[] gzip = Convert.FromBase64String(base64Gzip);

            using (var input = new MemoryStream(gzip))
            using (var output = new MemoryStream())
            {
                // The gzip stream is disposed before output is read, so output holds the whole
                // decompressed content by then.
                using (var gzipStream = new GZipStream(input, CompressionMode.Decompress))
                {
                    gzipStream.CopyTo(output);
                }
                return Encoding.Default.GetString(output.ToArray());
            }
        }


    }
}
