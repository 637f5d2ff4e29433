/*
 * Holds the settings for one fixed column of a collapsible table, with defaults set in the
 * constructor. Width and Visibility raise change notifications through SetProperty, while the
 * other settings are plain properties. Per-item values for the line below and the background brush
 * are read from each row item by member path, each through its own PropertyValueAccessor.
 */
using System.CodeDom;
using System.Windows;
using System.Windows.Media;
using x.common.WPF.Tools.Internal;
using x.common.WPF.ViewModel;

namespace x.common.WPF.Controls.CollapsibleTable
{
    public class FixedColumnDefinition : ViewModelBase
    {
        private GridLength _width;
        private Visibility _visibility = Visibility.Visible;
        /// <summary>
        /// Each member path gets its own accessor instance, so the line-below and background
        /// lookups never share one.
        /// </summary>
        private readonly PropertyValueAccessor _hasLineBelowAccessor = new PropertyValueAccessor();
        private readonly PropertyValueAccessor _backgroundBrushAccessor = new PropertyValueAccessor();

        public FixedColumnDefinition()
        {
            HasLineBefore = true;
            MaxWidth = double.PositiveInfinity;
            VerticalAlignmentInExpandedRow = VerticalAlignment.Bottom;
            HorizontalHeaderAlignment = HorizontalAlignment.Left;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            TitleFontWeight = FontWeights.Normal;
            // NaN rather than zero, so any numeric comparison against it is false until a real
            // width is assigned.
            WidthOfWidestContent = double.NaN;
        }

        public string Title { get; set; }

        public GridLength Width
        {
            get { return _width; }
            // Only Width and Visibility notify listeners; assigning the auto-properties below
            // raises no change notification.
            set { SetProperty("Width", ref _width, value); }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set { SetProperty("Visibility", ref _visibility, value); }
        }

        public double MinWidth { get; set; }
        public double MaxWidth { get; set; }
        
        public System.Windows.Data.BindingBase ValueBinding { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public bool HasLineBefore { get; set; }

        public string HasLineBelowMemberPath { get; set; }

        public Brush BackgroundBrush { get; set; }

        public string BackgroundBrushMemberPath { get; set; }

        public VerticalAlignment VerticalAlignmentInExpandedRow { get; set; }

        public HorizontalAlignment HorizontalHeaderAlignment { get; set; }

        public HorizontalAlignment HorizontalContentAlignment { get; set; }

        public FontWeight TitleFontWeight { get; set; }

        internal double WidthOfWidestContent { get; set; }

        internal bool HasLineBelow(object item)
        {
            // Reads the bool at HasLineBelowMemberPath from the given row item through the
            // dedicated accessor.
            return _hasLineBelowAccessor.GetPropertyValue<bool>(item, HasLineBelowMemberPath, true);
        }

        internal Brush GetBackgroundBrush(object item)
        {
            Brush backgroundBrush = null;
            // A member path takes precedence: once it is set, the fixed BackgroundBrush is ignored
            // even if the item lookup returns null.
            if (BackgroundBrushMemberPath == null)
            {
                backgroundBrush = BackgroundBrush;
            }
            else
            {
                backgroundBrush = _backgroundBrushAccessor.GetPropertyValue<Brush>(item, BackgroundBrushMemberPath, null);
            }
            return backgroundBrush;
        }
    }
}
