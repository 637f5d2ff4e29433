/*
 * Searches a directory over LDAP for KIM users. Search turns the filter into key/value criteria
 * and reads the connector record through DataService. It then decrypts the stored certificate
 * password, loads the client certificate and hands all of this to LdapClient. Results and any
 * error text from LdapClient come back together as a tuple. The other classes here are simple data
 * holders.
 */
using Prilaria.Connect.Data;
using Prilaria.Connect.Helper;
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;
using Prilaria.MessageBox.Kontrakt;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Prilaria.Connect.Messaging
{
	public class AdressSuche : IAdressSuche
	{
		private readonly ILogger _logger;
		private readonly IKontext _kontext;

		public AdressSuche(ILogger logger, IKontext kontext)
		{
			_logger = logger;
			_kontext = kontext;
		}

		/// <summary>
		/// Never throws. Any failure is logged and shown in a message box, and an empty list with
		/// an empty error string is returned; a search error reported by LdapClient comes back in
		/// the second tuple item.
		/// </summary>
		public async Task<Tuple<List<KimUser>, string>> Search(SuchParameter filter)
		{
			LdapClient vzdClient;

			List<KeyValuePair<string, string>> parameter = CreateParameter(filter);


			List<KimUser> users = new List<KimUser>();
			string fehler = string.Empty;
			try
			{
				var data = new DataService(_kontext, _logger);
				Prilaria.Connect.KIM.Konnektordaten konnektordaten = data.SelectKonnektor();
				var hostname = konnektordaten.Hostname;
				// CertPath from the connector record is taken as relative to the installation path
				// in ElPfad.
				var certificat = Path.Combine(_kontext.ElPfad, konnektordaten.CertPath);
				var passwort = konnektordaten.CertPass;
				// An empty or blank password is passed on unchanged, without decryption.
				if (!string.IsNullOrWhiteSpace(passwort))
				{
					passwort = CryptoHelper.EntschluesselnPasswort(passwort);
				}
				// 636 is the standard port for LDAP over TLS, and it is fixed here; the connector
				// record supplies only the host.
				var port = 636;
				X509Certificate2 zertifikat = null;
				// If the certificate cannot be loaded, the error is only logged and the search
				// still goes ahead with a null certificate.
				try
				{
					zertifikat = new X509Certificate2(certificat, passwort);
				}
				catch (Exception ex)
				{
					_logger.Error(ex);
				}

				if (string.IsNullOrEmpty(hostname))
				{
					hostname = "localhost";
				}
				vzdClient = new LdapClient(hostname, port, zertifikat, _logger);

				// GetUsersFromLDAP is called synchronously inside Task.Run, so the awaiting
				// caller's thread is not blocked while the directory answers.
				users = await Task.Run(() => vzdClient.GetUsersFromLDAP(parameter));

				// LdapClient reports search problems through HatFehler and Fehlermeldung rather
				// than by throwing, so both are checked after the call.
				if (vzdClient.HatFehler)
				{
					fehler = vzdClient.Fehlermeldung;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				new MessageBoxErzeuger().Erstellen().Show(ex.ToString());
			}
			return new Tuple<List<KimUser>, string>(users, fehler);
		}

	
		/// <summary>
		/// Text criteria are sent as typed; LdapClient matches them as substrings. Flag criteria
		/// are added only when set.
		/// </summary>
		private List<KeyValuePair<string, string>> CreateParameter(SuchParameter filter)
		{
			List<KeyValuePair<string, string>> parameter = new List<KeyValuePair<string, string>>();
			if (!string.IsNullOrWhiteSpace(filter.Nachname))
			{
				parameter.Add(new KeyValuePair<string, string>("nachname", filter.Nachname));
			}
			if (!string.IsNullOrWhiteSpace(filter.Vorname))
			{
				parameter.Add(new KeyValuePair<string, string>("vorname", filter.Vorname));
			}
			if (!string.IsNullOrWhiteSpace(filter.Ort))
			{
				parameter.Add(new KeyValuePair<string, string>("stadt", filter.Ort));
			}
			if (!string.IsNullOrWhiteSpace(filter.Mail))
			{
				parameter.Add(new KeyValuePair<string, string>("mail", filter.Mail));
			}
			if (!string.IsNullOrWhiteSpace(filter.Organisation))
			{
				parameter.Add(new KeyValuePair<string, string>("organisation", filter.Organisation));
			}
			if (!string.IsNullOrWhiteSpace(filter.Alles))
			{
				parameter.Add(new KeyValuePair<string, string>("alles", filter.Alles));
			}
			// Unlike the other text fields, Plz is checked with IsNullOrEmpty, so a Plz made only
			// of blanks is still sent as a criterion.
			if (!string.IsNullOrEmpty(filter.Plz))
			{
				parameter.Add(new KeyValuePair<string, string>("plz", filter.Plz));
			}
			// Boolean criteria are sent as the string "true" and are left out entirely when false.
			if (filter.Person)
			{
				parameter.Add(new KeyValuePair<string, string>("person", "true"));
			}
			if (filter.NurMail)
			{
				parameter.Add(new KeyValuePair<string, string>("nurmail", "true"));
			}
			return parameter;
		}

	}
	/// <summary>
	/// Search criteria filled by the UI. Each non-empty field becomes one entry in the list built
	/// by CreateParameter.
	/// </summary>
	public class SuchParameter
	{
		public string Nachname { get; set; }

		public string Vorname { get; set; }

		public string Ort { get; set; }

		public string Mail { get; set; }

		public bool Person { get; set; }

		public string Organisation { get; set; }

		public string Alles { get; set; }

		public string Plz { get; set; }

		public bool NurMail { get; set; }
	}

	public class VersendetMessage
	{
		public string Message { get; set; }
	}

	public class ZugeordnetMessage
	{
		public string Message { get; set; }
	}
}
