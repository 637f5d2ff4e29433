/*
 * Code-behind for the sidebar control. A check box click turns document moving on or off through
 * the view model bound to HinzuButtons, and asks for confirmation only when turning it on. Two
 * button handlers each play the same fade-in and fade-out highlight on HighlightBorder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Prilaria.Dokumentverwaltung.GUI.VM;
using Prilaria.MessageBox.Kontrakt;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Kontrakt.DTOs;
using Prilaria.MessageBox.Model;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaction logic for Sidebar.xaml
    /// </summary>
    public partial class Sidebar : UserControl
    {
        public Guid ATestGuid { get; set; }

        public Sidebar()
        {
            InitializeComponent();
        }

        private void MoveDocumentsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The view model comes from HinzuButtons' DataContext, not from this control's. If it
            // is not a DokumentHinzuVM, the click changes nothing and the box keeps its new state.
            var vm = HinzuButtons.DataContext as DokumentHinzuVM;
            if (vm != null)
            {
                // An indeterminate (null) state leaves the setting untouched.
                if (!MoveDocumentsCheckBox.IsChecked.HasValue)
                    return;

                if (MoveDocumentsCheckBox.IsChecked.Value)
                {
                    IMessageBox messageBox = new MessageBoxErzeuger().Erstellen();
                    var dto = new DialogFensterTastenParameter(
                        new List<TastenPaar>
                            {
                                new TastenPaar(DialogAntwortTyp.Ja, "Aktivieren"),
                                new TastenPaar(DialogAntwortTyp.Nein, "Abbrechen")
                            });

                    var msgParamters = new NachrichtenFensterParameter("Wirklich aktivieren?", "Möchten Sie wirklich das Verschieben von Dokumenten aktivieren? Die Option wird dauerhaft für diese Station aktiviert, bis Sie sie wieder deaktivieren.", dto);

                    // Only a Nein answer undoes the check. Any other result of Show goes on to
                    // enable moving.
                    if (messageBox.Show(msgParamters) == DialogAntwortTyp.Nein)
                    {
                        // Setting IsChecked in code raises Checked/Unchecked, not Click, so this
                        // handler does not run again.
                        MoveDocumentsCheckBox.IsChecked = false;
                        return;
                    }

                    vm.SetMoveDocuments(true);
                }
                else
                {
                    if (!MoveDocumentsCheckBox.IsChecked.Value)
                    {
                        // Turning moving off needs no confirmation.
                        vm.SetMoveDocuments(false);
                    }
                }
            }
        }

        /// <summary>
        /// Opacity rises from 0 to 1 in one second and, because of AutoReverse, falls back to 0, so
        /// the whole highlight takes two seconds. Starting it again replaces any running highlight.
        /// </summary>
        private void StartHighlightAnimation()
        {
            // Define the DoubleAnimation with a duration of 1 second, and from and to opacity values
            DoubleAnimation animation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromSeconds(1)),
                AutoReverse = true // This ensures the animation plays back and forth
            };
            // Start the animation on the Opacity property of the HighlightBorder
            this.HighlightBorder.BeginAnimation(Rectangle.OpacityProperty, animation);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            StartHighlightAnimation();
        }

        /// <summary>
        /// Does the same as Button_Click.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            StartHighlightAnimation();
        }
    }
}
