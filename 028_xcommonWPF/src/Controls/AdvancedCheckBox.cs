using System.Windows.Controls;
namespace x.common.WPF.Controls
{
    public class AdvancedCheckBox : CheckBox
    {
    }
}
