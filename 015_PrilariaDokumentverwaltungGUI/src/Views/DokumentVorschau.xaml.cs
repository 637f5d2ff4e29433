/*
 * Code-behind for a user control whose constructor stamps each instance with a fresh random Guid
 * and logs it to the console before loading its XAML layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Prilaria.Dokumentverwaltung.GUI.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
  /// <summary>
  /// Interaction logic for DokumentVorschau.xaml
  /// </summary>
  public partial class DokumentVorschau : UserControl
  {
    public Guid ATestGuid { get; set; } = new Guid();
    public DokumentVorschau()
    {
      ATestGuid = Guid.NewGuid();
      Console.WriteLine("New DokumentVorschau: "+ ATestGuid.ToString());
      InitializeComponent();
    }
  }
}
