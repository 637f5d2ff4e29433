using System;
using System.Collections.Generic;
using System.IO;

namespace Prilaria.Common
{
    /// <summary>
    /// Eigenschaften im Elwin-Textformat: eine Zeile je Eintrag "Schluessel=Wert".
    /// </summary>
    public class SlProperties
    {
        private readonly SortedDictionary<string, string> _eintraege = new SortedDictionary<string, string>();

        /// <summary>
        /// Ersetzt alle Einträge durch die Zeilen von <paramref name="text"/>. Zeilen ohne "=" an
        /// zweiter oder späterer Stelle werden übergangen; nur das erste "=" trennt.
        /// </summary>
        public void Load(string text)
        {
            _eintraege.Clear();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            using (var reader = new StringReader(text))
            {
                string zeile;
                while ((zeile = reader.ReadLine()) != null)
                {
                    int pos = zeile.IndexOf('=');
                    if (pos > 0)
                    {
                        _eintraege[zeile.Substring(0, pos)] = zeile.Substring(pos + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Schreibt alle Einträge nach Schlüssel sortiert, je Zeile "Schluessel=Wert".
        /// </summary>
        public string Store()
        {
            var zeilen = new List<string>();
            foreach (var paar in _eintraege)
            {
                zeilen.Add(paar.Key + "=" + paar.Value);
            }

            return string.Join(Environment.NewLine, zeilen);
        }

        /// <summary>
        /// Wert zum Schlüssel oder null.
        /// </summary>
        public string GetProperty(string key)
        {
            _eintraege.TryGetValue(key, out var wert);
            return wert;
        }

        public void SetProperty(string key, string value)
        {
            _eintraege[key] = value;
        }

        public IDictionary<string, string> GetDictionary()
        {
            return _eintraege;
        }
    }
}
