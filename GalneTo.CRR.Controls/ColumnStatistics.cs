namespace GalneTo.CRR.Controls
{
    /// <summary>How many of an ADFExtendedGridView's columns are shown, movable, fixed and hidden.</summary>
    public class ColumnStatistics
    {
        public int VisibleDraggableColumns;
        public int VisibleFixedColumns;
        public int HiddenColumns;
        public int TotalColumns;

        public int VisibleColumns
        {
            get { return VisibleDraggableColumns + VisibleFixedColumns; }
        }
    }
}
