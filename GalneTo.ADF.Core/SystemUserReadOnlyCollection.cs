/*
 * Read-only list of SystemUserReadOnly items, fetched through the data portal either one page at a
 * time or filtered by a system role id. The private Criteria records which kind of query was asked
 * for. DataPortal_Fetch picks the stored procedure from it and builds one item per returned row.
 */
using System;
using System.Security;
using System.Data;
using System.Data.Common;
using Csla;
using Csla.Validation;
using Csla.Core;
using Csla.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	[Serializable()] 
	public class SystemUserReadOnlyCollection : ReadOnlyListBase<SystemUserReadOnlyCollection, SystemUserReadOnly>
	{
		#region Factory Methods

		[Serializable()]
		private class Criteria
		{
			public enum FilterTypes { NoFilter, FilterBySystemRoleID };

			private FilterTypes _FilterType;

			private int _PageNumber;
			private int _NumberOfRecordsPerPage;
            private int _SystemRoleID;

			public FilterTypes FilterType
			{
				get { return  _FilterType; }
			}
			public int PageNumber
			{
				get { return  _PageNumber; }
			}
			public int NumberOfRecordsPerPage
			{
				get { return  _NumberOfRecordsPerPage; }
			}
			public int SystemRoleID
			{
				get { return  _SystemRoleID; }
			}

			/// <summary>
			/// Paging constructor; GetList() passes page 1, so page numbers start at 1.
			/// </summary>
			public Criteria ( int pageNumber, int numberOfRecordsPerPage )
			{
				_FilterType = FilterTypes.NoFilter;
				_PageNumber = pageNumber;
				_NumberOfRecordsPerPage = numberOfRecordsPerPage;
			}

            /// <summary>
            /// The role filter leaves page number and page size at zero, and they are not sent for
            /// this query.
            /// </summary>
            public Criteria(int systemRoleID)
			{
                _SystemRoleID = systemRoleID;
				_FilterType = FilterTypes.FilterBySystemRoleID;
			}

		}

		private SystemUserReadOnlyCollection() { /*require use of factory method*/ }

		public int TotalNumberOfRecords
		{
			get
			{
				// The total is read from the first item, so each row is expected to carry it; an
				// empty list gives 0.
				return Count>0 ? this[0].TotalNumberOfRecords : 0;
			}
		}

		public static bool CanGetObject()
		{
			return true;
		}

		public static SystemUserReadOnlyCollection GetList()
		{
			// Page 1 with 1,000,000 records per page, so every row is returned unless there are
			// more rows than that.
			return GetList(1, 1000000);
		}

        public static SystemUserReadOnlyCollection GetList(int pageNumber, int numberOfRecordsPerPage)
		{
            if (!CanGetObject())
                throw new SecurityException("User not authorized to view SystemUsers");

            return DataPortal.Fetch<SystemUserReadOnlyCollection>(new Criteria(pageNumber, numberOfRecordsPerPage));
		}

		public static SystemUserReadOnlyCollection GetList(int systemRoleID)
		{
            if (!CanGetObject())
                throw new SecurityException("User not authorized to view SystemUsers");

            return DataPortal.Fetch<SystemUserReadOnlyCollection>(new Criteria(systemRoleID));
		}


		#endregion // Factory Methods

		#region Data Access

		private void DataPortal_Fetch(Criteria criteria)
		{
			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
			
			DbCommand dbCommand = null;

			// The filter type set by the Criteria constructor decides the procedure and its
			// parameters; both procedures are passed the current user's name.
			switch (criteria.FilterType)
			{
				case Criteria.FilterTypes.NoFilter:
					dbCommand = database.GetStoredProcCommand("pSystemUserReadAll");
                    database.AddInParameter(dbCommand, "@PageNumber", DbType.Int32, criteria.PageNumber);
					database.AddInParameter(dbCommand, "@RecordsPerPage", DbType.String, criteria.NumberOfRecordsPerPage);
					database.AddInParameter(dbCommand, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
                    break;

				case Criteria.FilterTypes.FilterBySystemRoleID:
                    dbCommand = database.GetStoredProcCommand("pSystemUserReadBySystemRoleID");
                    database.AddInParameter(dbCommand, "@SystemRoleID", DbType.Int32, criteria.SystemRoleID);
					database.AddInParameter(dbCommand, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
					break;

				default:
					throw new NotSupportedException("");
			}

			using (SafeDataReader dataReader = new SafeDataReader(database.ExecuteReader(dbCommand)))
			{
				// Events are turned off and the read-only flag is lifted so Add works while
				// loading; both are restored once all rows are read.
				RaiseListChangedEvents = false;
				IsReadOnly = false;
				while (dataReader.Read())
				{
					// Each item reads its values from the row the reader is currently on.
					SystemUserReadOnly obj = new SystemUserReadOnly(dataReader);
					Add( obj);
				}

				IsReadOnly = true;
				RaiseListChangedEvents = true;
			}
			
		}

		#endregion // Data Access



	} // SystemUserReadOnlyCollection
} // GalneTo.ADF.Core
