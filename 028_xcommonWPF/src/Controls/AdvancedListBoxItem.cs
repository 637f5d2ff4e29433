using System.Windows.Controls;
namespace x.common.WPF.Controls
{
    /// <summary>
    /// Container der Einträge einer AdvancedListBox.
    /// </summary>
    public class AdvancedListBoxItem : ListBoxItem
    {
    }
}
