using System.Collections.Generic;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>The permanent filter of a profile (el_ipro) and the entry types excepted from it.</summary>
    public class ProfilPermanentFilter
    {
        public bool FilterAktiv { get; set; }
        public List<string> Ausnahmen { get; set; } = new List<string>();
    }
}
