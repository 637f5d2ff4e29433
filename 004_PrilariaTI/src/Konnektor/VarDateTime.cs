/*
 * Represents a point in time with variable precision, from a bare year down to seconds. It is read
 * from and written to a compact digit string: the year, followed by two-digit month, day, hour,
 * minute and second. SetzeWert parses the string into the parts and ToString writes them back.
 * GetDateTime and GetFromDateTime carry a value through DateTime for time-zone conversion while
 * keeping its precision. The comparison operators work part by part and treat a missing part as
 * matching anything.
 */
using System;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// A value type, so assignments and method parameters receive copies. SetzeWert changes only
    /// the instance it is called on.
    /// </summary>
    public struct VarDateTime
    {
        /// <summary>
        /// Only the year is non-nullable. SetzeWert fills the nullable parts as a contiguous run
        /// from month downwards, so a present part implies that every coarser part is present too.
        /// </summary>
        private int _jahr;
        private int? _monat;
        private int? _tag;
        private int? _stunde;
        private int? _minute;
        private int? _sekunde;

        /// <summary>
        /// Jahr ab 1900
        /// </summary>
        public int Jahr
        {
            // The code does not enforce 1900 as a lower bound. SetzeWert accepts any non-negative
            // four-character number, and a default struct holds 0.
            get { return _jahr; }
            // The setters are private, so values change only through SetzeWert or the initializer
            // in Now.
            private set { _jahr = value; }
        }

        /// <summary>
        /// Monat ab 1 (Jänner) bis 12
        /// </summary>
        public int? Monat
        {
            get { return _monat; }
            private set { _monat = value; }
        }

        /// <summary>
        /// Monatstag ab 1 bis 31
        /// </summary>
        public int? Tag
        {
            get { return _tag; }
            private set { _tag = value; }
        }

        /// <summary>
        /// Stundenparameter, Wertebereich 0-23 Uhr
        /// </summary>
        public int? Stunde
        {
            get { return _stunde; }
            private set { _stunde = value; }
        }

        /// <summary>
        /// Minutenparameter, Wertebereich 0-59 min
        /// </summary>
        public int? Minute
        {
            get { return _minute; }
            private set { _minute = value; }
        }

        /// <summary>
        /// Sekundenparameter, Wertebereich 0-59 sek
        /// </summary>
        public int? Sekunde
        {
            get { return _sekunde; }
            private set { _sekunde = value; }
        }

        /// <summary>
        /// A string that cannot be parsed leaves Jahr at 0 and every other part null.
        /// </summary>
        public VarDateTime(string datumString)
        {
            // Assigning a default value first initializes every field, which lets the struct
            // constructor call the instance method SetzeWert.
            this = new VarDateTime();
            SetzeWert(datumString);
        }

        /// <summary>
        /// Writes the year unpadded, then each present part as two digits, and stops at the finest
        /// level whose coarser parts are all set. For example, Jahr 2024, Monat 3, Tag 5 gives
        /// "20240305". The layout matches what SetzeWert reads, so a four-digit year round-trips.
        /// Jahr 5, by contrast, prints as "5", which is too short to parse back.
        /// </summary>
        public override string ToString()
        {
            if (this.Sekunde != null)
            {
                if (this.Minute != null)
                {
                    if (this.Stunde != null)
                    {
                        if (this.Tag != null)
                        {
                            if (this.Monat != null)
                            {
                                return this.Jahr.ToString() + this.Monat.Value.ToString("d2") + this.Tag.Value.ToString("d2") + this.Stunde.Value.ToString("d2") + this.Minute.Value.ToString("d2") + this.Sekunde.Value.ToString("d2");
                            }
                        }
                    }
                }
            }
            // Reached when seconds or a coarser part is missing; each following check drops one
            // more level.
            if (this.Minute != null)
            {
                if (this.Stunde != null)
                {
                    if (this.Tag != null)
                    {
                        if (this.Monat != null)
                        {
                            return this.Jahr.ToString() + this.Monat.Value.ToString("d2") + this.Tag.Value.ToString("d2") + this.Stunde.Value.ToString("d2") + this.Minute.Value.ToString("d2");
                        }
                    }
                }
            }
            if (this.Stunde != null)
            {
                if (this.Tag != null)
                {
                    if (this.Monat != null)
                    {
                        return this.Jahr.ToString() + this.Monat.Value.ToString("d2") + this.Tag.Value.ToString("d2") + this.Stunde.Value.ToString("d2");
                    }
                }
            }
            if (this.Tag != null)
            {
                if (this.Monat != null)
                {
                    return this.Jahr.ToString() + this.Monat.Value.ToString("d2") + this.Tag.Value.ToString("d2");
                }
            }
            if (this.Monat != null)
            {
                return this.Jahr.ToString() + this.Monat.Value.ToString("d2");
            }

            // With only a year, including the default 0, just the year digits are returned, e.g.
            // "0".
            return this.Jahr.ToString();
        }

        /// <summary>
        /// Copies from dateTime only the parts that this value has, so the result keeps this
        /// value's precision. If this value holds year, month and day and the converted time is
        /// 2024-03-05 23:00, the result is 20240305. Building the result through the string
        /// constructor reuses SetzeWert's validation.
        /// </summary>
        private VarDateTime GetFromDateTime(DateTime dateTime)
        {
            string str = dateTime.Year.ToString();
            if (this.Monat != null)
            {
                str += dateTime.Month.ToString("d2");
                if (this.Tag != null)
                {
                    str += dateTime.Day.ToString("d2");
                    if (this.Stunde != null)
                    {
                        str += dateTime.Hour.ToString("d2");
                        if (this.Minute != null)
                        {
                            str += dateTime.Minute.ToString("d2");
                            if (this.Sekunde != null)
                            {
                                str += dateTime.Second.ToString("d2");
                            }
                        }
                    }
                }
            }
            return new VarDateTime(str);
        }

        /// <summary>
        /// Fills missing parts with month 1, day 1 and midnight, so 2024 becomes 2024-01-01
        /// 00:00:00 with Unspecified kind. The DateTime constructor throws when Jahr is outside 1
        /// to 9999, and that range excludes the default 0.
        /// </summary>
        private DateTime GetDateTime()
        {
            return new DateTime(this.Jahr,
                this.Monat != null ? this.Monat.Value : 1,
                this.Tag != null ? this.Tag.Value : 1,
                this.Stunde != null ? this.Stunde.Value : 0,
                this.Minute != null ? this.Minute.Value : 0,
                this.Sekunde != null ? this.Sekunde.Value : 0);
        }

        /// <summary>
        /// Treats the stored parts as UTC, converts them to the machine's local zone and returns
        /// the result at the original precision.
        /// </summary>
        public VarDateTime FromUniversalTime()
        {
            // Without an hour, GetDateTime would pad to midnight, and a zone shift could move a
            // bare year or date. For example, 2024-01-01 00:00 UTC in a zone five hours behind UTC
            // becomes 2023-12-31 19:00, which would turn the year 2024 into 2023.
            if (this.Stunde == null) { return this; } //sonst kommt "false" nach 01.01.jjjj zurück

            DateTime dt = this.GetDateTime();
            dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
            DateTime dtUTC = dt.ToLocalTime();

            return GetFromDateTime(dtUTC);
        }

        /// <summary>
        /// The Unspecified kind from GetDateTime makes DateTime.ToUniversalTime treat the value as
        /// local time, so the result is this value shifted to UTC at the same precision.
        /// </summary>
        public VarDateTime ToUniversalTime()
        {
            // Same guard as in FromUniversalTime. For example, in a zone one hour ahead of UTC, a
            // bare 2024 would become 2023-12-31 23:00 UTC and print as 2023.
            if (this.Stunde == null) { return this; } //sonst kommt "false" nach 01.01.jjjj zurück

            DateTime dt = this.GetDateTime();
            DateTime dtUTC = dt.ToUniversalTime();

            return GetFromDateTime(dtUTC);
        }

        /// <summary>
        /// Parses from left to right: four year characters, then two-digit month, day, hour, minute
        /// and second, each taken only if enough characters remain and the value is numeric and in
        /// range. Parsing stops at the first part that fails and keeps everything before it.
        /// Examples: "20240229" gives 2024-02-29 because DaysInMonth(2024, 2) is 29, "20230229"
        /// keeps only Jahr 2023 and Monat 2, and "202413" keeps only Jahr 2024. Characters after
        /// the seconds are ignored.
        /// </summary>
        public void SetzeWert(string datumString)
        {
            try
            {
                // A null string throws NullReferenceException here, and the catch below rethrows
                // it unchanged. A string shorter than four characters, or one whose first four
                // characters are not numeric, leaves the value untouched.
                if (datumString.Length >= 4 && int.TryParse(datumString.Substring(0, 4), out int jahr))
                {
                    // int.TryParse accepts a leading sign, so "-999" parses to a negative number.
                    // It is rejected here and the previous values stay in place.
                    if (jahr < 0)
                    {
                        return;
                    }
                    else
                    {
                        this.Jahr = jahr;
                        // The parts are cleared only after a valid year, so reusing an instance
                        // does not mix old and new parts. For example, parsing "2024" after
                        // "20231105" drops the old month and day.
                        this.Monat = null; this.Tag = null; this.Stunde = null; this.Minute = null; this.Sekunde = null;
                        datumString = datumString.Substring(4);

                        if (datumString.Length >= 2 && int.TryParse(datumString.Substring(0, 2), out int monat))
                        {
                            if (monat > 12 || monat < 1)
                            {
                                return;
                            }
                            else
                            {
                                this.Monat = monat;
                                datumString = datumString.Substring(2);

                                if (datumString.Length >= 2 && int.TryParse(datumString.Substring(0, 2), out int tag))
                                {
                                    // The day limit depends on both year and month, so 29 is
                                    // accepted for February only in leap years.
                                    if (tag > DateTime.DaysInMonth(jahr, monat) || tag < 1)
                                    {
                                        return;
                                    }
                                    else
                                    {
                                        this.Tag = tag;
                                        datumString = datumString.Substring(2);

                                        if (datumString.Length >= 2 && int.TryParse(datumString.Substring(0, 2), out int stunde))
                                        {
                                            if (stunde > 23 || stunde < 0)
                                            {
                                                return;
                                            }
                                            else
                                            {
                                                this.Stunde = stunde;
                                                datumString = datumString.Substring(2);

                                                if (datumString.Length >= 2 && int.TryParse(datumString.Substring(0, 2), out int minute))
                                                {
                                                    if (minute > 59 || minute < 0)
                                                    {
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        this.Minute = minute;
                                                        datumString = datumString.Substring(2);

                                                        if (datumString.Length >= 2 && int.TryParse(datumString.Substring(0, 2), out int sekunde))
                                                        {
                                                            if (sekunde > 59 || sekunde < 0)
                                                            {
                                                                return;
                                                            }
                                                            else
                                                            {
                                                                this.Sekunde = sekunde;
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Builds a value with all six parts set from the local clock.
        /// </summary>
        public static VarDateTime Now()
        {
            return new VarDateTime()
            {
                Jahr = DateTime.Now.Year,
                Monat = DateTime.Now.Month,
                Tag = DateTime.Now.Day,
                Stunde = DateTime.Now.Hour,
                Minute = DateTime.Now.Minute,
                Sekunde = DateTime.Now.Second
            };
        }


        #region Vergleichsoperatoren

        /// <summary>
        /// Compares the year first, then month, day, hour, minute and second in turn, and the first
        /// level where both values are present and differ decides. If either side lacks a part at
        /// some level, the comparison ends there with true. So 2024 &lt;= 20240315 and 20240315
        /// &lt;= 2024 are both true, while 20240315 &lt;= 20240220 is false at the month.
        /// </summary>
        public static bool operator <=(VarDateTime vdt1, VarDateTime vdt2)
        {
            if (vdt1.Jahr < vdt2.Jahr)
            {
                return true;
            }
            else if (vdt1.Jahr > vdt2.Jahr)
            {
                return false;
            }
            else
            {
                //Jahre sind gleich - prüfe Monat
                bool? temp;
                // Each helper returns null only when both parts are present and equal. That is the
                // only case that moves the comparison on to the next finer part.
                if ((temp = KleinerGleichVergleich(vdt1.Monat, vdt2.Monat)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = KleinerGleichVergleich(vdt1.Tag, vdt2.Tag)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = KleinerGleichVergleich(vdt1.Stunde, vdt2.Stunde)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = KleinerGleichVergleich(vdt1.Minute, vdt2.Minute)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = KleinerGleichVergleich(vdt1.Sekunde, vdt2.Sekunde)) != null)
                {
                    return (bool)temp;
                }
                else
                {
                    //alle Werte sind gleich 
                    return true;
                }
            }
        }

        /// <summary>
        /// Wenn keiner der beiden Parameter einen Wert hat, dann wird true geliefert.
        /// Hat ein Parameter einen Wert, wird true geliefert.
        /// Haben beide Parameter einen gültigen Wert wird ein Vergleich ausgeführt.
        /// </summary>
        /// <param name="eins"></param>
        /// <param name="zwei"></param>
        /// <returns></returns>
        private static bool? KleinerGleichVergleich(int? eins, int? zwei)
        {
            if (eins == null && zwei == null)
            {
                return true;
            }
            else if (eins != null && zwei != null)
            {
                if (eins.Value < zwei.Value)
                {
                    return true;
                }
                else if (eins.Value > zwei.Value)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
            // Reached only when both values are present and equal, so null tells the caller to
            // compare the next finer part.
            return null;
        }


        /// <summary>
        /// Mirrors &lt;= with the helper reversed; C# requires &lt;= and &gt;= to be declared as a
        /// pair. For two values that differ only in precision, both operators return true.
        /// </summary>
        public static bool operator >=(VarDateTime vdt1, VarDateTime vdt2)
        {
            if (vdt1.Jahr > vdt2.Jahr)
            {
                return true;
            }
            else if (vdt1.Jahr < vdt2.Jahr)
            {
                return false;
            }
            else
            {
                //Jahre sind gleich - prüfe Monat
                bool? temp;
                if ((temp = GroesserGleichVergleich(vdt1.Monat, vdt2.Monat)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = GroesserGleichVergleich(vdt1.Tag, vdt2.Tag)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = GroesserGleichVergleich(vdt1.Stunde, vdt2.Stunde)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = GroesserGleichVergleich(vdt1.Minute, vdt2.Minute)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = GroesserGleichVergleich(vdt1.Sekunde, vdt2.Sekunde)) != null)
                {
                    return (bool)temp;
                }
                else
                {
                    //alle Werte sind gleich 
                    return true;
                }
            }
        }

        /// <summary>
        /// Wenn keiner der beiden Parameter einen Wert hat, dann wird true geliefert.
        /// Hat ein Parameter einen Wert, wird true geliefert.
        /// Haben beide Parameter einen gültigen Wert wird ein Vergleich ausgeführt.
        /// </summary>
        /// <param name="eins"></param>
        /// <param name="zwei"></param>
        /// <returns></returns>
        private static bool? GroesserGleichVergleich(int? eins, int? zwei)
        {
            if (eins == null && zwei == null)
            {
                return true;
            }
            else if (eins != null && zwei != null)
            {
                if (eins.Value > zwei.Value)
                {
                    return true;
                }
                else if (eins.Value < zwei.Value)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
            return null;
        }

        /// <summary>
        /// A DateTime always has every part, so only a missing part of vdt can end the comparison
        /// early. For example, 20240315 &gt;= 2024-03-15 10:00 is true because the hour is missing,
        /// and 20240315 &gt;= 2024-03-16 is false at the day. The DateTime's kind and its fractions
        /// of a second are not considered.
        /// </summary>
        public static bool operator >=(VarDateTime vdt, DateTime dt)
        {
            if (vdt.Jahr > dt.Year)
            {
                return true;
            }
            else if (vdt.Jahr < dt.Year)
            {
                return false;
            }
            else
            {
                bool? temp;
                //Jahre sind gleich - prüfe Monat
                if ((temp = GroesserGleichVergleichDateTime(vdt.Monat, dt.Month)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = GroesserGleichVergleichDateTime(vdt.Tag, dt.Day)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = GroesserGleichVergleichDateTime(vdt.Stunde, dt.Hour)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = GroesserGleichVergleichDateTime(vdt.Minute, dt.Minute)) != null)
                {
                    return (bool)temp;
                }
                else if ((temp = GroesserGleichVergleichDateTime(vdt.Sekunde, dt.Second)) != null)
                {
                    return (bool)temp;
                }
                else
                {
                    //alle Werte sind gleich 
                    return true;
                }
            }
        }

        /// <summary>
        /// Wenn keiner der den beiden Parameter einen Wert hat, dann wird true geliefert.
        /// Hat ein Parameter einen Wert, wird true geliefert.
        /// Haben beide Parameter einen gültgen Wert wird ein Vergleich mit einem DateTime-Objekt ausgeführt.
        /// </summary>
        /// <param name="eins"></param>
        /// <param name="zwei"></param>
        /// <returns></returns>
        private static bool? GroesserGleichVergleichDateTime(int? eins, int zwei)
        {
            // The DateTime side is never missing, so the early true comes only from vdt lacking
            // this part.
            if (eins == null)
            {
                return true;
            }
            else if (eins.Value > zwei)
            {
                return true;
            }
            else if (eins.Value < zwei)
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Follows the same scheme as the DateTime overload of &gt;=. For example, with vdt 202403
        /// and dt 2024-03-20, the months are equal, and the missing day then returns true.
        /// </summary>
        public static bool operator <=(VarDateTime vdt, DateTime dt)
        {
            if (vdt.Jahr < dt.Year)
            {
                return true;
            }
            else if (vdt.Jahr > dt.Year)
            {
                return false;
            }
            else
            {
                //Jahresgleichheit ist bereits oben behandelt

                bool? temp = KleinerGleichVergleichDateTime(vdt.Monat, dt.Month);
                if (temp != null)
                {
                    return (bool)temp;
                }

                temp = KleinerGleichVergleichDateTime(vdt.Tag, dt.Day);
                if (temp != null)
                {
                    return (bool)temp;
                }

                temp = KleinerGleichVergleichDateTime(vdt.Stunde, dt.Hour);
                if (temp != null)
                {
                    return (bool)temp;
                }

                temp = KleinerGleichVergleichDateTime(vdt.Minute, dt.Minute);
                if (temp != null)
                {
                    return (bool)temp;
                }

                // If vdt and dt match down to the second, the helper returns null and the values
                // count as equal, giving true.
                temp = KleinerGleichVergleichDateTime(vdt.Sekunde, dt.Second);
                if (temp != null)
                {
                    return (bool)temp;
                }
                else
                {
                    //alle Werte sind gleich 
                    return true;
                }
            }
        }

        /// <summary>
        /// Wenn keiner der den beiden Parameter einen Wert hat, dann wird true geliefert.
        /// Hat ein Parameter einen Wert, wird true geliefert.
        /// Haben beide Parameter einen gültgen Wert wird ein Vergleich mit einem DateTime-Objekt ausgeführt.
        /// </summary>
        /// <param name="eins"></param>
        /// <param name="zwei"></param>
        /// <returns></returns>
        private static bool? KleinerGleichVergleichDateTime(int? eins, int zwei)
        {
            if (eins == null)
            {
                return true;
            }
            else if (eins.Value < zwei)
            {
                return true;
            }
            else if (eins.Value > zwei)
            {
                return false;
            }
            return null;
        }
        #endregion
    }
}
