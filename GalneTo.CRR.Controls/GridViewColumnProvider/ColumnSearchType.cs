namespace GalneTo.CRR.Controls.GridViewColumnProvider
{
    /// <summary>
    /// Determines how a search for a certain item in a collection is performed.
    /// </summary>
    public enum ColumnSearchType
    {
        /// <summary>
        /// Instructs the search to look for matches in the Grid's ColumnName property
        /// </summary>
        ColumnName,
        /// <summary>
        /// Instructs the search to look for matches in the Grid's DataField property
        /// </summary>
        ColumnDataField
    }
}
