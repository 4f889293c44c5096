/*
 * Tests the reports, their parameters and the category tree on an empty SystemReport table. The
 * constructor and Dispose both clear that table, and xUnit builds a new instance for each test, so
 * no test sees another's reports. The Add helper saves one active report and returns the saved
 * copy, so callers can use its ID.
 */
using System;
using System.Linq;
using Xunit;

namespace GalneTo.ADF.Core.Tests
{
	[Collection("Database")]
	public class ReportTests : IDisposable
	{
		public ReportTests()
		{
			Db.Scalar("DELETE FROM SystemReport");
		}

		public void Dispose()
		{
			Db.Scalar("DELETE FROM SystemReport");
		}

		static SystemReport Add(string category, string name, int sortOrder)
		{
			SystemReport report = SystemReport.NewObject();
			report.ReportCategory = category;
			report.ReportName = name;
			report.SortOrder = sortOrder;
			report.Active = true;
			return report.Save();
		}

		[Fact]
		public void ReportsAreListedWholeByIdAndByPageInSortOrder()
		{
			Add("Risk", "Exposure", 3);
			SystemReport limits = Add("Risk", "Limits", 1);
			Add("Credit", "Ratings", 2);

			// Sort orders 1, 2 and 3 give Limits, Ratings, Exposure, which is not the order they
			// were added in.
			Assert.Equal(new[] { "Limits", "Ratings", "Exposure" }, SystemReports.GetList().Select(r => r.ReportName).ToArray());
			Assert.Equal("Limits", SystemReports.GetList(limits.SystemReportID).Single().ReportName);
			// With two rows per page, the second page holds only the third report, Exposure, while
			// the total still counts all 3.
			SystemReports page = SystemReports.GetList(2, 2);
			Assert.Equal("Exposure", page.Single().ReportName);
			Assert.Equal(3, page.TotalNumberOfRecords);
		}

		[Fact]
		public void ReportIsChangedAndDeletedWithItsParameters()
		{
			SystemReport report = Add("Risk", "Exposure", 1);
			SystemReportParameter parameter = SystemReportParameter.NewObject();
			parameter.SystemReportID = report.SystemReportID;
			parameter.ParameterName = "AsOfDate";
			parameter.DisplayName = "As of";
			parameter.Save();

			report = SystemReport.GetObject(report.SystemReportID);
			Assert.Equal("AsOfDate", report.SystemReportParameters.Single().ParameterName);
			// Saving the unchanged child list keeps its one parameter.
			report.SystemReportParameters.Save();
			Assert.Single(SystemReportParameters.GetList(report.SystemReportID));
			report.ReportName = "Exposure by country";
			report.Save();
			Assert.Equal("Exposure by country", SystemReport.GetObject(report.SystemReportID).ReportName);

			SystemReports list = SystemReports.GetList();
			// This removes the only report. Saving the list also deletes its parameters, as
			// checked below.
			list.RemoveAt(0);
			list.Save();
			Assert.Empty(SystemReports.GetList());
			Assert.Empty(SystemReportParameters.GetList(report.SystemReportID));
		}

		[Fact]
		public void CategoryTreeAddsMissingAncestorsSortedByLevelThenSorting()
		{
			Add("Risk;Market;Daily", "VaR", 5);
			Add("Credit", "Ratings", 9);
			Add("Risk;Credit", "Limits", 2);

			SystemReportCategoriesReadOnly categories = SystemReportCategoriesReadOnly.GetList();
			// Only three categories were given, but Risk and Risk;Market are added as missing
			// ancestors. Risk comes before Credit, so within a level the order is not
			// alphabetical.
			Assert.Equal(new[] { "Risk", "Credit", "Risk;Credit", "Risk;Market", "Risk;Market;Daily" }, categories.Select(c => c.Name).ToArray());
			Assert.Equal(new[] { 1, 1, 2, 2, 3 }, categories.Select(c => c.Level).ToArray());
			// DisplayName is the last segment of the category path split on ';'.
			Assert.Equal("Daily", categories.Last().DisplayName);
			// Risk exists only as an ancestor and holds no report of its own.
			Assert.False(categories.Single(c => c.Name == "Risk").HasReports);
		}
	}
}
