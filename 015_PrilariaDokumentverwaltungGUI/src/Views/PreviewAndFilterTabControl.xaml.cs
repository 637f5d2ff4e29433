/*
 * Switches between four panels (filter, preview, details and collections) with four toggle
 * buttons, keeping one of them checked. Each click handler first shows its panel, then unchecks
 * the other buttons, or checks its own button again if the click unchecked it. Only selecting
 * preview or details raises an event to subscribers. The public Show and ToggleButtonViewTo
 * methods change panels and button states separately, so an outside caller must call both to keep
 * them in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaktionslogik für PreviewAndFilterTabControl.xaml
    /// </summary>
    public partial class PreviewAndFilterTabControl : UserControl
    {
        public Guid ATestGuid { get; set; }

        /// <summary>
        /// Wird ausgelöst wenn der Vorschau Tab ausgewählt/aktiviert wird
        /// </summary>
        public event EventHandler PreviewSelectedEvent;

        /// <summary>
        /// Wird ausgelöst wenn der Details Tab ausgewählt/aktiviert wird
        /// </summary>
        public event EventHandler DetailsSelectedEvent;
        public PreviewAndFilterTabControl()
        {
            ATestGuid = Guid.NewGuid();

            Console.WriteLine("New PreviewAndFilterTabControl: " + ATestGuid.ToString());
            InitializeComponent();  

            // The control starts on the filter panel; this must follow InitializeComponent, which
            // creates the buttons and areas.
            FilterTabButton.IsChecked = true;
            ShowFilter();
        }

        #region Tab Items
        
        /// <summary>
        /// A toggle button flips IsChecked before Click fires, so a click on the already active
        /// button arrives here unchecked. For example, with filter active, clicking filter sets
        /// IsChecked to false, ShowFilter still runs, and the else branch sets it back to true, so
        /// the tab cannot be switched off.
        /// </summary>
        private void FilterTabButton_Click(object sender, RoutedEventArgs e)
        {
            ShowFilter();

            if (FilterTabButton.IsChecked.HasValue && FilterTabButton.IsChecked.Value)
            {
                PreviewTabButton.IsChecked = false;
                DetailsTabButton.IsChecked = false;
                CollectionTabButton.IsChecked = false;
            }
            else
            {
                FilterTabButton.IsChecked = true;
            }
        }

        private void PreviewTabButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPreview();

            if (PreviewTabButton.IsChecked.HasValue && PreviewTabButton.IsChecked.Value)
            {
                FilterTabButton.IsChecked = false;
                DetailsTabButton.IsChecked = false;
                CollectionTabButton.IsChecked = false;

               
                // This is raised only when the click newly checked the button; clicking the
                // already active preview tab ends in the else branch and raises nothing.
                PreviewSelectedEvent?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                PreviewTabButton.IsChecked = true;
            }
        }
        
        private void DetailsTabButton_Click(object sender, RoutedEventArgs e)
        {
            ShowDetails();

            if (DetailsTabButton.IsChecked.HasValue && DetailsTabButton.IsChecked.Value)
            {
                FilterTabButton.IsChecked = false;
                PreviewTabButton.IsChecked = false;
                CollectionTabButton.IsChecked = false;

                // The same rule as for preview applies: the event fires only on a click that newly
                // activates the details tab.
                DetailsSelectedEvent?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                DetailsTabButton.IsChecked = true;
            }
        }

        public void ShowDetails()
        {
            // Hidden keeps the layout space of the invisible panels reserved, whereas Collapsed
            // would free it.
            DetailsArea.Visibility = Visibility.Visible;
            FilterArea.Visibility = Visibility.Hidden;
            VorschauArea.Visibility = Visibility.Hidden;
            ButtonArea.Visibility = Visibility.Hidden;
            CollectionArea.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Changes only the button states, not the panel visibility, so pair it with ShowPreview.
        /// Setting IsChecked in code raises no Click, so PreviewSelectedEvent does not fire.
        /// </summary>
        public void ToggleButtonViewToPreviewActive()
        {
            FilterTabButton.IsChecked = false;
            DetailsTabButton.IsChecked = false;
            CollectionTabButton.IsChecked = false;
            PreviewTabButton.IsChecked = true;
        }
        public void ToggleButtonViewToDetailsActive()
        {
            FilterTabButton.IsChecked = false;
            PreviewTabButton.IsChecked = false;
            CollectionTabButton.IsChecked = false;
            DetailsTabButton.IsChecked = true;
        }
        public void ToggleButtonViewToCollectionsActive()
        {
            FilterTabButton.IsChecked = false;
            DetailsTabButton.IsChecked = false;
            PreviewTabButton.IsChecked = false;
            CollectionTabButton.IsChecked = true;
        }
        public void ToggleButtonViewToFilterActive()
        {
            FilterTabButton.IsChecked = true;
            DetailsTabButton.IsChecked = false;
            PreviewTabButton.IsChecked = false;
            CollectionTabButton.IsChecked = false;
        }
        public void ShowFilter()
        {
            DetailsArea.Visibility = Visibility.Hidden;
            FilterArea.Visibility = Visibility.Visible;
            VorschauArea.Visibility = Visibility.Hidden;
            ButtonArea.Visibility = Visibility.Hidden;
            CollectionArea.Visibility = Visibility.Hidden;
        }
        public void ShowPreview()
        {
            DetailsArea.Visibility = Visibility.Hidden;
            FilterArea.Visibility = Visibility.Hidden;
            VorschauArea.Visibility = Visibility.Visible;
            // ButtonArea is shown only together with the preview panel; every other Show method
            // hides it.
            ButtonArea.Visibility = Visibility.Visible;
            CollectionArea.Visibility = Visibility.Hidden;
        }
        public void ShowCollections()
        {
            DetailsArea.Visibility = Visibility.Hidden;
            FilterArea.Visibility = Visibility.Hidden;
            VorschauArea.Visibility = Visibility.Hidden;
            ButtonArea.Visibility = Visibility.Hidden;
            CollectionArea.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Unlike preview and details, selecting collections raises no event.
        /// </summary>
        private void CollectionTabButton_Click(object sender, RoutedEventArgs e)
        {
            ShowCollections();
            if (CollectionTabButton.IsChecked.HasValue && CollectionTabButton.IsChecked.Value)
            {
                FilterTabButton.IsChecked = false;
                DetailsTabButton.IsChecked = false;
                PreviewTabButton.IsChecked = false;
            }
            else
            {
                CollectionTabButton.IsChecked = true;
            }          
        }
        #endregion
    }
}
