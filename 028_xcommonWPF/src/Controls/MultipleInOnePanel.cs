using System.Windows.Controls;
namespace x.common.WPF.Controls
{
    /// <summary>
    /// Mehrere Eingaben, die als eine erscheinen; erhält es den Fokus, geht er an das erste Kind.
    /// </summary>
    public class MultipleInOnePanel : StackPanel
    {
        public MultipleInOnePanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }
}
