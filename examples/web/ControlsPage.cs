/*
 * Builds the timing grid's columns during init and lists each distinct parameter component in the
 * group panel. On the first request only, it binds both drop-down lists to the parameter
 * name-value list and the grid to the stored procedure timings. The handlers then read or reset
 * those controls: submit writes the typed name and choices into the result label, clear empties
 * the inputs and the grid, and a grid selection shows the chosen row's procedure name.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalneTo.ADF.Core;
using GalneTo.ADF.UI.Controls;

namespace WebExample
{
	/// <summary>
	/// Controls.aspx: inputs and lists over the system parameters, the parameter groups in a column
	/// panel, the stored procedure timings in a grid view, and numeric inputs on tabs.
	/// </summary>
	public class ControlsPage : Page
	{
		protected ADFTextBox nameBox;
		protected ADFDropDownList parameterList;
		protected ADFDropDownList optionalList;
		protected ADFLabel result;
		protected ADFColumnPanel groupPanel;
		protected ADFGridView timingGrid;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Columns are added in OnInit on every request, before load and postback events, so
			// the row that TimingSelected reads has them; the first of them, the procedure name,
			// is the cell it shows.
			timingGrid.SetDefaultGridStyle();
			timingGrid.AddBoundColumn("Stored procedure", "StoredProcedureName", HorizontalAlign.Left);
			timingGrid.AddBoundMoneyColumn("Milliseconds", "ElapsedTimeInMilliSeconds", HorizontalAlign.Right);
			timingGrid.AddBoundColumn("Calls", "NumberOfCalls", HorizontalAlign.Right);
			timingGrid.AddSelectColumn(ButtonType.Link, HorizontalAlign.Center);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// This runs before the postback check, so the panel gets one cell per distinct
			// component on postbacks too.
			foreach (string group in SystemParameters.GetList().Select(p => p.Component).Distinct())
				groupPanel.AddCell(group);
			if (IsPostBack)
				return;
			parameterList.DataBindCSLANameValueList(SystemParameterNameValueList.GetList());
			optionalList.DataBindCSLANameValueList(SystemParameterNameValueList.GetList());
			timingGrid.DataSource = SystemStoredProcedureTimings.GetList(1, 10);
			timingGrid.DataBind();
		}

		protected void SubmitClicked(object sender, EventArgs e)
		{
			result.Text = "Submitted " + nameBox.Text + ", parameter " + parameterList.SelectedValue
				+ (optionalList.NoSelection ? ", no option" : ", option " + optionalList.SelectedValue);
		}

		protected void ClearClicked(object sender, EventArgs e)
		{
			nameBox.DoClear();
			parameterList.DoClear();
			optionalList.DoClear();
			timingGrid.DoClear();
			result.Text = "Cleared";
		}

		protected void TimingSelected(object sender, EventArgs e)
		{
			result.Text = "Selected " + timingGrid.SelectedRow.Cells[0].Text;
		}
	}
}
