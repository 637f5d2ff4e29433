/*
 * Adds a sequence to an ObservableCollection one item at a time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Prilaria.Common
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Fügt alle Elemente der Reihe nach hinzu.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> elemente)
        {
            // Each Add raises its own CollectionChanged event, so n elements produce n
            // notifications.
            foreach (var element in elemente)
            {
                collection.Add(element);
            }
        }
    }
}
