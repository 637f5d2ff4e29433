/*
 * Code-behind for a user control that, like DokumentVorschau, tags each new instance with a random
 * Guid logged to the console, then loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
  /// <summary>
  /// Interaction logic for FilterLeiste.xaml
  /// </summary>
  public partial class FilterLeiste : UserControl
  {
    public Guid ATestGuid { get; set; } = new Guid();
    public FilterLeiste()
    {
      ATestGuid = Guid.NewGuid();
      Console.WriteLine("New FilterLeiste: " + ATestGuid.ToString());
      InitializeComponent();
    }
  }
}
