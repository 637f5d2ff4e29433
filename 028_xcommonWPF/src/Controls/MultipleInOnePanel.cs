using System.Windows.Controls;
namespace x.common.WPF.Controls
{
    public class MultipleInOnePanel : StackPanel
    {
    }
}
