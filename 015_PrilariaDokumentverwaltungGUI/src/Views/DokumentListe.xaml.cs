/*
 * Handles the mouse on the document grid. A left press stores where it began, and a later move
 * with the button still held, once it has gone past the system's drag distance, starts a link drag
 * of the selected Dokument. DragDropStartedEvent is raised before that drag and DragDropEndedEvent
 * after it. The right-click menu opens only when a Dokument is selected and the view model's
 * LinkModus is off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.GUI.VM;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// The list of the patient's documents. A double click shows the details, a right click opens
    /// the menu, and a document dragged out of the list can be dropped onto a collection
    /// (CollectionView); DragDropStarted/EndedEvent tell ViewManager to dim the rest meanwhile.
    /// </summary>
    public partial class DokumentListe : UserControl
    {
        public event EventHandler DragDropStartedEvent;
        public event EventHandler DragDropEndedEvent;

        /// <summary>
        /// Set on every left press in window-root coordinates; MouseMove measures the drag distance
        /// from it.
        /// </summary>
        private Point _startPunkt;

        public DokumentListe()
        {
            InitializeComponent();
        }

        private void DokumentGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is DokumentListeVM vm && DokumentGrid.SelectedItem is Dokument)
                vm.DetailsCommand.Execute(null);
        }

        private void DokumentGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DokumentGrid.SelectedItem is Dokument && DataContext is DokumentListeVM vm && !vm.LinkModus)
            {
                RightclickMenu.Visibility = Visibility.Visible;
                RightclickMenu.IsOpen = true;
            }
        }

        private void DokumentGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPunkt = e.GetPosition(null);
        }

        private void DokumentGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || !(DokumentGrid.SelectedItem is Dokument dok))
                return;
            var weg = _startPunkt - e.GetPosition(null);
            // Only one axis has to reach its minimum: with both minimums at 4, a move of 3 px
            // across and 5 px down starts the drag.
            if (Math.Abs(weg.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(weg.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            DragDropStartedEvent?.Invoke(this, EventArgs.Empty);
            try
            {
                // Blocks until the drop or cancel; the Dokument is stored under its type so
                // CollectionView's Drop can read it with GetData(typeof(Dokument)).
                DragDrop.DoDragDrop(DokumentGrid, new DataObject(typeof(Dokument), dok), DragDropEffects.Link);
            }
            finally
            {
                // In finally, so the end event is raised even if DoDragDrop throws.
                DragDropEndedEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
