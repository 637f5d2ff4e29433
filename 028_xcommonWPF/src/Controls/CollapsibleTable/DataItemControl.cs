/*
 * Builds the cells of one table row as ContentPresenters: one value cell plus a details cell per
 * details column, all configured from the shared PropertyManager and ColumnManager. Initialize
 * subscribes to the manager's change events so template, binding, padding and alignment updates
 * reach presenters that already exist, and CleanUp detaches them again. Initialize must run before
 * FillContent, which reads PropertyManager. FillContent adds the value presenter and builds the
 * details presenters only if the row is already expanded. Otherwise they are built lazily on the
 * first Expanded event.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace x.common.WPF.Controls.CollapsibleTable
{
    internal class DataItemControl : DataItemPanel
    {
        private ContentPresenter _valueControl;
        private List<ContentPresenter> _detailsControls;

        public DataItemControl()
            : base()
        {
            Expanded += OnExpanded;
        }

        internal int MeasureIndexOfLastUse { get; set; }

        internal override void Initialize(ColumnManager columnManager, PropertyManager propertyManager)
        {
            base.Initialize(columnManager, propertyManager);

            // With a null manager no handlers are attached, and CleanUp's null check mirrors this.
            // Until CleanUp runs, the shared manager's events keep this control referenced.
            if (propertyManager != null)
            {
                PropertyManager.DataValueTemplateChanged += OnDataValueTemplateChanged;
                PropertyManager.DataValueBindingChanged += OnDataValueBindingChanged;
                propertyManager.CellArrangementChanged += OnCellArrangementChanged;
            }
        }

        internal override void CleanUp()
        {
            if (PropertyManager != null)
            {
                PropertyManager.DataValueTemplateChanged -= OnDataValueTemplateChanged;
                PropertyManager.DataValueBindingChanged -= OnDataValueBindingChanged;
                PropertyManager.CellArrangementChanged -= OnCellArrangementChanged;
            }

            base.CleanUp();
        }

        /// <summary>
        /// One event covers padding and alignment, so both are reapplied to every existing
        /// presenter. Presenters built later read the current values when created.
        /// </summary>
        private void OnCellArrangementChanged()
        {
            if (_valueControl != null)
            {
                _valueControl.Margin = PropertyManager.CellPadding;
                _valueControl.VerticalAlignment = PropertyManager.VerticalRowAlignment;
            }

            if (_detailsControls != null)
            {
                foreach (ContentPresenter contentPresenter in _detailsControls)
                {
                    contentPresenter.Margin = PropertyManager.CellPadding;
                    contentPresenter.VerticalAlignment = PropertyManager.VerticalRowAlignment;
                }
            }
        }

        private void OnDataValueBindingChanged()
        {
            if (_valueControl != null)
            {
                // Passing true turns a null DataValueBinding into an empty Binding, so the cell
                // shows the row's DataContext itself instead of losing its content.
                PropertyManager.SetBinding(_valueControl, ContentPresenter.ContentProperty, PropertyManager.DataValueBinding, true);
            }
        }

        private void OnDataValueTemplateChanged()
        {
            if (_valueControl != null)
            {
                _valueControl.ContentTemplate = PropertyManager.DataValueTemplate;
            }
        }

        private void OnExpanded(DataItemPanel dataItemPanel)
        {
            // Details are built once; later expansions reuse the same presenters rather than
            // adding duplicates.
            if (_detailsControls == null)
            {
                CreateDetailsControls();
            }
        }

        public void FillContent()
        {
            _valueControl = new ContentPresenter { ContentTemplate = PropertyManager.DataValueTemplate };
            _valueControl.Margin = PropertyManager.CellPadding;
            _valueControl.VerticalAlignment = PropertyManager.VerticalRowAlignment;
            Children.Add(_valueControl);
            PropertyManager.SetBinding(_valueControl, ContentPresenter.ContentProperty, PropertyManager.DataValueBinding, true);

            // A row created already expanded gets its details now, because no Expanded event will
            // follow.
            if (IsExpanded)
            {
                CreateDetailsControls();
            }
        }

        private void CreateDetailsControls()
        {
            // If a manager or the details column list is missing, _detailsControls stays null, so
            // a later Expanded event tries again.
            if (ColumnManager != null && ColumnManager.DataDetailsColumns != null && PropertyManager != null)
            {
                _detailsControls = new List<ContentPresenter>();

                for (int i = 0; i < ColumnManager.DataDetailsColumns.Count; i++)
                {
                    FixedColumnDefinition column = ColumnManager.DataDetailsColumns[i];
                    // Each details cell takes its template, value binding and horizontal alignment
                    // from its column. Padding and vertical alignment are shared with the value
                    // cell.
                    ContentPresenter contentPresenter = new ContentPresenter { ContentTemplate = column.ItemTemplate };
                    contentPresenter.HorizontalAlignment = column.HorizontalContentAlignment;
                    contentPresenter.Margin = PropertyManager.CellPadding;
                    contentPresenter.VerticalAlignment = PropertyManager.VerticalRowAlignment;
                    PropertyManager.SetBinding(contentPresenter, ContentPresenter.ContentProperty, column.ValueBinding, true);
                    // Tags the presenter with its position i in DataDetailsColumns, the same index
                    // used to pick its column.
                    SetDetailsColumn(contentPresenter, i);
                    Children.Add(contentPresenter);
                    _detailsControls.Add(contentPresenter);
                }
            }
        }
    }
}
