/*
 * Describes one empty table cell by the row's data context and its data column index; instances
 * are created only inside this assembly.
 */
namespace x.common.WPF.Controls.CollapsibleTable
{
    public class EmptyCellInformation
    {
        public object RowDataContext { get; set; }
        public int DataColumnIndex { get; set; }

        internal EmptyCellInformation(object rowDataContext, int dataColumnIndex)
        {
            RowDataContext = rowDataContext;
            DataColumnIndex = dataColumnIndex;
        }
    }
}
