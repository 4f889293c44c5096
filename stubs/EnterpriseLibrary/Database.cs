// Stand-in for Enterprise Library's Data block (no registry serves it): a database named by a
// connection string, whose stored procedures run through the served MySqlConnector on MariaDB.
// Within a TransactionScope the commands share one connection, enlisted in the transaction.
// With LoggingEnabled on, each command run is written to the log category "Database".
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
	public static class DatabaseFactory
	{
		/// <summary>The database of the connection string of that name.</summary>
		public static Database CreateDatabase(string name)
		{
			ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
			if (settings == null)
				throw new ConfigurationErrorsException("There is no connection string named " + name);
			return new Database(settings.ConnectionString);
		}
	}

	public class Database
	{
		private static readonly Dictionary<Transaction, MySqlConnection> TransactionConnections = new Dictionary<Transaction, MySqlConnection>();
		private readonly string _ConnectionString;

		public Database(string connectionString)
		{
			_ConnectionString = connectionString;
		}

		/// <summary>Whether each command run is written to the log category "Database".</summary>
		public static bool LoggingEnabled { get; set; }

		public DbCommand GetStoredProcCommand(string storedProcedureName)
		{
			return new MySqlCommand(storedProcedureName) { CommandType = CommandType.StoredProcedure };
		}

		public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
		{
			AddParameter(command, name, dbType, 0, ParameterDirection.Input, true, 0, 0, string.Empty, DataRowVersion.Default, value);
		}

		public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
		{
			AddParameter(command, name, dbType, size, ParameterDirection.Output, true, 0, 0, string.Empty, DataRowVersion.Default, DBNull.Value);
		}

		public void AddParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction, bool nullable,
			byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
		{
			DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = name;
			parameter.DbType = dbType;
			parameter.Size = size;
			parameter.Direction = direction;
			parameter.SourceColumn = sourceColumn;
			parameter.SourceVersion = sourceVersion;
			parameter.Value = value ?? DBNull.Value;
			command.Parameters.Add(parameter);
		}

		public object GetParameterValue(DbCommand command, string name)
		{
			return command.Parameters[name].Value;
		}

		/// <summary>The reader closes the connection when it is disposed, unless a transaction holds it.</summary>
		public IDataReader ExecuteReader(DbCommand command)
		{
			bool owned = Open(command);
			Log(command);
			return command.ExecuteReader(owned ? CommandBehavior.CloseConnection : CommandBehavior.Default);
		}

		public int ExecuteNonQuery(DbCommand command)
		{
			bool owned = Open(command);
			Log(command);
			try
			{
				return command.ExecuteNonQuery();
			}
			finally
			{
				if (owned)
					command.Connection.Dispose();
			}
		}

		/// <summary>
		/// Gives the command its connection: the transaction's own if there is one (kept until the
		/// transaction ends), else a new one, which the caller owns.
		/// </summary>
		private bool Open(DbCommand command)
		{
			Transaction transaction = Transaction.Current;
			if (transaction == null)
			{
				command.Connection = new MySqlConnection(_ConnectionString);
				command.Connection.Open();
				return true;
			}
			lock (TransactionConnections)
			{
				MySqlConnection connection;
				if (!TransactionConnections.TryGetValue(transaction, out connection))
				{
					connection = new MySqlConnection(_ConnectionString);
					connection.Open();
					TransactionConnections[transaction] = connection;
					transaction.TransactionCompleted += (sender, e) =>
					{
						lock (TransactionConnections)
							TransactionConnections.Remove(transaction);
						connection.Dispose();
					};
				}
				command.Connection = connection;
			}
			return false;
		}

		private static void Log(DbCommand command)
		{
			if (!LoggingEnabled)
				return;
			LogEntry entry = new LogEntry();
			entry.Categories.Add("Database");
			entry.Message = command.CommandText + " " + string.Join(", ", command.Parameters.Cast<DbParameter>()
				.Where(p => p.Direction != ParameterDirection.Output).Select(p => p.ParameterName + "=" + p.Value));
			Logger.Write(entry);
		}
	}
}
