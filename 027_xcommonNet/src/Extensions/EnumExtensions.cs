/*
 * Bit-flag helpers for enums. Two of them OR one enum value with another, and one splits a
 * combined value into the single flags it contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace x.common.Net.Extensions
{
    public static class EnumExtensions
    {
        public static T Combine<T> (this Enum enum1, T enum2)
        {
            try
            {
                // Unboxing through object to int works only for enums whose underlying type is
                // int. Any other underlying type throws, and that exception is wrapped in the
                // ArgumentException below.
                return (T)(object) ((int) (object) enum1 | (int) (object) enum2);
            }
            catch (Exception ex) 
            {
                throw new ArgumentException(
                    $"Could not add value from enumerated type '{typeof (T).Name}'.", ex);
            }
        }

        public static T Combine64Bit<T> (this Enum enum1, T enum2)
        {
            try
            {
                // Converting to long accepts more underlying types than int. Enum.ToObject then
                // rebuilds the result as enum1's own type before the cast to T.
                return (T)Enum.ToObject(enum1.GetType(), Convert.ToInt64(enum1) | Convert.ToInt64(enum2));
            }
            catch (Exception ex) 
            {
                throw new ArgumentException(
                    $"Could not add value from enumerated type '{typeof (T).Name}'.", ex);
            }
        }

        public static IEnumerable<T> Split<T>(this T values) where T : struct, IComparable, IFormattable, IConvertible
        {
            var valuesAsInt = (int)(object)values;
            var splitter = 1;

            // Tests bits from the lowest upward. Each set bit is cleared and yielded on its own,
            // and the loop stops once no bits remain. For example, 5 yields 1 and then 4.
            while (valuesAsInt != 0)
            {
                if ((valuesAsInt & splitter) == splitter)
                {
                    valuesAsInt &= ~splitter;
                    yield return (T)(object)splitter;
                }

                splitter <<= 1;
            }
        }
    }
}
