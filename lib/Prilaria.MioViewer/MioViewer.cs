using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prilaria.MioStylesheet;

namespace Prilaria.MioViewer
{
    /// <summary>Shows a MIO (medical information object, FHIR XML) to the user.</summary>
    public interface IMioAnzeigeHelfer
    {
        /// <summary>False when the content is no MIO the viewer can show.</summary>
        bool OeffneMio(string mio, Quelle quelle, Viewer viewer);
    }

    public interface IBundler
    {
        string BundleImmuBundles(List<string> bundles);
    }

    /// <summary>
    /// Joins the FHIR bundles of several vaccination entries into one bundle: the first bundle
    /// takes the entries of all the others.
    /// </summary>
    public class Bundler : IBundler
    {
        public string BundleImmuBundles(List<string> bundles)
        {
            if (bundles == null || bundles.Count == 0) return null;
            var ziel = XDocument.Parse(bundles[0]);
            foreach (var bundle in bundles.Skip(1))
            {
                var eintraege = XDocument.Parse(bundle).Root.Elements().Where(x => x.Name.LocalName == "entry");
                ziel.Root.Add(eintraege);
            }
            return ziel.ToString();
        }
    }
}

namespace Prilaria.MioStylesheet
{
    /// <summary>What the MIO string passed for display is.</summary>
    public enum Quelle
    {
        Datei,
        Immu,
        MioMetadaten,
        XmlInhalt
    }

    public enum Viewer
    {
        Edge
    }
}
