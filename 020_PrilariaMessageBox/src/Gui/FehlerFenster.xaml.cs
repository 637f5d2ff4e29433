/*
 * Code-behind for a dialog window built from a FehlerDialog. The constructor may apply a skin,
 * then binds a FehlerFensterViewModel as the DataContext. Four buttons each store an answer index
 * from 0 to 3 in the view model and then close the window. Escape is swallowed, and the title bar
 * buttons are disabled once the window source exists. A report button asks the view model to save
 * a report. Mouse wheel events over a TreeView are re-raised on its parent, so the surrounding
 * area scrolls instead of the tree.
 */
using Prilaria.MessageBox.Model;
using Prilaria.Style.Wpf.SkinOrganization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Prilaria.Common.Wpf;

namespace Prilaria.MessageBox.Gui
{
    public partial class FehlerFenster : WindowBase
    {
        FehlerFensterViewModel _vm = null;

        internal FehlerFenster(FehlerDialog dialog, string elPfad, string arbeitsPlatz)
        {
            InitializeComponent();

            // The skin is applied only when both strings are non-empty; otherwise the window keeps
            // the look from its XAML.
            if (elPfad != string.Empty && arbeitsPlatz != string.Empty)
            {
                SkinOrganizer.ReadSkinValueFromIni(elPfad, arbeitsPlatz);
                SkinOrganizer.ChangeSkin(SkinOrganizer.ActiveSkin, this);
            }
            // Every click handler dereferences _vm, so it must be set before the window is shown.
            _vm = new FehlerFensterViewModel(dialog);
            this.DataContext = _vm;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            // The index is stored before Close, so the answer is already in the view model when
            // the window closes.
            _vm.SetzeTastenAntwort(0);
            this.Close();
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            _vm.SetzeTastenAntwort(1);
            this.Close();
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            _vm.SetzeTastenAntwort(2);
            this.Close();
        }

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            _vm.SetzeTastenAntwort(3);
            this.Close();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            //ESC-Key ist deaktiviert
            if (e.Key == Key.Escape || e.SystemKey == Key.Escape)
            {
                // Handling the event in the preview phase stops Escape, also when sent as a system
                // key, from routing any further. Every other key goes on to base.OnKeyDown.
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        void FehlerFenster_SourceInitialized(object sender, System.EventArgs e)
        {
            // Runs at SourceInitialized, when the native window exists.
            TitelleisteButtons.DisableAllWindowButtons(this);
        }

        private void ButtonReport_Click(object sender, RoutedEventArgs e)
        {
            _vm.SpeicherFehlerReport();
        }

        /// <summary>
        /// Diese Methode stellt das Scrollen des Fensters auf wenn der Mauszeiger auf dem Baum steht und somit der Tree das Mausrad abfängt
        /// Stackoverflow_9553276
        /// </summary>
        /// <param name="sender">TreeView</param>
        /// <param name="e">MouseWheelEventArgs</param>
        private void TreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Events already handled elsewhere are left alone, which keeps an event from being
            // forwarded twice.
            if (sender is TreeView && !e.Handled)
            {
                // Marking the original event handled stops the TreeView's own scrolling. A new
                // MouseWheel event with the same device, timestamp and delta, and with the tree as
                // source, is then raised on the tree's parent.
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }
    }
}
