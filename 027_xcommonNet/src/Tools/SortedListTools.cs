using System;
using System.Collections.Generic;

namespace x.common.Net.Tools
{
    public static class SortedListTools
    {
        /// <summary>
        /// Sortiert das Item in die Liste. Eingefügt wird hinter Items gleichen Werts.
        /// Benutztes Sortierverfahren ist ein binäres einsortieren.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="item"></param>
        /// <param name="comparison"></param>
        public static void Insert<T>(this IList<T> list, T item, Comparison<T> comparison)
        {
            // The list must already be sorted by the same comparison. For an empty list,
            // upperBound is -1, so the item is inserted at index 0.
            Insert(list, item, comparison, 0, list.Count - 1);
        }

        /// <summary>
        /// Sortiert das Item in die Liste. Eingefügt wird hinter Items gleichen Werts.
        /// Benutztes Sortierverfahren ist ein binäres einsortieren.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="item"></param>
        /// <param name="comparison"></param>
        /// <param name="lowerBound">für rekursives Einsortieren: bereits geprüfte untere Schranke des Indexes, der zu prüfen ist; am Anfang ist es 1. Element</param>
        /// <param name="upperBound">für rekursives Einsortieren: bereits geprüfte obere Schranke des Indexes, der zu prüfen ist; am Anfang ist es letztes Element</param>
        public static void Insert<T>(this IList<T> list, T item, Comparison<T> comparison, int lowerBound, int upperBound)
        {
            // The bounds are inclusive. When they cross, lowerBound is the insertion index.
            if (upperBound < lowerBound) //nichts zu vergleichen -> einfügen
            {
                list.Insert(lowerBound, item);
                return;
            }

            while (true)
            {
                // For example, with bounds 0..6 the center is 3. Only the half that can still hold
                // the position is kept.
                int center = (lowerBound + upperBound) / 2; //Kasse machen: Mitte

                int comparisonResult = comparison(item, list[center]); //Item an der Mitte prüfen

                if (comparisonResult == 0)
                {                                        //Item gleich Liste[Mitte] --> hinter gleichen Items einfügen
                    // The scan moves only forward from the hit, so the item lands after every
                    // equal item that follows the center. Equal items before the center are
                    // already in front.
                    center++;
                    while (center < list.Count && comparison(item, list[center]) == 0)
                    {
                        center++;
                    }
                    list.Insert(center, item);
                    return;
                }
                if (comparisonResult < 0)
                {
                    // When the item is smaller and nothing lies below the center, the center
                    // itself is the slot, which shifts the larger element right.
                    if (lowerBound == center)
                    { //Item < Liste[Center], und im Unteren ist nichts mehr
                        list.Insert(center, item);
                        return;
                    }

                    upperBound = center - 1;
                    continue;
                }
                // When the item is greater and the center is the last candidate, it goes right
                // after the center.
                if (upperBound == center)
                { //Item > Liste[Center], und im Oberen ist nichts mehr
                    list.Insert(center + 1, item);
                    return;
                }

                lowerBound = center + 1;
            } //while
        }
    }
}
