/*
 * Each metadata view instance gets a new GUID, which is logged before the XAML loads so separate
 * instances can be told apart.
 */
using System;
using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaktionslogik für MetadatenAnzeige.xaml
    /// </summary>
    public partial class MetadatenAnzeige : UserControl
    {
        public Guid ATestGuid { get; set; }
        public MetadatenAnzeige()
        {
            ATestGuid = Guid.NewGuid();

            Console.WriteLine("New MetadatenAnzeige: " + ATestGuid.ToString());
            InitializeComponent();
        }
    }
}
