/*
 * Renders a one-column HTML table whose header cell holds HeaderText and whose body has one row
 * per entry in Rows. HeaderText, CellFormat and Alignment persist in ViewState. The cell list
 * lives only in a field, so cells must be added through AddCell on each request before rendering.
 * Each cell is passed through CellFormat when that is set, then wrapped in a td styled from
 * Alignment.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

namespace GalneTo.ADF.UI.Controls
{
	[DefaultProperty("HeaderText")]
	[ToolboxData("<{0}:ADFColumnPanel runat=server HeaderText=\"ADFColumnPanel\"></{0}:ADFColumnPanel>")]
	public class ADFColumnPanel : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// Cell texts in the order they were added. They are not saved in ViewState, so a new
		/// control instance starts with no cells.
		/// </summary>
		ArrayList _Rows = new ArrayList(3);

		public ADFColumnPanel()
		{
		}

		#region Properties

		[Bindable(true)]
		[Category("Appearance")]
		[DefaultValue("HeaderText")]
		[Localizable(false)]
		[Description("The text that will be displayed in the header cell")]
		public string HeaderText
		{
			get
			{

				string s = (string)ViewState["HeaderText"];
				// No stored value, or a stored null, gives the literal "ADFColumnPanel".
				return((s == null) ? "ADFColumnPanel" : s);
			}

			set
			{
				ViewState["HeaderText"] = value;
			}
		}
		[Bindable(true)]
		[Category("Appearance")]
		[Localizable(false)]
		[Description("String which represents the .NET format that will be used to render text cell text.")]
		public string CellFormat
		{
			get
			{
				string s = (string)ViewState["CellFormat"];
				// Unset means empty, which RenderContents takes as "write each cell's text as is".
				return((s == null) ? string.Empty : s);
			}
			set
			{
				ViewState["CellFormat"] = value;
			}
		}

		[Bindable(true)]
		[Category("Appearance")]
		[Localizable(false)]
		[Description("Text can be left aligned, centered or right aligned")]
		public Alignment Alignment
		{
			get
			{
				// The value is stored as the enum name. Unset gives Left, "Left" and "Right" map
				// straight back, and any other text, including "Center", gives Center.
				string s =  (string)ViewState["Alignment"];
				if(s != null)
				{
					if(s == "Left") return Alignment.Left;
					if(s == "Right") return Alignment.Right;
					return Alignment.Center;
				}
				return Alignment.Left;
			}
			set
			{
				ViewState["Alignment"] = value.ToString();
			}
		}

		public ArrayList Rows
		{
			get{return _Rows;}
		}

		#endregion
		#region Methods

		public void ClearCells()
		{
			_Rows.Clear();
		}

		public void AddCell()
		{
			AddCell("&nbsp;");
		}

		public void AddCell(string cellText)
		{
			// Empty text goes to AddCell(), which stores "&nbsp;". That call never comes back here
			// with empty text, so the two overloads cannot loop.
			if(cellText == string.Empty)
			{
				AddCell();
				return;
			}

			_Rows.Add(cellText);
		}
		#endregion

		#region Protected  methods
		private string CellStyle
		{
			get
			{

				// Builds the attribute text for a td; for example, Right yields
				// style="text-align:right;".
				string strReturn = "style=";

			switch(this.Alignment)
			{
				case Alignment.Left:
					strReturn += "\"text-align:left;\"";
					break;
				case Alignment.Center:
					strReturn += "\"text-align:center;\"";
					break;
				case Alignment.Right:
					strReturn += "\"text-align:right;\"";
					break;	
				default:
					strReturn += "\"text-align:left;\"";
					break;
			}
			return strReturn;
			}
		}
		protected override void RenderContents(HtmlTextWriter output)
		{

			StringBuilder renderString = new StringBuilder();
			
            renderString.Append("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" class=\"ReportTable\" style=\"width:100%;\">");
			renderString.Append("<thead class=\"ReportHeader\">");
			renderString.Append("<tr>");
			renderString.Append("<th>");
			renderString.Append(HeaderText);
			renderString.Append("</th>");
			renderString.Append("</tr>");
			renderString.Append("</thead>");

			renderString.Append("<tbody class=\"ReportColumn\">");
			
			for(int i=0;i<Rows.Count;i++)
			{
				renderString.Append("<tr>");
				renderString.Append(string.Format("<td {0}>",CellStyle));
				if(CellFormat == string.Empty)
				{
					renderString.Append(Rows[i].ToString());
				}
				else
				{
					// CellFormat is a composite format string with the cell as {0}; for example,
					// "<b>{0}</b>" turns "Total" into "<b>Total</b>".
					renderString.Append(string.Format(CellFormat,Rows[i]));
				}
				renderString.Append("</td>");
				renderString.Append("</tr>");
			}
			renderString.Append("</tbody>");
			renderString.Append("</table>");
			
			// The whole table is built in memory and written in one call, inside the outer tag
			// that WebControl renders around RenderContents.
			output.Write(renderString.ToString());
		}
		#endregion

	}
}
