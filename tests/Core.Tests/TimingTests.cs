/*
 * Turns call logging on with a log control, makes known calls, and adds two report rows by SQL. It
 * then checks the per-procedure and per-report timings and that the delete commands clear them.
 * The catalogue test looks up one procedure by name and then by its ID.
 */
using System.Linq;
using Xunit;

namespace GalneTo.ADF.Core.Tests
{
	/// <summary>The call log that the log controls switch on, the timings read from it, and the catalogue.</summary>
	[Collection("Database")]
	public class TimingTests
	{
		[Fact]
		public void LoggedCallsGiveTimingsThatCanBeCleared()
		{
			Db.Scalar("DELETE FROM SystemLog");
			SystemLogControl control = SystemLogControl.NewObject();
			control.StoredProcedureName = "SelectAll";
			control.UserName = "SelectAll";
			// With "SelectAll" in both fields, this control makes the calls below get logged until
			// it is deleted.
			control.Save();
			try
			{
				SystemParameters.GetList();
				SystemApplications.GetList();
				SystemApplications.GetList();
			}
			finally
			{
				// Deletes the same control under the names it reads back as. Doing this in finally
				// stops the logging even when a call fails.
				SystemLogControl.DeleteObject("All Stored Procedures", "All Users");
			}
			// Adds two calls of 1200 and 800 ms for one report.
			Db.Scalar("INSERT INTO SystemLog (ReportName, UserName, ElapsedTimeInMilliSeconds, LoggedAt) VALUES (@p0, '', 1200, NOW()), (@p0, '', 800, NOW())", "Exposure");

			SystemStoredProcedureTimings timings = SystemStoredProcedureTimings.GetList(1, 10);
			Assert.Equal(2, timings.Single(t => t.StoredProcedureName == "pSystemApplicationReadAll").NumberOfCalls);
			Assert.Equal(1, timings.Single(t => t.StoredProcedureName == "pSystemParameterReadAll").NumberOfCalls);
			// Other procedures may be logged as well, so only a lower bound on the total holds.
			Assert.True(timings.TotalNumberOfRecords >= 2);
			SystemReportTiming report = SystemReportTimings.GetList().Single();
			// The mean of 1200 and 800 ms is 1000.
			Assert.Equal(1000, report.ElapsedTimeInMilliSeconds);
			Assert.Equal(2, report.NumberOfCalls);

			Assert.True(SystemStoredProcedureTimingsDeleteCommand.Execute("pSystemApplicationReadAll"));
			Assert.DoesNotContain(SystemStoredProcedureTimings.GetList(), t => t.StoredProcedureName == "pSystemApplicationReadAll");
			Assert.True(SystemReportTimingsDeleteCommand.Execute("Exposure"));
			Assert.Empty(SystemReportTimings.GetList());
		}

		[Fact]
		public void StoredProcedureCatalogueListsEveryProcedureWithItsNumber()
		{
			SystemStoredProcedureReadOnlyCollection all = SystemStoredProcedureReadOnlyCollection.GetList();
			SystemStoredProcedureReadOnly read = all.Single(p => p.Name == "pSystemParameterRead");
			Assert.Equal("pSystemParameterRead", SystemStoredProcedureReadOnly.GetObject(read.ID).Name);
			Assert.True(all.Count > 50);
		}
	}
}
