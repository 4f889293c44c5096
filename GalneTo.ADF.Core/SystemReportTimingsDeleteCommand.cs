/*
 * Runs the pSystemLogDeleteByReportName procedure for one report name through a CSLA command,
 * passing the current user name as well. Execute copies the report name onto the command, sends it
 * through the data portal and returns Result from the returned instance. Result is true once the
 * procedure has run without throwing.
 */
using System;
using Csla;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Csla.Data;

namespace GalneTo.ADF.Core
{
    [Serializable]
    public class SystemReportTimingsDeleteCommand : Csla.CommandBase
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

        private string _ReportName = string.Empty;
        /// <summary>
        /// Exposes the same report name that Execute was given.
        /// </summary>
        public string ReportProcedureName
        {
            get { return _ReportName; }
        }

        private void BeforeServer(string reportName)
        {
            _ReportName = reportName;
        }

        private void AfterServer() { }

        public static bool Execute(string reportName)
        {
            SystemReportTimingsDeleteCommand cmd = new SystemReportTimingsDeleteCommand();
            cmd.BeforeServer(reportName);
            // Reassigned because the portal returns the executed command, which can be a copy.
            cmd = Csla.DataPortal.Execute<SystemReportTimingsDeleteCommand>(cmd);
            cmd.AfterServer();
            return cmd.Result;
        }

        private SystemReportTimingsDeleteCommand()
        {
        }

        protected override void DataPortal_Execute()
        {
            Database db = DatabaseFactory.CreateDatabase(GalneTo.ADF.Core.GlobalConfigurationSettings.SystemDatabase);
            DbCommand cmd = db.GetStoredProcCommand("pSystemLogDeleteByReportName");
            db.AddInParameter(cmd, "@ReportName", DbType.String, _ReportName);
            db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);

            // If the procedure fails, the exception leaves the portal before Result is set, so
            // Execute either returns true or throws; it does not return false.
            db.ExecuteNonQuery(cmd);

            _Result = true;
        }
    }
}
