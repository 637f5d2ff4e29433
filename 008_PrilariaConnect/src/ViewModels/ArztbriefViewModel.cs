/*
 * Holds an Arztbrief for display. Only Arztbrief notifies through SetProperty; subject, sender,
 * recipient, date, text and attachment names are plain properties without change notification. The
 * parameterless constructor takes the context from the static Connect.ConnectKontext and the
 * logger from Logger.Instance.
 */
using Prilaria.Common;
using Prilaria.Connect.Common.Models;
using System.Collections.ObjectModel;

namespace Prilaria.Connect.ViewModels
{
    public class ArztbriefViewModel : BindableBase
    {
        private Arztbrief _arztbrief;
        private Prilaria.Connect.Interfaces.IKontext _kontext;
        private Prilaria.Logger.ILogger _logger;
        public Arztbrief Arztbrief { get => _arztbrief; set => SetProperty(ref _arztbrief, value); }
        public string Betreff { get; set; }
        public string Von { get; set; }
        public string An { get; set; }
        public System.DateTime Datum { get; set; }
        public string Nachricht { get; set; }
        public ObservableCollection<string> Anhaenge { get; set; } = new ObservableCollection<string>();
        public ArztbriefViewModel()
        {
            _kontext = Prilaria.Connect.Connect.ConnectKontext;
            _logger = Logger.Instance;
        }
    }
}
