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
	public partial class SystemReportParameter : BusinessBase<SystemReportParameter>
	{
        #region Private Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemReportParameter"/> class.
        /// </summary>
		private SystemReportParameter()
		{
			/* Require use of Factory methods */
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemReportParameter"/> class.
        /// </summary>
        /// <param name="dr">The dr.</param>
        internal SystemReportParameter(SafeDataReader dr)
        {
            // Used when a parent list loads rows; the object keeps the values and row version as
            // read.
            PopulateProperties(dr);
        }
		#endregion

		#region Properties and Methods

		#region Properties

		#region SystemReportParameterID

        /// <summary>
        /// Gets the system report parameter ID.
        /// </summary>
        /// <value>The system report parameter ID.</value>
        public int SystemReportParameterID
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _SystemReportParameterID;
			}
		}

		#endregion

		#region SystemReportID

        /// <summary>
        /// Gets or sets the system report ID.
        /// </summary>
        /// <value>The system report ID.</value>
        public int SystemReportID
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _SystemReportID;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// PropertyHasChanged only runs on a real change, so setting the same value does
				// not mark the object dirty.
				if (value != _SystemReportID)
				{
					_SystemReportID = value;
					PropertyHasChanged();
				}
			}
		}

		#endregion

		#region ParameterName

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        /// <value>The name of the parameter.</value>
        public string ParameterName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _ParameterName;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _ParameterName)
				{
					_ParameterName = value;
					PropertyHasChanged();
				}
			}
		}

		#endregion

		#region Visible

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SystemReportParameter"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _Visible;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _Visible)
				{
					_Visible = value;
					PropertyHasChanged();
				}
			}
		}

		#endregion
		
		#region DisplayName

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _DisplayName;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _DisplayName)
				{
					_DisplayName = value;
					PropertyHasChanged();
				}
			}
		}

		#endregion

		#region SystemReportParameterType

        /// <summary>
        /// Gets or sets the type of the system report parameter.
        /// </summary>
        /// <value>The type of the system report parameter.</value>
        public string SystemReportParameterType
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _SystemReportParameterType;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _SystemReportParameterType)
				{
					_SystemReportParameterType = value;
					PropertyHasChanged();
				}
			}
		}

		#endregion

		#region DataSourceClassName

        /// <summary>
        /// Gets or sets the name of the data source class.
        /// </summary>
        /// <value>The name of the data source class.</value>
        public string DataSourceClassName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _DataSourceClassName;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _DataSourceClassName)
				{
					_DataSourceClassName = value;
					PropertyHasChanged();
				}
			}
		}

		#endregion
		
		#region SystemUserSettingTypeID

        /// <summary>
        /// Gets or sets the system user setting type ID.
        /// </summary>
        /// <value>The system user setting type ID.</value>
        public int SystemUserSettingTypeID
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _SystemUserSettingTypeID;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _SystemUserSettingTypeID)
				{
					_SystemUserSettingTypeID = value;
					PropertyHasChanged();
				}
			}
		}

		#endregion

		#region DefaultValue

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public string DefaultValue
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _DefaultValue;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _DefaultValue)
				{
					_DefaultValue = value;
					PropertyHasChanged();
				}
			}
		}

		#endregion

		#region RowVersion

        /// <summary>
        /// Gets the row version.
        /// </summary>
        /// <value>The row version.</value>
		[System.ComponentModel.Browsable(false)]
		public byte[] RowVersion
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Holds the row version from the last read or write; update and delete send it
				// back so the stored procedures can compare it with the stored row.
				return _RowVersion;
			}
		}

		#endregion

		#region GetIdValue

        /// <summary>
        /// Gets the identity value of the object.
        /// </summary>
        /// <returns>The system report parameter ID.</returns>
		public override object GetIdValue()
		{
			// The database ID serves as identity, so every unsaved object shares the value zero.
			return this._SystemReportParameterID;
		}
		#endregion

		#region ToString

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
			return this._ParameterName;
		}
		#endregion

		#endregion

		#endregion

        #region Business Rules

        /// <summary>
        /// Adds the business rules.
        /// </summary>
        protected override void AddBusinessRules()
		{
		}
#endregion

		#region Authorization Rules

        /// <summary>
        /// Adds the authorization rules.
        /// </summary>
        protected override void AddAuthorizationRules()
		{
		}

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
        /// Creates a new SystemReportParameter
        /// </summary>
        /// <returns>A reference to the created SystemReportParameter.</returns>
        public static SystemReportParameter NewObject()
		{
			if (!CanAddObject())
				throw new SecurityException("User not authorized to add a SystemReportParameter");
			return DataPortal.Create<SystemReportParameter>();
		}

        /// <summary>
        /// Gets a SystemReportParameter instance from the factory data source
        /// </summary>
        /// <param name="systemReportParameterID">A SystemReportParameterID value to use to query the factory data source.</param>
        /// <returns>A reference to the fetched SystemReportParameter.</returns>
		public static SystemReportParameter GetObject(int systemReportParameterID)
		{
			if (!CanGetObject())
				throw new SecurityException("User not authorized to view a SystemReportParameter");
			return DataPortal.Fetch<SystemReportParameter>(new Criteria(systemReportParameterID));
		}

        /// <summary>
        /// Deletes the specified object.
        /// </summary>
        /// <param name="systemReportParameterID">The system report parameter ID.</param>
		public static void DeleteObject(int systemReportParameterID)
		{
			if (!CanDeleteObject())
				throw new SecurityException("User not authorized to remove a SystemReportParameter");
			DataPortal.Delete(new Criteria(systemReportParameterID));
		}

        /// <summary>
        /// Saves the object.
        /// </summary>
        /// <returns></returns>
		public override SystemReportParameter Save()
		{
			// Checks run in order deleted, new, then edit; a deleted object is never tested
			// against the add or edit rights.
			if (base.IsDeleted && !CanDeleteObject())
				throw new SecurityException("User not authorized to remove a SystemReportParameter");
			else if (base.IsNew && !CanAddObject())
				throw new SecurityException("User not authorized to add a SystemReportParameter");
            else if (!CanEditObject())
				throw new SecurityException("User not authorized to update a SystemReportParameter");

			return base.Save();
		}
		#endregion

		#region Data Access

        /// <summary>
        /// Criteria for the business object
        /// </summary>
		[Serializable()]
		private class Criteria
		{
			private int _SystemReportParameterID;
			public int SystemReportParameterID
			{
				get { return _SystemReportParameterID; }
			}

			public Criteria(int systemReportParameterID)
			{
				this._SystemReportParameterID = systemReportParameterID;
			}
		}

        /// <summary>
        /// Creates a new instance of SystemReportParameter
        /// </summary>
        [RunLocal()]
		protected override void DataPortal_Create()
		{
          // Runs on the client because of RunLocal; no database call happens until the object is
          // saved.
          ValidationRules.CheckRules();
		}

        /// <summary>
        /// Fetches a SystemReportParameter instance from the Factory data source
        /// </summary>
        /// <param name="criteria">The fetch criteria.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand command = database.GetStoredProcCommand("pSystemReportParameterRead");
			database.AddInParameter(command, "@SystemReportParameterID", DbType.Int32, criteria.SystemReportParameterID);
            database.AddInParameter(command, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);

			using (SafeDataReader dr = new SafeDataReader(database.ExecuteReader(command)))
				{
					// The return value of Read is not checked, so a missing ID reaches
					// PopulateProperties with no current row.
					dr.Read();
					PopulateProperties(dr);
				}
		}

        /// <summary>
        /// Inserts a SystemReportParameter object.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
		
			System.Data.Common.DbCommand command = database.GetStoredProcCommand("pSystemReportParameterInsert");
	
			// The ID and row version come back as output parameters and overwrite the local fields
			// once the insert returns.
			database.AddOutParameter(command, "@SystemReportParameterID", DbType.Int32, 4);
			
			database.AddInParameter(command, "@SystemReportID", DbType.Int32, _SystemReportID);
			database.AddInParameter(command, "@ParameterName", DbType.AnsiString, _ParameterName); 
			database.AddInParameter(command, "@Visible", DbType.Boolean, _Visible);
			database.AddInParameter(command, "@DisplayName", DbType.AnsiString, _DisplayName);
			database.AddInParameter(command, "@SystemReportParameterType", DbType.AnsiString, _SystemReportParameterType); 
			database.AddInParameter(command, "@DataSourceClassName", DbType.AnsiString, _DataSourceClassName); 
			database.AddInParameter(command, "@SystemUserSettingTypeID", DbType.Int32, _SystemUserSettingTypeID);
			database.AddInParameter(command, "@DefaultValue", DbType.AnsiString, _DefaultValue); 
            database.AddInParameter(command, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
			// Eight bytes fits a SQL Server rowversion value.
			database.AddOutParameter(command, "@RowVersion", DbType.Binary, 8);

			database.ExecuteNonQuery(command);

            this._SystemReportParameterID = (int)database.GetParameterValue(command, "@SystemReportParameterID");
			_RowVersion = (byte[])database.GetParameterValue(command, "@RowVersion");
		}

        /// <summary>
        /// Updates a SystemReportParameter object.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
            // A clean object skips the database, which also keeps its row version unchanged.
            if (base.IsDirty)
            {
                Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

                System.Data.Common.DbCommand command = database.GetStoredProcCommand("pSystemReportParameterUpdate");

                database.AddInParameter(command, "@SystemReportParameterID", DbType.Int32, this._SystemReportParameterID);

                database.AddInParameter(command, "@SystemReportID", DbType.Int32, _SystemReportID);
                database.AddInParameter(command, "@ParameterName", DbType.AnsiString, _ParameterName);
                database.AddInParameter(command, "@Visible", DbType.Boolean, _Visible);
                database.AddInParameter(command, "@DisplayName", DbType.AnsiString, _DisplayName);
                database.AddInParameter(command, "@SystemReportParameterType", DbType.AnsiString, _SystemReportParameterType);
                database.AddInParameter(command, "@DataSourceClassName", DbType.AnsiString, _DataSourceClassName);
                database.AddInParameter(command, "@SystemUserSettingTypeID", DbType.Int32, _SystemUserSettingTypeID);
                database.AddInParameter(command, "@DefaultValue", DbType.AnsiString, _DefaultValue);
                database.AddInParameter(command, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                // Sent in and read back, so the object holds the new version after a successful
                // update and the next save compares against it.
                database.AddParameter(command, "@RowVersion", DbType.Binary, 8, ParameterDirection.InputOutput, false, 0, 0, "", DataRowVersion.Default, _RowVersion);
                database.ExecuteNonQuery(command);
                // Reading back the row version after each update lets repeated saves on the same
                // object keep working.
                _RowVersion = (byte[])database.GetParameterValue(command, "@RowVersion");
            }
		}


        /// <summary>
        /// Deletes a SystemReportParameter object.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{
            DataPortal_Delete(new Criteria(this._SystemReportParameterID));
		}

        /// <summary>
        /// Deletes a SystemReportParameter object.
        /// </summary>
        /// <param name="criteria">The delete criteria.</param>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(Criteria criteria)
        {
            // When called by ID for another row, that row is loaded first so its current row
            // version goes with the delete.
            if (criteria.SystemReportParameterID != this._SystemReportParameterID)
                DataPortal_Fetch(criteria);

            Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

            System.Data.Common.DbCommand command = database.GetStoredProcCommand("pSystemReportParameterDelete");
            database.AddInParameter(command, "@SystemReportParameterID", DbType.Int32, this._SystemReportParameterID);
            database.AddInParameter(command, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
            // The delete carries the row version, so the stored procedure can refuse a row someone
            // else has changed since it was read.
            database.AddInParameter(command, "@RowVersion", DbType.Binary, _RowVersion);
            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Inserts the specified parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
        internal void Insert(SystemReportParameters parent)
		{
			// if we're not dirty then don't update the database
			if (!this.IsDirty) return;
			
			// Writes straight through DataPortal_Insert, so the insert joins the transaction
			// opened by the parent list.
			DataPortal_Insert();

			// Mark ourself as old
			this.MarkOld();
		}

        /// <summary>
        /// Updates the specified parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
		internal void Update(SystemReportParameters parent)
		{
			// Called for every item that is not new; DataPortal_Update itself skips items that are
			// not dirty.
			DataPortal_Update();
				
			// Mark ourself as old
			this.MarkOld();
		}

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        internal void DeleteSelf()
		{
			// if we're not dirty then don't update the database
			if (!this.IsDirty) return;

			// if we're new then don't update the database
			if (this.IsNew) return;

			// After the delete the object is marked new, so saving it again would insert it rather
			// than update a row that is gone.
			DataPortal_Delete(new Criteria(this._SystemReportParameterID));

			// Mark ourself as new
			this.MarkNew();
		}

        /// <summary>
        /// Populates the properties.
        /// </summary>
        /// <param name="dr">The dr.</param>
		private void PopulateProperties(SafeDataReader dr)
		{
			this._SystemReportParameterID = dr.GetInt32("SystemReportParameterID");
			this._SystemReportID = dr.GetInt32("SystemReportID");
			this._ParameterName = dr.GetString("ParameterName");
			this._Visible = dr.GetBoolean("Visible");
			this._DisplayName = dr.GetString("DisplayName");
			this._SystemReportParameterType = dr.GetString("SystemReportParameterType");
			this._DataSourceClassName = dr.GetString("DataSourceClassName");
			this._SystemUserSettingTypeID = dr.GetInt32("SystemUserSettingTypeID");
			this._DefaultValue = dr.GetString("DefaultValue");
			// Read as a raw object and cast, so a null in this column leaves the row version empty
			// rather than failing here.
			_RowVersion = (byte[])dr.GetValue("RowVersion");
			// A row read from the database is an existing, unchanged object.
			MarkOld();
		}

		#endregion
	}
}
