using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using System.Security;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	/// <summary>
	/// SystemLogControl object. 
	/// </summary>
	[Serializable()]
	public class SystemLogControl : BusinessBase<SystemLogControl>
	{
		#region Business Methods
		private byte[] _RowVersion;
		/// <summary>
		/// Gets the Row Version.
		/// </summary>
		/// <value>The Row Version.</value>
		[System.ComponentModel.Browsable(false)]
		public byte[] RowVersion
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return  _RowVersion; }
		}
		private string _StoredProcedureName = string.Empty;
		/// <summary>
		/// Gets or sets the Stored Procedure Name.
		/// </summary>
		public string StoredProcedureName
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _StoredProcedureName; }
	        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set 
			{ 
				// The literal "SelectAll" is stored as the display text "All Stored Procedures",
				// so reading the property back never returns "SelectAll".
				if (value == "SelectAll")
				{
					value = "All Stored Procedures"; 
				}
				// Assigning the same value does nothing, so the object is not marked dirty.
				if (value != _StoredProcedureName)
				{
				 _StoredProcedureName = value; 
				 PropertyHasChanged();
				}
			}
		}
		
		private string _UserName = string.Empty;
		/// <summary>
		/// Gets or sets the User Name.
		/// </summary>
		public string UserName
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _UserName; }
	        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set 
			{ 
				// "SelectAll" becomes "All Users" before the comparison, so setting either text to
				// a stored "All Users" leaves the object clean.
				if (value == "SelectAll")
				{
					value = "All Users"; 
				}
				if (value != _UserName)
				{
				 _UserName = value; 
				 PropertyHasChanged();
				}
			}
		}
		

		/// <summary>
		/// Returns the value of the identifier for the current object.
		/// </summary>
		/// <returns>
		/// Value of the identifier for the current object.
		/// </returns>
		public override object GetIdValue()
		{
			// The identity joins the two keys without a separator, so "ab"+"c" and "a"+"bc"
			// compare as the same object.
			return _StoredProcedureName + _UserName;
		}
		 
		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return _StoredProcedureName;
		}

		#endregion

		#region System.ComponentModel.DataAnnotations Support

		#region Validation Rules

		protected override void AddBusinessRules()
		{
		}
		#endregion //Validation Rules

		#region Authorization Rules
		protected override void AddAuthorizationRules()
		{
		}
		#endregion //Authorization Rules
		#region Factory Methods

		/// <summary>
		/// Determines whether this instance [can add object].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance [can add object]; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanAddObject()
		{
			return true;
		}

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

		/// <summary>
		/// Determines whether this instance [can delete object].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance [can delete object]; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanDeleteObject()
		{
			return true;
		}

		/// <summary>
		/// Determines whether this instance [can edit object].
		/// </summary> 
		/// <returns>
		/// 	<c>true</c> if this instance [can edit object]; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanEditObject()
		{
			return true;
		}

		/// <summary>
		/// News the object.
		/// </summary>
		/// <returns></returns>
		public static SystemLogControl NewObject()
		{
			if (!CanAddObject())
				throw new System.Security.SecurityException("User not authorized to add a SystemLogControl");

			// Create runs locally and only checks rules; nothing reaches the database until Save.
			return DataPortal.Create<SystemLogControl>();
		}

		/// <summary>          
		/// Gets the object.
		/// </summary>          
		/// <param name="storedProcedureName"></param>          
		/// <param name="userName"></param>          
		public static SystemLogControl GetObject(string storedProcedureName, string userName)
		{
			if (!CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view a SystemLogControl");

			return DataPortal.Fetch<SystemLogControl>(new Criteria(storedProcedureName, userName));
		}

		/// <summary>          
		/// Deletes the object.
		/// </summary>          
		/// <param name="storedProcedureName"></param>          
		/// <param name="userName"></param>          
		public static void DeleteObject(string storedProcedureName, string userName)
		{
			if (!CanDeleteObject())
				throw new System.Security.SecurityException("User not authorized to remove a SystemLogControl");

			DataPortal.Delete(new Criteria(storedProcedureName, userName));
		}

		/// <summary>
		/// Saves the object.
		/// </summary>
		/// <returns></returns>		
		public override SystemLogControl Save()
		{
			// Only the first matching check runs, so a deleted object is never tested against
			// CanEditObject.
			if (IsDeleted && !CanDeleteObject())
				throw new System.Security.SecurityException("User not authorized to remove a SystemLogControl");
			else if (IsNew && !CanAddObject())
				throw new System.Security.SecurityException("User not authorized to add a SystemLogControl");
			else if (!CanEditObject())
				throw new System.Security.SecurityException("User not authorized to update a SystemLogControl");

			return base.Save();
		}
		#endregion


		#region Data Access

		/// <summary>
		/// Loads a <see cref="SystemLogControl"/> object.
		/// </summary>
		/// <param name="dr">The SafeDataReader to use.</param>
		internal SystemLogControl(SafeDataReader dr)
		{
			PopulateProperties(dr);
			// Loaded rows of the parent list are children, so Save on them goes through the
			// parent collection.
			MarkAsChild();
		}

		/// <summary>
		/// Default constructor is preserved in case the class is inherited.
		/// </summary>
		private SystemLogControl()
		{
			/* Require use of factory methods */
		}

		[RunLocal()]
		protected override void DataPortal_Create()
		{
            ValidationRules.CheckRules();
		}

		private void DataPortal_Fetch(Criteria criteria)
		{
			Microsoft.Practices.EnterpriseLibrary.Data.Database db;
			db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemLogControlRead");

			db.AddInParameter(dbCommand, "@StoredProcedureName", System.Data.DbType.String, criteria.StoredProcedureName);
			db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.String, criteria.UserName);
			// Every procedure call also passes the caller's identity name; ApplicationContext.User
			// must be set or this line throws.
			db.AddInParameter(dbCommand, "@SystemUserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);

			using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(dbCommand)))
			{
				// The Read result is ignored, so an empty result makes PopulateProperties read
				// from a reader with no current row.
				dr.Read();
				PopulateProperties(dr);
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			Microsoft.Practices.EnterpriseLibrary.Data.Database db;
			db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemLogControlInsert");

			db.AddInParameter(dbCommand, "@StoredProcedureName", System.Data.DbType.String, _StoredProcedureName);
			// Insert, update and delete send UserName as AnsiString while fetch sends it as
			// String.
			db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.AnsiString, _UserName);
			db.AddInParameter(dbCommand, "@SystemUserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);
			// The database returns the new 8-byte row version, which update and delete send back
			// for concurrency checks.
			db.AddOutParameter(dbCommand, "@RowVersion", System.Data.DbType.Binary, 8);

			db.ExecuteNonQuery(dbCommand);
			_RowVersion = (byte[])db.GetParameterValue(dbCommand, "@RowVersion");
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// A clean object skips the database call completely.
			if (IsDirty)
			{
				Microsoft.Practices.EnterpriseLibrary.Data.Database db;
				db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

				System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemLogControlUpdate");

				db.AddInParameter(dbCommand, "@StoredProcedureName", System.Data.DbType.String, _StoredProcedureName);
				db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.AnsiString, _UserName);
				db.AddInParameter(dbCommand, "@SystemUserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);
				// Row version goes in as the last known value and comes back as the new one, so it
				// must be read back after every update.
				db.AddParameter(dbCommand, "@RowVersion", System.Data.DbType.Binary, 8, ParameterDirection.InputOutput, false, 0, 0, string.Empty, DataRowVersion.Default, _RowVersion);

				db.ExecuteNonQuery(dbCommand);
				_RowVersion = (byte[])db.GetParameterValue(dbCommand, "@RowVersion");
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{
			DataPortal_Delete(new Criteria(_StoredProcedureName, _UserName));
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		private void DataPortal_Delete(Criteria criteria)
		{// This method was called by DeleteObject
			// Only the procedure name is compared; a criteria that differs only in UserName keeps
			// the current fields and deletes with them.
			if (criteria.StoredProcedureName != _StoredProcedureName)
			{
				// DeleteObject starts with an empty object, so the row is fetched first to get its
				// keys and row version.
				DataPortal_Fetch(criteria);
			}

			Microsoft.Practices.EnterpriseLibrary.Data.Database db;
			db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemLogControlDelete");

			db.AddInParameter(dbCommand, "@StoredProcedureName", System.Data.DbType.String, _StoredProcedureName);
			db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.AnsiString, _UserName);
			db.AddInParameter(dbCommand, "@SystemUserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);
			db.AddInParameter(dbCommand, "@RowVersion", System.Data.DbType.Binary, _RowVersion);

			db.ExecuteNonQuery(dbCommand);
		} 

		/// <summary>
		/// Loads the fields from the current row of the reader.
		/// </summary>
		/// <param name="dr">The SafeDataReader to use.</param>
		private void PopulateProperties(SafeDataReader dr)
		{
			_StoredProcedureName = dr.GetString("StoredProcedureName");
			_UserName = dr.GetString("UserName");
			_RowVersion = (byte[])dr.GetValue("RowVersion");
			MarkOld();
		}
		#endregion

		#endregion

		#region Csla/DataPortal

		/// <summary>
		/// Inserts the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		internal void Insert(SystemLogControls parent)
		{
			// A clean new item is not inserted.
			if (!IsDirty)
				return;
			DataPortal_Insert();
			MarkOld();
		}

		/// <summary>
		/// Updates the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		internal void Update(SystemLogControls parent)
		{
			DataPortal_Update();
			MarkOld();
		}

		/// <summary>
		/// Deletes the self.
		/// </summary>
		internal void DeleteSelf()
		{
			// Leaves early when the item is not dirty, so a deleted item is only removed from the
			// database while it is dirty and already stored.
			if (!IsDirty)
				return;
			// if we're not dirty then don't update the database
			if (IsNew)
				return;

			// tell the business object to update itself
			DataPortal_Delete(new Criteria(_StoredProcedureName, _UserName));

			// mark ourselves as new
			MarkNew();
		}
		#endregion

		#region Criteria
		/// <summary>
		/// Criteria use by DataPortal_Fetch.
		/// </summary>
		[Serializable()]
		private class Criteria
		{
			private string _StoredProcedureName;
			public string StoredProcedureName
			{
				get
				{
					return _StoredProcedureName;
				}
			}
			private string _UserName;
			public string UserName
			{
				get
				{
					return _UserName;
				}
			}

		/// <summary>
		/// Initializes a new instance of the <see cref="Criteria"/> class.
		/// </summary>
		/// <param name="storedProcedureName">Name of the stored procedure.</param>
		/// <param name="userName"></param>
			public Criteria(string storedProcedureName, string userName)
				
			{	   
				_StoredProcedureName = storedProcedureName;
				_UserName = userName;
			}
		}
		#endregion
	}
}
