using System;
using System.Collections.Generic;
using System.Linq;

namespace x.common.Net.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Liefert den Wert zum Schlüssel oder fallback, wenn der Schlüssel fehlt.
        /// </summary>
        public static TValue GetOrFallback<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue fallback)
        {
            return dictionary.TryGetValue(key, out TValue value) ? value : fallback;
        }

        /// <summary>
        /// Die Folge, gefolgt von den weiteren Elementen.
        /// </summary>
        public static IEnumerable<T> And<T>(this IEnumerable<T> source, params T[] items)
        {
            return (source ?? Enumerable.Empty<T>()).Concat(items);
        }

        /// <summary>
        /// Das Element und alle seine Nachfahren, Tiefe zuerst.
        /// </summary>
        public static IEnumerable<T> Flatten<T>(this T root, Func<T, IEnumerable<T>> getChildren)
        {
            yield return root;
            foreach (T child in getChildren(root))
            {
                foreach (T descendant in child.Flatten(getChildren))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Ein Array der Elemente, oder null, wenn die Folge null oder leer ist.
        /// </summary>
        public static T[] ToArrayOrNull<T>(this IEnumerable<T> source)
        {
            T[] array = source?.ToArray();
            return array == null || array.Length == 0 ? null : array;
        }
    }

    public static class ActionExtensions
    {
        public static void CallIfNotNull(this Action action) => action?.Invoke();

        public static void CallIfNotNull<T>(this Action<T> action, T arg) => action?.Invoke(arg);

        public static void CallIfNotNull<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2) => action?.Invoke(arg1, arg2);
    }
}
