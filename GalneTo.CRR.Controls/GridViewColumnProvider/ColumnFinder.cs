using GalneTo.CRR.Providers.GridViewColumnProvider;

namespace GalneTo.CRR.Controls.GridViewColumnProvider
{
    /// <summary>Finds a saved column by its data field or its name, ignoring case.</summary>
    public class ColumnFinder
    {
        private readonly string _searchText;
        private readonly ColumnSearchType _searchType;

        public ColumnFinder(string searchText, ColumnSearchType searchType)
        {
            _searchText = searchText;
            _searchType = searchType;
        }

        public bool Find(Column column)
        {
            return new ColumnIdentifiers(column.DataField, column.Name).ConfirmColumn(_searchText, _searchType);
        }
    }
}
