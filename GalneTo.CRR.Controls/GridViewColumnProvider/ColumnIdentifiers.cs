using System;
using System.Web.UI.WebControls;

namespace GalneTo.CRR.Controls.GridViewColumnProvider
{
    /// <summary>
    /// Column Identifiers is an object for Identifying the complete column definition history of a dynamicgridview
    /// </summary>
    /// <remarks>
    /// Used to track the deletion and creation of new columns, as asp.net preserves the current items in its viewstate 
    /// whereas 
    /// </remarks>
    class ColumnIdentifiers
    {

        public string DataField
        {
            get { return _dataField; }
        }

        public string ColumnName
        {
            get { return _columnName; }
        }

        public ColumnIdentifiers(string dataField, string columnName)
        {
            _columnName = columnName;
            _dataField = dataField;
        }

        private string _columnName;
        private string _dataField;

        /// <summary>
        /// Comparison is case-insensitive through ToLower, and a null or empty stored value never
        /// matches. searchText must not be null.
        /// </summary>
        public bool ConfirmColumn(string searchText, ColumnSearchType searchType)
        {
            bool confirmed = false;
            if (searchType == ColumnSearchType.ColumnDataField)
                confirmed = (!string.IsNullOrEmpty(DataField) && DataField.ToLower() == searchText.ToLower());
            else
                confirmed = (!string.IsNullOrEmpty(ColumnName) && ColumnName.ToLower() == searchText.ToLower());
            return confirmed;
        }
    }
}
