/*
 * Holds one audit setting row keyed by table name: whether inserts, updates and deletes on that
 * table are audited and how many days to keep the records. Objects are created by the static
 * factories, which go through the CSLA DataPortal to the DataPortal_* methods, or by the internal
 * reader constructor together with Insert, Update and DeleteSelf, which a SystemAuditControls
 * parent calls directly. Each database call opens the configured system database and runs a stored
 * procedure with the current user's name. The 8-byte row version returned by insert and update is
 * kept in _RowVersion and sent with the next update or delete.
 */
using System;
using System.Data;
using System.Data.Common;
using Csla;
using Csla.Data;
using System.Security;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	[Serializable()]
	public class SystemAuditControl : BusinessBase<SystemAuditControl>
	{
        #region Attributes

		/// <summary>
		/// Key of the object: GetIdValue and ToString both return it, and DataPortal_Delete
		/// compares it with the criteria key to decide whether to fetch first.
		/// </summary>
		private string _TableName = String.Empty;
		private bool _AuditInsertIndicator = false;
		private bool _AuditUpdateIndicator = false;
		private bool _AuditDeleteIndicator = false;
		private int _DaysToKeep = 0;
		/// <summary>
		/// Set only by data access: from a reader row in PopulateProperties, or from the output
		/// parameter after insert and update. It stays null on an object from NewObject until that
		/// object is inserted.
		/// </summary>
		private byte[] _RowVersion;

        #endregion

        #region Properties

		/// <summary>
		/// The name of the table whose changes are audited; it is the key.
		/// </summary>
		public string TableName
		{
			get { return _TableName; }
			// Assigning the current value returns without calling PropertyHasChanged, so only a
			// real change marks the object dirty; every setter in this class follows this pattern.
			set
			{
				if (value != _TableName)
				{
					_TableName = value;
					PropertyHasChanged();
				}
			}
		}
		
		public bool AuditInsertIndicator
		{
			get { return _AuditInsertIndicator; }
			set
			{
				if (value != _AuditInsertIndicator)
				{
					_AuditInsertIndicator = value;
					PropertyHasChanged();
				}
			}
		}
		
		public bool AuditUpdateIndicator
		{
			get { return _AuditUpdateIndicator; }
			set
			{
				if (value != _AuditUpdateIndicator)
				{
					_AuditUpdateIndicator = value;
					PropertyHasChanged();
				}
			}
		}
		
		public bool AuditDeleteIndicator
		{
			get { return _AuditDeleteIndicator; }
			set
			{
				if (value != _AuditDeleteIndicator)
				{
					_AuditDeleteIndicator = value;
					PropertyHasChanged();
				}
			}
		}
		
		public int DaysToKeep
		{
			get { return _DaysToKeep; }
			set
			{
				if (value != _DaysToKeep)
				{
					_DaysToKeep = value;
					PropertyHasChanged();
				}
			}
		}
		
		/// <summary>
		/// Browsable(false) hides it from designers and grids, and it has no setter because only
		/// data access assigns it.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public byte[] RowVersion
		{
			get { return _RowVersion; }
		}


        #endregion

        #region Methods

		/// <summary>
		/// The table name is the identity CSLA uses for this object.
		/// </summary>
		public override Object GetIdValue()
		{
			return _TableName;
		}

		public override string ToString()
		{
			return _TableName;
		}

        #endregion

        #region Validation Rules

		protected override void AddBusinessRules()
		{
		}

        #endregion

        #region Authorization Rules

		protected override void AddAuthorizationRules()
		{
		}
		
		/// <summary>
		/// Each Can*Object method returns true, so the SecurityException branches in the factories
		/// and in Save are not reached as written.
		/// </summary>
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

        #endregion

        #region Factory Methods

		/// <summary>
		/// DataPortal_Create is marked RunLocal, so the new object is built in the calling process
		/// with default field values.
		/// </summary>
		public static SystemAuditControl NewObject()
		{
			if (!SystemAuditControl.CanAddObject())
				throw new System.Security.SecurityException("User not authorized to add a SystemAuditControl");
				
			return DataPortal.Create<SystemAuditControl>();
		}
		
		public static SystemAuditControl GetObject(string tableName)
		{
			if (!SystemAuditControl.CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view a SystemAuditControl");
				
			// The key travels to DataPortal_Fetch inside a Criteria object.
			return DataPortal.Fetch<SystemAuditControl>(new Criteria(tableName));
		}

		/// <summary>
		/// No object is loaded here; DataPortal_Delete fetches the row first because the fresh
		/// instance's key differs from tableName.
		/// </summary>
		public static void DeleteObject(string tableName)
		{
			if (!SystemAuditControl.CanDeleteObject())
				throw new System.Security.SecurityException("User not authorized to remove a SystemAuditControl");
				
			DataPortal.Delete(new Criteria(tableName));
		}

		/// <summary>
		/// The checks run in the order delete, add, then edit, and the edit check applies to every
		/// save, inserts and deletes included, before base.Save chooses insert, update or delete.
		/// </summary>
		public override SystemAuditControl Save()
		{
			if (this.IsDeleted && !SystemAuditControl.CanDeleteObject())
				throw new System.Security.SecurityException("User not authorized to remove a SystemAuditControl");
			if (this.IsNew && !SystemAuditControl.CanAddObject())
				throw new System.Security.SecurityException("User not authorized to add a SystemAuditControl");

			if (!SystemAuditControl.CanEditObject())
				throw new System.Security.SecurityException("User not authorized to update a SystemAuditControl");

			return base.Save();
		}

        #endregion

        #region Constructors

		private SystemAuditControl() 
		{ 
			/* require use of factory methods */ 
		}

		/// <summary>
		/// Builds an object from the row a reader is already positioned on; PopulateProperties
		/// marks it old, so a later save updates rather than inserts.
		/// </summary>
		internal SystemAuditControl(SafeDataReader dr)
		{
			PopulateProperties(dr);
		}
        #endregion

        #region Criteria

		/// <summary>
		/// Carries only the key through the DataPortal; Serializable lets it cross to a remote data
		/// portal.
		/// </summary>
		[Serializable()]
		private class Criteria
		{
			private string _TableName;
			
			public string TableName
			{
				get { return _TableName; }
			}
			
			public Criteria(string tableName)
			{
				_TableName = tableName;
			}
		}
        #endregion

        #region Data Access

		/// <summary>
		/// Only runs the validation rules, and AddBusinessRules adds none.
		/// </summary>
		[RunLocal()]
		protected override void DataPortal_Create()
		{
			ValidationRules.CheckRules();
		}
	
		private void DataPortal_Fetch(Criteria criteria)
		{
			Database db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
			
			using (DbCommand cm = db.GetStoredProcCommand("pSystemAuditControlRead"))
			{
				db.AddInParameter(cm, "@TableName", DbType.AnsiString, criteria.TableName);
				// Every procedure in this class gets @UserName from the CSLA application context's
				// current user.
				db.AddInParameter(cm, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);

				using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(cm)))
				{
					// Advances to the first row the procedure returns and maps it into the fields.
					dr.Read();
					PopulateProperties(dr);
				}
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			Database db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
			
			using (DbCommand cm = db.GetStoredProcCommand("pSystemAuditControlInsert"))
			{
				db.AddInParameter(cm, "@TableName", DbType.AnsiString, _TableName);
				db.AddInParameter(cm, "@AuditInsertIndicator", DbType.Boolean, _AuditInsertIndicator);
				db.AddInParameter(cm, "@AuditUpdateIndicator", DbType.Boolean, _AuditUpdateIndicator);
				db.AddInParameter(cm, "@AuditDeleteIndicator", DbType.Boolean, _AuditDeleteIndicator);
				db.AddInParameter(cm, "@DaysToKeep", DbType.Int32, _DaysToKeep);
				db.AddInParameter(cm, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
				// The row version comes back as an 8-byte output and is stored once the procedure
				// has run.
				db.AddOutParameter(cm, "@RowVersion", DbType.Binary, 8);
				db.ExecuteNonQuery(cm);
				_RowVersion = (byte[])db.GetParameterValue(cm, "@RowVersion");
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// A clean object returns without touching the database.
			if (base.IsDirty)
			{
				Database db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
				
				using (DbCommand cm = db.GetStoredProcCommand("pSystemAuditControlUpdate"))
				{
					db.AddInParameter(cm, "@TableName", DbType.AnsiString, _TableName);
					db.AddInParameter(cm, "@AuditInsertIndicator", DbType.Boolean, _AuditInsertIndicator);
					db.AddInParameter(cm, "@AuditUpdateIndicator", DbType.Boolean, _AuditUpdateIndicator);
					db.AddInParameter(cm, "@AuditDeleteIndicator", DbType.Boolean, _AuditDeleteIndicator);
					db.AddInParameter(cm, "@DaysToKeep", DbType.Int32, _DaysToKeep);
					db.AddInParameter(cm, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
					// One input-output parameter both sends the row version this object holds and
					// returns the new one, which replaces _RowVersion so the next update or delete
					// sends the current value.
					db.AddParameter(cm, "@RowVersion", DbType.Binary, 8, ParameterDirection.InputOutput, false, 0, 0, string.Empty, DataRowVersion.Default, _RowVersion);
					db.ExecuteNonQuery(cm);
					_RowVersion = (byte[])db.GetParameterValue(cm, "@RowVersion");
				}
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{
			// Passing its own key makes the keys match, so DataPortal_Delete skips the fetch and
			// uses the loaded row version.
			DataPortal_Delete(new Criteria(_TableName));
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		private void DataPortal_Delete(Criteria criteria)
		{
			// Keys differ for a fresh instance created by DeleteObject, whose _TableName is still
			// empty. Example: DeleteObject("Orders") compares "Orders" with "", fetches the row,
			// then deletes with the fetched _TableName and _RowVersion. DeleteObject("") matches
			// the empty default and skips the fetch, so _RowVersion stays null.
			if (criteria.TableName != _TableName)
				DataPortal_Fetch(criteria);

			Database db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
			
			using (DbCommand cm = db.GetStoredProcCommand("pSystemAuditControlDelete"))
			{
				db.AddInParameter(cm, "@TableName", DbType.AnsiString, _TableName);
				db.AddInParameter(cm, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
				db.AddInParameter(cm, "@RowVersion", DbType.Binary, _RowVersion);
				db.ExecuteNonQuery(cm);
			}
		}

		/// <summary>
		/// Child path used by the parent collection: the data-access method runs directly in the
		/// current process rather than through the DataPortal.
		/// </summary>
		internal void Insert(SystemAuditControls parent)
		{
			// if we're not dirty then don't update the database
			if (!this.IsDirty) return;

			DataPortal_Insert();
			// flushes all record of change
			MarkOld();
		}

		/// <summary>
		/// There is no dirty check here because DataPortal_Update makes it; MarkOld runs either
		/// way.
		/// </summary>
		internal void Update(SystemAuditControls parent)
		{
			DataPortal_Update();

			// flushes all record of change
			MarkOld();
		}

		internal void DeleteSelf()
		{
			// if we're not dirty then don't update the database
			if (!this.IsDirty) return;

			// if we're new then don't update the database
			if (this.IsNew) return;

			// Its own key is passed, so no fetch happens before the delete.
			DataPortal_Delete(new Criteria(_TableName));
			// flushes all record of change
			MarkNew();
		}
        #endregion

        #region Populate Properties

		/// <summary>
		/// Reads columns by name and ends with MarkOld, so an object built from a row is neither
		/// new nor dirty.
		/// </summary>
		private void PopulateProperties(SafeDataReader dr)
		{
			_TableName = dr.GetString("TableName");
			_AuditInsertIndicator = dr.GetBoolean("AuditInsertIndicator");
			_AuditUpdateIndicator = dr.GetBoolean("AuditUpdateIndicator");
			_AuditDeleteIndicator = dr.GetBoolean("AuditDeleteIndicator");
			_DaysToKeep = dr.GetInt32("DaysToKeep");
			_RowVersion = (byte[])dr.GetValue("RowVersion");
			MarkOld();
		}
		
        #endregion
	}
}
