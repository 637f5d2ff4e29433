using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>Result of an ePA call: Fehler is empty when the call succeeded.</summary>
    public class ErfolgsFehlermeldung
    {
        public string Fehler { get; set; }
    }

    /// <summary>Query of an ePA search: Status false finds all documents, not only approved ones.</summary>
    public class Suchmodell
    {
        public bool Status { get; set; }
        public string QueryName { get; set; }
    }

    /// <summary>Everything an ePA search found.</summary>
    public class Alles
    {
        public List<ContainerEpaDokument> Dokumente { get; set; } = new List<ContainerEpaDokument>();
    }

    public static class Oid
    {
        /// <summary>
        /// A new DocumentEntryUniqueId: "2.25." followed by a random UUID read as one unsigned
        /// number, the OID form of a UUID.
        /// </summary>
        public static string NeueDokumentOid()
        {
            var hex = Guid.NewGuid().ToString("N");
            return "2.25." + BigInteger.Parse("0" + hex, System.Globalization.NumberStyles.HexNumber);
        }
    }

    public static class AutorErweiterungen
    {
        /// <summary>
        /// The first author whose names, identifier, institution, specialities and contacts equal
        /// those of the given one; for a template (istMuster) the roles must match too. Null if none.
        /// </summary>
        public static IheAutor FindeGleichenAutor(this IEnumerable<IheAutor> autoren, IheAutor autor, bool istMuster)
        {
            return autoren.FirstOrDefault(x =>
                x.Identifier == autor.Identifier && x.Vorname == autor.Vorname && x.WeitereVornamen == autor.WeitereVornamen
                && x.Nachname == autor.Nachname && x.Namenszusatz == autor.Namenszusatz && x.Namensvorsatz == autor.Namensvorsatz
                && x.Institution == autor.Institution
                && GleicheMenge(x.Spezialisierung?.Select(s => s.Code), autor.Spezialisierung?.Select(s => s.Code))
                && GleicheMenge(x.Telekommunikation?.Select(k => k.Wert), autor.Telekommunikation?.Select(k => k.Wert))
                && (!istMuster || GleicheMenge(x.Rolle?.Select(r => r.Code), autor.Rolle?.Select(r => r.Code))));
        }

        private static bool GleicheMenge(IEnumerable<string> a, IEnumerable<string> b)
        {
            return new HashSet<string>(a ?? Enumerable.Empty<string>()).SetEquals(b ?? Enumerable.Empty<string>());
        }
    }
}
