/*
 * Exercises Parameters.aspx by posting WebForms postback fields (__EVENTTARGET, __EVENTARGUMENT
 * and named inputs) and checking the returned HTML, Excel and PDF bodies. Each Post gets the
 * previous Page, so every postback builds on the page it came from. The constructor calls Dispose
 * before each test. Dispose deletes the parameter rows tests add (IDs above 5000) and every saved
 * grid column layout, so each test starts from the seeded data. Column and Headers pull cell and
 * header text out of the grid markup, so assertions can compare arrays rather than raw HTML.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using GalneTo.ADF.Core;
using GalneTo.ADF.Core.Tests;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace WebExample.Tests
{
	/// <summary>Parameters.aspx: the report grid with its menu, toolbar, pager, exports and inputs.</summary>
	[Collection("Site")]
	public class ParametersTests : IDisposable
	{
		private const string InternetExplorer = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";
		private readonly Browser _browser = new Browser();

		public ParametersTests()
		{
			// Clearing first removes rows left by a test that failed before its own cleanup ran.
			Dispose();
		}

		public void Dispose()
		{
			// The bound matches the 5000 + seq IDs the tests insert and leaves the seeded
			// parameters that other assertions count and sort.
			Db.Scalar("DELETE FROM SystemParameter WHERE SystemParameterID > 5000");
			// No WHERE clause, so every user's saved layout goes.
			Db.Scalar("DELETE FROM SystemGridViewColumn");
		}

		/// <summary>
		/// Returns the text of cell index (0-based) from each row whose first three cells hold
		/// plain text. Pager rows fail the pattern because their cells start with an anchor tag.
		/// Rows whose first cell starts with "Total" are dropped so summary rows are not counted.
		/// Index 2 is the Name column.
		/// </summary>
		private static string[] Column(Page page, int index)
		{
			return Regex.Matches(page.Html, "<tr[^>]*>\\s*<td>([^<]*)</td><td>([^<]*)</td><td>([^<]*)</td>").Cast<Match>()
				.Where(m => !m.Groups[1].Value.StartsWith("Total")).Select(m => m.Groups[index + 1].Value).ToArray();
		}

		/// <summary>
		/// The anchor is optional because sortable headers wrap their caption in a link. A header
		/// carrying a style attribute (as after a width post) does not match.
		/// </summary>
		private static string[] Headers(Page page)
		{
			return Regex.Matches(page.Html, "<th scope=\"col\">(?:<a[^>]*>)?([^<]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void GridSortsWithItsGlyphAndRaisesRowClicks()
		{
			Page page = _browser.Post("Parameters.aspx", _browser.Get("Parameters.aspx"), "__EVENTTARGET", "grid", "__EVENTARGUMENT", "Sort$Name");
			Assert.Contains("Name</a><span style=\"font-family:webdings;font-size:X-Small;vertical-align:Top;\">5</span>", page.Html);
			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "grid", "__EVENTARGUMENT", "Sort$Name");
			Assert.Contains("Name</a><span style=\"font-family:webdings;font-size:X-Small;vertical-align:Top;\">6</span>", page.Html);
			string[] names = Column(page, 2);
			Assert.Equal(names.OrderByDescending(n => n, StringComparer.Ordinal).ToArray(), names);

			// Row click arguments are "rc" plus a 0-based row index into the displayed, sorted
			// rows: rc1 picks names[1] and rdc2 opens names[2].
			Assert.Contains("onclick=\"__doPostBack(&#39;grid&#39;,&#39;rc1&#39;)\"", page.Html);
			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "grid", "__EVENTARGUMENT", "rc1");
			Assert.Equal("Picked " + names[1], page.Span("message"));
			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "grid", "__EVENTARGUMENT", "rdc2");
			Assert.Equal("Opened " + names[2], page.Span("message"));
		}

		[Fact]
		public void RowCountTopTenFilterAndPagerFollowTheData()
		{
			Page page = _browser.Get("Parameters.aspx");
			// Ten records in total but five rows shown, so pages hold five rows; page 1 is a plain
			// anchor and page 2 a postback link.
			Assert.Contains("Total Records: 10", page.Html);
			Assert.Contains("<td><a>1</a></td><td><a href=\"javascript:__doPostBack(&#39;pager&#39;,&#39;2&#39;)\">2</a></td>", page.Html);
			Assert.Equal(5, Column(page, 0).Length);

			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "pager", "__EVENTARGUMENT", "2");
			// N0 formatting matches the grid's display of IDs with group separators, and page 2
			// must equal items 6 to 10 in GetList order.
			string[] all = SystemParameters.GetList().Select(p => p.SystemParameterID.ToString("N0")).ToArray();
			Assert.Equal(all.Skip(5).Take(5).ToArray(), Column(page, 0));

			// Posts the second topAll radio option with the value All to lift the ten-row limit.
			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "grid$ctl01$topAll$1", "grid$ctl01$topAll", "All");
			Assert.Contains("Total Records: " + all.Length, page.Html);
			// (n + 4) / 5 is the page count rounded up: for 12 rows, 16 / 5 = 3 pages.
			Assert.Contains(">... (" + (all.Length + 4) / 5 + " pages)</a>", page.Html);

			// Six pages in blocks of three: the last block has no link past its end.
			Db.Scalar("INSERT INTO SystemParameter (SystemParameterID, Component, Name, Value, DataType, Description, RowVersion) "
				+ "SELECT 5000 + seq, 'Archive', CONCAT('Archived', seq), seq, 'Integer', '', RANDOM_BYTES(8) FROM seq_1_to_30 WHERE seq <= @p0", 30 - all.Length);
			// Rows were topped up to 30 when fewer exist, giving six pages of five. Page 4 opens
			// the second block of three, which shows link 6 and no "pages)" link beyond it.
			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "pager", "__EVENTARGUMENT", "4");
			Assert.Contains(">6</a>", page.Html);
			Assert.DoesNotContain("pages)</a>", page.Html);
		}

		[Fact]
		public void MenuChoosesTheComponentAndAnEmptyOneShowsTheEmptyTable()
		{
			// A section alone leaves the application part of the title empty, and every row's
			// Component (cell 1) is Batch.
			Page page = _browser.Post("Parameters.aspx", _browser.Get("Parameters.aspx"), "__EVENTTARGET", "menu", "__EVENTARGUMENT", "section$Batch");
			Assert.Contains("<div class=\"menuTitle\"> - Batch</div>", page.Html);
			Assert.Equal(new[] { "Batch" }, Column(page, 1).Distinct().ToArray());

			// Choosing an application keeps the Batch section, and the menu then offers Audit but
			// not Website.
			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "menu", "__EVENTARGUMENT", "app$Monitoring");
			Assert.Contains("<div class=\"menuTitle\">Monitoring - Batch</div>", page.Html);
			Assert.Contains("__doPostBack('menu','section$Audit')", page.Html);
			Assert.DoesNotContain("section$Website", page.Html);

			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "menu", "__EVENTARGUMENT", "section$Archive");
			// Archive has no rows after cleanup, so one empty-data cell spans 5 columns while the
			// four headers still render.
			Assert.Contains("<td colspan=\"5\" style=\"width:100%;text-align:center;\">No parameters</td>", page.Html);
			Assert.Equal(new[] { "Id", "Component", "Name", "Value" }, Headers(page));
			Assert.Empty(Column(page, 0));
		}

		[Fact]
		public void ToolbarExportsTheWholeGridToExcelAndPdf()
		{
			// Adds 120 Archive rows with IDs 5001 to 5120 and values seq * 1000.
			Db.Scalar("INSERT INTO SystemParameter (SystemParameterID, Component, Name, Value, DataType, Description, RowVersion) "
				+ "SELECT 5000 + seq, 'Archive', CONCAT('Archived', seq), seq * 1000, 'Integer', '', RANDOM_BYTES(8) FROM seq_1_to_120");
			Page page = _browser.Post("Parameters.aspx", _browser.Get("Parameters.aspx"), "__EVENTTARGET", "menu", "__EVENTARGUMENT", "section$Archive");
			// All is selected so the export is not cut to the top rows; the export posts resend
			// the value as well.
			page = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "grid$ctl01$topAll$1", "grid$ctl01$topAll", "All");

			Page excel = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "toolbar", "__EVENTARGUMENT", "Excel", "grid$ctl01$topAll", "All");
			Assert.Equal("application/vnd.ms-excel", excel.ContentType);
			ISheet sheet = new HSSFWorkbook(new MemoryStream(excel.Body)).GetSheetAt(0);
			// Row 0 holds the sheet title, row 1 the headers and rows 2 to 121 the data, so the
			// 0-based LastRowNum is 121 for 120 rows.
			Assert.Equal("Sheet1", sheet.GetRow(0).GetCell(0).StringCellValue);
			Assert.Equal(new[] { "Id", "Component", "Name", "Value" }, sheet.GetRow(1).Cells.Select(c => c.StringCellValue).ToArray());
			Assert.Equal(121, sheet.LastRowNum);
			ICell id = sheet.GetRow(2).GetCell(0);
			Assert.Equal(5001, id.NumericCellValue);
			// The Id is exported as a number with a thousands format, not as the N0 string shown
			// in the grid.
			Assert.Equal("#,##0", id.CellStyle.GetDataFormatString());
			Assert.Equal("Archived120", sheet.GetRow(121).GetCell(2).StringCellValue);

			Page pdf = _browser.Post("Parameters.aspx", page, "__EVENTTARGET", "toolbar", "__EVENTARGUMENT", "PDF", "grid$ctl01$topAll", "All");
			Assert.Equal("application/pdf", pdf.ContentType);
			string text = Encoding.ASCII.GetString(pdf.Body);
			Assert.StartsWith("%PDF", text);
			// \b keeps /Type /Pages from counting, so this counts page objects: 120 rows fill two
			// pages.
			Assert.Equal(2, Regex.Matches(text, "/Type\\s*/Page\\b").Count);
		}

		[Fact]
		public void ColumnLayoutIsAddedRemovedSavedAndResetPerUser()
		{
			Browser ann = new Browser("ann", InternetExplorer);
			Page page = ann.Get("Parameters.aspx");
			Assert.Contains("__doPostBack(&#39;grid&#39;,&#39;addcolumn:Description&#39;)", page.Html);
			page = ann.Post("Parameters.aspx", page, "__EVENTTARGET", "grid", "__EVENTARGUMENT", "addcolumn:Description");
			page = ann.Post("Parameters.aspx", page, "__EVENTTARGET", "grid", "__EVENTARGUMENT", "removecolumn:Component");
			Assert.Equal(new[] { "Id", "Name", "Value", "Description" }, Headers(page));
			ann.Post("Parameters.aspx", page, "__EVENTTARGET", "grid", "__EVENTARGUMENT", "savecolumnlayout");

			Assert.Equal(new[] { "Id", "Name", "Value", "Description" }, Headers(new Browser("ann", InternetExplorer).Get("Parameters.aspx")));
			Assert.Equal(new[] { "Id", "Component", "Name", "Value" }, Headers(new Browser("bob", InternetExplorer).Get("Parameters.aspx")));
			Assert.Equal(new[] { "Id", "Component", "Name", "Value" }, Headers(new Browser("ann").Get("Parameters.aspx")));
			// Shifts ann's ordinals up starting from the highest, so a row is never moved onto an
			// ordinal still held by another, then inserts an Owner column at 0 that the grid does
			// not have.
			Db.Scalar("UPDATE SystemGridViewColumn SET Ordinal = Ordinal + 1 WHERE UserName = 'ann' ORDER BY Ordinal DESC");
			Db.Scalar("INSERT INTO SystemGridViewColumn VALUES ('ann', 'grid', 0, 'Owner', 'Owner', 1, '')");
			// The page still loads, and the following count shows ann's stored layout is deleted
			// when it names an unknown column.
			Assert.Equal(200, new Browser("ann", InternetExplorer).Get("Parameters.aspx").Status);
			Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM SystemGridViewColumn WHERE UserName = 'ann'"));

			Browser cy = new Browser("cy", InternetExplorer);
			// Widths are posted as a comma list; the assertion shows the first width, 100px,
			// landing on the Component header.
			page = cy.Post("Parameters.aspx", cy.Get("Parameters.aspx"), "__COLUMNWIDTH_grid", "100px,200px,300px");
			Assert.Matches("<th scope=\"col\" style=\"width:100px;\">(<a[^>]*>)?Component<", page.Html);
			// Starts from a fresh GET, so the width post above does not carry over.
			page = cy.Post("Parameters.aspx", cy.Get("Parameters.aspx"), "__COLUMNORDER_grid", "Id,Value,Name,Component");
			Assert.Equal(new[] { "Id", "Value", "Name", "Component" }, Headers(page));

			ann = new Browser("ann", InternetExplorer);
			// ann has no saved rows at this point, so this checks that deleting a missing layout
			// still renders the default columns.
			page = ann.Post("Parameters.aspx", ann.Get("Parameters.aspx"), "__EVENTTARGET", "grid", "__EVENTARGUMENT", "deletecolumnlayout");
			Assert.Equal(new[] { "Id", "Component", "Name", "Value" }, Headers(page));
			Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM SystemGridViewColumn WHERE UserName = 'ann'"));
		}

		[Fact]
		public void InputsAndBoxesRenderWithTheirScripts()
		{
			Page page = _browser.Get("Parameters.aspx");
			Assert.Contains("onkeyup=\"doKeyUp(this,&#39;commentlblChars&#39;);\"", page.Html);
			// The notes counter starts at 100 characters remaining.
			Assert.Contains("<span id=\"noteslblChars\" style=\"color:Gray;font-style:italic;float:left;\">100</span>", page.Html);
			Assert.Contains("onclick=\"ShowMessage(&#39;Fetching the parameters...&#39;,&#39;System parameters&#39;);\"", page.Html);
			Assert.Contains("<img src=\"/Images/searching.gif\"", page.Html);
			Assert.Contains("document.getElementById('detailsToggle').onclick = function () { togglePanel('details', 50); return false; };", page.Html);
			Assert.Contains("document.getElementById('details').style.height = '0px';", page.Html);
			Assert.Contains("onchange=\"showFilterMessage()\"", page.Html);
			// Unescapes &amp; so each WebResource.axd query string is requested as written; the
			// served bodies must define the functions the markup calls.
			string[] scripts = Regex.Matches(page.Html, "<script src=\"/(WebResource.axd[^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value.Replace("&amp;", "&")).ToArray();
			string served = string.Concat(scripts.Select(s => _browser.Get(s).Html));
			Assert.Contains("function showFilterMessage()", served);
			Assert.Contains("function doKeyUp(element, labelId)", served);

			// 45 characters exceed the comment limit of 40, and "short" leaves 100 - 5 = 95 for
			// notes.
			page = _browser.Post("Parameters.aspx", page, "comment", new string('x', 45), "notes", "short", "viewButton", "View report");
			Assert.Equal("'Comment' cannot be greater than 40 characters.", page.Span("message"));
			// Decoded because the apostrophes in the message are entity-encoded in the raw HTML.
			Assert.Contains("<span style=\"display:block;color:Red;float:left;\">'Comment' cannot be greater than 40 characters.</span>", WebUtility.HtmlDecode(page.Html));
			Assert.Contains("<span id=\"noteslblChars\" style=\"color:Gray;font-style:italic;float:left;\">95</span>", page.Html);
			page = _browser.Post("Parameters.aspx", page, "comment", new string('x', 13), "notes", "");
			// 40 - 13 = 27 remaining, and empty notes reset the counter to 100.
			Assert.Contains("<span id=\"commentlblChars\" style=\"color:Gray;font-style:italic;float:left;\">27</span>", page.Html);
			Assert.Contains("<span id=\"noteslblChars\" style=\"color:Gray;font-style:italic;float:left;\">100</span>", page.Html);
		}
	}
}
