using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>Step 2 of adding, from the PC: the files chosen, each to be kept or dropped.</summary>
    public partial class DokumentHinzuPfadeView : UserControl
    {
        public DokumentHinzuPfadeView()
        {
            InitializeComponent();
        }
    }
}
