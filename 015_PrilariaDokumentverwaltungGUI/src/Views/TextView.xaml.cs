using System.Windows;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>Shows the text of a text entry of EL (TE or Befund) read-only.</summary>
    public partial class TextView : Window
    {
        public TextView()
        {
            InitializeComponent();
        }

        public void SetzeDokument(string text)
        {
            TextBox.Text = text ?? string.Empty;
        }
    }
}
