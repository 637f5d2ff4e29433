/*
 * Renders the Xml string in a browser control when the window loads, using the StornoV110
 * stylesheet if IstStorno is true and KrankenkasseV110 otherwise; both properties must be set
 * before the window loads.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Prilaria.Common.Wpf;
using Prilaria.Eau.StyleSheets;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;

namespace Prilaria.Eau
{
    /// <summary>
    /// Interaction logic for StylesheetView.xaml
    /// </summary>
    public partial class StylesheetView : WindowBase
    {
        public StylesheetView()
        {
            InitializeComponent();
        }

        public string Xml { get; set; }
        public bool IstStorno { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A null Xml makes the StringReader constructor throw, so loading fails.
            XPathDocument xpd = new XPathDocument(new StringReader(this.Xml));
            StringBuilder sb = new StringBuilder();
            XmlWriter xwriter = XmlWriter.Create(sb);
            XslCompiledTransform xslt = new XslCompiledTransform();
            if (this.IstStorno)
            {
                xslt.Load(StornoV110.Xslt());
            }
            else
            {
                xslt.Load(KrankenkasseV110.Xslt());
            }

            xslt.Transform(xpd, xwriter);
            // Disposing the writer flushes any buffered output, so the builder holds the complete
            // result before it is read below.
            xwriter.Dispose();

            this.wbPreview.NavigateToString(sb.ToString());
        }
    }
}
