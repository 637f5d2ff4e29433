using System;
using System.Collections.Generic;
using System.Linq;
using x.common.Net.DataHelpers;
using x.common.Net.Enums;

namespace x.common.Net.Feiertage
{
	/// <summary>
	/// Bestimmung von Datumswerten
	/// </summary>
	internal class DatumsRechner
	{
        #region Felder
        /// <summary>
        /// Shared instance returned by GetInstance; it is created on the first call.
        /// </summary>
        private static         DatumsRechner                         _instance;
        /// <summary>
        /// Holiday lists per calendar year. They are filled on demand by feiertageHinzufuegen and
        /// never removed, so each year is computed only once per process.
        /// </summary>
        private        Dictionary<int, List<Feiertag>> _feiertage;
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Holt die einzige Instanz der DatumsRechner-Klasse
        /// </summary>
        /// <returns>Die einzige Instanz der DatumsRechner-Klasse</returns>
        internal static DatumsRechner GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DatumsRechner();
            }
            return _instance;
        }

        /// <summary>
        /// Privater Konstruktor
        /// </summary>
        private DatumsRechner()
        {
            _feiertage = new Dictionary<int, List<Feiertag>>();
        }
		#endregion

		#region Feiertage fuellen
		/// <summary>
		/// Fuegt Feiertage fuer ein bestimmtes Jahr dem Cache hinzu
		/// </summary>
		/// <param name="jahr">Jahr, fuer welchen die Feiertage dem Cache hinzugefuegt werden</param>
		private void feiertageHinzufuegen(int jahr)
		{
            // Keeps the cache write-once per year; Dictionary.Add below throws on a key that
            // already exists.
            if (!_feiertage.ContainsKey(jahr))
            {
                List<Feiertag> liste = new List<Feiertag>();
                // Easter-relative holidays are stored as day offsets from this Sunday, so they
                // move with Easter each year.
                DateTime osterSonntag = getOsterSonntag(jahr);
                liste.Add(new Feiertag(new DateTime(jahr,  1,  1), new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // Neujahr
                liste.Add(new Feiertag(new DateTime(jahr,  1,  6), new List<BundeslaenderEnum> { BundeslaenderEnum.BadenWuertenberg, BundeslaenderEnum.Bayern,         BundeslaenderEnum.SachsenAnhalt })); // Heilige drei Könige
                // Holidays under a year condition are added only for the years it admits; the 8
                // May entry below exists for 2020 alone.
                if (jahr>=2019)
                {
					liste.Add(new Feiertag(new DateTime(jahr,  3,  8), new List<BundeslaenderEnum> { BundeslaenderEnum.Berlin })); // Internationaler Frauentag
				}
				liste.Add(new Feiertag(osterSonntag,               -2, new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // Karfreitag
				liste.Add(new Feiertag(osterSonntag,                0, new List<BundeslaenderEnum> { BundeslaenderEnum.Brandenburg })); // Ostersonntag
				liste.Add(new Feiertag(osterSonntag,                1, new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // Ostermontag
				liste.Add(new Feiertag(new DateTime(jahr,  5,  1), new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // Tag der Arbeit
                if (jahr==2020)
                {
					liste.Add(new Feiertag(new DateTime(jahr,  5,  8), new List<BundeslaenderEnum> { BundeslaenderEnum.Berlin })); // Tag der Befreiung (nur 2020)
				}
				liste.Add(new Feiertag(osterSonntag,               39, new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // Himmelfahrt
				liste.Add(new Feiertag(osterSonntag,               49, new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // Pfingstsonntag
				liste.Add(new Feiertag(osterSonntag,               50, new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // Pfingstmontag
				liste.Add(new Feiertag(osterSonntag,               60, new List<BundeslaenderEnum> { BundeslaenderEnum.BadenWuertenberg, BundeslaenderEnum.Bayern,         BundeslaenderEnum.Hessen,               BundeslaenderEnum.NordrheinWestfalen, BundeslaenderEnum.RheinlandPfalz,    BundeslaenderEnum.Saarland })); // Fronleichnam
				liste.Add(new Feiertag(new DateTime(jahr,  8, 15), new List<BundeslaenderEnum> { BundeslaenderEnum.Saarland })); // Mariä Himmelfahrt
                if (jahr>=2019)
                {
					liste.Add(new Feiertag(new DateTime(jahr,  9, 20), new List<BundeslaenderEnum> { BundeslaenderEnum.Thueringen })); // Weltkindertag
				}
				liste.Add(new Feiertag(new DateTime(jahr, 10,  3), new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // Tag der dt. Einheit
				liste.Add(new Feiertag(new DateTime(jahr, 10, 31), new List<BundeslaenderEnum> { BundeslaenderEnum.Brandenburg, BundeslaenderEnum.Bremen,            BundeslaenderEnum.Hamburg,      BundeslaenderEnum.MecklenburgVorpommern, BundeslaenderEnum.Niedersachsen, BundeslaenderEnum.Sachsen, BundeslaenderEnum.SachsenAnhalt, BundeslaenderEnum.SchleswigHolstein, BundeslaenderEnum.Thueringen })); // Reformationstag
				liste.Add(new Feiertag(new DateTime(jahr, 11,  1), new List<BundeslaenderEnum> { BundeslaenderEnum.BadenWuertenberg, BundeslaenderEnum.Bayern,         BundeslaenderEnum.NordrheinWestfalen,   BundeslaenderEnum.RheinlandPfalz,      BundeslaenderEnum.Saarland })); // Allerheiligen
				liste.Add(new Feiertag(getBussUndBettag(jahr),     new List<BundeslaenderEnum> { BundeslaenderEnum.Sachsen })); // Buss- und Bettag (Mittwoch vor dem 23.11.)
				liste.Add(new Feiertag(new DateTime(jahr, 12, 25), new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // 1. Weihnachtsfeiertag
				liste.Add(new Feiertag(new DateTime(jahr, 12, 26), new List<BundeslaenderEnum> { BundeslaenderEnum.Bundesweit })); // 2. Weihnachtsfeiertag
				_feiertage.Add(jahr, liste);
			}
		}
		#endregion

		#region Hilfsmethoden fuer die Berechnung
		/// <summary>
		/// Bestimmung des Datums des Ostersonntags
		/// </summary>
		/// <param name="jahr">Jahr, zu welchem der Ostersonntag bestimmt wird</param>
		/// <returns>Datum des Ostersonntags</returns>
		/// <see cref="http://de.wikipedia.org/wiki/Gau%C3%9Fsche_Osterformel"/>
		private DateTime getOsterSonntag(int jahr)
		{
			// Worked example for 2024: k = 10, j = 20, x = 24, q = 4, y = -13, d = 0, a = 25, l =
			// 3, salawi = 6, giving 31, i.e. 31 March.
			int k = jahr % 19;
			int j = jahr / 100;

			int x = 15 + (3 * j + 3) / 4 - (8 * j + 13) / 25;
			int q = (19 * k + x) % 30;
			int y = 2 - (3 * j + 3) / 4;
			int d = q / 29 + (q / 28 - q / 29) * (k / 11);
			int a = 21 + q - d;
			int l = 7 - (jahr + jahr / 4 + y) % 7;
			int salawi = 7 - (a - l) % 7;
			int osterSonntagDreh = a + salawi;

			// The sum counts days from 1 March and lies between 22 and 56; values above 31 roll
			// into April, so 32 is 1 April.
			if (osterSonntagDreh > 31)
			{
				int osterTag = osterSonntagDreh - 31;
				return new DateTime(jahr, 4, osterTag);
			}
			else
			{
				return new DateTime(jahr, 3, osterSonntagDreh);
			}
		}

        /// <summary>
        /// Bestimmt den Buss- und Bettag für ein bestimmtes Jahr
        /// </summary>
        /// <param name="jahr">Jahr, für welches der Buss- und Bettag bestimmt wird</param>
        /// <returns>Tag des Buss- und Bettages</returns>
        private DateTime getBussUndBettag(int jahr)
		{
			// 32 days before 24 December is 22 November; also subtracting the weekday number of 24
			// December always lands on a Wednesday from 16 to 22 November. Example 2024: 24
			// December is a Tuesday (2), 34 days back gives Wednesday 20 November.
			int besondererDonnerstag = 32;
			var x = new DateTime(jahr, 12, 24);

			if (x.DayOfWeek != DayOfWeek.Sunday)
			{
				besondererDonnerstag += (int)x.DayOfWeek;
            }

			return x.AddDays(besondererDonnerstag * -1);
        }
		#endregion

		#region Einzelnes Datum konkret ermitteln
		/// <summary>
		/// Bestimmt, ob ein bestimmtes Datum ein Sonntag, ein arbeitsfreier Samstag oder ein Feiertag im gewünschten Bundesland ist
		/// </summary>
		/// <param name="datum">Der zu überprüfende Tag</param>
		/// <param name="bundesland">Das gewünschte Bundesland. Wird kein Bundesland bestimmt, wird nur geprüft, ob es sich um einen bundesweiten Feiertag handelt.</param>
		/// <param name="samstagIstWerktag">Gibt an, ob Samstag ein Werktag ist</param>
		private bool isFeiertag(DateTime datum, BundeslaenderEnum bundesland, bool samstagIstWerktag)
        {
			// Sundays are always non-working, whatever the state or the Saturday setting.
			if (datum.DayOfWeek==DayOfWeek.Sunday)
			{
				return true;
			}

			if (! samstagIstWerktag && datum.DayOfWeek == DayOfWeek.Saturday)
            {
				return true;
            }

			// Must run before the index access below, which would throw KeyNotFoundException for a
			// year not yet cached; a date walk across New Year fills the next year here.
			this.feiertageHinzufuegen(datum.Year);
			return _feiertage[datum.Year].Any(x => x.isFeiertag(datum, bundesland));
		}
		#endregion

		#region Workinday rechnen
		/// <summary>
		/// Fügt einem Datum eine bestimmte Anzahl an Tage hinzu. Dabei werden gesetzliche Feiertage (unter Berücksichtigung des Bundeslandes des Geschäftsfallaufrufers) mitberücksichtigt.
		/// </summary>
		/// <param name="datum">Datum, zu dem die Tage hinzuaddiert werden sollen</param>
		/// <param name="anzahl">Zu addierende Tage. Für eine Differenzrechnung in die Vergangenheit kann auch ein negativer Wert übergeben werden.</param>
		/// <param name="okv">OKV des Landes, dessen Feiertage berücksichtigt werden sollen</param>
		/// <param name="samstagIstWerktag">Soll Samstag ein Werktag sein</param>
		/// <returns>Das berechnete Datum</returns>
		internal DateTime AddiereWerktage(DateTime datum, int anzahl, int okv, bool samstagIstWerktag)
		{
			// Time of day is dropped. The start day itself is never counted, only the days stepped
			// onto.
			DateTime berechnetesDatum = datum.Date;
			int multiplikator = 1;
			int anzahlRelativZuMultiplikator = anzahl;

			// Negative counts walk backwards with the same rules. Zero skips the loop and returns
			// the start date even if it is a holiday.
			if (anzahl<0)
			{
				multiplikator = -1;
				anzahlRelativZuMultiplikator = anzahl * -1;
			}
            BundeslaenderEnum bundesLand = BundeslaenderOkvHelper.GetBundeslandByOkv(okv);

			int counter = 0;
			// Example: Friday plus 1 with Saturday not a workday gives Monday, or Tuesday if that
			// Monday is a holiday in the state.
			while (counter!=anzahlRelativZuMultiplikator)
			{
				berechnetesDatum = berechnetesDatum.AddDays(multiplikator);
				if (!this.isFeiertag(berechnetesDatum, bundesLand, samstagIstWerktag))
				{
					counter++;
                }
			}

			return berechnetesDatum;
		}
		#endregion
	}
}
