using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.GUI.VM;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// The collections (folders) of the list: a new one is made and an existing one edited in
    /// CollectionWindow; choosing one filters the list to its documents, and a document dragged
    /// from the list onto one is put into it.
    /// </summary>
    public partial class CollectionView : UserControl
    {
        public CollectionView()
        {
            InitializeComponent();
        }

        private void AddCollectionButton_Click(object sender, RoutedEventArgs e)
        {
            new CollectionWindow(null) { DataContext = DataContext, Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void CollectionListe_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CollectionListe.SelectedItem is Collection collection)
                new CollectionWindow(collection) { DataContext = DataContext, Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void CollectionListe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is DokumentListeVM vm)
                vm.SelectedCollection = CollectionListe.SelectedItem as Collection;
        }

        private void CollectionListe_Drop(object sender, DragEventArgs e)
        {
            var ziel = (e.OriginalSource as FrameworkElement)?.DataContext as Collection;
            if (ziel != null && e.Data.GetData(typeof(Dokument)) is Dokument dok && DataContext is DokumentListeVM vm)
                vm.AddToCollection(ziel, dok);
        }
    }
}
