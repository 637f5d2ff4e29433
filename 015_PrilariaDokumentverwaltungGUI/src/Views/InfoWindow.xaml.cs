/*
 * Shows an info window whose text comes from an RTF string, loaded into a FlowDocument at
 * construction; Escape or the button closes it.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaktionslogik für InfoWindow.xaml
    /// </summary>
    public partial class InfoWindow : Window
    {
        public InfoWindow()
        {
            InitializeComponent();
            // This runs after InitializeComponent because LadeRtf assigns to the Flower control
            // that InitializeComponent creates.
            LadeRtf(RTF_CONTENT);
            this.KeyUp += InfoWindow_KeyUp;
        }
        private void InfoWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();            
            }
        }
        private void LadeRtf(string rtf)
        {
            FlowDocument dynamicDocument = new FlowDocument();
            TextRange textRange = new TextRange(dynamicDocument.ContentStart, dynamicDocument.ContentEnd);

            // A null or empty string skips loading, which leaves Flower showing an empty document.
            if (textRange.CanLoad(DataFormats.Rtf) && !string.IsNullOrEmpty(rtf))
            {
                // ASCII encoding turns any character above 127 into '?', so such characters must
                // be written as RTF escapes.
                using (var rtfStream = new MemoryStream(Encoding.ASCII.GetBytes(rtf)))
                {
                    textRange.Load(rtfStream, DataFormats.Rtf);
                }
            }

            Flower.Document = dynamicDocument;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
