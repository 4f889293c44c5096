using System.Configuration;
using MySqlConnector;

namespace GalneTo.ADF.Core.Tests
{
	/// <summary>Sets up and reads back rows for the tests, with values as parameters.</summary>
	public static class Db
	{
		public static object Scalar(string sql, params object[] values)
		{
			using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["SystemDatabase"].ConnectionString))
			using (MySqlCommand command = new MySqlCommand(sql, connection))
			{
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("@p" + i, values[i]);
				connection.Open();
				return command.ExecuteScalar();
			}
		}
	}
}
