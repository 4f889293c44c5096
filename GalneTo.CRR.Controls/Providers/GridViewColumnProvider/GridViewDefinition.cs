using System.Collections.Generic;

namespace GalneTo.CRR.Providers.GridViewColumnProvider
{
    /// <summary>A user's layout of one grid: its columns in their order.</summary>
    public class GridViewDefinition
    {
        public string Name;
        public List<Column> Columns = new List<Column>();
    }
}
