/*
 * Code-behind for a user control that builds its XAML content and gives each instance a new Guid,
 * written to the console so instances can be told apart.
 */
using System;
using System.Windows.Controls;

// ReSharper disable once IdentifierTypo
namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaction logic for DokumentHinzuAuswahlView.xaml
    /// </summary>
    public partial class DokumentHinzuAuswahlView : UserControl
    {
        public Guid ATestGuid { get; set; }

        public DokumentHinzuAuswahlView()
        {
            ATestGuid = Guid.NewGuid();
            Console.WriteLine("New DokumentHinzuAuswahlView: " + ATestGuid.ToString());

            InitializeComponent();

        }
    }
}
