using System;
using Csla;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Csla.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace GalneTo.ADF.Core
{
	/// <summary>
	/// SystemReportTimings object.
	/// </summary>
	[Serializable()]
	public class SystemReportTimings : ReadOnlyListBase<SystemReportTimings, SystemReportTiming>
	{
		#region Properties

		public int TotalNumberOfRecords
		{
			get
			{
				// The total is read from the first row, which holds the full record count for
				// every page; an empty page gives 0.
				if (this.Count > 0)
					return this[0].TotalNumberOfRecords;
				else
					return 0;
			}
		}

		#endregion
		#region Business Methods

		/// <summary>
		/// Determines whether this instance [can get object].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance [can get object]; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanGetObject()
		{
			return true;
		}

		public static SystemReportTimings GetList()
		{
			// Page 1 with 100000 rows per page stands for "everything"; larger result sets are cut
			// off.
			return GetList(1, 100000);
		}

		public static SystemReportTimings GetList(int pageNumber, int numberOfRecordsPerPage)
		{
			if (!CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view SystemJobs");

			return DataPortal.Fetch<SystemReportTimings>(new Criteria(pageNumber, numberOfRecordsPerPage));
		} 

		#endregion

		#region Server-Side code
		private SystemReportTimings()
		{ /* Require use of factory methods */ }

		private void DataPortal_Fetch(Criteria criteria)
		{
            Microsoft.Practices.EnterpriseLibrary.Data.Database db;
            db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
            DbCommand dbCommand = null;

            switch (criteria.FilterType)
            {
                case Criteria.FilterTypes.NoFilter:

                    dbCommand = db.GetStoredProcCommand("pSystemReportTimingReadAll");

                    db.AddInParameter(dbCommand, "@PageNumber", System.Data.DbType.Int32, criteria.PageNumber);
                    // The page size goes to the procedure typed as String while the page number
                    // goes as Int32.
                    db.AddInParameter(dbCommand, "@RecordsPerPage", System.Data.DbType.String, criteria.NumberOfRecordsPerPage);
                    db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);
                  
                 
                    break;

                default:
                    // Only NoFilter is handled; the other filter type throws.
                    throw new NotSupportedException(criteria.FilterType.ToString());
            }
            using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(dbCommand)))
			{
				// Change events are switched off and the read-only flag lifted only while rows
				// load, then both restored.
				RaiseListChangedEvents = false;
				IsReadOnly = false;
              
                while (dr.Read())
				{  
                    Add(new SystemReportTiming(dr));
                }
				IsReadOnly = true;
				RaiseListChangedEvents = true;
               
                
			}
		} 
		#endregion

		#region Criteria
		/// <summary>
		/// Criteria use by DataPortal_Fetch.
		/// </summary>
		[Serializable()]
		private class Criteria
		{

			#region Criteria Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="Criteria"/> class.
			/// </summary>
			public Criteria()
			{

				_FilterType = FilterTypes.NoFilter;


			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Criteria"/> class.
			/// </summary>
			/// <param name="pageNumber">The page number.</param>
			/// <param name="numberOfRecordsPerPage">The number of records per page.</param>
			public Criteria(int pageNumber, int numberOfRecordsPerPage)
			{
				_FilterType = FilterTypes.NoFilter;
				_PageNumber = pageNumber;
				_NumberOfRecordsPerPage = numberOfRecordsPerPage;
			}

			#endregion

			#region Enums

			/// <summary>
			/// Enum used in Criteria to specify what type of filter to use.
			/// </summary>
			public enum FilterTypes
			{
				NoFilter,
				FilterBy_UNKNOWN_
			}

			private FilterTypes _FilterType;
			public FilterTypes FilterType
			{
				get
				{
					return _FilterType;
				}
			}

			#endregion

			#region Private objects for Server-Side Filtering

			private int _PageNumber;
			public int PageNumber
			{
				get
				{
					return _PageNumber;
				}
			}

			private int _NumberOfRecordsPerPage;
			public int NumberOfRecordsPerPage
			{
				get
				{
					return _NumberOfRecordsPerPage;
				}
			}

			#endregion
		}
		#endregion
	}
}
