namespace x.common.WPF.Controls
{
    public class DragDropListBox : AdvancedListBox
    {
    }
}
