using System;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>
    /// An entry as EL's te table knows it (te__pat, te__dat, …), handed to and from the host.
    /// </summary>
    public class ElDokument
    {
        public string Te__pat { get; set; }
        public DateTime Te__dat { get; set; }
        public string Te_text { get; set; }
        public string Te__bed { get; set; }
        public string Te_spec { get; set; }
        public string Te_save { get; set; }
        public string Te__gyr { get; set; }
        public string Te__pro { get; set; }
        public string Te_dtim { get; set; }
        public bool Epa { get; set; }
        public string GUID { get; set; }
        public string Typ { get; set; }
    }
}
