using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GalneTo.ADF.UI.Controls
{
    [ToolboxData("<{0}:ADFGridView runat=server ></{0}:ADFGridView>"),
    DefaultProperty("Text")]
    public class ADFGridView : GridView, IADFControl
    {
        public void SetDefaultGridStyle()
        {
            AutoGenerateColumns = false;
            SelectedRowStyle.BackColor = ColorHelper.HexToColor("#C1D2EE");
            BorderColor = ColorHelper.HexToColor("#466094");
            // Unit.Parse with a bare number gives pixels, so the outer border is 2px, while item
            // cell borders from SetStyle are 1px.
            BorderWidth = Unit.Parse("2");
            BorderStyle = BorderStyle.Solid;
        }

        public void AddBoundMoneyColumn(string headerText, string dataField, HorizontalAlign alignment)
        {
            var boundColumn = new BoundField();
            SetStyle(boundColumn, alignment);
            boundColumn.HeaderText = headerText;
            boundColumn.DataField = dataField;
            // The formatted value is written to the page without HTML encoding.
            boundColumn.HtmlEncode = false;
            // Each # placeholder drops leading zeros and the commas act as group separators. Under
            // a comma-grouping culture 1234567 shows as 1,234,567, fractions are rounded away, and
            // 0 shows as an empty cell.
            boundColumn.DataFormatString = "{0:###,###,###,###}";
            Columns.Add(boundColumn);
        }
        
        public BoundField AddBoundColumn(string headerText, string dataField, HorizontalAlign alignment)
        {
            BoundField boundColumn = new BoundField();
            boundColumn.HeaderText = headerText;
            boundColumn.DataField = dataField;
            SetStyle(boundColumn, alignment);
            Columns.Add(boundColumn);
            return boundColumn;
        }

        public CommandField AddSelectColumn(ButtonType selectType, HorizontalAlign alignment)
        {
            CommandField commandColumn = new CommandField();
            commandColumn.ButtonType = selectType;
            commandColumn.ShowSelectButton = true;
            SetStyle(commandColumn, alignment);
            Columns.Add(commandColumn);
            return commandColumn;
        }

        /// <summary>
        /// Item cells get a 1px border and header cells a 2px border, both in the same color; only
        /// the item alignment varies per column.
        /// </summary>
        private void SetStyle(DataControlField field, HorizontalAlign align)
        {
            field.ItemStyle.BorderColor = ColorHelper.HexToColor("#466094");
            field.ItemStyle.BorderWidth = Unit.Parse("1");
            field.ItemStyle.BorderStyle = BorderStyle.Solid;
            field.ItemStyle.HorizontalAlign = align;

            field.HeaderStyle.BorderColor = ColorHelper.HexToColor("#466094");
            field.HeaderStyle.BorderWidth = Unit.Parse("2");
            field.HeaderStyle.BorderStyle = BorderStyle.Solid;
        }

        public void DoClear()
        {
            // Binding to a null source leaves the grid with no data rows.
            DataSource = null;
            DataBind();
        }
    }
}
