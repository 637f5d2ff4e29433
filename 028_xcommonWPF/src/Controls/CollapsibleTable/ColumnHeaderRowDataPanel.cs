/*
 * Row data panel that runs the base background setup and then marks its renderer as a column
 * header.
 */
namespace x.common.WPF.Controls.CollapsibleTable
{
    internal class ColumnHeaderRowDataPanel : RowDataPanel
    {
        protected override void InitializeBackgroundRenderer(RowDataBackgroundRenderer renderer)
        {
            base.InitializeBackgroundRenderer(renderer);

            renderer.IsColumnHeader = true;
        }
    }
}
