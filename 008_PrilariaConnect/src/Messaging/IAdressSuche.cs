using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prilaria.Connect.Messaging
{
    /// <summary>
    /// Address lookup for message recipients; errors come back in the result instead of as
    /// exceptions.
    /// </summary>
    public interface IAdressSuche
    {
        /// <summary>
        ///     Liefert basierend auf den übergebenen Suchparametern die Anschlusskennungen
        ///     in einer Liste.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns>
        ///     Item1 ist eine Liste, die Anschlusskennungen, die zu den Suchparametern passen.
        ///     Item2 ist ein leerer String (""), wenn kein Fehler aufgetreten ist.
        ///     Wenn bei der Suche ein Fehler aufgetreten ist, ist Item2 der Fehlertext.
        /// </returns>
        Task<System.Tuple<List<KimUser>, string>> Search(SuchParameter filter);
    }
}
