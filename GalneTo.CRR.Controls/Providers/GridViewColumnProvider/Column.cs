namespace GalneTo.CRR.Providers.GridViewColumnProvider
{
    /// <summary>One column of a saved grid layout.</summary>
    public class Column
    {
        public string DataField;
        public string Name;
        public bool IsVisible;
        public string ColumnWidth;
    }
}
