/*
 * Each context-menu content instance gets a new GUID, which is logged before the XAML loads so
 * separate instances can be told apart.
 */
using System;
using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaktionslogik für RightClickMenuContent.xaml
    /// </summary>
    public partial class RightClickMenuContent : UserControl
    {
        public Guid ATestGuid { get; set; }
        public RightClickMenuContent()
        {
            ATestGuid = Guid.NewGuid();

            Console.WriteLine("New RightClickMenuContent: " + ATestGuid.ToString());
            InitializeComponent();
        }
    }
}
