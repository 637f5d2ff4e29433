using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Prilaria.TI.Konnektor;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>
    /// One entry of the document management: the ePA metadata in ContainerEpaDokument plus the EL
    /// fields of its row (dok_dok, te_YYYY, be_YYYY or eab_YYYY).
    /// </summary>
    public class Dokument
    {
        private Dokument _selectedAlteVersion;
        // Held as object so that the class loads where WPF is absent (the document jobs run without it).
        private object _thumbnail;

        public ContainerEpaDokument ContainerEpaDokument { get; set; }
        public List<SpeicherortTyp> Speicherort { get; set; }
        public string ElNr { get; set; }
        public string DokNr { get; set; }
        public DateTime DokDat { get; set; }
        public string DokText { get; set; }
        /// <summary>Entry type, one of the EintragTyp values.</summary>
        public string DokBed { get; set; }
        public string DokGyr { get; set; }
        public string DokPro { get; set; }
        public string DokDtim { get; set; }
        public string DokSave { get; set; }
        public string DokSfk { get; set; }
        public string BeDok { get; set; }
        public string MioID { get; set; }
        public string MioContent { get; set; }
        public List<Dokument> MioParts { get; set; }
        public bool Deleted { get; set; }
        /// <summary>The EL values as read, kept to find and update the original entry.</summary>
        public Dokument AlteTeDaten { get; set; }
        public List<Dokument> AlteVersionen { get; set; } = new List<Dokument>();
        public BitmapImage Thumbnail { get => (BitmapImage)_thumbnail; set => _thumbnail = value; }

        public event EventHandler SelectedAlteVersionChanged;

        /// <summary>The older version chosen for display; null shows this document.</summary>
        public Dokument SelectedAlteVersion
        {
            get => _selectedAlteVersion;
            set
            {
                _selectedAlteVersion = value;
                SelectedAlteVersionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
