using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.GUI.Controls;
using Prilaria.Controls.Wpf;
// The authors of a document are IheAutor throughout (AutorDisplayConverter, AutorNameKonverter).
using GroupAutor = Prilaria.TI.Ihe.IheAutor;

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
