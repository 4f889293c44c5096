/*
 * Editable CSLA business object for one application row, which is read, inserted, updated and
 * deleted through stored procedures on the database named by
 * GlobalConfigurationSettings.SystemDatabase. The static factories check the Can* methods and then
 * go through the data portal, which calls the DataPortal_* methods. The internal Insert, Update
 * and DeleteSelf methods let a parent SystemApplications list call the same data code directly.
 * RowVersion is read on every fetch, replaced after every insert or update, and sent back on
 * update and delete. Every procedure call also passes the current CSLA user name.
 */
using System;
using System.Security;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using Csla;
using Csla.Validation;
using Csla.Core;
using Csla.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	[Serializable()] 
	public class SystemApplication : BusinessBase<SystemApplication>
	{
		#region Business Properties and Methods

		#region Properties

		private int _SystemApplicationID;
        private int _SortOrder;
        /// <summary>
        /// Row version returned by the stored procedures. It is set only from the database and sent
        /// back on update and delete, so it must stay in step with the stored row.
        /// </summary>
        private byte[] _RowVersion;
        private string _Name = string.Empty;
        private string _Description = string.Empty;
        private string _TargetURL = string.Empty;
        private string _ImageURL = string.Empty;
		private bool _Active = true;

		public int SystemApplicationID
		{
			get
			{
				return _SystemApplicationID;
			}

		}
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				// Each setter assigns and calls PropertyHasChanged only when the value differs, so
				// assigning the same value does not change the object's state.
				if ( value != _Name )
				{
					_Name = value;
					PropertyHasChanged();
				}
			}
		}
		public string Description
		{
			get
			{
				return _Description;
			}
			set
			{
				if ( value != _Description )
				{
					_Description = value;
					PropertyHasChanged();
				}
			}
		}
		public string TargetURL
		{
			get
			{
				return _TargetURL;
			}
			set
			{
				if ( value != _TargetURL )
				{
					_TargetURL = value;
					PropertyHasChanged();
				}
			}
		}
		public string ImageURL
		{
			get
			{
				return _ImageURL;
			}
			set
			{
				if ( value != _ImageURL )
				{
					_ImageURL = value;
					PropertyHasChanged();
				}
			}
		}
		public bool Active
		{
			get
			{
				return _Active;
			}
			set
			{
				if ( value != _Active )
				{
					_Active = value;
					PropertyHasChanged();
				}
			}
		}
        public int SortOrder
        {
            get
            {
                return _SortOrder;
            }
            set
            {
                if (value != _SortOrder)
                {
                    _SortOrder = value;
                    PropertyHasChanged();
                }
            }
        }
        [Browsable(false)]
		public byte[] RowVersion
		{
			get
			{
				return _RowVersion;
			}
		}

		/// <summary>
		/// The data portal uses this method to obtain the values
		/// of primary key fields after an Insert operation.
		/// </summary>
		public override object GetIdValue()
		{
			return _SystemApplicationID;
		}

		public override string ToString()
		{
			return _Name;
		}


		#endregion // Properties

		#region Validation Rules

		protected override void AddBusinessRules()
		{
			// Only Name has rules: it must be non-empty and at most 250 characters. The other
			// strings are stored as given.
			ValidationRules.AddRule(CommonRules.StringRequired, "Name");
			ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Name",250));
        }

		#endregion // Validation Rules

		#region Authorization Rules

		protected override void AddAuthorizationRules()
		{


		}

		public static bool CanAddObject()
		{
			return true;
		}

		public static bool CanGetObject()
		{

			return true;
		}

		public static bool CanDeleteObject()
		{

			return true;
		}

		public static bool CanEditObject()
		{


			return true;
		}

		#endregion // Authorization Rules

		#region Factory Methods

		/// <summary>
		/// Carries the key to DataPortal_Fetch and DataPortal_Delete through the data portal, so it
		/// must be serializable.
		/// </summary>
		[Serializable()]
		private class Criteria
		{
			private int _SystemApplicationID;
			public int SystemApplicationID
			{
				get { return  _SystemApplicationID; }
			}

			public Criteria ( int systemApplicationID )
			{
				_SystemApplicationID = systemApplicationID;
			}
		}

		public static SystemApplication NewObject()
		{
            if (!CanAddObject())
                throw new SecurityException("User not authorized to add a SystemApplication");

			return DataPortal.Create<SystemApplication>();
		}

		public static SystemApplication GetObject( int systemApplicationID )
		{
            if (!CanGetObject())
                throw new SecurityException("User not authorized to view a SystemApplication");

            // The data portal calls the private DataPortal_Fetch with this Criteria.
            return DataPortal.Fetch<SystemApplication>(new Criteria(systemApplicationID));
		}

		public static void DeleteObject( int systemApplicationID )
		{
            if (!CanDeleteObject())
                throw new SecurityException("User not authorized to remove a SystemApplication");

            DataPortal.Delete(new Criteria(systemApplicationID));
		}

		public override SystemApplication Save()
		{
            // The checks run in order, and CanEditObject is checked on every save, so a delete or
            // an insert also needs edit permission.
            if (IsDeleted && !CanDeleteObject())
                throw new SecurityException("User not authorized to remove a SystemApplication");
            if (IsNew && !CanAddObject())
                throw new SecurityException("User not authorized to add a SystemApplication");
            if (!CanEditObject())
                throw new SecurityException("User not authorized to update a SystemApplication");

            return base.Save();
		}

		#endregion // Factory Methods

		#region Constructors

		private SystemApplication() 
		{ 
			/* require use of factory methods */ 
		}

		internal SystemApplication(SafeDataReader dr)
		{
			// The reader must already be positioned on a row, because this constructor reads the
			// current row without calling Read.
			PopulateProperties(dr);
		}

		#endregion // Constructors

		#region Data Access

		/// <summary>
		/// RunLocal keeps creation on the client without touching the database. Checking the rules
		/// here makes a new object with an empty Name start out invalid.
		/// </summary>
		[RunLocal]
		protected override void DataPortal_Create()
		{
			ValidationRules.CheckRules();
		}

		private void DataPortal_Fetch(Criteria criteria)
		{

			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			DbCommand dbCommand = database.GetStoredProcCommand("pSystemApplicationRead");

			database.AddInParameter(dbCommand, "@SystemApplicationID", DbType.Int32, criteria.SystemApplicationID );
            database.AddInParameter(dbCommand, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);

            using (SafeDataReader dataReader = new SafeDataReader(database.ExecuteReader(dbCommand)))
			{
				// Only the first row of the result is read and copied into the fields.
				dataReader.Read();
				PopulateProperties( dataReader );
			}

		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{


			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			DbCommand dbCommand = database.GetStoredProcCommand("pSystemApplicationInsert");

			// The new identity and the row version come back as output parameters and are copied
			// into the fields after the call.
			database.AddOutParameter(dbCommand, "@SystemApplicationID", DbType.Int32, 4 );
			database.AddInParameter(dbCommand, "@Name", DbType.AnsiString, _Name );
			database.AddInParameter(dbCommand, "@Description", DbType.AnsiString, _Description );
			database.AddInParameter(dbCommand, "@TargetURL", DbType.AnsiString, _TargetURL );
			database.AddInParameter(dbCommand, "@ImageURL", DbType.AnsiString, _ImageURL );
			database.AddInParameter(dbCommand, "@Active", DbType.Boolean, _Active );
			database.AddInParameter(dbCommand, "@SortOrder", DbType.Int32, _SortOrder );
			database.AddInParameter(dbCommand, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
			database.AddOutParameter(dbCommand, "@RowVersion", DbType.Binary, 8 );

            database.ExecuteNonQuery(dbCommand);

			_SystemApplicationID = (int) database.GetParameterValue(dbCommand, "@SystemApplicationID");
			_RowVersion = (byte[]) database.GetParameterValue(dbCommand, "@RowVersion");

		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{

			// A clean object sends nothing, so saving an unchanged object leaves its RowVersion as
			// it was.
			if (IsDirty)
			{

				Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

				DbCommand dbCommand = database.GetStoredProcCommand("pSystemApplicationUpdate");

				database.AddInParameter(dbCommand, "@SystemApplicationID", DbType.Int32, _SystemApplicationID );
				database.AddInParameter(dbCommand, "@Name", DbType.AnsiString, _Name );
				database.AddInParameter(dbCommand, "@Description", DbType.AnsiString, _Description );
				database.AddInParameter(dbCommand, "@TargetURL", DbType.AnsiString, _TargetURL );
				database.AddInParameter(dbCommand, "@ImageURL", DbType.AnsiString, _ImageURL );
				database.AddInParameter(dbCommand, "@Active", DbType.Boolean, _Active );
				database.AddInParameter(dbCommand, "@SortOrder", DbType.Int32, _SortOrder );
				database.AddInParameter(dbCommand, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
				// RowVersion goes in as InputOutput: the procedure receives the version this
				// object last read, and the new version is read back from the same parameter.
				database.AddParameter(dbCommand, "@RowVersion", DbType.Binary, 8, ParameterDirection.InputOutput, false, 0, 0,  string.Empty, DataRowVersion.Default, _RowVersion);
	            
                database.ExecuteNonQuery(dbCommand);

				_RowVersion = (byte[]) database.GetParameterValue(dbCommand, "@RowVersion" );

			}

		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{

			// Deleting a loaded object reuses the criteria path with its own key, so the ids match
			// and no extra fetch happens.
			DataPortal_Delete(new Criteria(_SystemApplicationID));
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		private void DataPortal_Delete(Criteria criteria)
		{

			// When called from DeleteObject the object is empty, so the row is fetched first to
			// obtain its RowVersion. For example, DeleteObject(5) on a fresh instance with ID 0
			// fetches row 5 and then deletes it.
			if (criteria.SystemApplicationID != _SystemApplicationID)
				DataPortal_Fetch(criteria);

			Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			DbCommand dbCommand = database.GetStoredProcCommand("pSystemApplicationDelete");

			database.AddInParameter(dbCommand, "@SystemApplicationID", DbType.Int32, _SystemApplicationID );
			database.AddInParameter(dbCommand, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
			database.AddInParameter(dbCommand, "@RowVersion", DbType.Binary, _RowVersion );

            database.ExecuteNonQuery(dbCommand);

		}

		#endregion // Data Access

		#region Child <--> Parent

		/// <summary>
		/// Called by the parent list. An unchanged object is skipped, and MarkOld after the insert
		/// makes later saves go to Update.
		/// </summary>
		internal void Insert(SystemApplications parent)
		{
			if (! this.IsDirty) 
				return;

			DataPortal_Insert();
			MarkOld();
		}

		/// <summary>
		/// DataPortal_Update itself skips clean objects, and MarkOld clears the dirty state
		/// afterwards.
		/// </summary>
		internal void Update(SystemApplications parent)
		{

			DataPortal_Update();
			MarkOld();
		}

		/// <summary>
		/// Used by the parent list for removed children. MarkNew afterwards makes the object new
		/// again, so a later save would take the insert path.
		/// </summary>
		internal void DeleteSelf()
		{
			// if we're not dirty then don't update the database
			if (! this.IsDirty) 
				return;

			// if we're new then don't update the database
			if (this.IsNew) 
				return;

			DataPortal_Delete(new Criteria(_SystemApplicationID));
			// tell the business object that it's in a new state
			MarkNew();
		}

		#endregion // Child <--> Parent

		#region Helpers

		private void PopulateProperties(SafeDataReader dr)
        {
            // Column names must match the result set of the read procedure. RowVersion is read
            // untyped and cast to a byte array.
            _SystemApplicationID = dr.GetInt32("SystemApplicationID");
			_Name = dr.GetString("Name");
			_Description = dr.GetString("Description");
			_TargetURL = dr.GetString("TargetURL");
			_ImageURL = dr.GetString("ImageURL");
			_Active = dr.GetBoolean("Active");
			_SortOrder = dr.GetInt32("SortOrder");
			_RowVersion = (byte[]) dr.GetValue("RowVersion");
			// A row read from the database is an existing, unchanged object.
			MarkOld();
		}

		#endregion

		#endregion // Business Properties and Methods



	} // SystemApplication
} // GalneTo.ADF.Core
