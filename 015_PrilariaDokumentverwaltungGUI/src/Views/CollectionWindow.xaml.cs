/*
 * Dialog for creating, editing or deleting a document collection, with all changes passed to the
 * DokumentListeVM that must be the window's DataContext. The collection constructor chooses the
 * mode: null starts a new entry, anything else is edited in place. Symbols offers every
 * CollectionSymbol value. SelectedSymbol and CollectionName hold the edits until Save applies
 * them.
 */
using System.Windows;
using Prilaria.Common.Wpf;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DataClasses.Enum;
using Prilaria.Dokumentverwaltung.GUI.VM;
using Prilaria.MessageBox.Kontrakt;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Kontrakt.DTOs;
using Prilaria.MessageBox.Model;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    public partial class CollectionWindow : WindowBase
    {
        /// <summary>
        /// The collection being edited, or a fresh Collection when the constructor got null; the
        /// parameterless constructor leaves it unset.
        /// </summary>
        public Collection ReturnCollection { get; private set; }

        public CollectionSymbol SelectedSymbol { get; set; }

        public string CollectionName { get; set; }

        /// <summary>
        /// True only when the collection constructor received null; it picks AddNewCollection over
        /// UpdateCollection on save and hides the delete button.
        /// </summary>
        private bool _isNewEntry;

        public CollectionWindow()
        {
            Symbols = new System.Collections.Generic.List<CollectionSymbol>();
            // Enum.GetValues yields boxed objects, so the pattern match turns each back into a
            // CollectionSymbol, kept in the order GetValues returns them.
            foreach (var v in System.Enum.GetValues(typeof(CollectionSymbol)))
            {
                if (v is CollectionSymbol kastenSymbol)
                {
                    Symbols.Add(kastenSymbol);
                }
            }
            InitializeComponent();
        }

        public CollectionWindow(Collection collection)
        {
            if (collection != null)
            {
                _isNewEntry = false;
                ReturnCollection = collection;
            }
            else
            {
                _isNewEntry = true;
                ReturnCollection = new Collection();
            }


            Symbols = new System.Collections.Generic.List<CollectionSymbol>();
            foreach (var v in System.Enum.GetValues(typeof(CollectionSymbol)))
            {
                if (v is CollectionSymbol kastenSymbol)
                {
                    Symbols.Add(kastenSymbol);
                }
            }

            // Edits go into these properties, so ReturnCollection itself is left unchanged until
            // Save, and Cancel discards them.
            SelectedSymbol = ReturnCollection.Symbol;
            CollectionName = ReturnCollection.Name;

            InitializeComponent();

            if (_isNewEntry)
            {
                // A new entry has nothing to delete yet.
                DeleteButton.Visibility = Visibility.Collapsed;
            }
            NameTextBox.Focus();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty name blocks saving and keeps the window open; the check reads the text box,
            // not CollectionName.
            if (NameTextBox.Text.Length < 1)
            {
                return;
            }

            // Without a DokumentListeVM as DataContext nothing is stored, but the window still
            // closes below.
            if (this.DataContext is DokumentListeVM vm)
            {
                if (_isNewEntry)
                {
                    // New entries are built fresh from the edited values and are not taken from
                    // ReturnCollection.
                    var newKasten = new Collection
                    {
                        Name = CollectionName,
                        Symbol = SelectedSymbol,
                    };

                    vm.AddNewCollection(newKasten);
                }
                else
                {
                    // An existing collection is changed in place before the view model is told
                    // about it.
                    ReturnCollection.Symbol = SelectedSymbol;
                    ReturnCollection.Name = CollectionName;
                    vm.UpdateCollection(ReturnCollection);
                }
            }

            Close();
        }

        public System.Collections.Generic.List<CollectionSymbol> Symbols { get; set; }

        private void Toggolino_Click(object sender, RoutedEventArgs e)
        {

        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation with Löschen and Abbrechen buttons; only a Ja answer deletes.
            var messageBox = new MessageBoxErzeuger().Erstellen();
            var tastenParameter = new DialogFensterTastenParameter(new System.Collections.Generic.List<TastenPaar>
            {
                new(DialogAntwortTyp.Ja, "Löschen"),
                new(DialogAntwortTyp.Abbrechen, "Abbrechen"),
            });
            var nachrichtenParameter = new NachrichtenFensterParameter("Löschen?", "Soll die Sammlung wirklich gelöscht werden?", tastenParameter);
            var res = messageBox.Show(nachrichtenParameter);
            if (res == DialogAntwortTyp.Ja)
            {
                // If the deletion is confirmed but no DokumentListeVM is the DataContext, nothing
                // is removed and the window stays open.
                if (this.DataContext is DokumentListeVM vm)
                {
                    vm.RemoveCollection(ReturnCollection);
                    Close();
                }
            }
        }
    }
}
