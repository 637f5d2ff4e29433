/*
 * Hosts the main layout and swallows key input while the busy overlay is shown. Each instance logs
 * a fresh GUID so instances can be told apart.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using Prilaria.Dokumentverwaltung.GUI.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaktionslogik für MainStructure.xaml
    /// </summary>
    public partial class MainStructure : UserControl
    {
        public Guid ATestGuid { get; set; }
        public MainStructure()
        {
            ATestGuid = Guid.NewGuid();

            Console.WriteLine("New MainStructure: " + ATestGuid.ToString());
            InitializeComponent();
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Every key, not only Tab, is marked handled while tunneling, so no child control
            // receives it.
            if (BusyBorder.Visibility == System.Windows.Visibility.Visible)
            {
                e.Handled = true; // Blockiert die TAB-Taste
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
