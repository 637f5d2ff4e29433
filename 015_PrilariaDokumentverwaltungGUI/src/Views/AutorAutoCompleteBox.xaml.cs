using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.GUI.Controls;

// ReSharper disable once IdentifierTypo
namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// An AutoCompleteBox with its item type fixed to GroupAutor, so it can be used by name in
    /// XAML.
    /// </summary>
    public class AutorAutoCompleteBox : AutoCompleteBox<GroupAutor>
    {
        public AutorAutoCompleteBox()
            :base()
        {
            
        }
    }
}
