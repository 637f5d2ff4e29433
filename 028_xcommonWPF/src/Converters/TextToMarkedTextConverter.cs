/*
 * Builds WPF inlines that highlight every match of one search term in a source text, ignoring case
 * under the current culture. values[0] is the text and values[1] the term, both read through
 * ToString. The indices from IndicesOf are walked in order, adding plain runs for the gaps,
 * highlighted runs for the matches and then the remaining tail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using x.common.Net.Extensions;
using Colors = x.common.WPF.Controls.Colors;

namespace x.common.WPF.Converters
{
    public class TextToMarkedTextConverter : IMultiValueConverter
    {
        private static TextToMarkedTextConverter _instance;

        private Brush _highlightBrush = Colors.LightWelsarixPetrolBrush;

        /// <summary>
        /// Setting it on the shared Instance changes the highlight for every later conversion
        /// through that instance.
        /// </summary>
        public Brush HighlightBrush
        {
            get { return _highlightBrush; }
            set { _highlightBrush = value; }
        }

        public static TextToMarkedTextConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TextToMarkedTextConverter();
                }
                return _instance;
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var sourceText = values[0] == null ? string.Empty : values[0].ToString();
            var searchText = values[1] == null ? string.Empty : values[1].ToString();

            if (string.IsNullOrEmpty(searchText) ||
                string.IsNullOrEmpty(sourceText))
            {
                // With nothing to search for, the whole text comes back as one plain run; an empty
                // source yields a single empty run.
                return new Inline[] { new Run(sourceText) };
            }

            var indices = sourceText.IndicesOf(searchText, false, StringComparison.CurrentCultureIgnoreCase);

            var inlines = new List<Inline>();

            var position = 0;

            foreach (var index in indices)
            {
                if (position < index)
                {
                    inlines.Add(new Run(sourceText.Substring(position, index - position)));
                }
                inlines.Add(new Run(sourceText.Substring(index, searchText.Length))
                {
                    Background = _highlightBrush
                });
                // Example: with indices 0 and 3 for the term "ab" in "abcab", this gives a
                // highlighted "ab", a plain "c" and a highlighted "ab", and position ends at 5.
                position = index + searchText.Length;
            }
            if (position < sourceText.Length)
            {
                inlines.Add(new Run(sourceText.Substring(position)));
            }

            return inlines;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
