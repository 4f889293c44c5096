/*
 * Loads a read-only list that pairs each integer SystemParameterID with its string Value, using
 * the pSystemParameterReadAll stored procedure in the configured system database. GetList asks the
 * CSLA data portal to fetch, and the portal then runs DataPortal_Fetch.
 */
using System;
using Csla;
using Csla.Data;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	/// <summary>
	/// SystemParameterNameValueList class. 
	/// </summary>
	[Serializable()]
	public class SystemParameterNameValueList : Csla.NameValueListBase<int, string>
	{
		#region Business Methods

		/// <summary>
		/// Gets the list.
		/// </summary>
		/// <returns></returns>
		public static SystemParameterNameValueList GetList()
		{
			return Csla.DataPortal.Fetch<SystemParameterNameValueList>();
		}

		#endregion

		#region Data Access

		private SystemParameterNameValueList()
		{ /* Require use of factory methods */ }

		/// <summary>
		/// Loads a <see cref="SystemParameterNameValueList"/> collection from the database.
		/// </summary>
		private void DataPortal_Fetch()
		{

			// Change notifications are switched off while rows are added and switched back on at
			// the end.
			this.RaiseListChangedEvents = false;
            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
            System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemParameterReadAll");
			string UserName = string.Empty;
            // Uses the operating-system account name when CSLA has no current principal.
            if (Csla.ApplicationContext.User != null)
                UserName = Csla.ApplicationContext.User.Identity.Name;
            else
                UserName = System.Environment.UserName;
          
			db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.String, UserName);
            
            using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(dbCommand)))
			{
				// The list is unlocked to add rows and locked again afterwards. An empty result
				// yields an empty, read-only list.
				IsReadOnly = false;
				while (dr.Read())
				{
					Add(new NameValuePair(dr.GetInt32("SystemParameterID"), dr.GetString("Value")));
				}
				IsReadOnly = true;
			}

			this.RaiseListChangedEvents = true;
		}

		#endregion
	}
}
