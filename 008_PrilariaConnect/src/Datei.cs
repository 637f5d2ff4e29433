using System.IO;

namespace Prilaria.Connect
{
    /// <summary>
    /// Eine Datei als Anhang einer neuen Nachricht.
    /// </summary>
    public class Datei
    {
        public string KomplettPfad { get; set; }

        public string Name => Path.GetFileName(KomplettPfad);
    }
}
