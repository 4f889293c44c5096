using System;

using Csla;
using Csla.Data;
using System.Data;
using System.Security;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	[Serializable()]
	public partial class SystemStoredProcedureTimings : ReadOnlyListBase<SystemStoredProcedureTimings, SystemStoredProcedureTiming>
	{
		#region Private Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemStoredProcedureTimings"/> class.
        /// </summary>
		private SystemStoredProcedureTimings ()
		{
			/* Require use of factory methods */
		}
		#endregion

        #region Properties

        /// <summary>
        /// Gets the total number of records.
        /// </summary>
        /// <value>The total number of records.</value>
        public int TotalNumberOfRecords
        {
            get
            {
                if (this.Count > 0)
                {
                    // Every row is expected to carry the same total count, so the first item
                    // stands for the whole result; an empty page reports zero.
                    return this[0].TotalNumberOfRecords;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion
        #region Authorization Rules

        /// <summary>
        /// Determines whether this instance can get object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can get object; otherwise, <c>false</c>.
        /// </returns>
		public static bool CanGetObject()
		{
			return true;
		}
		#endregion

		#region Factory Methods

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <returns></returns>
		public static SystemStoredProcedureTimings GetList()
		{
			// Asks for page 1 with a page size of 100000; rows beyond that are not returned.
			return SystemStoredProcedureTimings.GetList(1, 100000);
		}

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="numberOfRecordsPerPage">The number of records per page.</param>
        /// <returns></returns>
        public static SystemStoredProcedureTimings GetList(int pageNumber, int numberOfRecordsPerPage)
        {
            if (!CanGetObject())
                throw new SecurityException("User not authorized to view SystemJobs");
            return DataPortal.Fetch<SystemStoredProcedureTimings>(new Criteria(pageNumber, numberOfRecordsPerPage));
        }
		#endregion

		#region Data Access

        /// <summary>
        /// Criteria for the business object list
        /// </summary>
		[Serializable()]
		private class Criteria
		{

			#region Enums
			public enum FilterTypes
			{
				NoFilter,
				FilterByOther
			}
			#endregion

			#region Scalar Properties

			private FilterTypes _FilterType;
			public FilterTypes FilterType
			{
				get { return _FilterType; }
			}

			private int _PageNumber;
			public int PageNumber
			{
				get { return _PageNumber; }
			}

			private int _NumberOfRecordsPerPage;
			public int NumberOfRecordsPerPage
			{
				get { return _NumberOfRecordsPerPage; }
			}
			#endregion

			#region Constructors
			public Criteria()
			{
				this._FilterType = FilterTypes.NoFilter;
			}

            public Criteria(int pageNumber, int numberOfRecordsPerPage)
            {
                this._FilterType = FilterTypes.NoFilter;
                this._PageNumber = pageNumber;
                this._NumberOfRecordsPerPage = numberOfRecordsPerPage;
            }
			#endregion
		}

        /// <summary>
        /// Fetches a SystemStoredProcedureTimings instance from the Factory data source
        /// </summary>
        /// <param name="criteria">The fetch criteria.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand command = null;

			switch (criteria.FilterType)
			{
				case Criteria.FilterTypes.NoFilter:
		            command = database.GetStoredProcCommand("pSystemStoredProcedureTimingReadAll");  
                    database.AddInParameter(command, "@PageNumber", DbType.Int32, criteria.PageNumber);
                    // The page size is sent as a string parameter although the criteria hold it as
                    // an int.
                    database.AddInParameter(command, "@RecordsPerPage", DbType.String, criteria.NumberOfRecordsPerPage);
                    database.AddInParameter(command, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                    break;
				default:
					throw new NotImplementedException("");	
			}

			using (SafeDataReader dr = new SafeDataReader(database.ExecuteReader(command)))
            {
				this.RaiseListChangedEvents = false;
                // A read-only list rejects Add, so it is opened only while loading and locked
                // again before events resume.
                this.IsReadOnly = false;
			    while (dr.Read())
				{
					this.Add(new SystemStoredProcedureTiming(dr));
				}
                this.IsReadOnly = true;
				this.RaiseListChangedEvents = true;
			}
		}
		#endregion
    }
}
