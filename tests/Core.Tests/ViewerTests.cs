/*
 * Checks the event log viewer against a Mono event log store in a fresh temporary folder, and the
 * rolling log file viewer against files written under /tmp/adf/logs. Only the sources and folders
 * that the parameters name are expected to show up. The file viewer is expected to refuse a path
 * that resolves outside its roots.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Csla;
using Xunit;

namespace GalneTo.ADF.Core.Tests
{
	/// <summary>The event log and log-file viewers over the logs and folders that the parameters name.</summary>
	[Collection("Database")]
	public class ViewerTests
	{
		[Fact]
		public void EventLogsAreListedBySourceReadByIdAndDeleted()
		{
			// Mono keeps its event logs in a folder of this machine.
			string store = Path.Combine(Path.GetTempPath(), "adf-eventlog-" + Guid.NewGuid().ToString("N"));
			// This is set before any EventLog call, so Mono's local store uses the fresh folder
			// and entries from earlier runs stay out of sight.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
			EventLog.CreateEventSource("ADFBatchExecute", "ADFBatch");
			// This source writes to the same ADFBatch log as the one above, but its entry is
			// expected to be left out of the list below.
			EventLog.CreateEventSource("ADFBatchOther", "ADFBatch");
			EventLog.CreateEventSource("ADFWebsite", "ADFWeb");
			EventLog.WriteEntry("ADFBatchExecute", "batch ran", EventLogEntryType.Information, 7001);
			EventLog.WriteEntry("ADFBatchOther", "not ours", EventLogEntryType.Information, 7002);
			EventLog.WriteEntry("ADFWebsite", "page failed", EventLogEntryType.Error, 7003);

			// Only the entries of ADFBatchExecute and ADFWebsite appear; "not ours" from
			// ADFBatchOther does not.
			Assert.Equal(new[] { "batch ran", "page failed" }, SystemEventLogs.GetList().Select(e => e.Message).ToArray());
			// Mono's local store keeps this entry as 1.log in its log's folder. The file's
			// last-write time is what the entry's Time reads back.
			File.SetLastWriteTime(Path.Combine(store, "ADFWeb", "1.log"), new DateTime(2026, 12, 14, 15, 30, 0));
			SystemEventLog entry = SystemEventLog.GetObject(7003);
			Assert.Equal("ADFWebsite", entry.Source);
			Assert.Equal("page failed", entry.Message);
			// Time shows only the hour, minute and second.
			Assert.Equal("15:30:00", entry.Time);

			// Deleting by source removes the whole ADFWeb log, while ADFBatch stays.
			SystemEventLog.DeleteObject("ADFWebsite");
			Assert.False(EventLog.Exists("ADFWeb", "."));
			Assert.True(EventLog.Exists("ADFBatch", "."));
			// With the web log already gone, this call fails, and the data portal wraps the error
			// in a DataPortalException.
			DataPortalException missing = Assert.Throws<DataPortalException>(() => SystemEventLog.DeleteObject("ADFBatchExecute"));
			Assert.Equal("The web event log does not exist.", missing.BusinessException.Message);
		}

		[Fact]
		public void LogFilesAreListedReadChangedAndDeletedInsideTheRootsOnly()
		{
			// Empties both roots first, so the lists below count only the four files written here.
			foreach (string root in new[] { "/tmp/adf/logs/Batch", "/tmp/adf/logs/Web" })
				if (Directory.Exists(root))
					Directory.Delete(root, true);
			foreach (string file in new[] { "/tmp/adf/logs/Batch/Database.log", "/tmp/adf/logs/Web/Database2.log", "/tmp/adf/logs/Web/CSLA.log", "/tmp/adf/logs/Batch/ApplicationException.log" })
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, "line of " + Path.GetFileName(file) + "\n");
			}

			SystemRollingLogFiles databaseLogs = SystemRollingLogFiles.GetList(SystemRollingLogFileTypeEnum.DatabaseRollingLogFile);
			// ApplicationComponent is the name of the root folder that holds the file. Both
			// Database.log and Database2.log count as database logs.
			Assert.Equal(new[] { "Batch", "Web" }, databaseLogs.Select(f => f.ApplicationComponent).ToArray());
			Assert.EndsWith("Database2.log", databaseLogs[1].Name);
			Assert.Single(SystemRollingLogFiles.GetList(SystemRollingLogFileTypeEnum.CSLARollingLogFile));
			Assert.Single(SystemRollingLogFiles.GetList(SystemRollingLogFileTypeEnum.ExceptionRollingLogFile));

			SystemRollingLogFile log = SystemRollingLogFile.GetObject(databaseLogs[1].FullName);
			Assert.Equal("Web", log.ApplicationComponent);
			Assert.Equal("line of Database2.log\n", log.Data);
			// Save writes Data back over the file's content.
			log.Data = "cleared\n";
			log.Save();
			Assert.Equal("cleared\n", File.ReadAllText("/tmp/adf/logs/Web/Database2.log"));

			SystemRollingLogFile.DeleteObject(databaseLogs[1].FullName);
			Assert.False(File.Exists("/tmp/adf/logs/Web/Database2.log"));
			// The path starts inside the Web root but resolves outside it, so it is refused with
			// an ArgumentException wrapped in the DataPortalException.
			DataPortalException outside = Assert.Throws<DataPortalException>(() => SystemRollingLogFile.GetObject("/tmp/adf/logs/Web/../../../../etc/hostname"));
			Assert.IsType<ArgumentException>(outside.BusinessException);
		}
	}
}
