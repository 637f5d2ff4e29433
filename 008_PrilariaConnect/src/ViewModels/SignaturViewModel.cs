/*
 * Signs a set of PDFs with the first inserted HBA: the command sends all unsigned bytes in one
 * connector call, copies each successful result back to the SignedPdf with the same Id, and raises
 * SignaturAbgeschlossen with whether every PDF now has signed data. Status reports the outcome,
 * and IsBusy blocks the command while a run is in progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;
using Prilaria.TiAdapter;

namespace Prilaria.Connect.ViewModels
{
    /// <summary>
    /// Ein PDF vor und nach der qualifizierten Signatur.
    /// </summary>
    public class SignedPdf : BindableBase
    {
        private byte[] _signed;

        public string Patient { get; set; }

        public string Id { get; set; }

        public byte[] Unsigned { get; set; }

        public byte[] Signed
        {
            get => _signed;
            set => SetProperty(ref _signed, value);
        }
    }

    /// <summary>
    /// Signiert die PDFs mit dem gesteckten HBA über den Konnektor (TiAdapter, PDF-Signatur).
    /// SignaturAbgeschlossen meldet, ob alle Dokumente signiert sind.
    /// </summary>
    public class SignaturViewModel : BindableBase
    {
        private readonly IKontext _kontext;
        private readonly ILogger _logger;
        private string _status;
        private bool _isBusy;

        public SignaturViewModel(IKontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
            // Runs only when not busy and at least one PDF is listed.
            SignierenCommand = new RelayCommand(Signieren, () => !IsBusy && Pdfs.Count > 0);
        }

        public ObservableCollection<SignedPdf> Pdfs { get; } = new ObservableCollection<SignedPdf>();

        public ICommand SignierenCommand { get; }

        public event EventHandler<bool> SignaturAbgeschlossen;

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private void Signieren()
        {
            IsBusy = true;
            try
            {
                var adapter = new TiAdapterClient(_kontext.ElPfad, _kontext.Station);
                adapter.Init(_kontext.Mandant);
                // With several cards only the first HBA is used.
                var hba = adapter.GibAlleKarten().FirstOrDefault(k => k.Typ == KarteTyp.Hba);
                if (hba == null)
                {
                    Status = "Es ist kein HBA gesteckt.";
                    // Leaves without raising SignaturAbgeschlossen; finally still clears IsBusy.
                    return;
                }

                var parameter = Pdfs.Select(p => new SignierenParameter
                {
                    DokumentId = p.Id,
                    DokumentBeschreibung = "Arztbrief " + p.Patient,
                    DokumentMimeTyp = "application/pdf",
                    EingabeDaten = p.Unsigned,
                    SignaturTyp = SignaturTypTyp.Pdf
                }).ToList();
                var ergebnisse = adapter.SignierenDokument(parameter, hba.Handle, SignaturCryptTyp.NichtGesetzt);
                // Failed results are skipped, leaving that PDF's Signed as it was.
                foreach (var ergebnis in ergebnisse.Where(e => e.WarSignierungErfolgreich))
                {
                    // Results map back by Id, so Ids must be unique; a returned Id with no
                    // matching PDF throws here and ends in the catch.
                    Pdfs.First(p => p.Id == ergebnis.DokumentId).Signed = ergebnis.SignierteDaten;
                }

                // Also counts PDFs signed in earlier runs; with three PDFs of which two succeed,
                // alle is false and the event reports false.
                bool alle = Pdfs.All(p => p.Signed != null);
                Status = alle ? "Signatur erfolgreich." : "Nicht alle Dokumente wurden signiert.";
                SignaturAbgeschlossen?.Invoke(this, alle);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei der Signatur");
                // Errors are shown in Status and logged; SignaturAbgeschlossen is not raised.
                Status = "Fehler bei der Signatur: " + ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
