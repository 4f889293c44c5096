/*
 * Carries a text message through the CSLA data portal and, where DataPortal_Execute runs, writes
 * it as an Enterprise Library log entry while Cache.ApplicationLogging is on. Publish copies the
 * message onto a new command, executes it and reads Result from the returned instance. Result is
 * true whether or not the entry was written, so it shows only that the command ran.
 */
using System;
using Csla;
using Csla.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace GalneTo.ADF.Core
{
    [Serializable]
    public class DebugMessage : Csla.CommandBase
    {
        public static bool CanExecuteCommand()
        {
            return true;
        }

        private bool _Result;
        public bool Result
        {
            get { return _Result; }
        }

        private string _Message = string.Empty;
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        #region Before/After Server

        private void BeforeServer(string message)
        {
            _Message = message;
        }

        private void AfterServer() { }

        #endregion

        public static bool Publish(string message)
        {
            DebugMessage cmd = new DebugMessage();
            cmd.BeforeServer(message);
            // Reassigned because the portal returns the executed command, which may be a copy;
            // Result on the original instance stays false.
            cmd = Csla.DataPortal.Execute<DebugMessage>(cmd);
            cmd.AfterServer();
            return cmd.Result;
        }

        private DebugMessage()
        {
        }

        protected override void DataPortal_Execute()
        {
            // The entry goes to the "Application" category at Information severity. It is written
            // only while Cache.ApplicationLogging is on, and then as the logging configuration says.
            LogEntry log = new LogEntry();
            log.Categories.Add("Application");
            log.EventId = 1;
            log.Priority = 1;
            log.Message = _Message;
            log.Severity = System.Diagnostics.TraceEventType.Information;
            if (Cache.ApplicationLogging)
                Logger.Write(log);

            // Set even when logging is off and nothing was written, so a caller cannot use it to
            // tell whether the message was logged.
            _Result = true;
        }
    }
}
