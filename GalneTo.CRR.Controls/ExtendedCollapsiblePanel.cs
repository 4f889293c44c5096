/*
 * Extends the toolkit collapsible panel so its expanded size can be given as a number of rows
 * times a row height instead of a pixel size.
 */
using System.ComponentModel;
using System.Web.UI;

namespace GalneTo.CRR.Controls
{
    [Designer("AjaxControlToolkit.CollapsiblePanelDesigner, AjaxControlToolkit")]
    [ToolboxData("<{0}:ExtendedCollapsiblePanel runat=server></{0}:ExtendedCollapsiblePanel>")]
    public class ExtendedCollapsiblePanel : AjaxControlToolkit.CollapsiblePanelExtender
    {
        private int _rows;
        private int _rowHeight = 25;
        private int _defaultExtendedSize;
        [DefaultValue(0)]
        public int Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                // ExpandedSize is worked out only here, so RowHeight must already hold its final
                // value when Rows is set: with the default 25, Rows = 4 gives ExpandedSize 100,
                // and a later change to RowHeight leaves it at 100.
                _rows = value;
                ExpandedSize = Rows * RowHeight;
            }
        }

        /// <summary>
        /// Starts at its declared default, which the designer leaves out of the markup.
        /// </summary>
        [DefaultValue(25)]
        public int RowHeight
        {
            get
            {
                return _rowHeight;
            }
            set
            {
                _rowHeight = value;
            }
        }

        [DefaultValue(0)]
        public int DefaultExtendedSize
        {
            get
            {
                return _defaultExtendedSize;
            }
            set
            {
                _defaultExtendedSize = value;
            }
        }
    }
}
