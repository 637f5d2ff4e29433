// Stand-in for Xceed.Wpf.Toolkit's CheckComboBox, which no registry serves. Written from its
// caller in 015 (DokumentHinzuMetadatenView: VertraulichkeitsBox, EventComboBox), which uses it
// as a plain Control holding items of which several can be chosen.
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class CheckComboBox : ListBox
    {
        public CheckComboBox()
        {
            SelectionMode = SelectionMode.Multiple;
        }
    }
}
