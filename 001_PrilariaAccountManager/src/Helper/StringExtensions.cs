/*
 * Adds Left, which returns up to the first length chars of a string; null, empty or negative
 * lengths give "".
 */
using System;

namespace Prilaria.AccountManager.Helper
{
    static class StringExtensions
    {
        public static string Left(this string s, int length)
        {
            if (String.IsNullOrEmpty(s)) return "";
            length = Math.Min(s.Length, length);
            if (length < 0) length = 0;
            return s.Substring(0, length);
        }
    }
}
