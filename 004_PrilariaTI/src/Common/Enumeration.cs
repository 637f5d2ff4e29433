namespace Prilaria.TI.Common {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Base Klasse für Enumerations
    /// </summary>
    public abstract class Enumeration : IComparable {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Beschreibung { get; private set; }

        /// <summary>
        /// Initialisiert eine Enumeration
        /// </summary>
        /// <param name="id">Id wie im Standard definiert</param>
        protected Enumeration(string id, string name, string beschreibung) {
            Id = id;
            Name = name;
            Beschreibung = beschreibung;
        }

        /// <summary>
        /// Gibt den Namen zurück
        /// </summary>
        public override string ToString() {
            return Name;
        }

        /// <summary>
        /// GetAll
        /// </summary>
        public static IEnumerable<T> GetAll<T>()
            where T : Enumeration {
            // Only public static fields declared on T itself are returned, not those on a base
            // class. A public static field of another type makes Cast<T> throw.
            var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
            return fields.Select(f => f.GetValue(null)).Cast<T>();
        }

        /// <summary>
        /// Vergleicht auf Typ und Id
        /// </summary>
        public override bool Equals(object obj) {
            var otherValue = obj as Enumeration;
            if (otherValue == null)
                return false;
            // Equality needs the same runtime type as well as the same Id, so two subclasses
            // sharing an Id differ. Hashing by Id alone stays consistent with this.
            var typeMatches = GetType().Equals(obj.GetType());
            var valueMatches = Id.Equals(otherValue.Id);
            return typeMatches && valueMatches;
        }

        /// <summary>
        /// GetHashCode
        /// </summary>
        public override int GetHashCode() {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Sucht aus Angebotenen Enumeration die displayName
        /// </summary>
        public static T FromDisplayName<T>(string displayName)
            where T : Enumeration {
            // Matches on Name, not Id. If nothing matches, Parse throws InvalidOperationException
            // rather than returning null.
            var matchingItem = Parse<T, string>(displayName, "display name", item => item.Name == displayName);
            return matchingItem;
        }

        /// <summary>
        /// Sucht und gibt gefunde Enumeration zurück.
        /// </summary>
        private static T Parse<T, K>(K value, string description, Func<T, bool> predicate)
            where T : Enumeration {
            var matchingItem = GetAll<T>().FirstOrDefault(predicate);

            if (matchingItem == null)
                throw new InvalidOperationException(string.Format("'{0}' is not a valid {1} in {2}", value, description, typeof(T)));

            return matchingItem;
        }

        /// <summary>
        /// CompareTo
        /// </summary>
        public int CompareTo(object other) {
            // other must be an Enumeration. Ordering uses culture-sensitive string comparison of
            // Id.
            return Id.CompareTo(((Enumeration)other).Id);
        }
    }
}
