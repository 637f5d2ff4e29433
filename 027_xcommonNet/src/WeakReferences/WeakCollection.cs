/*
 * Holds weak references in a list and drops the dead ones before each Add and Remove. Items and
 * Contains read only the live targets, without purging.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace x.common.Net.WeakReferences
{
    /// <summary>
    /// Sammlung, die ihre Elemente nur schwach referenziert; eingesammelte Elemente fallen heraus.
    /// </summary>
    public class WeakCollection<T> where T : class
    {
        private readonly List<WeakReference<T>> _items = new List<WeakReference<T>>();

        public void Add(T item)
        {
            Purge();
            _items.Add(new WeakReference<T>(item));
        }

        public bool Remove(T item)
        {
            Purge();
            // RemoveAll drops every reference to the item, so an item added twice is removed at
            // once.
            return _items.RemoveAll(r => r.TryGetTarget(out T target) && ReferenceEquals(target, item)) > 0;
        }

        public bool Contains(T item) => Items.Any(i => ReferenceEquals(i, item));

        /// <summary>
        /// The live targets are copied into a new list, so callers can enumerate it while the
        /// collection changes.
        /// </summary>
        public IEnumerable<T> Items => _items.Select(r => r.TryGetTarget(out T target) ? target : null).Where(t => t != null).ToList();

        private void Purge() => _items.RemoveAll(r => !r.TryGetTarget(out _));
    }
}
