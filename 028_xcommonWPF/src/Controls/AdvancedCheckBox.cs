using System.Windows.Controls;
namespace x.common.WPF.Controls
{
    /// <summary>
    /// CheckBox der Bibliothek (z.B. im unteren Bereich eines MessageDialog).
    /// </summary>
    public class AdvancedCheckBox : CheckBox
    {
    }
}
