using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>Step 2 of adding, by scanner: 011's ScanControl; saving the scan goes on to step 3.</summary>
    public partial class DokumentHinzuScanView : UserControl
    {
        public DokumentHinzuScanView()
        {
            InitializeComponent();
        }
    }
}
