/*
 * Checks two logging switches by their effect. The debug setting command decides whether a
 * published debug message reaches the console, captured through Console.SetOut. The database
 * logging command, reading system parameter 1011, makes data calls show up in
 * logs/Batch/Database.log.
 */
using System;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

namespace GalneTo.ADF.Core.Tests
{
	[Collection("Database")]
	public class LoggingTests
	{
		[Fact]
		public void DebugMessageReachesTheConsoleListenerOnlyWhileApplicationLoggingIsOn()
		{
			TextWriter console = Console.Out;
			StringWriter written = new StringWriter();
			Console.SetOut(written);
			try
			{
				Assert.True(DebugSettingCommand.Execute(false));
				Assert.True(DebugMessage.Publish("nightly batch skipped"));
				Assert.True(DebugSettingCommand.Execute(true));
				Assert.True(DebugMessage.Publish("nightly batch started"));
			}
			finally
			{
				// Restored in finally so that a failed assertion does not leave later tests
				// writing into the StringWriter.
				Console.SetOut(console);
			}
			Assert.DoesNotContain("nightly batch skipped", written.ToString());
			Assert.Contains("[Application] 1: nightly batch started", written.ToString());
		}

		[Fact]
		public void TheDatabaseLoggingSwitchTakesEffect()
		{
			string log = Path.GetFullPath("logs/Batch/Database.log");
			File.Delete(log);
			// The value carries a trailing space, so the assertions below pass only if the switch
			// still reads it as on.
			Db.Scalar("UPDATE SystemParameter SET Value = 'True ' WHERE SystemParameterID = @p0", 1011);
			try
			{
				Assert.True(DatabaseLoggingCommand.Execute());
				SystemApplications.GetList();
				Assert.Contains("pSystemApplicationReadAll @UserName=", File.ReadAllText(log));
			}
			finally
			{
				Database.LoggingEnabled = false;
				Db.Scalar("UPDATE SystemParameter SET Value = 'FALSE' WHERE SystemParameterID = @p0", 1011);
			}
		}
	}
}
