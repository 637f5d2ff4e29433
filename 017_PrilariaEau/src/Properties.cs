/*
 * Stores string key/value pairs parsed from and written back to "key=value" lines, kept sorted by
 * key. Load replaces all current contents. Store writes every pair in key order, joined by
 * Environment.NewLine, with no trailing newline. The static helpers run a full Load, read or
 * modify, then Store. A round trip therefore drops skipped lines and reorders keys.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Prilaria.Eau
{
    public class Properties
    {

        private SortedDictionary<string, string> dicInternal = new SortedDictionary<string, string>();

        public string this[string index]
        {
            // Reading a missing key through the indexer returns null rather than throwing.
            get { return GetProperty(index); }
            set { SetProperty(index, value); }
        }

        public Properties()
        {
        }

        public Properties(string input)
        {
            Load(input);
        }

        public void Load(string input)
        {
            // Existing entries are cleared first, so a second Load does not merge with the earlier
            // one.
            dicInternal.Clear();
            if (!string.IsNullOrWhiteSpace(input))
            {
                var reader = new StringReader(input);
                var nextLined = reader.ReadLine();
                while (nextLined != null)
                {
                    if (!string.IsNullOrWhiteSpace(nextLined))
                    {
                        var pos = nextLined.IndexOf("=");
                        // Only the first '=' separates key from value. "b=x=y" gives key "b" and
                        // value "x=y". Lines with no '=' or starting with '=' are skipped, and
                        // neither key nor value is trimmed.
                        if (pos > 0)
                        {
                            var key = nextLined.Substring(0, pos);
                            var value = nextLined.Substring(pos + 1);
                            // Indexer assignment means a later line with the same key overwrites
                            // the earlier one.
                            dicInternal[key] = value;
                        }
                    }

                    nextLined = reader.ReadLine();
                }
            }
        }

        public string Store()
        {
            var liste = new List<string>();
            foreach (KeyValuePair<string, string> paar in dicInternal)
            {
                liste.Add($"{paar.Key}={paar.Value}");
            }

            return String.Join(Environment.NewLine, liste);
        } 
        
        public string GetProperty(string key)
        {
            dicInternal.TryGetValue(key, out var wert);
            return wert;
        }

        public string GetProperty(string key, string defaultValue)
        {
            // wert stays null for a missing key, which falls through to defaultValue. A key
            // explicitly stored as null also gets the default.
            dicInternal.TryGetValue(key, out var wert);
            if (wert == null)
            {
                return defaultValue;
            }

            return wert;
        }

        public void SetProperty(string key, string value)
        {
            dicInternal[key] = value;
        }

        public IDictionary<string, string> GetDictionary()
        {
            // Returns the internal dictionary itself, so changes made through it alter this
            // instance.
            return dicInternal;
        }

        public static string GetPropertyFromString(string input, string key)
        {
            var props = new Properties();
            props.Load(input);
            return props.GetProperty(key);
        }
        public static string GetPropertyFromString(string input, string key, string defaultValue)
        {
            var props = new Properties();
            props.Load(input);
            return props.GetProperty(key, defaultValue);
        }

        public static string SetPropertyToString(string input, string key, string value)
        {
            var props = new Properties();
            props.Load(input);
            props.SetProperty(key, value);
            return props.Store();
        }
    }
}
