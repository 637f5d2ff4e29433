/*
 * View model for matching a given patient against the stored patients. Loaded fills Patienten with
 * candidates, narrowing in steps: first by insurance number, then by name plus birth date, then by
 * a name prefix. Choosing GewaehlterPatient compares it field by field with ErmittelterPatient and
 * raises one error flag per differing field plus ShowWarning. Search filters the list's default
 * collection view by name, and AllePatientenCommand reloads the full, unnarrowed list.
 */
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.Messaging;
using Prilaria.Logger;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Prilaria.Connect.ViewModels
{
	public class ZuordnenViewModel : BindableBase
	{
		private IKontext _kontext;
		private ILogger _logger;
		private Patient _patient;

		public Patient Patient { get; set; }
		private Patient _ermittelterPatient;
		public Patient ErmittelterPatient
		{
			get { return _ermittelterPatient; }
			set { SetProperty(ref _ermittelterPatient, value); }
		}
		private Patient _gewaehlterPatient;
		public Patient GewaehlterPatient
		{
			get { return _gewaehlterPatient; }
			set
			{
				SetProperty(ref _gewaehlterPatient, value);
				// Each flag is true only when an ErmittelterPatient exists and the field differs.
				// Setting GewaehlterPatient to null therefore flags every field whose value in
				// ErmittelterPatient is not null.
				FehlerVorname = ErmittelterPatient != null  && ErmittelterPatient?.Vorname != value?.Vorname;
				FehlerNachname = ErmittelterPatient != null && ErmittelterPatient?.Nachname != value?.Nachname;
				FehlerGeburtsdatum = ErmittelterPatient != null && ErmittelterPatient?.GebDatum != value?.GebDatum;
				FehlerGeschlecht = ErmittelterPatient != null && ErmittelterPatient?.Geschlecht != value?.Geschlecht;
				FehlerPlz = ErmittelterPatient != null && ErmittelterPatient?.Plz != value?.Plz;
				FehlerOrt = ErmittelterPatient != null && ErmittelterPatient?.Ort != value?.Ort;
				FehlerAdresse = ErmittelterPatient != null && ErmittelterPatient?.Adresse != value?.Adresse;
				FehlerVersNr = ErmittelterPatient != null && ErmittelterPatient?.VersNr != value?.VersNr;
				ShowWarning = FehlerVorname || FehlerNachname || FehlerGeburtsdatum || FehlerGeschlecht || FehlerOrt || FehlerAdresse || FehlerVersNr || FehlerPlz;
				// ShowWarning is a plain auto-property, so this explicit notification is what
				// updates the view.
				RaisePropertyChanged(nameof(ShowWarning));
			}
		}



		private string _beschreibung;
		public string Beschreibung
		{
			get { return _beschreibung; }
			set { SetProperty(ref _beschreibung, value); }
		}
		
		private bool _fehlerVorname;
		public bool FehlerVorname
		{
			get { return _fehlerVorname; }
			set { SetProperty(ref _fehlerVorname, value); }
		}
		private bool _fehlerNachname;
		public bool FehlerNachname
		{
			get { return _fehlerNachname; }
			set { SetProperty(ref _fehlerNachname, value); }
		}
		private bool _fehlerGeburtsdatum;
		public bool FehlerGeburtsdatum
		{
			get { return _fehlerGeburtsdatum; }
			set { SetProperty(ref _fehlerGeburtsdatum, value); }
		}
		private bool _fehlerGeschlecht;
		public bool FehlerGeschlecht
		{
			get { return _fehlerGeschlecht; }
			set { SetProperty(ref _fehlerGeschlecht, value); }
		}
		private bool _fehlerOrt;
		public bool FehlerOrt
		{
			get { return _fehlerOrt; }
			set { SetProperty(ref _fehlerOrt, value); }
		}
		private bool _fehlerPlz;
		public bool FehlerPlz
		{
			get { return _fehlerPlz; }
			set { SetProperty(ref _fehlerPlz, value); }
		}
		private bool _fehlerAdresse;
		public bool FehlerAdresse
		{
			get { return _fehlerAdresse; }
			set { SetProperty(ref _fehlerAdresse, value); }
		}
		private bool _fehlerVersNr;
		public bool FehlerVersNr
		{
			get { return _fehlerVersNr; }
			set { SetProperty(ref _fehlerVersNr, value); }
		}
		public bool ShowWarning { get; set; }

		public ObservableCollection<Patient> Patienten { get; set; }

		public ICommand AllePatientenCommand { get; }

		/// <summary>
		/// patient may be null, in which case Loaded shows every stored patient without narrowing.
		/// </summary>
		public ZuordnenViewModel(Patient patient, IKontext kontext, ILogger logger)
		{
			_kontext = kontext;
			_logger = logger;
			_patient = patient;
			Patienten = new ObservableCollection<Patient>();

			AllePatientenCommand = new RelayCommand(AllePatienten);
		}

		public void Loaded()
		{
			// The list is cleared first so that calling Loaded again does not add duplicates.
			Patienten.Clear();
			var ds = new DataService(_kontext, _logger);
			var statt = ds.SelectAllPatient();
			if (_patient != null)
			{
				ErmittelterPatient = _patient;
				var query = statt.Where(p => p.VersNr == _patient.VersNr);
				if (query.Count() == 0)
				{
					// Birth dates are compared by their Date part only, so a difference in time of
					// day does not stop a match.
					query = statt.Where(p => p.Nachname == _patient.Nachname && p.Vorname == _patient.Vorname && p.GebDatum.Date == _patient.GebDatum.Date);
				}
				if (query.Count() == 0)
				{
					// Compares the first n letters of both surnames, where n is the smallest of 4
					// and the two lengths. For example, "Schmidt" against "Schmitz" gives n = 4
					// and compares "Schm" with "Schm", which matches; "Schmidt" against "Sch"
					// gives n = 3 and also matches.
					query = statt.Where(p => p.Nachname.Substring(0, System.Math.Min(4, System.Math.Min(_patient.Nachname.Length, p.Nachname.Length))) == _patient.Nachname.Substring(0, System.Math.Min(4, System.Math.Min(_patient.Nachname.Length, p.Nachname.Length))));
				}
				Patienten.AddRange(query);
				var firstresult = query.Count();
				// Only when exactly one candidate is found does it become the current item of the
				// default view.
				if (firstresult == 1)
				{
					CollectionViewSource.GetDefaultView(Patienten)?.MoveCurrentToFirst();
				}
			}
			else
			{
				Patienten.AddRange(statt);
			}
		}

		/// <summary>
		/// Replaces the narrowed candidates with all stored patients. Any Search filter already set
		/// on the default view stays active.
		/// </summary>
		private void AllePatienten()
		{
			var ds = new DataService(_kontext, _logger);
			var statt = ds.SelectAllPatient();
			Patienten.Clear();
			Patienten.AddRange(statt);
		}

		private string _search = "";
		public string Search
		{
			get { return _search; }
			set
			{
				// Leaving early on an unchanged value avoids rebuilding the filter and refreshing
				// the view.
				if (_search == value) return;
				_search = value;
				var collectionView = CollectionViewSource.GetDefaultView(Patienten);
				// Each change replaces the filter with a case-insensitive substring test on
				// Fullname. An empty search text matches every patient whose Fullname is not null,
				// and patients with a null Fullname are always hidden.
				collectionView.Filter = p =>
				{
					Patient arzt = p as Patient;
					return arzt?.Fullname?.ToLowerInvariant().Contains(value?.ToLowerInvariant()) == true;
				};
				collectionView.Refresh();

				RaisePropertyChanged(nameof(Search));
			}
		}
	}
}
