using System;
using x.common.Net.Feiertage;

namespace x.common.Net.Extensions
{
    public static class DateTimeExtensions
    {
        public static int GetAge(this DateTime dateOfBirth)
        {
            return GetAgeOnDay(dateOfBirth, DateTime.Now);
        }

        /// <summary>
        /// Compares month and day only, so the age rises on the birthday itself: born 10.05.2000
        /// gives 23 on 09.05.2024 and 24 on 10.05.2024. Someone born on 29 February turns older on
        /// 1 March in non-leap years.
        /// </summary>
        public static int GetAgeOnDay(this DateTime dateOfBirth, DateTime onDay)
        {
            var birthDayPassed = onDay.Month > dateOfBirth.Month ||
                (onDay.Month == dateOfBirth.Month && onDay.Day >= dateOfBirth.Day);

            return onDay.Year - dateOfBirth.Year - (birthDayPassed ? 0 : 1);
        }

        /// <summary>
        /// Ändert die Zeitkomponente eines Datums und und behält aber das Datum bei
        /// </summary>
        /// <param name="datePart">Datum, dessen Zeitkomponente geändert wird.</param>
        /// <param name="timePart">Datum mit neuer Zeit.</param>
        /// <returns>Das Datum mit angepasster Zeitkomponente.</returns>
        public static DateTime SetTimeFrom(this DateTime datePart, DateTime timePart)
        {
            // Ticks below the millisecond are not carried over, and neither is the Kind; the
            // result has Kind Unspecified.
            return new DateTime(datePart.Year, datePart.Month, datePart.Day, timePart.Hour, timePart.Minute, timePart.Second, timePart.Millisecond);
        }

        /// <summary>
        /// Prüft, ob ein DateTime leer/Missing (= gleich <code>DateTime.MinValue</code>) ist.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns>Gibt <code>true</code> wenn das DateTime leer/Missing ist, sonst <code>false</code>.</returns>
        public static bool IsMissing(this DateTime dateTime) => dateTime == DateTime.MinValue;

        #region Date increments / decrements
        /// <summary>
        /// Fügt Wochen zu einem Datum hinzu.
        /// </summary>
        /// <param name="date">Datum.</param>
        /// <param name="weeks">Anzahl der Wochen, die hinzugefügt werden sollen. Negativer Werte setzen die Wochen ab.</param>
        /// <returns>Das Datum incrementiert oder dekrementiert um die gewünschte Anzahl an Woche(n).</returns>
        public static DateTime AddWeeks(this DateTime date, int weeks) => date.AddDays(7 * weeks);

        /// <summary>
        /// Fügt Quartale zu einem Datum hinzu.
        /// </summary>
        /// <param name="date">Datum.</param>
        /// <param name="quarters">Anzahl der Quartale, die hinzugefügt werden sollen. Negativer Werte setzen die Quartale ab.</param>
        /// <returns>Das Datum incrementiert oder dekrementiert um die gewünschte Anzahl an Quartal(en).</returns>
        public static DateTime AddQuarters(this DateTime date, int quarters) => date.AddMonths(3 * quarters);
        #endregion

        #region First and last dates
        /// <summary>
        /// Drops the time of day.
        /// </summary>
        public static DateTime FirstDayOfMonth(this DateTime date) => new DateTime(date.Year, date.Month, 1);

        /// <summary>
        /// Example: 31.01.2024 gives 29.02.2024. AddMonths may clamp the day, but only the month is
        /// used.
        /// </summary>
        public static DateTime LastDayOfMonth(this DateTime date) => date.AddMonths(1).FirstDayOfMonth().AddDays(-1);

        public static DateTime FirstDayOfYear(this DateTime date) => new DateTime(date.Year, 1, 1);

        public static DateTime LastDayOfYear(this DateTime date) => new DateTime(date.Year, 12, 31);

        /// <summary>
        /// Weeks start on Monday regardless of culture. It takes at most six steps back, and the
        /// time of day is kept.
        /// </summary>
        public static DateTime FirstDayOfWeek(this DateTime date)
        {
            while (date.DayOfWeek != DayOfWeek.Monday)
            {
                date = date.AddDays(-1);
            }

            return date;
        }

        /// <summary>
        /// Weeks end on Sunday; the time of day is kept.
        /// </summary>
        public static DateTime LastDayOfWeek(this DateTime date)
        {
            while (date.DayOfWeek != DayOfWeek.Sunday)
            {
                date = date.AddDays(1);
            }

            return date;
        }

        public static DateTime FirstDayOfQuarter(this DateTime date)
        {
            // Example: May (5) gives (4 / 3) * 3 + 1 = 4, i.e. 1 April.
            var firstMonthOfQuarter = (date.Month - 1) / 3 * 3 + 1;
            return new DateTime(date.Year, firstMonthOfQuarter, 1);
        }

        /// <summary>
        /// AddMonths may clamp the day (30.11. becomes 28.02. or 29.02.), but the month stays in
        /// the next quarter. 30.11.2024 gives 31.12.2024 at midnight.
        /// </summary>
        public static DateTime LastDayOfQuarter(this DateTime date) =>
            date.AddQuarters(1).FirstDayOfQuarter().AddDays(-1);
        #endregion

        #region Get Quarter
        /// <summary>
        /// Example: 15.05.2024 gives "2/2024".
        /// </summary>
        public static string ToQuarterString(this DateTime date) => $"{date.GetQuarter()}/{date.Year}";

        /// <summary>
        /// Berechnet das Quartal für das jeweilige Datum, wobei in diesem Fall die Monate wie folgt gruppiert werden. Q1 - Jan-Mar, Q2 - Apr-Jun, Q3 - Jul-Sep, Q4 - Okt-Dez
        /// </summary>
        /// <param name="date">Datum, für welches das Quartal bestimmt werden soll.</param>
        /// <returns>Gibt das Quartal, in dem die Monate wie folgt gruppiert sind: Q1 - Jan-Mar, Q2 - Apr-Jun, Q3 - Jul-Sep, Q4- Okt-Dez</returns>
        public static int GetQuarter(this DateTime date) => date.Month switch
        {
            1 or 2 or 3 => 1,
            4 or 5 or 6 => 2,
            7 or 8 or 9 => 3,
            _ => 4
        };
        #endregion

        #region "Human friendly" date strings
        /// <summary>
        /// Uses DateTime.Today, so the result changes at local midnight.
        /// </summary>
        public static string ToRelativeHumanFriendlyDateString(this DateTime date, bool longWeekDay = false)
        {
            return ToRelativeHumanFriendlyDateString(date, DateTime.Today, longWeekDay);
        }

        /// <summary>
        /// Berechnet einen "menschenfreundlichen" Datums-String inkl. Wochentag. Bspw. "heute", "morgen", "übermorgen",
        /// "gestern", "vorgestern", "Mo., 1.1.2000" etc.
        /// </summary>
        /// <param name="date">Datum.</param>
        /// <param name="currentDate">Aktuelles Datum.</param>
        /// <param name="longWeekDay">Wochentag komplett ausgeschrieben.</param>
        /// <returns>Menschenfreundlicher Datums-String.</returns>
        public static string ToRelativeHumanFriendlyDateString(this DateTime date, DateTime currentDate, bool longWeekDay = false)
        {
            // Only date parts are compared, so the time of day on either side has no effect.
            // Differences outside -2..2 fall back to weekday plus date.
            var diffDays = (int)date.Date.Subtract(currentDate.Date).TotalDays;

            return diffDays switch
            {
                0 => "heute",
                -1 => "gestern",
                -2 => "vorgestern",
                1 => "morgen",
                2 => "übermorgen",
                _ => ToHumanFriendlyDateString(date, longWeekDay)
            };
        }

        /// <summary>
        /// The no-break space keeps weekday and date on one line. ToShortDateString follows the
        /// current culture.
        /// </summary>
        public static string ToHumanFriendlyDateString(this DateTime date, bool longWeekDay = false) => 
            date.ToWeekDayString(longWeekDay) + ",\u00A0" + date.ToShortDateString();

        public static string ToWeekDayString(this DateTime date, bool longWeekDay = false)
        {
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    if (longWeekDay) return "Montag";
                    else return "Mo.";
                case DayOfWeek.Tuesday:
                    if (longWeekDay) return "Dienstag";
                    else return "Di.";
                case DayOfWeek.Wednesday:
                    if (longWeekDay) return "Mittwoch";
                    else return "Mi.";
                case DayOfWeek.Thursday:
                    if (longWeekDay) return "Donnerstag";
                    else return "Do.";
                case DayOfWeek.Friday:
                    if (longWeekDay) return "Freitag";
                    else return "Fr.";
                case DayOfWeek.Saturday:
                    if (longWeekDay) return "Samstag";
                    else return "Sa.";
                case DayOfWeek.Sunday:
                    if (longWeekDay) return "Sonntag";
                    else return "So.";
                // Reached only for values outside the seven defined days.
                default: return string.Empty;
            }
        }
        #endregion

        #region Konvertierung von X-Zeitstempelstrings in DateTime bzw. von DateTime in X-Zeitstempelstrings. 
        /// <summary>
        /// Konvertiert einen (ggf. mit Leerzeichen unterfüllten) 8-stelligen Zeitstempelstring mit Format jjjjmmtt in einen DateTime
        /// </summary>
        /// <param name="dateX">8-stelliger Zeitstempelstring, welcher in ein DateTime konvertiert werden soll.</param>
        public static DateTime FromDateX(string dateX)
        {
            // Trailing blanks are padding. Fewer than 8 real characters mean no date and yield
            // MinValue, which IsMissing detects. Characters after position 8 are ignored, which
            // lets FromDateTimeX reuse this for its date part.
            if (dateX.TrimEnd().Length < 8)
            {
                return DateTime.MinValue;
            }

            try
            {
                return new DateTime
                (
                    int.Parse(dateX.Substring(0, 4)),
                    int.Parse(dateX.Substring(4, 2)),
                    int.Parse(dateX.Substring(6, 2))
                );
            }
            catch (Exception)
            {
                // Non-numeric parts or an impossible date such as month 13 also give MinValue
                // instead of throwing.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Konvertiert einen (ggf. mit Leerzeichen unterfüllten) 17- oder 16-stelligen Zeitstempelstring mit dem Format jjjjmmtthh:mm:ss in ein DateTime
        /// </summary>
        /// <param name="dateTimeX">17- oder 16-stelliger Zeitstempelstring, welcher in ein DateTime konvertiert werden soll.</param>
        public static DateTime FromDateTimeX(string dateTimeX)
        {
            var datum = DateTimeExtensions.FromDateX(dateTimeX);
            // Below 16 real characters only the date is returned, at midnight.
            if (dateTimeX.TrimEnd().Length < 16)
            {
                return datum;
            }

            // The time starts at position 8 as hh:mm:ss, matching ToDateTimeX: "2024031514:05:09"
            // gives 15.03.2024 14:05:09. If the time does not parse or is out of range, the date
            // alone is returned.
            var zeit = dateTimeX.Substring(8);
            try
            {
                return new DateTime
                (
                    datum.Year,
                    datum.Month,
                    datum.Day,

                    int.Parse(zeit.Substring(0, 2)),
                    int.Parse(zeit.Substring(3, 2)),
                    int.Parse(zeit.Substring(6, 2))
                );
            }
            catch (Exception)
            {
                return datum;
            }
        }

        public static string ToDateX(this DateTime dateTime) => dateTime.ToString("yyyyMMdd");

        /// <summary>
        /// The escaped colons stay literal, so the culture's time separator never replaces them and
        /// FromDateTimeX can read the result back.
        /// </summary>
        public static string ToDateTimeX(this DateTime dateTime) => dateTime.ToString(@"yyyyMMddHH\:mm\:ss");
        #endregion

        #region Berechnung und Bestimmung von Werktagen
        /// <summary>
        /// Fügt einem Datum eine bestimmte Anzahl an Tage hinzu. Dabei werden gesetzliche Feiertage (unter Berücksichtigung des Bundeslandes des Geschäftsfallaufrufers) mitberücksichtigt.
        /// </summary>
        /// <param name="dateTime">Datum, zu dem die Tage hinzuaddiert werden sollen</param>
        /// <param name="daysToAdd">Zu addierende Tage. Für eine Differenzrechnung in die Vergangenheit kann auch ein negativer Wert übergeben werden.</param>
        /// <param name="okv">OKV des Landes, dessen Feiertage berücksichtigt werden sollen</param>
        /// <param name="saturdayIsAWorkday">Soll Samstag ein Werktag sein</param>
        /// <returns>Das berechnete Datum</returns>
        public static DateTime AddWorkdays(this DateTime dateTime, int daysToAdd, int okv, bool saturdayIsAWorkday)
        {
            // All callers share one instance and its per-year holiday cache.
            var worktage = DatumsRechner.GetInstance().AddiereWerktage(dateTime, daysToAdd, okv, saturdayIsAWorkday);
            return worktage;
        }
        #endregion

        #region Human readable datetime strings
        /// <summary>
        /// Ermittelt einen "menschenfreundlichen" String für den Abstand eines Tages zum aktuellen Datum.
        /// </summary>
        /// <param name="date">Tag, für den ein "menschenfreundlicher" Strings ermittelt wird.</param>
        /// <param name="currentDate">Aktuelles Datum.</param>
        /// <returns>"Menschenfreundlicher" String für den Abstand des Tages zum aktuellen Datum.</returns>
        public static string ToPassedTimeString(this DateTime date, DateTime currentDate)
        {
            // Positive values lie in the past, negative ones in the future. Only the date parts
            // are compared, so TotalDays is always a whole number of days.
            var daysDuration = currentDate.Date - date.Date;
            if ((int)daysDuration.TotalDays == 0)
            {
                return "heute";
            }
            else if (daysDuration.TotalDays == -1)
            {
                return "morgen";
            }
            else if (daysDuration.TotalDays == -2)
            {
                return "übermorgen";
            }
            else if ( (daysDuration.TotalDays >= -14 && daysDuration.TotalDays < -2) 
                      || daysDuration.TotalDays < -14 && date.Month == currentDate.Month && date.Year == currentDate.Year )
            {
                // Future dates up to 14 days ahead, or later in the same month, are counted in
                // days.
                return "in " + (int)daysDuration.TotalDays * -1 + " Tagen";
            }
            else if
            (date.Month == currentDate.Month + 1 && date.Year == currentDate.Year
                || (currentDate.Month == 12 && date.Month == 1 && date.Year == currentDate.Year + 1))
            {
                // The next calendar month wins regardless of distance, e.g. from 01.03. to 30.04.;
                // December rolls into January of the following year.
                return "nächsten Monat";
            }
            else if (daysDuration.TotalDays < 0)
            {
                // Counts calendar months and ignores the day. It is negative here because date
                // lies ahead: March to May gives -2.
                int monthDiff = GetMonthDiff(currentDate, date);
                if (monthDiff == -2)
                {
                    return "übernächsten Monat";
                }
                else if (monthDiff > -12)
                {
                    // Covers up to eleven months ahead; from 12 months on the year difference
                    // decides.
                    return "in " + (-monthDiff) + " Monaten";
                }
                else if (date.Year == currentDate.Year + 1)
                {
                    return "nächstes Jahr";
                }
                else if (date.Year == currentDate.Year + 2)
                {
                    return "übernächstes Jahr";
                }
                else
                {
                    // Example: from 2024 to 2027 gives "in 3 Jahren".
                    return "in " + (date.Year - currentDate.Year) + " Jahren";
                }
            }
            else if ((int)daysDuration.TotalDays == 1)
            {
                return "gestern";
            }
            else if ((int)daysDuration.TotalDays == 2)
            {
                return "vorgestern";
            }
            else if (daysDuration.TotalDays <= 14)
            {
                // Covers past dates 3 to 14 days back.
                return "vor " + (int)daysDuration.TotalDays + " Tagen";
            }
            else if (date.Month == currentDate.Month && date.Year == currentDate.Year)
            {
                // Older than 14 days but still in the same calendar month.
                return "diesen Monat";
            }
            else if (date.Month == currentDate.Month - 1 && date.Year == currentDate.Year
                     || (currentDate.Month == 1 && date.Month == 12 && date.Year == currentDate.Year - 1))
            {
                return "letzten Monat";
            }
            else
            {
                int monthDiff = GetMonthDiff(currentDate, date);
                if (monthDiff < 12)
                {
                    // Example: with current 15.05.2024, 10.03.2024 gives 2, "vorletzten Monat",
                    // and 10.01.2024 gives "vor 4 Monaten".
                    return monthDiff == 2 ? "vorletzten Monat" : "vor " + monthDiff + " Monaten";
                }
                else if (date.Year == currentDate.Year - 1)
                {
                    return "letztes Jahr";
                }
                else if (date.Year == currentDate.Year - 2)
                {
                    return "vorletztes Jahr";
                }
                else
                {
                    return $"vor {(currentDate.Year - date.Year)} Jahren";
                }
            }
        }

        private static int GetMonthDiff(DateTime currentDate, DateTime date)
        {
            // Whole calendar months from date to currentDate, positive when date is earlier:
            // 11.2023 to 02.2024 gives (2 - 11) + 12 = 3.
            return (currentDate.Month - date.Month) + ((currentDate.Year - date.Year) * 12);
        }

        /// <summary>
        /// The date in brackets follows the current culture.
        /// </summary>
        public static string ToPassedTimeStringWithDate(this DateTime date, DateTime currentDate) => date.ToPassedTimeString(currentDate) + " (" + date.ToShortDateString() + ")";
        #endregion
    }
}
