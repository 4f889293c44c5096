/*
 * Copies Cache.DatabaseLogging into Database.LoggingEnabled by sending a CSLA command through the
 * data portal. The assignment therefore runs wherever the portal executes DataPortal_Execute,
 * which need not be the caller's process.
 */
using System;
using Csla;
using Csla.Core;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	[Serializable()]
	public class DatabaseLoggingCommand : CommandBase
	{
		public static bool CanExecuteCommand()
		{
			return true;
		}

		#region Business Properties and Methods

		#region Properties

		private bool _Result;

        public bool Result
        {
            get
            {
                return _Result;
            }
        }

		#endregion // Properties

		#region Instance Methods

		private void BeforeServer()
		{

		}

		private void AfterServer()
		{

		}

		#endregion // Instance Methods

		#endregion // Business Properties and Methods

		#region Factory Methods

		public static bool Execute()
		{
			DatabaseLoggingCommand command = new DatabaseLoggingCommand();
			command.BeforeServer();
			// The portal can return a different instance from the one it was given, so the
			// reference is replaced; reading Result from the original could then give false.
			command = DataPortal.Execute<DatabaseLoggingCommand>(command);
			command.AfterServer();
			return command.Result;
		}

		private DatabaseLoggingCommand() 
		{ 
			/* require use of factory methods */
		}
		
		#endregion // Factory Methods

		#region Data Access

		protected override void DataPortal_Execute()
		{
			Database.LoggingEnabled = Cache.DatabaseLogging;
			_Result = true;
		}

		#endregion // Data Access

	} // DatabaseLoggingCommand
} // GalneTo.ADF.Core
