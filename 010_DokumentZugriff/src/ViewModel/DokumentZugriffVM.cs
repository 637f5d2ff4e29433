/*
 * Drives the document lookup screen. Patients are loaded once into memory and filtered by prefix
 * for auto-complete suggestions. Every change to the selected patients reloads the documents of
 * all selected patients from the database. A chosen document is opened through its file path,
 * built from the client, the quarter of the document date and the file name. The finish command is
 * only available once at least one document is marked, and it then raises BeendenEvent.
 */
using DokumentZugriff.DB;
using DokumentZugriff.Model;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace DokumentZugriff.ViewModel
{
    internal class DokumentZugriffVM : BindableBase
    {
        public event EventHandler BeendenEvent;

        private readonly DokumentZugriff.DB.DbService _dbService;
        private List<Patient> _autoCompletePatientenVorschlaege;
        private List<Patient> _allePatienten;
        private readonly IKontext _kontext;
        private readonly ILogger _logger;

        public ObservableCollection<Patient> SelectedPatienten { get; set; }

        public List<Patient> AutoCompletePatientenVorschlaege
        {
            get => _autoCompletePatientenVorschlaege;
            set => SetProperty(ref _autoCompletePatientenVorschlaege, value);
        }

        public ObservableCollection<global::DokumentZugriff.Model.Dokument> DokumenteDerPatienten { get; set; }

        /// <summary>
        /// Null when the parameterless constructor was used, since the collection is then never
        /// created.
        /// </summary>
        public IEnumerable<Dokument> SelectedDokumente => DokumenteDerPatienten?
            .Where(d => d.Selektiert == true);

        #region CommandBindings
        public ICommand SuchePatientenCommand { get; }
        public ICommand OeffneDateiCommand { get; }
        public ICommand BeendenCommand { get; }
        #endregion

        /// <summary>
        /// Leaves the services, collections and commands null.
        /// </summary>
        public DokumentZugriffVM()
        {

        }

        public DokumentZugriffVM(IKontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
            _dbService = new DokumentZugriff.DB.DbService(logger);

            AutoCompletePatientenVorschlaege = new List<Patient>();
            SelectedPatienten = new ObservableCollection<Patient>();
            DokumenteDerPatienten = new ObservableCollection<Dokument>();

            SuchePatientenCommand = new RelayCommand<string>((searchString) => SuchePatienten(searchString));
            OeffneDateiCommand = new RelayCommand<Dokument>((datei) => OeffneDatei(datei));
            // CanExecute is true only while at least one listed document has Selektiert set.
            BeendenCommand = new RelayCommand(
                    () => BeendenEvent?.Invoke(this, EventArgs.Empty),
                    () => SelectedDokumente.Count() > 0);

            // Every add, remove or reset in SelectedPatienten reloads the complete document list.
            this.SelectedPatienten.CollectionChanged += SelectedPatienten_CollectionChanged;
        }

        private void OeffneDatei(Dokument datei)
        {
            try
            {
                if (datei != null)
                    Process.Start(GibPfad(datei));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Öffnen der Datei");
            }
        }

        /// <summary>
        /// Builds ElPfad\Files&lt;Mandant&gt;\&lt;Jahr&gt;_&lt;Quartal&gt;\Dateiname, where Mandant
        /// "A" uses the plain Files folder. Returns an empty string for a null document and for any
        /// error, which is logged.
        /// </summary>
        internal string GibPfad(Dokument datei)
        {
            if (datei == null)
                return string.Empty;

            string retval = "";
            try
            {
                var quartal = new SlQuartal(datei.Datum);

                string qordner = quartal.Jahr.ToString() + "_" + quartal.Quartal.ToString();
                string bestand = _kontext.Mandant == "A" ? "Files" : "Files" + _kontext.Mandant;
                retval = Path.Combine(_kontext.ElPfad, bestand, qordner, datei.Dateiname);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Ermitteln des Dateipfades");
            }
            return retval;

        }
        private void SelectedPatienten_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SucheDokumente();
        }

        /// <summary>
        /// Must run before SuchePatienten, which iterates _allePatienten and would otherwise hit
        /// null.
        /// </summary>
        internal void LadePatienten()
        {
            this._allePatienten = _dbService.BesorgeAllePatienten(_kontext);
        }

        /// <summary>
        /// Matches culture-sensitive, case-sensitive prefixes of ElNr, Nachname or Vorname. An
        /// empty suchtext matches every patient, while a null suchtext or a null name field throws.
        /// </summary>
        private void SuchePatienten(string suchtext)
        {
            AutoCompletePatientenVorschlaege.Clear();
            List<Patient> treffer = new List<Patient>();
            foreach (Patient patient in this._allePatienten)
            {
                if (patient.ElNr.StartsWith(suchtext) || patient.Nachname.StartsWith(suchtext) || patient.Vorname.StartsWith(suchtext))
                {
                    treffer.Add(patient);
                }
            }
            AutoCompletePatientenVorschlaege = treffer;
        }

        /// <summary>
        /// Clears the list first, then appends documents for each selected patient in selection
        /// order. An exception stops the loop, keeps the documents gathered so far and is logged.
        /// </summary>
        private void SucheDokumente()
        {
            try
            {
                this.DokumenteDerPatienten.Clear();
                foreach (var patient in this.SelectedPatienten)
                {
                    DokumenteDerPatienten.AddRange(_dbService.BesorgeDokumente(_kontext, patient.ElNr));
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Ermitteln der Dokumente aus dem Krankenblatt des Patienten");
            }
        }
    }
}
