/*
 * Lets the user search a directory service for KIM users and shows the hits in a bindable list.
 * Each search field is a separate bindable property. SearchCommand runs Search, which refuses an
 * all-empty query, copies the fields into a SuchParameter and awaits the address search. It then
 * fills Users sorted by surname, selects the first hit and writes a summary into Suchergebnis.
 * IsBusy and BusyMessage drive a busy indicator for the length of the query.
 */
using System;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.Messaging;
using Prilaria.Connect.Views;
using Prilaria.Logger;
using Prilaria.MessageBox.Kontrakt;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Prilaria.Connect.ViewModels
{
	public class VzdViewModel : BindableBase
	{
		/// <summary>
		/// Cleared at the start of every search and refilled only when the search returns at least
		/// one user.
		/// </summary>
		public ObservableCollection<KimUser> Users { get; set; }

		private string _busyMessage;
		/// <summary>
		/// Text shown by the busy indicator while IsBusy is true.
		/// </summary>
		public string BusyMessage
		{
			get => _busyMessage;
			set => SetProperty(ref _busyMessage, value);
		}

		private bool _isBusy;
		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}

		private string _suchergebnis;


		/// <summary>
		/// Summary line under the result list: empty while a search runs, then "n User" or the
		/// no-results text. The setter only raises PropertyChanged when the value actually changes.
		/// </summary>
		public string Suchergebnis
		{
			get => _suchergebnis;
			set
			{
				if (_suchergebnis == value) { return; }

				_suchergebnis = value;
				RaisePropertyChanged(nameof(Suchergebnis));
			}
		}

		private string _searchNachname;

		public string SearchNachname
		{
			get => _searchNachname;
			set => SetProperty(ref _searchNachname, value);
		}

		private string _searchVorname;

		public string SearchVorname
		{
			get => _searchVorname;
			set => SetProperty(ref _searchVorname, value);
		}

		private string _searchOrt;

		public string SearchOrt
		{
			get => _searchOrt;
			set => SetProperty(ref _searchOrt, value);
		}

		private string _searchLogin;

		public string SearchLogin
		{
			get => _searchLogin;
			set => SetProperty(ref _searchLogin, value);
		}

		private string _searchMail;

		public string SearchMail
		{
			get => _searchMail;
			set => SetProperty(ref _searchMail, value);
		}

		private bool _searchPerson;

		public bool SearchPerson
		{
			get => _searchPerson;
			set => SetProperty(ref _searchPerson, value);
		}

		private string _searchOrganisation;

		public string SearchOrganisation
		{
			get => _searchOrganisation;
			set => SetProperty(ref _searchOrganisation, value);
		}

		private string _searchAlles;

		public string SearchAlles
		{
			get => _searchAlles;
			set => SetProperty(ref _searchAlles, value);
		}

		private string _searchPlz;

		public string SearchPlz
		{
			get => _searchPlz;
			set => SetProperty(ref _searchPlz, value);
		}

		/// <summary>
		/// Starts as true, so a freshly opened view already counts as having one search criterion
		/// set.
		/// </summary>
		private bool _searchNurMail = true;

		public bool SearchNurMail
		{
			get => _searchNurMail;
			set => SetProperty(ref _searchNurMail, value);
		}

		/// <summary>
		/// Set to the first sorted hit after every successful search.
		/// </summary>
		private KimUser _selectedUser;

		public KimUser SelectedUser
		{
			get => _selectedUser;
			set => SetProperty(ref _selectedUser, value);
		}

		private readonly IKontext _kontext;
		private readonly ILogger _logger;
		private IAdressSuche _adressSuche;

		public ICommand SearchCommand { get; }

		public VzdViewModel(IKontext kontext, ILogger logger, IAdressSuche adressSuche)
		{
			_logger = logger;
			_kontext = kontext;
			_adressSuche = adressSuche;
			Users = new ObservableCollection<KimUser>();
			_adressSuche = new AdressSuche(_logger, _kontext);

			// Wraps the async search in a command. Exceptions thrown inside Search are not caught
			// here.
			SearchCommand = new RelayCommand(async () => await Search());



		}

		/// <summary>
		/// Validates the input, builds the query from the bound fields, awaits the address search
		/// and fills the result list. Any error text is shown in a message box, but the returned
		/// users are still evaluated afterwards.
		/// </summary>
		private async Task Search()
		{
			if (CheckLeereParameter())
			{
				new MessageBoxErzeuger().Erstellen().Show("Bitte einen Suchparameter eingeben.");
				return;
			}

			Suchergebnis = "";
			// Set before the await, so the busy indicator is visible while the directory service
			// is queried.
			IsBusy = true;
			BusyMessage = "Abfrage des Verzeichnisdienstes";

			var suchparameter = new SuchParameter()
			{
				Nachname = SearchNachname,
				Vorname = SearchVorname,
				Ort = SearchOrt,
				Mail = SearchMail,
				Person = SearchPerson,
				Organisation = SearchOrganisation,
				Alles = SearchAlles,
				Plz = SearchPlz,
				NurMail = SearchNurMail
			};

			Users.Clear();

			var (users, error) = await _adressSuche.Search(suchparameter);
			if (!string.IsNullOrEmpty(error))
			{
				new MessageBoxErzeuger().Erstellen().Show(error);
			}
			IsBusy = false;
			// Example: 3 hits give "3 User". Exactly 100 hits also append the hint to narrow the
			// search.
			if (users.Count > 0)
			{
				Users.AddRange(users.OrderBy(u => u.Nachname));
				Suchergebnis = $"{users.Count} User";
				SelectedUser = Users.First();
				if (users.Count == 100)
				{
					Suchergebnis += " Mehr als 100 Ergebnisse gefunden. Bitte schränken Sie die Ergebnismenge ein.";
				}
			}
			else
			{
				Suchergebnis = "Keine Ergebnisse gefunden.";
			}


		}

		/// <summary>
		/// Returns true only when every text criterion is null or empty and both flags are false.
		/// Because SearchNurMail defaults to true, the empty-input message appears only after the
		/// user clears that box.
		/// </summary>
		private bool CheckLeereParameter()
		{
			return string.IsNullOrEmpty(SearchNachname) &&
				   string.IsNullOrEmpty(SearchVorname) &&
				   string.IsNullOrEmpty(SearchOrt) &&
				   string.IsNullOrEmpty(SearchMail) &&
				   !SearchPerson &&
				   string.IsNullOrEmpty(SearchOrganisation) &&
				   string.IsNullOrEmpty(SearchAlles) &&
				   string.IsNullOrEmpty(SearchPlz) &&
				   !SearchNurMail;
		}
	}
}
