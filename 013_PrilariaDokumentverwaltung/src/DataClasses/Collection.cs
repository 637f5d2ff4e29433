using System;
using System.Collections.ObjectModel;
using Prilaria.Dokumentverwaltung.DataClasses.Enum;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>
    /// A folder of a patient's documents (dok_col), its documents linked through dok_czd.
    /// A new folder gets its id here.
    /// </summary>
    public class Collection
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Name { get; set; }
        public CollectionSymbol Symbol { get; set; }
        public bool IsSelected { get; set; }
        public ObservableCollection<Dokument> Content { get; set; } = new ObservableCollection<Dokument>();
    }
}
