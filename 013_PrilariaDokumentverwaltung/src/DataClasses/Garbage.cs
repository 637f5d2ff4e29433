using System.Collections.Generic;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>Temporary files made while the document management runs, to delete when it closes.</summary>
    public static class Garbage
    {
        public static List<string> GarbagePaths { get; set; }
    }
}
