/*
 * Converts a MIO's FHIR XML into a temporary HTML file with an XSLT stylesheet and shows that file
 * in a new WebView2 window. GibStylesheet picks the stylesheet from the profile name in
 * meta/profile, falling back to mio.xsl. GibMioHtmlPfad loads the XML, transforms it and returns
 * the file path, and OeffneMio opens it. The WebView2 environment and controller options come from
 * the caller and are reused for every window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using Microsoft.Web.WebView2.Core;
using Prilaria.MioViewer;
using Prilaria.WebView2;

namespace Prilaria.MioStylesheet
{
    /// <summary>
    /// Turns a MIO (FHIR XML) into an HTML page with the stylesheet of its profile from the
    /// conversion folder (ElPfad\TI\MIO: "&lt;profile name&gt;.xsl", else "mio.xsl") and shows it in
    /// a WebView2 window.
    /// </summary>
    public class MioAnzeigeHelfer : IMioAnzeigeHelfer
    {
        private readonly string _konvertierungsPfad;
        private readonly IWebViewHelper _webViewHelper;
        private readonly CoreWebView2Environment _environment;
        private readonly CoreWebView2ControllerOptions _optionen;

        public MioAnzeigeHelfer(string konvertierungsPfad, IWebViewHelper webViewHelper, CoreWebView2Environment environment, CoreWebView2ControllerOptions optionen)
        {
            _konvertierungsPfad = konvertierungsPfad;
            _webViewHelper = webViewHelper;
            _environment = environment;
            _optionen = optionen;
        }

        /// <summary>
        /// The path of the HTML page made of the MIO, or null when it is no XML or no stylesheet
        /// fits. Datei and XmlInhalt may name a file; otherwise the string is the XML itself.
        /// </summary>
        public string GibMioHtmlPfad(string mio, Quelle quelle)
        {
            // Null, empty or whitespace input yields null without any parsing.
            if (string.IsNullOrWhiteSpace(mio)) return null;
            XDocument xml;
            try
            {
                // For Datei and XmlInhalt an existing file is loaded. Any other string is parsed
                // as XML, so a missing path fails to parse and yields null.
                xml = (quelle == Quelle.Datei || quelle == Quelle.XmlInhalt) && File.Exists(mio) ? XDocument.Load(mio) : XDocument.Parse(mio);
            }
            catch (XmlException)
            {
                // Only XmlException is caught, and file access errors still propagate.
                return null;
            }
            var stylesheet = GibStylesheet(xml);
            if (stylesheet == null) return null;

            // The stylesheet is compiled anew on every call.
            var transform = new XslCompiledTransform();
            transform.Load(stylesheet);
            // A new GUID name per call under the temp folder's MioAnzeige directory. The file is
            // not removed here.
            var htmlPfad = Path.Combine(Path.GetTempPath(), "MioAnzeige", Guid.NewGuid().ToString("N") + ".html");
            Directory.CreateDirectory(Path.GetDirectoryName(htmlPfad));
            using (var reader = xml.CreateReader())
            using (var writer = XmlWriter.Create(htmlPfad, transform.OutputSettings))
            {
                // Written with the stylesheet's own output settings, such as its HTML method and
                // encoding.
                transform.Transform(reader, writer);
            }
            return htmlPfad;
        }

        public bool OeffneMio(string mio, Quelle quelle, Viewer viewer)
        {
            var html = GibMioHtmlPfad(mio, quelle);
            if (html == null) return false;

            var browser = new Microsoft.Web.WebView2.Wpf.WebView2();
            var fenster = new Window { Title = "MIO", Content = browser, Width = 900, Height = 900, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // The WebView2 core is created only once the window has loaded. Security settings are
            // applied before the page is opened as a file URI.
            fenster.Loaded += async (s, e) =>
            {
                await browser.EnsureCoreWebView2Async(_environment, _optionen);
                _webViewHelper?.SetSecuritySettings(browser, true);
                browser.Source = new Uri(html);
            };
            fenster.Show();
            // True means only that the window opened, before the page has finished loading.
            return true;
        }

        private string GibStylesheet(XDocument xml)
        {
            // A missing or empty conversion folder means no stylesheet, so the MIO is not shown.
            if (string.IsNullOrWhiteSpace(_konvertierungsPfad) || !Directory.Exists(_konvertierungsPfad)) return null;
            // meta/profile value="https://fhir.kbv.de/StructureDefinition/KBV_PR_MIO_…|1.1.0"
            var profil = xml.Root?.Elements().FirstOrDefault(x => x.Name.LocalName == "meta")?
                .Elements().FirstOrDefault(x => x.Name.LocalName == "profile")?.Attribute("value")?.Value;
            if (profil != null)
            {
                // Example: "a/b/Abc/|1.0" is cut at '|' to "a/b/Abc/", the trailing slash is
                // trimmed, and the last segment gives Abc.xsl.
                var name = profil.Split('|')[0].TrimEnd('/').Split('/').Last();
                var pfad = Path.Combine(_konvertierungsPfad, name + ".xsl");
                if (File.Exists(pfad)) return pfad;
            }
            // Without a profile-specific file, mio.xsl is used, and null is returned when that
            // file is missing too.
            var standard = Path.Combine(_konvertierungsPfad, "mio.xsl");
            return File.Exists(standard) ? standard : null;
        }
    }
}
