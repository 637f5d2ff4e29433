/*
 * Holds one directory entry for a person or organisation as plain properties with no logic of its
 * own; most setters are internal, so outside the assembly only Bundesland, Anzeigename,
 * Fachgebiete, KomleData and DomainId can be assigned.
 */
using System.Collections.Generic;

namespace Prilaria.Connect
{
    public class KimUser
    {
        public string Nachname { get; internal set; }

        public string Vorname { get; internal set; }

        public bool IstArzt { get; internal set; }

        public string Ort { get; internal set; }

        public string Bundesland { get; set; }

        /// <summary>
        /// A list, so one entry can carry several mail addresses; nothing here initialises it, so
        /// it stays null until it is set.
        /// </summary>
        public List<string> Mail { get; internal set; }

        public string Organisation { get; internal set; }

        public string Plz { get; internal set; }

        public string Adresse { get; internal set; }

        public string Id { get; internal set; }

        public string Name { get; internal set; }

        public string Anzeigename { get; set; }

        public string Titel { get; internal set; }

        public List<string> Fachgebiete { get; set; }

        public List<string> KomleData { get; set; }

        public string DomainId { get; set; }
    }
}
