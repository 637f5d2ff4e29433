/*
 * Builds WPF inlines that highlight every match of several search terms in a source text, ignoring
 * case under the current culture. Convert collects the match positions of each non-empty term into
 * a sorted map from start index to longest match length. GetInlines then walks that map in order,
 * emitting plain runs for gaps and highlighted runs for matches, and merges overlaps. With the
 * parameter "StartsWith", a term only matches at the start of the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using x.common.Net.Extensions;
using Colors = x.common.WPF.Controls.Colors;

namespace x.common.WPF.Converters
{
    public class ExtendedTextToMarkedTextConverter : IMultiValueConverter
    {
        private static ExtendedTextToMarkedTextConverter _instance;

        private readonly Brush _highlightBrush = Colors.MediumLightWelsarixGreenBrush;

        public static ExtendedTextToMarkedTextConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ExtendedTextToMarkedTextConverter();
                }
                return _instance;
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var sourceText = values[0] == null ? string.Empty : values[0].ToString();
            // The second value must be a string array; any other type becomes null through the as
            // cast, and the source comes back with no highlight.
            var searchTexts = values[1] == null ? null : values[1] as string[];

            var isStartsWith = false;

            if (parameter is string type && type.Equals("StartsWith", StringComparison.OrdinalIgnoreCase))
            {
                isStartsWith = true;
            }

            if (searchTexts == null ||
                searchTexts.Any() == false ||
                string.IsNullOrEmpty(sourceText))
            {
                return new List<Inline>{new Run(sourceText)};
            }

            // Sorted by start index so the inlines come out left to right. When two terms start at
            // the same index, the longer length wins, e.g. "ab" and "abc" at index 0 store 3.
            var indices = new SortedDictionary<int, int>();

            foreach (var searchText in searchTexts)
            {
                if (string.IsNullOrEmpty(searchText))
                {
                    continue;
                }

                var localIndices = GetIndicesPerSearchText(sourceText, searchText, isStartsWith);

                var indexLength = searchText.Length;

                foreach (var index in localIndices)
                {
                    if (indices.ContainsKey(index))
                    {
                        if (indices[index] < indexLength)
                        {
                            indices[index] = indexLength;
                        }
                    }
                    else
                    {
                        indices.Add(index, indexLength);
                    }
                }
            }
            
            return GetInlines(sourceText, indices);
        }

        private static IEnumerable<int> GetIndicesPerSearchText(string sourceText, string searchText, bool isStartsWith)
        {
            if (isStartsWith)
            {
                if (sourceText.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase))
                {
                    // A one-element int array holds the single match index 0.
                    return new int[1];
                }
                return new int[0];
            }
            return sourceText.IndicesOf(searchText, false, StringComparison.CurrentCultureIgnoreCase);

        }

        private List<Inline> GetInlines(string sourceText, SortedDictionary<int, int> indices)
        {
            var inlines = new List<Inline>();

            var position = 0;

            // position marks how far the text has been emitted. Each entry either starts a
            // highlight at position, extends a highlight over text not yet emitted, or adds
            // nothing when it lies wholly inside an earlier match.
            foreach (var index in indices)
            {
                if (position < index.Key)
                {
                    var run = index.Key - position;

                    inlines.Add(new Run(sourceText.Substring(position, run)));

                    position += run;
                }

                if (position == index.Key)
                {
                    var searchText = index.Value;
                    inlines.Add(new Run(sourceText.Substring(index.Key, searchText))
                    {
                        Background = _highlightBrush
                    });
                    position += searchText;
                } 
                else if (position > index.Key &&
                         index.Key + index.Value > position)
                {
                    var run = index.Key + index.Value - position;

                    inlines.Add(new Run(sourceText.Substring(position, run))
                    {
                        Background = _highlightBrush
                    });

                    position += run;
                }
            }

            // Emits the text after the last match, or the whole text when no term matched.
            if (position < sourceText.Length)
            {
                inlines.Add(new Run(sourceText.Substring(position)));
            }

            return inlines;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object [0];
        }
    }
}
