using System.Xml;

namespace Prilaria.Eau.StyleSheets
{
    // The compiled stylesheets (xsltc) are not in the tree: each class hands the view its XSLT, shipped as an
    // embedded resource beside it, for XslCompiledTransform.Load.
    public static class KrankenkasseV110
    {
        public static XmlReader Xslt() => XmlReader.Create(typeof(KrankenkasseV110).Assembly.GetManifestResourceStream("Prilaria.Eau.StyleSheets.KrankenkasseV110.xsl"));
    }

    public static class StornoV110
    {
        public static XmlReader Xslt() => XmlReader.Create(typeof(StornoV110).Assembly.GetManifestResourceStream("Prilaria.Eau.StyleSheets.StornoV110.xsl"));
    }
}
