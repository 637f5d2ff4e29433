/*
 * Stores window and display preferences for a thumbnail view, which ILocalSettingsProvider loads
 * and saves; when SortDirection is unset it is Ascending, the enum's zero value.
 */
using System.ComponentModel;

namespace x.archiv.Contract.Dtos.Settings
{
    public class ThumbnailSettings
    {
        public bool Topmost { get; set; }
        public string WindowStyle { get; set; }

        public string SortProperty { get; set; }
        public ListSortDirection SortDirection { get; set; }
        public bool IsBeschreibungVisible { get; set; } = false;
        public bool ThumbsAreFullyVisible { get; set; } = false;
        public bool GroupByDate { get; set; }
    }
}
