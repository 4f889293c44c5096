/*
 * Holds one cell for ADFTablePanel: a value, a composite format applied to it, an optional link
 * target, a column header and an alignment. Each constructor overload sets its leading arguments
 * in order, and any field not passed keeps its initializer default. For example, new
 * ADFTableCell(42) formats with "{0}" and has no link and no header text.
 */
using System;

namespace GalneTo.ADF.UI.Controls
{
    public class ADFTableCell
    {
        #region Fields

        /// <summary>
        /// Not initialized here, so a cell built without an alignment holds the enum's default
        /// value.
        /// </summary>
        private Alignment _alignment;
        private string _headerText = String.Empty;
        private string _targetURL = String.Empty;
        /// <summary>
        /// Composite format passed to String.Format with Value as argument 0; for example, "{0:N2}"
        /// turns 3.5 into 3.50.
        /// </summary>
        private string _CellFormat = "{0}";
        private object _value = String.Empty;

        #endregion

        #region Properties

        public Alignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string TargetURL
        {
            get { return _targetURL; }
            set { _targetURL = value; }
        }

        /// <summary>
        /// In ADFTablePanel, only the first row's cells supply the table's column headers.
        /// </summary>
        public string HeaderText //Column Header
        {
            get { return _headerText; }
            set { _headerText = value; }
        }

        public string CellFormat
        {
            get { return _CellFormat; }
            set { _CellFormat = value; }
        }

        #endregion

        #region Constructors

        public ADFTableCell(object value, Alignment alignment, string targetURL, string cellFormat, string headerText)
        {
            _value = value;
            _CellFormat = cellFormat;
            _targetURL = targetURL;
            _alignment = alignment;
            _headerText = headerText;
        }

        public ADFTableCell(object value, Alignment alignment, string targetURL, string cellFormat)
        {
            _value = value;
            _CellFormat = cellFormat;
            _targetURL = targetURL;
            _alignment = alignment;
        }

        public ADFTableCell(object value, Alignment alignment, string targetURL)
        {
            _value = value;
            _targetURL = targetURL;
            _alignment = alignment;
        }

        public ADFTableCell(object value, Alignment alignment)
        {
            _value = value;
            _alignment = alignment;
        }

        public ADFTableCell(object value)
        {
            _value = value;
        }

        public ADFTableCell() { }

        #endregion

        #region Internal Functions

        /// <summary>
        /// Returns an attribute fragment with no leading space, for example
        /// style="text-align:right;" for Right; the caller adds the space inside the td tag. Any
        /// value other than Left, Center or Right falls back to left alignment.
        /// </summary>
        internal string CellStyle
        {
            get
            {
                var style = "style=";
                switch (Alignment)
                {
                    case Alignment.Left:
                        style += "\"text-align:left;\"";
                        break;
                    case Alignment.Center:
                        style += "\"text-align:center;\"";
                        break;
                    case Alignment.Right:
                        style += "\"text-align:right;\"";
                        break;
                    default:
                        style += "\"text-align:left;\"";
                        break;
                }
                return style;
            }
        }

        #endregion
    }
}
