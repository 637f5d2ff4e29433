/*
 * Base for enumeration-like classes whose instances carry a code, display name, description, code
 * system, level and type, all fixed at construction. A derived class T exposes its values as
 * public static fields; GetAll reads those fields by reflection, and FromCode and FromDisplayName
 * search that sequence through Parse, throwing when nothing matches. Equality, hashing and
 * ordering use only Code, with equality also requiring the same runtime type, and ToString returns
 * the display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prilaria.TI.Konnektor
{
    public abstract class IheValueEnum : IComparable
    {
        public string Code { get; private set; }
        public string DisplayName { get; private set; }
        public string Beschreibung { get; private set; }
        public string CodeSystem { get; private set; }
        public string Level { get; private set; }
        public string Type { get; private set; }

        protected IheValueEnum(string code, string name, string beschreibung, string codesystem, string level, string type)
        {
            this.Code = code;
            this.DisplayName = name;
            this.Beschreibung = beschreibung;
            this.CodeSystem = codesystem;
            this.Level = level;
            this.Type = type;
        }

        public override string ToString()
        {
            return this.DisplayName;
        }

        /// <summary>
        /// Only public static fields declared on T itself are read, not those inherited from a base
        /// class. Each such field must hold a T, or Cast throws InvalidCastException when the
        /// result is enumerated. The sequence is lazy, so reflection runs again on each
        /// enumeration.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : IheValueEnum
        {
            var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);

            return fields.Select(f => f.GetValue(null)).Cast<T>();
        }

        /// <summary>
        /// Two instances are equal only if their runtime types are the same and their codes match
        /// by ordinal string comparison, so values of two derived classes with the same code are
        /// not equal. Code must not be null on this instance, or the comparison throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as IheValueEnum;

            if (other == null)
            {
                return false;
            }

            var typeMatches = this.GetType().Equals(obj.GetType());
            var valueMatches = this.Code.Equals(other.Code);
            
            return typeMatches && valueMatches;
        }

        /// <summary>
        /// Hashes Code alone, which agrees with Equals: equal instances share a code, and instances
        /// of different types with the same code merely collide.
        /// </summary>
        public override int GetHashCode()
        {
            return Code.GetHashCode();
        }

        public static T FromCode<T>(string code) where T : IheValueEnum
        {
            return Parse<T, string>(code, "code", item => item.Code == code);
        }

        public static T FromDisplayName<T>(string displayName) where T : IheValueEnum
        {
            return Parse<T, string>(displayName, "display name", item => item.DisplayName == displayName);
        }

        /// <summary>
        /// K only carries the searched value into the error message; the predicate does the
        /// matching. If several fields share a code or name, the first one in reflection order
        /// wins.
        /// </summary>
        private static T Parse<T, K>(K value, string description, Func<T, bool> predicate) where T : IheValueEnum
        {
            var matchingItem = GetAll<T>().FirstOrDefault(predicate);
            if (matchingItem == null)
                throw new InvalidOperationException(string.Format("'{0}' is not a valid {1} in {2}", value, description, typeof(T)));
            return matchingItem;
        }

        /// <summary>
        /// Orders by Code using culture-sensitive string comparison; other must be an IheValueEnum,
        /// otherwise the cast throws.
        /// </summary>
        public int CompareTo(object other)
        {
            return this.Code.CompareTo(((IheValueEnum)other).Code);
        }

        public string GetValue()
        {
            return this.Code;
        }
    }
}
