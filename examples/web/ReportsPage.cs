/*
 * Serves the report list: each load binds every report into the grid and rebuilds the link table
 * from the reports whose category equals the cat query value, which also sets the header. The
 * toolbar is created from this page during init, and each click's tag is parsed as an ADFMenuTags
 * value and routed to the home, add, refresh or Excel export action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneTo.ADF.Core;
using GalneTo.ADF.UI.Controls;
using Infragistics.WebUI.UltraWebNavigator;

namespace WebExample
{
	/// <summary>
	/// Reports.aspx[?cat=category]: the toolbar, the report menu built from the report categories,
	/// the reports of the chosen category with links to edit them, and every report in a grid.
	/// </summary>
	public class ReportsPage : ADFContentPage
	{
		protected ADFToolbar toolbar;
		protected ADFMenu reportMenu;
		protected ADFLabel header;
		protected ADFTablePanel reportLinks;
		protected ADFGrid grid;

		public override string PageHeaderLabel
		{
			get { return Request.QueryString["cat"] == null ? "Reports" : "Reports in " + Request.QueryString["cat"]; }
		}

		public override void CreateBreadCrumbs()
		{
			header.Text = PageHeaderLabel;
		}

		public override bool CanAdd
		{
			get { return true; }
		}

		public override bool CanRefresh
		{
			get { return true; }
		}

		public override bool CanExportToExcel
		{
			get { return true; }
		}

		public override void DoAdd()
		{
			Response.Redirect("ReportDialog.aspx?Mode=Add");
		}

		public override void DoRefresh()
		{
			BindReports();
		}

		public override void DoExportToExcel()
		{
			grid.ExportToExcel("Reports.xls");
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			toolbar.SetDefaultMenuStyle();
			toolbar.CreateToolBarButtons(this);
			toolbar.MenuItemClicked += ToolbarClicked;
			reportMenu.SetDefaultMenuStyle();
			reportMenu.CreateReportMenuItems("Reports.aspx");
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			CreateBreadCrumbs();
			BindReports();
		}

		private void BindReports()
		{
			SystemReports reports = SystemReports.GetList();
			grid.DataSource = reports;
			grid.DataBind();
			// Clearing first matters because DoRefresh binds again after OnLoad already has, which
			// would otherwise add every link twice.
			reportLinks.Rows.Clear();
			// Without cat the query value is null, so only reports with a null category get links.
			foreach (SystemReport report in reports.Where(r => r.ReportCategory == Request.QueryString["cat"]))
				reportLinks.Rows.Add(new ADFTableRow(report.ReportName, new List<ADFTableCell> {
					new ADFTableCell(report.ReportDescription, Alignment.Left, "", "{0}", "Description"),
					new ADFTableCell("Edit", Alignment.Center, "ReportDialog.aspx?Mode=Update&Key=" + report.SystemReportID, "{0}", "") }));
		}

		private void ToolbarClicked(object sender, MenuItemEventArgs e)
		{
			// A tag outside the four cases does nothing, and a tag that is not an ADFMenuTags name
			// makes Enum.Parse throw.
			switch ((ADFMenuTags)Enum.Parse(typeof(ADFMenuTags), (string)e.Item.Tag))
			{
				case ADFMenuTags.HomeTag:
					DoHome();
					break;
				case ADFMenuTags.AddTag:
					DoAdd();
					break;
				case ADFMenuTags.RefreshTag:
					DoRefresh();
					break;
				case ADFMenuTags.ExportToExcelTag:
					DoExportToExcel();
					break;
			}
		}
	}
}
