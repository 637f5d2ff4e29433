using System.Windows.Controls;
namespace x.common.WPF.Controls
{
    /// <summary>
    /// Gemeinsame Basis der Knöpfe dieser Bibliothek (AdvancedButton, HyperlinkButton, ImageButton, LightweightImageButton).
    /// </summary>
    public class BaseButton : Button
    {
    }
}
