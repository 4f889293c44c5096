/*
 * Renders a list of rows of ADFTableCell values as one HTML table, with an optional header row and
 * an optional leading header cell in each row. RenderContents builds the whole markup in a
 * StringBuilder and writes it once inside the control's outer tag. Rows lives in a plain field
 * rather than ViewState, so it has to be filled on every request before rendering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.ADF.UI.Controls
{
    [ToolboxData("<{0}:ADFTablePanel runat=server text=Text></{0}:ADFTablePanel>"),
   DefaultProperty("Text")]
    public class ADFTablePanel : WebControl
    {

        #region Fields

        private bool _RowHeaderVisible = false;
        private bool _ColumnHeaderVisible = false;
        private List<ADFTableRow> _Rows = new List<ADFTableRow>();
        /// <summary>
        /// Inserted into every row-header cell without encoding, so it must be a complete style
        /// attribute like the default.
        /// </summary>
        private string _RowHeaderStyle =
            "style=\"text-align:center;FONT-WEIGHT: bold; WIDTH: 50%; BACKGROUND-COLOR: #acc0e9\"";

        #endregion

        #region Properties

        [
            Bindable(true),
            Category("Appearance"),
            Description("HTML style to be used by the header.")
        ]
        public string RowHeaderStyle
        {
            get { return _RowHeaderStyle; }
            set { _RowHeaderStyle = value; }
        }

        public List<ADFTableRow> Rows
        {
            get { return _Rows; }
            set { _Rows = value; }
        }

        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue(false),
            Description("Specify whether the row header will be rendered or not.")
        ]
        public bool RowHeaderVisible
        {
            get { return _RowHeaderVisible; }
            set { _RowHeaderVisible = value; }
        }

        [
            Bindable(true),
            Category("Appearance"),
            DefaultValue(false),
            Description("Specify whether the column header will be rendered or not.")
        ]
        public bool ColumnHeaderVisible
        {
            get { return _ColumnHeaderVisible; }
            set { _ColumnHeaderVisible = value; }
        }

        #endregion

        protected override void RenderContents(HtmlTextWriter output)
        {
            var html = new StringBuilder();

            html.Append(
                "<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" class=\"ReportTable ReportColumn\" style=\"width:100%;\">");

            // The header row needs at least one row, because its texts come from the first row's
            // cells. Rows with more or fewer cells than the first are still rendered, which leaves
            // the table ragged.
            if (ColumnHeaderVisible && Rows.Count > 0)
            {
                html.Append("<thead class=\"ReportHeader\">");
                html.Append("<tr>");
                // An empty corner cell keeps the header columns aligned above the data columns
                // when each row begins with its own header cell.
                if (_RowHeaderVisible)
                    html.Append("<th></th>");
                for (int j = 0; j < Rows[0].Columns.Count; j++)
                {
                    html.Append("<th>");
                    html.Append(HttpUtility.HtmlEncode(Rows[0].Columns[j].HeaderText));
                    html.Append("</th>");
                }
                html.Append("</tr>");
                html.Append("</thead>");
            }

            html.Append("<tbody>");
            for (int i = 0; i < Rows.Count; i++)
            {
                html.Append("<tr>");

                if (_RowHeaderVisible)
                {
                    // The row header text is HTML-encoded; the style string is not.
                    html.Append(String.Format("<td {0}>{1}</td>", RowHeaderStyle, HttpUtility.HtmlEncode(Rows[i].HeaderText)));
                }

                for (int j = 0; j < Rows[i].Columns.Count; j++)
                {
                    html.Append(String.Format("<td {0}>", Rows[i].Columns[j].CellStyle));

                    // A non-empty TargetURL wraps the text in a link with an attribute-encoded
                    // href. In both branches the value is formatted with CellFormat first and
                    // HTML-encoded afterwards, so any markup in a value or format shows as plain
                    // text. A null Value formats as an empty string.
                    if (Rows[i].Columns[j].TargetURL != string.Empty)
                    {
                        html.Append(String.Format("<a href=\"{0}\">", HttpUtility.HtmlAttributeEncode(Rows[i].Columns[j].TargetURL)));
                        // Add the value in accordance to the format
                        html.Append(HttpUtility.HtmlEncode(String.Format(Rows[i].Columns[j].CellFormat, Rows[i].Columns[j].Value)));
                        html.Append("</a>");
                    }
                    else
                    {
                        // Add the value in accordance to the format
                        html.Append(HttpUtility.HtmlEncode(String.Format(Rows[i].Columns[j].CellFormat, Rows[i].Columns[j].Value)));
                    }
                    html.Append("</td>");
                }

                html.Append("</tr>");
            }
            html.Append("</tbody>");

            html.Append("</table>");

            // The finished string is written in one call, so nothing reaches the output if
            // formatting throws part way through, for example when a CellFormat refers to {1}.
            output.Write(html.ToString());
        }
    }
}
