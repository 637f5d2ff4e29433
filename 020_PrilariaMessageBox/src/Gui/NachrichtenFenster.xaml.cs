/*
 * Code-behind for a WPF dialog window whose data lives in NachrichtenFensterViewModel. The
 * constructor optionally applies a skin, then creates the view model and binds it as DataContext.
 * Each of the four buttons reports its zero-based index to the view model and then closes the
 * window. Focus changes add or remove an adorner on the button, and the minimize and maximize
 * title-bar buttons are removed once the native window exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Prilaria.Common.Wpf;
using Prilaria.MessageBox.Model;
using Prilaria.Style.Wpf.SkinOrganization;

namespace Prilaria.MessageBox.Gui
{
    /// <summary>
    /// Interaction logic for NachrichtenFenster.xaml
    /// </summary>
    public partial class NachrichtenFenster : WindowBase
    {
        private NachrichtenFensterViewModel _vm;

        internal NachrichtenFenster(NachrichtenDialog dialog, string elPfad, string arbeitsPlatz)
        {
            InitializeComponent();

            // Both values must be non-empty to load the skin; otherwise the window keeps its
            // default look, while the view model still receives them.
            if (elPfad != string.Empty && arbeitsPlatz != string.Empty)
            {
                SkinOrganizer.ReadSkinValueFromIni(elPfad, arbeitsPlatz);
                SkinOrganizer.ChangeSkin(SkinOrganizer.ActiveSkin, this);
            }

            _vm             = new NachrichtenFensterViewModel(dialog, elPfad, arbeitsPlatz);
            this.DataContext = _vm;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            _vm.SetzeTastenAntwort(0);
            Close();
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            _vm.SetzeTastenAntwort(1);
            Close();
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            _vm.SetzeTastenAntwort(2);
            Close();
        }

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            _vm.SetzeTastenAntwort(3);
            Close();
        }

        private void Got_Focus(object sender, RoutedEventArgs e)
        {
            // The cast requires that this handler is attached only to Button elements.
            _vm.SetzeAdornerAufFocusButton((Button)sender);
        }

        private void Lost_Focus(object sender, RoutedEventArgs e)
        {
            _vm.EntferneAdornerAusAdornerLayer((Button)sender);
        }

        private void NachrichtenFenster_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// This runs at SourceInitialized because the native handle that the style changes need
        /// exists only from this point on.
        /// </summary>
        private void NachrichtenFenster_SourceInitialized(object sender, EventArgs e)
        {
            TitelleisteButtons.DisableMinimizeWindowButton(this);
            TitelleisteButtons.DisableMaximizeWindowButton(this);
        }

    }// end of class
}
