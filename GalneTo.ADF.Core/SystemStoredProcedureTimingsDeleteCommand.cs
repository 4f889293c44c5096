using System;
using Csla;

using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Csla.Data;
namespace GalneTo.ADF.Core
{
	/// <summary>
	/// CommandBase object.
	/// </summary>
	[Serializable()]
	public class SystemStoredProcedureTimingsDeleteCommand : CommandBase
	{
		#region Business Methods

		private bool _Result;

		/// <summary>
		/// Methods to check user Authorization.
		/// </summary>
		/// <value></value>
		/// <returns>Boolean true/false whether user has permission to execute command.</returns>
		public static bool CanExecuteCommand()
		{
			return true;
		}

		public bool Result
		{
			get { return _Result; }
		}

		/// <summary>
		/// Gets the Stored Procedure Name.
		/// </summary>
		/// <value>The Stored Procedure Name.</value>
		public string StoredProcedureName
		{
			get { return _StoredProcedureName; }
		}

		/// <summary>
		/// Actions to be done Before server.
		/// </summary>
		private void BeforeServer(string storedProcedureName)
		{
			// The name is set on the client before the command is sent through the data portal to
			// run.
			_StoredProcedureName = storedProcedureName;

		}

		/// <summary>
		/// Actions to be done afterwards.
		/// </summary>
		private void AfterServer()
		{
		}

		/// <summary>
		/// Factory method. Executes the command.
		/// </summary>
		public static bool Execute(string storedProcedureName)
		{
			SystemStoredProcedureTimingsDeleteCommand cmd = new SystemStoredProcedureTimingsDeleteCommand();
			cmd.BeforeServer(storedProcedureName);
			// The data portal may return a new instance, so the result must be read from the
			// returned command.
			cmd = DataPortal.Execute<SystemStoredProcedureTimingsDeleteCommand>(cmd);
			cmd.AfterServer();
			return cmd.Result;
		}

		#endregion

		#region Server-Side Code

		private SystemStoredProcedureTimingsDeleteCommand()
		{ /* Require use of factory methods */ }
		private string _StoredProcedureName = string.Empty;


		/// <summary>
		/// Method calls the Stored Procedure on the server to do the work required.
		/// </summary>
		protected override void DataPortal_Execute()
		{
            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

            System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemLogDeleteByStoredProcedureName");

            // This removes log entries for the named procedure, not timing rows.
            db.AddInParameter(dbCommand, "@StoredProcedureNameIn", System.Data.DbType.String, _StoredProcedureName);
            db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);
               
            db.ExecuteNonQuery(dbCommand);

            // True once the procedure has run.
            _Result = true;
		}
		#endregion
	}
}
