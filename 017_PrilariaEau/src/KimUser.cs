/*
 * Holds one directory person or organisation: names, address, mail addresses, specialties and a
 * doctor flag. Most setters are internal, so only this assembly fills them, while Bundesland,
 * Anzeigename, Fachgebiete and DomainId are publicly settable.
 */
using System.Collections.Generic;

namespace Prilaria.Eau
{
    public class KimUser
    {
        public string Nachname { get; internal set; }
        public string Vorname { get; internal set; }
        public bool IstArzt { get; internal set; }

        public string Ort { get; internal set; }

        public string Bundesland { get; set; }
        public List<string> Mail { get; internal set; }

        public string Organisation { get; internal set; }
        public string Plz { get; internal set; }
        public string Adresse { get; internal set; }

        public string Id { get; internal set; }
        
        public string Name { get; internal set; }
        public string Anzeigename { get; set; }
        public string Titel { get; internal set; }
        public List<string> Fachgebiete { get;  set; }
        public string DomainId { get; set; }
    }
}
