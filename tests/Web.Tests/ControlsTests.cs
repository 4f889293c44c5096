/*
 * Drives Controls.aspx through a Browser against the site fixture. Each test gets the page and
 * checks tags, spans and list options in the HTML. It then posts the form back with its hidden
 * fields and chosen values. The constructor resets the SystemLog row for pWebExample before every
 * test, so the grid's pWebExample row always shows the same timing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GalneTo.ADF.Core;
using GalneTo.ADF.Core.Tests;
using Xunit;

namespace WebExample.Tests
{
	/// <summary>Controls.aspx: the inputs, lists, buttons, tabs, column panel and grid view.</summary>
	[Collection("Site")]
	public class ControlsTests
	{
		/// <summary>
		/// A new Browser per test instance, so no session cookies carry between tests.
		/// </summary>
		private readonly Browser _browser = new Browser();

		public ControlsTests()
		{
			// One fresh pWebExample row of 1,500 ms for the grid, shown as 1,500 below.
			Db.Scalar("DELETE FROM SystemLog WHERE StoredProcedureName = 'pWebExample'");
			Db.Scalar("INSERT INTO SystemLog (StoredProcedureName, UserName, ElapsedTimeInMilliSeconds, LoggedAt) VALUES ('pWebExample', '', 1500, NOW())");
		}

		[Fact]
		public void ButtonWithAnImageStillPostsTheInputsAndRaisesClick()
		{
			Page page = _browser.Get("Controls.aspx");
			Assert.Contains("type=\"submit\"", page.Tag("submitButtonInput"));
			Assert.Contains("name=\"submitButton\"", page.Tag("submitButtonInput"));
			Assert.Contains("raiseADFButtonMouseOutEvent(this, 'Images/tlbSave.gif')", page.Tag("submitButtonTable"));
			Assert.Contains("raiseADFButtonMouseOutEvent(this, 'Images/tlbDelete.gif')", page.Tag("clearButtonTable"));

			// Posting the button's name and value is how the form says it was clicked.
			page = _browser.Post("Controls.aspx", page, "nameBox", "Ann", "parameterList", "1070", "optionalList", "NoSelection", "submitButton", "Submit");
			Assert.Equal("Submitted Ann, parameter 1070, no option", page.Span("result"));
		}

		[Fact]
		public void ListsOfferAllOrNoSelectionAndClearResetsTheInputs()
		{
			Page page = _browser.Get("Controls.aspx");
			string[] parameters = page.Options("parameterList");
			Assert.Equal("SelectAll", parameters[0]);
			// One more than the parameter list, for the SelectAll entry shown as <All>.
			Assert.Equal(SystemParameterNameValueList.GetList().Count + 1, parameters.Length);
			Assert.Contains("&lt;All&gt;</option>", page.Html);
			Assert.Equal(new[] { "NoSelection", "100" }, page.Options("optionalList").Take(2).ToArray());
			Assert.Contains("Select$0", page.Html);

			page = _browser.Post("Controls.aspx", page, "nameBox", "Ann", "parameterList", "1070", "optionalList", "1080", "clearButton", "Clear");
			Assert.Equal("Cleared", page.Span("result"));
			Assert.DoesNotContain("value=", page.Tag("nameBox"));
			Assert.Equal("SelectAll*", page.Options("parameterList")[0]);
			Assert.Equal("NoSelection*", page.Options("optionalList")[0]);
			Assert.DoesNotContain("Select$0", page.Html);
		}

		[Fact]
		public void TabsAndNumberInputsKeepTheirValuesAcrossPostBack()
		{
			Page page = _browser.Get("Controls.aspx");
			Assert.Contains("display:none", page.Tag("countsTab"));

			// Tab 1 is the second tab; the edits show 1234.5 as 1,234.50, keep the empty rate
			// empty and show 7.4 as 7.
			page = _browser.Post("Controls.aspx", page, "tabs", "1", "priceEdit", "1234.5", "rateEdit", "", "quantityEdit", "7.4", "submitButton", "Submit");
			Assert.Contains("value=\"1\"", page.Tag("tabs_ActiveTabIndex"));
			Assert.Contains("display:none", page.Tag("amountsTab"));
			Assert.DoesNotContain("display:none", page.Tag("countsTab"));
			Assert.Contains("value=\"1,234.50\"", page.Tag("priceEdit"));
			Assert.Contains("value=\"\"", page.Tag("rateEdit"));
			Assert.Contains("value=\"7\"", page.Tag("quantityEdit"));
		}

		[Fact]
		public void ColumnPanelAndGridViewShowTheDatabaseAndARowIsSelected()
		{
			Page page = _browser.Get("Controls.aspx");
			Assert.Contains("<th>Parameter groups</th>", page.Html);
			Assert.Contains("<td style=\"text-align:left;\">Website</td>", page.Html);
			Assert.Contains(">pWebExample</td><td align=\"right\" style=\"border-color:#466094;border-width:1px;border-style:Solid;\">1,500</td>", page.Html);

			string[] procedures = Regex.Matches(page.Html, "<td align=\"left\"[^>]*>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			int row = Array.IndexOf(procedures, "pWebExample");
			// These two fields are what the ASP.NET postback script posts for a grid row select;
			// row is the pWebExample cell's index among the left-aligned cells, or -1 if absent.
			page = _browser.Post("Controls.aspx", page, "__EVENTTARGET", "timingGrid", "__EVENTARGUMENT", "Select$" + row);
			Assert.Equal("Selected pWebExample", page.Span("result"));
		}
	}
}
