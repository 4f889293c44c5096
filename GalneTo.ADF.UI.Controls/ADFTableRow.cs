/*
 * Holds one table row's header text and its list of ADFTableCell columns; the parameterless
 * constructor starts with an empty header and an empty list.
 */
using System.Collections.Generic;

namespace GalneTo.ADF.UI.Controls
{
    public class ADFTableRow
    {
        public string HeaderText
        {
            get { return _HeaderText; }
            set { _HeaderText = value; }
        }
    
        public List<ADFTableCell> Columns
        {
            get { return _Columns; }
            set { _Columns = value; }
        }
        private List<ADFTableCell> _Columns = new List<ADFTableCell>();
        private string _HeaderText = string.Empty;

        public ADFTableRow()
        {
        }

        /// <summary>
        /// Stores the given list reference itself, so later changes to that list show in Columns,
        /// and a null argument leaves Columns null.
        /// </summary>
        public ADFTableRow(string header, List<ADFTableCell> columns)
        {
            _HeaderText = header;
            _Columns = columns;
        }
    }
}
