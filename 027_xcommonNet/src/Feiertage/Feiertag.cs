using System;
using System.Collections.Generic;
using System.Linq;
using x.common.Net.Enums;

namespace x.common.Net.Feiertage
{
    /// <summary>
    /// Repräsentiert einen Feiertag
    /// </summary>
    internal class Feiertag
    {
        #region Felder
        /// <summary>
        /// Compared by its date part only in isFeiertag.
        /// </summary>
        private        DateTime             _datum;
        private List<BundeslaenderEnum> _bundeslaender;
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Fixed-date holiday. The list names the states where it applies, and Bundesweit stands
        /// for all of them.
        /// </summary>
        internal Feiertag(
            DateTime            datum,
            List<BundeslaenderEnum> bundeslaender)
        {
            _datum        = datum;
            _bundeslaender = bundeslaender;
        }

        /// <summary>
        /// Easter-relative holiday, differenz days after Easter Sunday; a negative value lies
        /// before it.
        /// </summary>
        internal Feiertag(
            DateTime            ostersonntag,
            int                 differenz,
            List<BundeslaenderEnum> bundeslaender)
        {
            _datum        = ostersonntag.AddDays(differenz);
            _bundeslaender = bundeslaender;
        }
        #endregion

        /// <summary>
        /// Prüft, ob der übergebene Tag ein Feiertag ist
        /// </summary>
        /// <param name="datum">Datum, welches geprüft werden soll</param>
        /// <param name="bundesland">Das gewünschte Bundesland. Wird kein Bundesland bestimmt, wird nur geprüft, ob es sich um einen bundesweiten Feiertag handelt.</param>
        /// <returns>Gibt true zurück, wenn die Datumsteile übereinstimmen und der Feiertag bundesweit oder im übergebenen Bundesland gilt.</returns>
        internal bool isFeiertag(DateTime datum, BundeslaenderEnum bundesland)
        {
            // A holiday listed as Bundesweit matches any requested state. Passing Bundesweit as
            // the state matches only such holidays.
            return _datum.Date == datum.Date && (_bundeslaender.Contains(BundeslaenderEnum.Bundesweit) || _bundeslaender.Contains(bundesland));
        }
    }
}
