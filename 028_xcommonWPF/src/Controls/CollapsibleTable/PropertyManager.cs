/*
 * Holds the collapsible table's shared display settings (bindings, templates, brushes, padding,
 * alignment, member paths) as change-notifying properties built on ViewModelBase.SetProperty. Most
 * setters raise a dedicated Action event only when SetProperty returns true, so subscribers such
 * as row controls reapply just the affected setting. Several padding and alignment settings share
 * CellArrangementChanged, while border brushes, background and graph direction share
 * VisualPropertyChanged. Setting a border brush also rebuilds a frozen Pen at LineThickness.
 * Helper methods apply bindings to elements and read or write row objects through the configured
 * member paths.
 */
using x.common.WPF.Tools.Internal;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using x.common.WPF.ViewModel;
using x.common.Net.Extensions;

namespace x.common.WPF.Controls.CollapsibleTable
{
    public class PropertyManager : ViewModelBase
    {
        /// <summary>
        /// Reads each row's background brush through the member path in
        /// DataValueBackgroundBrushMemberPath.
        /// </summary>
        private readonly PropertyValueAccessor _dataValueBackgroundBrushAccessor = new PropertyValueAccessor();
        /// <summary>
        /// Writes each row's selection state through the member path in IsRowSelectedMemberPath.
        /// </summary>
        private readonly PropertyValueAccessor _isRowSelectedAccessor = new PropertyValueAccessor();

        private BindingBase _isLineHeaderBinding;
        private BindingBase _lineHeaderTextBinding;
        private Thickness _cellPadding;
        private Thickness _lineHeaderAdditionalPadding;
        private Thickness _rowCheckBoxMargin;
        private VerticalAlignment _rowCheckBoxVerticalAlignment;
        private VerticalAlignment _verticalRowAlignment;
        private bool _isRowSelectionEnabled;
        private bool _isRowEditorMode;
        private bool _isHoveredColumnHighlighted;
        private bool _isRecyclingColumnControls;
        private BindingBase _dataBinding;
        private BindingBase _dataValueBinding;
        private string _dataValueBackgroundBrushMemberPath;
        private BindingBase _isLineExpandableBinding;
        private BindingBase _isLineExpandedBinding;
        private DataTemplate _dataValueTemplate;
        private Brush _cellBorderBrush;
        private Brush _sectionBorderBrush;
        private Brush _dataAreaBackground;
        private Brush _dataColumnTitleBrush;
        private Brush _dataColumnSectionTitleBrush;
        private FontWeight _dataColumnTitleFontWeight;
        private HorizontalAlignment _dataColumnTitleHorizontalAlignment;
        private double _graphHeight;
        private DataTemplate _emptyCellTemplate;
        private bool _isGraphBackwards;
        private string _isRowSelectedMemberPath;
        private string _isRowHighlightedMemberPath;

        public BindingBase IsLineHeaderBinding
        {
            get
            {
                return _isLineHeaderBinding;
            }

            set
            {
                // The event is raised only after SetProperty accepts the value, so handlers that
                // read the property see the new binding.
                if (SetProperty(nameof(IsLineHeaderBinding), ref _isLineHeaderBinding, value))
                {
                    IsLineHeaderBindingChanged.CallIfNotNull();
                }
            }
        }

        public BindingBase LineHeaderTextBinding
        {
            get
            {
                return _lineHeaderTextBinding;
            }

            set
            {
                if (SetProperty(nameof(LineHeaderTextBinding), ref _lineHeaderTextBinding, value))
                {
                    LineHeaderTextBindingChanged.CallIfNotNull();
                }
            }
        }

        public Thickness CellPadding
        {
            get
            {
                return _cellPadding;
            }

            set
            {
                if (SetProperty(nameof(CellPadding), ref _cellPadding, value))
                {
                    // Shares CellArrangementChanged with the row checkbox margin and alignment and
                    // the vertical row alignment. Handlers cannot tell which setting changed, so
                    // they reapply all of them.
                    CellArrangementChanged.CallIfNotNull();
                }
            }
        }

        public Thickness LineHeaderAdditionalPadding
        {
            get
            {
                return _lineHeaderAdditionalPadding;
            }

            set
            {
                // No dedicated event is raised; consumers pick up the new padding only when they
                // next read it.
                SetProperty(nameof(LineHeaderAdditionalPadding), ref _lineHeaderAdditionalPadding, value);
            }
        }

        public Thickness RowCheckBoxMargin
        {
            get
            {
                return _rowCheckBoxMargin;
            }

            set
            {
                if (SetProperty(nameof(RowCheckBoxMargin), ref _rowCheckBoxMargin, value))
                {
                    CellArrangementChanged.CallIfNotNull();
                }
            }
        }

        public VerticalAlignment RowCheckBoxVerticalAlignment
        {
            get => _rowCheckBoxVerticalAlignment;
            set
            {
                if (SetProperty(nameof(RowCheckBoxVerticalAlignment), ref _rowCheckBoxVerticalAlignment, value))
                {
                    CellArrangementChanged.CallIfNotNull();
                }
            }
        }

        public VerticalAlignment VerticalRowAlignment
        {
            get
            {
                return _verticalRowAlignment;
            }

            set
            {
                if (SetProperty(nameof(VerticalRowAlignment), ref _verticalRowAlignment, value))
                {
                    CellArrangementChanged.CallIfNotNull();
                }
            }
        }

        public bool IsRowSelectionEnabled
        {
            get
            {
                return _isRowSelectionEnabled;
            }

            set
            {
                SetProperty(nameof(IsRowSelectionEnabled), ref _isRowSelectionEnabled, value);
            }
        }

        public bool IsRowEditorMode
        {
            get
            {
                return _isRowEditorMode;
            }

            set
            {
                SetProperty(nameof(IsRowEditorMode), ref _isRowEditorMode, value);
            }
        }

        public bool IsHoveredColumnHighlighted
        {
            get
            {
                return _isHoveredColumnHighlighted;
            }

            set
            {
                SetProperty(nameof(IsHoveredColumnHighlighted), ref _isHoveredColumnHighlighted, value);
            }
        }

        public bool IsRecyclingColumnControls
        {
            get => _isRecyclingColumnControls;
            // Like the other plain flags, this changes only through SetProperty and raises no
            // dedicated event.
            set => SetProperty(nameof(IsRecyclingColumnControls), ref _isRecyclingColumnControls, value);
        }

        public BindingBase DataBinding
        {
            get
            {
                return _dataBinding;
            }

            set
            {
                if (SetProperty(nameof(DataBinding), ref _dataBinding, value))
                {
                    DataBindingChanged.CallIfNotNull();
                }
            }
        }

        public BindingBase DataValueBinding
        {
            get
            {
                return _dataValueBinding;
            }

            set
            {
                if (SetProperty(nameof(DataValueBinding), ref _dataValueBinding, value))
                {
                    // DataItemControl rebinds its value presenter on this event.
                    DataValueBindingChanged.CallIfNotNull();
                }
            }
        }

        public string DataValueBackgroundBrushMemberPath
        {
            get
            {
                return _dataValueBackgroundBrushMemberPath;
            }

            set
            {
                // No event is raised because the path is read on every GetDataValueBackgroundBrush
                // call, so a change takes effect from the next call.
                SetProperty(nameof(DataValueBackgroundBrushMemberPath), ref _dataValueBackgroundBrushMemberPath, value);
            }
        }

        public BindingBase IsLineExpandableBinding
        {
            get
            {
                return _isLineExpandableBinding;
            }

            set
            {
                if (SetProperty(nameof(IsLineExpandableBinding), ref _isLineExpandableBinding, value))
                {
                    IsLineExpandableBindingChanged.CallIfNotNull();
                }
            }
        }

        public BindingBase IsLineExpandedBinding
        {
            get
            {
                return _isLineExpandedBinding;
            }

            set
            {
                if (SetProperty(nameof(IsLineExpandedBinding), ref _isLineExpandedBinding, value))
                {
                    IsLineExpandedBindingChanged.CallIfNotNull();
                }
            }
        }

        public DataTemplate DataValueTemplate
        {
            get
            {
                return _dataValueTemplate;
            }

            set
            {
                if (SetProperty(nameof(DataValueTemplate), ref _dataValueTemplate, value))
                {
                    DataValueTemplateChanged.CallIfNotNull();
                }
            }
        }

        public Brush CellBorderBrush
        {
            get
            {
                return _cellBorderBrush;
            }

            set
            {
                if (SetProperty(nameof(CellBorderBrush), ref _cellBorderBrush, value))
                {
                    // The pen is rebuilt from the new brush at LineThickness and frozen, so it can
                    // no longer be modified. CellPen stays null until this setter first accepts a
                    // value.
                    CellPen = new Pen(CellBorderBrush, LineThickness);
                    CellPen.Freeze();

                    VisualPropertyChanged.CallIfNotNull();
                }
            }
        }

        public Brush SectionBorderBrush
        {
            get
            {
                return _sectionBorderBrush;
            }

            set
            {
                if (SetProperty(nameof(SectionBorderBrush), ref _sectionBorderBrush, value))
                {
                    // Same as CellPen, but for section borders; SectionBorderPen is null until a
                    // brush is set.
                    SectionBorderPen = new Pen(SectionBorderBrush, LineThickness);
                    SectionBorderPen.Freeze();

                    VisualPropertyChanged.CallIfNotNull();
                }
            }
        }

        public Brush DataAreaBackground
        {
            get
            {
                return _dataAreaBackground;
            }

            set
            {
                if (SetProperty(nameof(DataAreaBackground), ref _dataAreaBackground, value))
                {
                    VisualPropertyChanged.CallIfNotNull();
                }
            }
        }

        public Brush DataColumnTitleBrush
        {
            get
            {
                return _dataColumnTitleBrush;
            }

            set
            {
                SetProperty(nameof(DataColumnTitleBrush), ref _dataColumnTitleBrush, value);
            }
        }

        public Brush DataColumnSectionTitleBrush
        {
            get
            {
                return _dataColumnSectionTitleBrush;
            }

            set
            {
                SetProperty(nameof(DataColumnSectionTitleBrush), ref _dataColumnSectionTitleBrush, value);
            }
        }

        public FontWeight DataColumnTitleFontWeight
        {
            get
            {
                return _dataColumnTitleFontWeight;
            }

            set
            {
                SetProperty(nameof(DataColumnTitleFontWeight), ref _dataColumnTitleFontWeight, value);
            }
        }

        public HorizontalAlignment DataColumnTitleHorizontalAlignment
        {
            get
            {
                return _dataColumnTitleHorizontalAlignment;
            }

            set
            {
                SetProperty(nameof(DataColumnTitleHorizontalAlignment), ref _dataColumnTitleHorizontalAlignment, value);
            }
        }

        public double GraphHeight
        {
            get
            {
                return _graphHeight;
            }

            set
            {
                // GraphHeight raises no dedicated event; consumers read it when they lay out the
                // graph.
                SetProperty(nameof(GraphHeight), ref _graphHeight, value);
            }
        }

        public DataTemplate EmptyCellTemplate
        {
            get
            {
                return _emptyCellTemplate;
            }

            set
            {
                SetProperty(nameof(EmptyCellTemplate), ref _emptyCellTemplate, value);
            }
        }

        public bool IsGraphBackwards
        {
            get
            {
                return _isGraphBackwards;
            }

            set
            {
                if (SetProperty(nameof(IsGraphBackwards), ref _isGraphBackwards, value))
                {
                    // CollapsibleTableGraphRenderer reads this flag each time it draws a
                    // backwards-facing arrow, so a redraw request follows the change.
                    VisualPropertyChanged.CallIfNotNull();
                }
            }
        }

        public string IsRowSelectedMemberPath
        {
            get
            {
                return _isRowSelectedMemberPath;
            }

            set
            {
                // These two member paths bypass SetProperty. The field is compared and assigned
                // directly, and only the dedicated event is raised. Setting the same string again
                // raises nothing.
                if (_isRowSelectedMemberPath != value)
                {
                    _isRowSelectedMemberPath = value;
                    IsRowSelectedMemberPathChanged.CallIfNotNull();
                }
            }
        }

        public string IsRowHighlightedMemberPath
        {
            get
            {
                return _isRowHighlightedMemberPath;
            }

            set
            {
                if (_isRowHighlightedMemberPath != value)
                {
                    _isRowHighlightedMemberPath = value;
                    IsRowHighlightedMemberPathChanged.CallIfNotNull();
                }
            }
        }

        /// <summary>
        /// A fixed thickness of 1 used for both border pens.
        /// </summary>
        public float LineThickness
        {
            get
            {
                return 1;
            }
        }

        public Pen CellPen { get; private set; }
        public Pen SectionBorderPen { get; private set; }

        /// <summary>
        /// Plain Action events carry no arguments; each is raised through CallIfNotNull, so having
        /// no subscribers is allowed.
        /// </summary>
        public event Action CellArrangementChanged;
        public event Action IsLineHeaderBindingChanged;
        public event Action LineHeaderTextBindingChanged;
        public event Action DataBindingChanged;
        public event Action DataValueBindingChanged;
        public event Action IsLineExpandableBindingChanged;
        public event Action IsLineExpandedBindingChanged;
        public event Action DataValueTemplateChanged;
        public event Action VisualPropertyChanged;
        public event Action IsRowSelectedMemberPathChanged;
        public event Action IsRowHighlightedMemberPathChanged;

        /// <summary>
        /// Three cases: a non-null binding is applied as is, so the same BindingBase instance is
        /// shared by every target. A null binding with the flag set becomes an empty Binding, which
        /// binds the property to the element's DataContext. A null binding without the flag clears
        /// any existing binding, and the property falls back to its local or default value.
        /// </summary>
        internal static void SetBinding(
            DependencyObject obj,
            DependencyProperty property,
            BindingBase dataBinding,
            bool useEmptyBindingIfNull = false)
        {
            if (dataBinding == null)
            {
                if (useEmptyBindingIfNull)
                {
                    BindingOperations.SetBinding(obj, property, new Binding());
                }
                else
                {
                    BindingOperations.ClearBinding(obj, property);
                }
            }
            else
            {
                BindingOperations.SetBinding(obj, property, dataBinding);
            }
        }

        internal Brush GetDataValueBackgroundBrush(object dataContext)
        {
            Brush brush = null;

            // Returns null without touching the accessor when no member path is configured or the
            // row has no data context.
            if (DataValueBackgroundBrushMemberPath != null && dataContext != null)
            {
                brush = _dataValueBackgroundBrushAccessor.GetPropertyValue<Brush>(dataContext, DataValueBackgroundBrushMemberPath, null);
            }

            return brush;
        }

        internal void SetRowSelected(object dataContext, bool value)
        {
            // Does nothing when no member path is configured or there is no row object, so
            // selection state is only written where a path names the target property.
            if (IsRowSelectedMemberPath != null && dataContext != null)
            {
                _isRowSelectedAccessor.SetPropertyValue(dataContext, IsRowSelectedMemberPath, value);
            }
        }
    }
}
