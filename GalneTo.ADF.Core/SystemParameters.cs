using System;

using Csla;
using Csla.Data;
using System.Data;
using System.Security;

using Microsoft.Practices.EnterpriseLibrary.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	[Serializable()]
	public partial class SystemParameters : BusinessListBase<SystemParameters, SystemParameter>
	{
		#region Private Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemParameters"/> class.
        /// </summary>
		private SystemParameters ()
		{
			/* Require use of factory methods */
		}
		#endregion

		#region Factory Methods

        /// <summary>
        /// Determines whether this instance can add object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can add object; otherwise, <c>false</c>.
        /// </returns>
		public static bool CanAddObject()
		{
			// Add and delete rights are false here, while get and edit are true.
			return false;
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
			return false;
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

        /// <summary>
        /// Creates a new empty collection.
        /// </summary>
        /// <returns></returns>
		public static SystemParameters NewCollection()
		{
			return new SystemParameters();
		}

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <returns></returns>
        public static SystemParameters GetList()
		{
			if (!CanGetObject())
				throw new SecurityException("User not authorized to view SystemParameters");
			// Without an ID the read runs pSystemParameterReadAll with no paging, so every row the
			// procedure returns is loaded.
			return DataPortal.Fetch<SystemParameters>(new Criteria());
		}

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="systemParameterID">The system parameter ID.</param>
        /// <returns></returns>
        public static SystemParameters GetList(int systemParameterID)
        {
            if (!CanGetObject())
                throw new SecurityException("User not authorized to view SystemParameters");
            return DataPortal.Fetch<SystemParameters>(new Criteria(systemParameterID));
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
			/// FilterByOther has no case in DataPortal_Fetch and ends in NotImplementedException.
			/// </summary>
			public enum FilterTypes
			{
				NoFilter,
				FilterBySystemParameterID,
				FilterByOther
			}
			#endregion

			#region Scalar Properties

			private FilterTypes _FilterType;
			public FilterTypes FilterType
			{
				get { return _FilterType; }
			}

			private int _SystemParameterID;
			public int SystemParameterID
			{
				get { return _SystemParameterID; }
			}
			#endregion

			#region Constructors
			public Criteria()
			{
				this._FilterType = FilterTypes.NoFilter;
			}

			public Criteria(int systemParameterID)
			{
                this._SystemParameterID = systemParameterID;
                this._FilterType = FilterTypes.FilterBySystemParameterID;
			}
			#endregion
		}

        /// <summary>
        /// Fetches a SystemParameters instance from the Factory data source
        /// </summary>
        /// <param name="criteria">The fetch criteria.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand command = null;
			// Without an application user the process's user name is sent instead.
			string userName = ApplicationContext.User != null ? ApplicationContext.User.Identity.Name : Environment.UserName;

			switch (criteria.FilterType)
			{
				case Criteria.FilterTypes.NoFilter:
		            command = database.GetStoredProcCommand("pSystemParameterReadAll");    
                    database.AddInParameter(command, "@UserName", DbType.String, userName);
		            break;
				case Criteria.FilterTypes.FilterBySystemParameterID:
		            command = database.GetStoredProcCommand("pSystemParameterRead");
		            database.AddInParameter(command, "@SystemParameterID", DbType.Int32, criteria.SystemParameterID);
                    database.AddInParameter(command, "@UserName", DbType.String, userName);
                    break;
				default:
					throw new NotImplementedException("");	
			}

			using (SafeDataReader dr = new SafeDataReader(database.ExecuteReader(command)))
            {
				// Events stay off during loading so binding refreshes once; no sort follows, so
				// the order is whatever the procedure returns.
				this.RaiseListChangedEvents = false;
			    while (dr.Read())
				{
					this.Add(new SystemParameter(dr));
				}
				this.RaiseListChangedEvents = true;
			}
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

            // Cleared after the deletes so a later save does not repeat them.
            DeletedList.Clear();

            foreach (SystemParameter item in this)
            {
                if (item.IsNew)
                    item.Insert(this);
                else
                    item.Update(this);
            }

            RaiseListChangedEvents = true;
        }
		#endregion
    }
}
