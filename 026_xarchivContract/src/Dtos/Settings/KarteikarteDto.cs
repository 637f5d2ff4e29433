/*
 * Holds two Rueckschrieb flags and ten category slots, Kat0 to Kat9; GetUniqueCategories collapses
 * the slots into an ordered list through AddCategroyToUsedList, which drops blank entries and
 * repeated ones.
 */
using System.Collections.Generic;

namespace x.archiv.Contract.Dtos.Settings
{
    public class KarteikarteDto
    {
        public bool CreateRueckschriebForExaminationDate { get; set; } = false;
        public bool CreateRueckschriebForSaveDate { get; set; } = false;

        public string? Kat0 { set; get; }
        public string? Kat1 { set; get; }
        public string? Kat2 { set; get; }
        public string? Kat3 { set; get; }
        public string? Kat4 { set; get; }
        public string? Kat5 { set; get; }
        public string? Kat6 { set; get; }
        public string? Kat7 { set; get; }
        public string? Kat8 { set; get; }
        public string? Kat9 { set; get; }

        /// <summary>
        /// Reads the slots from Kat0 to Kat9, so the first occurrence fixes each category's
        /// position; e.g. Kat0 = "A", Kat1 = null, Kat2 = "B", Kat3 = "A" gives ["A", "B"], and
        /// all-blank slots give an empty list, not null.
        /// </summary>
        public List<string> GetUniqueCategories()
        {
            List<string> categories = [];
            AddCategroyToUsedList(Kat0, categories);
            AddCategroyToUsedList(Kat1, categories);
            AddCategroyToUsedList(Kat2, categories);
            AddCategroyToUsedList(Kat3, categories);
            AddCategroyToUsedList(Kat4, categories);
            AddCategroyToUsedList(Kat5, categories);
            AddCategroyToUsedList(Kat6, categories);
            AddCategroyToUsedList(Kat7, categories);
            AddCategroyToUsedList(Kat8, categories);
            AddCategroyToUsedList(Kat9, categories);
            return categories;
        }

        private void AddCategroyToUsedList(string category, List<string> categories)
        {
            // Null, empty and whitespace-only slots are skipped, but the text that is kept is not
            // trimmed.
            if (!string.IsNullOrWhiteSpace(category))
            {
                // List.Contains compares case-sensitively, so "A" and "a" are both kept.
                if (!categories.Contains(category))
                    categories.Add(category);
            }
        }
    }
}
