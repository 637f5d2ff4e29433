using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>Step 2 of adding, from a camera: 023's VideoCaptureControl; its pictures go on to step 3.</summary>
    public partial class DokumentHinzuVideoView : UserControl
    {
        public DokumentHinzuVideoView()
        {
            InitializeComponent();
        }
    }
}
