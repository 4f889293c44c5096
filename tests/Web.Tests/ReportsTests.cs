/*
 * Tests Reports.aspx and ReportDialog.aspx against SystemReport rows. The constructor empties the
 * table and adds two active reports, keeping the VaR report's ID in _var for URLs and expected
 * cells. Dispose deletes every report again. The VaR category holds a semicolon and an ampersand,
 * so the menu and link assertions check both nesting and URL and HTML encoding.
 */
using System;
using System.IO;
using System.Linq;
using GalneTo.ADF.Core;
using GalneTo.ADF.Core.Tests;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace WebExample.Tests
{
	/// <summary>Reports.aspx and its dialog: toolbar, report menu, table panel, grid and export.</summary>
	[Collection("Site")]
	public class ReportsTests : IDisposable
	{
		private readonly Browser _browser = new Browser();
		/// <summary>
		/// ID of the VaR report, used in Edit links, the grid, the export and the dialog query.
		/// </summary>
		private readonly int _var;

		public ReportsTests()
		{
			Dispose();
			_var = Add("Risk;Ops & Audit", "VaR", 1);
			Add("Credit", "Ratings", 2);
		}

		public void Dispose()
		{
			Db.Scalar("DELETE FROM SystemReport");
		}

		/// <summary>
		/// Returns the ID from the object Save hands back rather than from the new object.
		/// </summary>
		private static int Add(string category, string name, int sortOrder)
		{
			SystemReport report = SystemReport.NewObject();
			report.ReportCategory = category;
			report.ReportName = name;
			report.ReportDescription = name + " report";
			report.SortOrder = sortOrder;
			report.Active = true;
			return report.Save().SystemReportID;
		}

		[Fact]
		public void MenuAndTablePanelComeFromTheReportCategories()
		{
			// %3b and %26 are the encoded ; and &, and + is a space.
			Page page = _browser.Get("Reports.aspx?cat=Risk%3bOps+%26+Audit");
			Assert.Equal("Reports in Risk;Ops & Audit", page.Span("header"));
			// The semicolon splits the category into a Risk parent item and an "Ops & Audit" child
			// that links back with the full category.
			Assert.Contains("<li><span>Risk</span><ul>", page.Html);
			Assert.Contains("<li><a href=\"/Reports.aspx?cat=Risk%3bOps+%26+Audit\">Ops &amp; Audit</a></li>", page.Html);
			Assert.Contains("<li><a href=\"/Reports.aspx?cat=Credit\">Credit</a></li>", page.Html);
			Assert.Contains("<thead class=\"ReportHeader\"><tr><th></th><th>Description</th><th></th></tr></thead><tbody><tr>"
				+ "<td style=\"text-align:center;FONT-WEIGHT: bold; WIDTH: 50%; BACKGROUND-COLOR: #acc0e9\">VaR</td><td style=\"text-align:left;\">VaR report</td>"
				+ "<td style=\"text-align:center;\"><a href=\"ReportDialog.aspx?Mode=Update&amp;Key=" + _var + "\">Edit</a></td></tr></tbody>", page.Html);
		}

		[Fact]
		public void GridShowsTheReportsWithoutTheHiddenProperties()
		{
			string html = _browser.Get("Reports.aspx").Html;
			Assert.Contains("<th>SystemReportID</th><th>ReportCategory</th><th>ReportName</th>", html);
			Assert.Contains("<td>" + _var + "</td><td>Risk;Ops &amp; Audit</td><td>VaR</td>", html);
			Assert.DoesNotContain("GalneTo.ADF.Core.SystemReportParameters", html);
			Assert.DoesNotContain("<th>RowVersion</th>", html);
			Assert.DoesNotContain("<th>IsDirty</th>", html);

			// Empties the table mid-test; the toolbar postback must still render the header row
			// once and no data cells after the grid element.
			Dispose();
			html = _browser.Post("Reports.aspx", _browser.Get("Reports.aspx"), "__EVENTTARGET", "toolbar", "__EVENTARGUMENT", "7").Html;
			Assert.Contains("<th>SystemReportID</th><th>ReportCategory</th><th>ReportName</th>", html);
			Assert.Equal(html.IndexOf("<th>SystemReportID</th>"), html.LastIndexOf("<th>SystemReportID</th>"));
			Assert.DoesNotContain("<th>RowVersion</th>", html);
			Assert.DoesNotContain("<td>", html.Substring(html.IndexOf("id=\"grid\"")));
		}

		[Fact]
		public void ToolbarOffersWhatThePageAllowsAndHomeAndAddGoToTheirPages()
		{
			Page page = _browser.Get("Reports.aspx");
			Assert.Contains("<a title=\"Home\" href=\"javascript:__doPostBack(&#39;toolbar&#39;,&#39;0&#39;)\"><img src=\"/Images/tlbHome.gif\"", page.Html);
			Assert.Contains("<a title=\"Add\" href=\"javascript:__doPostBack(&#39;toolbar&#39;,&#39;1&#39;)\"><img src=\"/Images/tlbAdd.gif\"", page.Html);
			Assert.Contains("<span class=\"disabled\"><img src=\"/Images/tlbOpenDisabled.gif\"", page.Html);
			Assert.Contains("<span class=\"disabled\"><img src=\"/Images/tlbExportToPDFDisabled.gif\"", page.Html);
			Assert.Equal(200, _browser.Get("Images/tlbOpenDisabled.gif").Status);

			// Home answers with a 302 redirect to /Default.aspx, and Add redirects to the dialog
			// in Add mode.
			Page home = _browser.Post("Reports.aspx", page, "__EVENTTARGET", "toolbar", "__EVENTARGUMENT", "0");
			Assert.Equal(302, home.Status);
			Assert.Equal("/Default.aspx", home.Location);
			Assert.Equal("/ReportDialog.aspx?Mode=Add", _browser.Post("Reports.aspx", page, "__EVENTTARGET", "toolbar", "__EVENTARGUMENT", "1").Location);
		}

		[Fact]
		public void ExportToExcelSendsAWorkbookOfTheGridRows()
		{
			Page page = _browser.Get("Reports.aspx");
			Page export = _browser.Post("Reports.aspx", page, "__EVENTTARGET", "toolbar", "__EVENTARGUMENT", "9");
			Assert.Equal("application/vnd.ms-excel", export.ContentType);
			ISheet sheet = new HSSFWorkbook(new MemoryStream(export.Body)).GetSheet("Sheet1");
			Assert.Equal("ReportName", sheet.GetRow(0).GetCell(2).StringCellValue);
			// Row 0 holds headers and rows 1 and 2 the reports in SortOrder, VaR (1) before
			// Ratings (2), so LastRowNum is 2.
			Assert.Equal(new[] { "VaR", "Ratings" }, new[] { sheet.GetRow(1), sheet.GetRow(2) }.Select(r => r.GetCell(2).StringCellValue).ToArray());
			Assert.Equal(_var, sheet.GetRow(1).GetCell(0).NumericCellValue);
			Assert.Equal(2, sheet.LastRowNum);
		}

		[Fact]
		public void DialogTakesKeyAndModeFromTheQueryAndKeepsThemAcrossPostBack()
		{
			Page page = _browser.Get("ReportDialog.aspx?Mode=Update&Key=" + _var);
			Assert.Equal("Update report " + _var, page.Span("modeLabel"));
			Assert.Contains("value=\"VaR\"", page.Tag("nameBox"));
			Assert.Contains("<li><span>File</span><ul>", page.Html);
			Assert.Contains(">Save and Close</a></li><li><a href=\"/Reports.aspx\">Close</a></li>", page.Html);
			Assert.Contains("<img src=\"/Images/tlbClose.gif\" alt=\"Close this form without saving\" />Close</a>", page.Html);

			// Saving in Update mode keeps the label and writes the new name to the stored report.
			page = _browser.Post("ReportDialog.aspx", page, "nameBox", "VaR daily", "categoryBox", "Risk;Market", "descriptionBox", "", "sortOrderEdit", "4", "saveButton", "Save");
			Assert.Equal("Saved.", page.Span("message"));
			Assert.Equal("Update report " + _var, page.Span("modeLabel"));
			Assert.Equal("VaR daily", SystemReport.GetObject(_var).ReportName);

			page = _browser.Get("ReportDialog.aspx?Mode=Add");
			// After an Add save the label switches to Update with the new ID, though the URL still
			// says Mode=Add.
			page = _browser.Post("ReportDialog.aspx?Mode=Add", page, "nameBox", "Limits", "categoryBox", "Credit", "descriptionBox", "", "sortOrderEdit", "3", "saveButton", "Save");
			int added = SystemReports.GetList().Single(r => r.ReportName == "Limits").SystemReportID;
			Assert.Equal("Update report " + added, page.Span("modeLabel"));

			// Without Mode the dialog fails with a 500 status and names the missing query value.
			Page noMode = _browser.Get("ReportDialog.aspx?Key=" + _var);
			Assert.Equal(500, noMode.Status);
			Assert.Contains("Invalid querystring. &#39;Mode&#39; was not supplied in the querystring.", noMode.Html);
		}
	}
}
