using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace x.common.WPF.Commands
{
    /// <summary>
    /// Command mit Text und Symbol, wie Menü und Kontextleiste es zeigen.
    /// </summary>
    public interface IVisualCommand : ICommand, INotifyPropertyChanged
    {
        string Title { get; }

        string EnabledToolTip { get; }

        string DisabledToolTip { get; }

        ImageSource Icon16 { get; }

        string ShortcutKeyText { get; }
    }
}
