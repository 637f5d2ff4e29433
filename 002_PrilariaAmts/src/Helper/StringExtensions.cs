/*
 * Small string helpers for cutting text and for turning eight-digit yyyyMMdd strings into
 * dd.MM.yyyy.
 */
using System;

namespace Prilaria.Amts.Helper {
  static class StringExtensions {
    /// <summary>
    /// Null, empty or a negative length gives ""; a length past the end gives the whole string.
    /// </summary>
    public static String Left(this String s, int length) {
      if (string.IsNullOrEmpty(s)) {
        return ("");
      }
      length = Math.Min(s.Length, length);
      if (length < 0) {
        length = 0;
      }
      return s.Substring(0, length);
    }
    /// <summary>
    /// Input that is not exactly eight characters gives ""; a day or month of 00 becomes 01.
    /// </summary>
    public static string FromIso8601(this string s) {
      if (string.IsNullOrEmpty(s) || s.Length != 8) {
        return "";
      }
      string day  = s.Substring(6, 2);
      if (day == "00") {
        day = "01";
      }
      string month = s.Substring(4, 2);
      if (month == "00") {
        month = "01";
      }
      string year = s.Substring(0, 4);
      return day + "." + month + "." + year;
    }
  }
}
