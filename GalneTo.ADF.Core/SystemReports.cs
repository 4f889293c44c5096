using System;
using System.Collections.Generic;

using Csla;
using Csla.Data;
using System.Data;
using System.Security;

using Microsoft.Practices.EnterpriseLibrary.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	[Serializable()]
	public partial class SystemReports : BusinessListBase<SystemReports, SystemReport>
	{
		#region Private Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemReports"/> class.
        /// </summary>
		private SystemReports ()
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
                // Every row is expected to carry the same total count, so the first item stands
                // for the whole result; an empty page reports zero even if other pages hold rows.
                if (this.Count > 0)
                {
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
        /// Determines whether this instance can add object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can add object; otherwise, <c>false</c>.
        /// </returns>
		public static bool CanAddObject()
		{
			return true;
		}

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

        /// <summary>
        /// Determines whether this instance can delete object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can delete object; otherwise, <c>false</c>.
        /// </returns>
		public static bool CanDeleteObject()
		{
			return true;
		}

        /// <summary>
        /// Determines whether this instance can edit object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can edit object; otherwise, <c>false</c>.
        /// </returns>
		public static bool CanEditObject()
		{
			return true;
		}
		#endregion

        #region Factory Methods

        /// <summary>
        /// Creates a new empty collection.
        /// </summary>
        /// <returns></returns>
		public static SystemReports NewCollection()
		{
			return new SystemReports();
		}

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <returns></returns>
		public static SystemReports GetList()
		{
            // Asks for page 1 with a page size of 100000, so any list up to 100000 rows comes back
            // whole; rows beyond that are not returned.
            return GetList(1, 100000);
		}

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="systemReportID">The system report ID.</param>
        /// <returns></returns>
        public static SystemReports GetList(int systemReportID)
        {
            if (!CanGetObject())
                throw new SecurityException("User not authorized to view SystemReports");
            return DataPortal.Fetch<SystemReports>(new Criteria(systemReportID));
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="numberOfRecordsPerPage">The number of records per page.</param>
        /// <returns></returns>
        public static SystemReports GetList(int pageNumber, int numberOfRecordsPerPage)
        {
            if (!CanGetObject())
                throw new SecurityException("User not authorized to view SystemJobs");
            // Paged reads always use the NoFilter criteria, which sends the page number and page
            // size to pSystemReportReadAll.
            return DataPortal.Fetch<SystemReports>(new Criteria(pageNumber, numberOfRecordsPerPage));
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
			/// <summary>
			/// The filter type picks the stored procedure in DataPortal_Fetch; FilterByOther has no
			/// case there and ends in NotImplementedException.
			/// </summary>
			public enum FilterTypes
			{
				NoFilter,
				FilterBySystemReportID,
				FilterByOther
			}

			#endregion

			#region Scalar Properties

			private FilterTypes _FilterType;
			public FilterTypes FilterType
			{
				get { return _FilterType; }
			}

			private int _SystemReportID;
			public int SystemReportID
			{
				get { return _SystemReportID; }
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

			public Criteria(int systemReportID)
			{
                this._SystemReportID = systemReportID;
                this._FilterType = FilterTypes.FilterBySystemReportID;
			}
            /// <summary>
            /// Leaves the report ID at zero because the unfiltered read never sends it.
            /// </summary>
            public Criteria(int pageNumber, int numberOfRecordsPerPage)
            {
                this._FilterType = FilterTypes.NoFilter;
                this._PageNumber = pageNumber;
                this._NumberOfRecordsPerPage = numberOfRecordsPerPage;
            }

			#endregion
		}

        /// <summary>
        /// Fetches a SystemReports instance from the Factory data source
        /// </summary>
        /// <param name="criteria">The fetch criteria.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand command = null;

			// Both reads pass the current user's name, so the stored procedures can shape results
			// for that user.
			switch (criteria.FilterType)
			{
				case Criteria.FilterTypes.NoFilter:
		            command = database.GetStoredProcCommand("pSystemReportReadAll");  
                    database.AddInParameter(command, "@PageNumber", DbType.Int32, criteria.PageNumber);
                    // The page size is sent as a string parameter although the criteria hold it as
                    // an int.
                    database.AddInParameter(command, "@RecordsPerPage", DbType.String, criteria.NumberOfRecordsPerPage);
                    database.AddInParameter(command, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                    break;
				case Criteria.FilterTypes.FilterBySystemReportID:
		            command = database.GetStoredProcCommand("pSystemReportRead");
		            database.AddInParameter(command, "@SystemReportID", DbType.Int32, criteria.SystemReportID);
                    database.AddInParameter(command, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                    break;
				default:
					throw new NotImplementedException("");	
			}

			using (SafeDataReader dr = new SafeDataReader(database.ExecuteReader(command)))
            {
				// List change events stay off while rows are added so bound controls see one
				// refresh rather than one per row.
				this.RaiseListChangedEvents = false;
			    while (dr.Read())
				{
					Add(new SystemReport(dr));
				}
				this.RaiseListChangedEvents = true;
			}

            //sort based on the sort order
            this.Sort();
		}
		#endregion

        #region Update
        /// <summary>
        /// Deletes the removed items, then inserts or updates the remaining ones.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // The deletes, inserts and updates share one transaction scope, so a failure in any of
            // them rolls back the whole save.
            RaiseListChangedEvents = false;

            //delete removed items
            foreach (var item in DeletedList)
                item.DeleteSelf();

            // Cleared after the deletes so a later save does not send them again.
            DeletedList.Clear();

            foreach (SystemReport item in this)
            {
                if (item.IsNew)
                    item.Insert(this);
                else
                    item.Update(this);
            }

            RaiseListChangedEvents = true;
        }
        #endregion
        #region Sort

        /// <summary>
        /// Sorts this instance.
        /// </summary>
        private void Sort()
        {
            // Items is only sorted when it is a List; any other backing store leaves the order
            // unchanged.
            List<SystemReport> items = this.Items as List<SystemReport>;
            if (items != null)
            {
                items.Sort(delegate(SystemReport x, SystemReport y)
                    {
                        // Ascending by SortOrder; items with equal SortOrder have no guaranteed
                        // relative order because List.Sort is not stable.
                        return x.SortOrder.CompareTo(y.SortOrder);
                    }
                );
            }
        }
        #endregion
    }
}
