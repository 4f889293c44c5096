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
	/// SystemRole object. 
	/// </summary>
	[Serializable()]
	public class SystemRole : BusinessBase<SystemRole>
	{
		#region Business Methods
		private int _SystemRoleID = 0;
		/// <summary>
		/// Gets the System Role ID.
		/// </summary>
		/// <value>The System Role ID.</value>
		public int SystemRoleID
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return  _SystemRoleID; }
		}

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
		private string _Name = string.Empty;
		/// <summary>
		/// Gets or sets the Name.
		/// </summary>
		public string Name
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _Name; }
	        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set 
			{ 
				if (value != _Name)
				{
				 _Name = value; 
				 PropertyHasChanged();
				}
			}
		}
		
		private short _Status = 0;
		/// <summary>
		/// Gets or sets the Status.
		/// </summary>
		/// <value>The Status.</value>
		public short Status
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return  _Status; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _Status)
				{
					_Status = value;
					PropertyHasChanged();
				}
			}
		}
		
		private string _LdapDescription = string.Empty;
		/// <summary>
		/// Gets or sets the Ldap Description.
		/// </summary>
		public string LdapDescription
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _LdapDescription; }
	        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set 
			{ 
				if (value != _LdapDescription)
				{
				 _LdapDescription = value; 
				 PropertyHasChanged();
				}
			}
		}
		
		private string _LdapPath = string.Empty;
		/// <summary>
		/// Gets or sets the Ldap Path.
		/// </summary>
		public string LdapPath
		{
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _LdapPath; }
	        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set 
			{ 
				if (value != _LdapPath)
				{
				 _LdapPath = value; 
				 PropertyHasChanged();
				}
			}
		}
		
		private bool _Active = false;
		/// <summary>
		/// Gets or sets the Active.
		/// </summary>
		/// <value>The Active.</value>
		public bool Active
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return  _Active; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != _Active)
				{
					_Active = value;
					PropertyHasChanged();
				}
			}
		}
		

		/// <summary>
		/// Loaded on first use from the role ID, so reading it before the role is saved queries
		/// with ID 0.
		/// </summary>
		private SystemUserReadOnlyCollection _SystemUsers;
		/// <summary>
		/// Maintains metadata about childproperty <see cref="SystemUsers"/>.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public SystemUserReadOnlyCollection SystemUsers
		{
			get
			{
				if (_SystemUsers == null)
				{
					// The list is cached; later changes to the role's users are not seen until a
					// new SystemRole is fetched.
					_SystemUsers = SystemUserReadOnlyCollection.GetList( _SystemRoleID);
				}
				return _SystemUsers;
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
			// Every unsaved role has identity 0, so two new roles compare as the same object.
			return _SystemRoleID;
		}
		 
		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return _Name;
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
		public static SystemRole NewObject()
		{
			if (!CanAddObject())
				throw new System.Security.SecurityException("User not authorized to add a SystemRole");

			return DataPortal.Create<SystemRole>();
		}

		/// <summary>          
		/// Gets the object.
		/// </summary>          
		/// <param name="systemRoleID"></param>          
		public static SystemRole GetObject(int systemRoleID)
		{
			if (!CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view a SystemRole");

			return DataPortal.Fetch<SystemRole>(new Criteria(systemRoleID));
		}

		/// <summary>          
		/// Deletes the object.
		/// </summary>          
		/// <param name="systemRoleID"></param>          
		public static void DeleteObject(int systemRoleID)
		{
			if (!CanDeleteObject())
				throw new System.Security.SecurityException("User not authorized to remove a SystemRole");

			DataPortal.Delete(new Criteria(systemRoleID));
		}

		/// <summary>
		/// Saves the object.
		/// </summary>
		/// <returns></returns>		
		public override SystemRole Save()
		{
			// Only the first matching check runs, so a deleted role is never tested against
			// CanEditObject.
			if (IsDeleted && !CanDeleteObject())
				throw new System.Security.SecurityException("User not authorized to remove a SystemRole");
			else if (IsNew && !CanAddObject())
				throw new System.Security.SecurityException("User not authorized to add a SystemRole");
			else if (!CanEditObject())
				throw new System.Security.SecurityException("User not authorized to update a SystemRole");

			return base.Save();
		}
		#endregion


		#region Data Access

		/// <summary>
		/// Loads a <see cref="SystemRole"/> object.
		/// </summary>
		/// <param name="dr">The SafeDataReader to use.</param>
		internal SystemRole(SafeDataReader dr)
		{
			PopulateProperties(dr);
		}

		/// <summary>
		/// Default constructor is preserved in case the class is inherited.
		/// </summary>
		private SystemRole()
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

			System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemRoleRead");

			db.AddInParameter(dbCommand, "@SystemRoleID", System.Data.DbType.Int32, criteria.SystemRoleID);
			// Role procedures take the caller's name as @UserName; ApplicationContext.User must be
			// set.
			db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);

			using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(dbCommand)))
			{
				// The Read result is ignored, so an unknown ID makes PopulateProperties read
				// without a current row.
				dr.Read();
				PopulateProperties(dr);
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			Microsoft.Practices.EnterpriseLibrary.Data.Database db;
			db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemRoleInsert");

			// The database assigns the ID.
			db.AddOutParameter(dbCommand, "@SystemRoleID", System.Data.DbType.Int32, 4);
			db.AddInParameter(dbCommand, "@Name", System.Data.DbType.AnsiString, _Name);
			db.AddInParameter(dbCommand, "@Status", System.Data.DbType.Int16, _Status);
			db.AddInParameter(dbCommand, "@LdapDescription", System.Data.DbType.AnsiString, _LdapDescription);
			db.AddInParameter(dbCommand, "@LdapPath", System.Data.DbType.AnsiString, _LdapPath);
			db.AddInParameter(dbCommand, "@Active", System.Data.DbType.Boolean, _Active);
			db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);
			// The database sets the 8-byte row version, which later update and delete calls must
			// send back.
			db.AddOutParameter(dbCommand, "@RowVersion", System.Data.DbType.Binary, 8);

			db.ExecuteNonQuery(dbCommand);
			_SystemRoleID = (int)db.GetParameterValue(dbCommand, "@SystemRoleID");
			_RowVersion = (byte[])db.GetParameterValue(dbCommand, "@RowVersion");
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// A clean role skips the database call.
			if (IsDirty)
			{
				Microsoft.Practices.EnterpriseLibrary.Data.Database db;
				db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

				System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemRoleUpdate");

				db.AddInParameter(dbCommand, "@SystemRoleID", System.Data.DbType.Int32, _SystemRoleID);
				db.AddInParameter(dbCommand, "@Name", System.Data.DbType.AnsiString, _Name);
				db.AddInParameter(dbCommand, "@Status", System.Data.DbType.Int16, _Status);
				db.AddInParameter(dbCommand, "@LdapDescription", System.Data.DbType.AnsiString, _LdapDescription);
				db.AddInParameter(dbCommand, "@LdapPath", System.Data.DbType.AnsiString, _LdapPath);
				db.AddInParameter(dbCommand, "@Active", System.Data.DbType.Boolean, _Active);
				db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);
				// The row version is sent in and replaced by the returned value; a stale value
				// reaching the procedure is how concurrent edits meet.
				db.AddParameter(dbCommand, "@RowVersion", System.Data.DbType.Binary, 8, ParameterDirection.InputOutput, false, 0, 0, string.Empty, DataRowVersion.Default, _RowVersion);

				db.ExecuteNonQuery(dbCommand);
				_RowVersion = (byte[])db.GetParameterValue(dbCommand, "@RowVersion");
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{
			DataPortal_Delete(new Criteria(_SystemRoleID));
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		private void DataPortal_Delete(Criteria criteria)
		{// This method was called by DeleteObject
			// DeleteObject starts with an empty object, so the row is fetched first to fill in the
			// row version.
			if (criteria.SystemRoleID != _SystemRoleID)
			{
				DataPortal_Fetch(criteria);
			}

			Microsoft.Practices.EnterpriseLibrary.Data.Database db;
			db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

			System.Data.Common.DbCommand dbCommand = db.GetStoredProcCommand("pSystemRoleDelete");

			db.AddInParameter(dbCommand, "@SystemRoleID", System.Data.DbType.Int32, _SystemRoleID);
			db.AddInParameter(dbCommand, "@UserName", System.Data.DbType.String, Csla.ApplicationContext.User.Identity.Name);
			db.AddInParameter(dbCommand, "@RowVersion", System.Data.DbType.Binary, _RowVersion);

			db.ExecuteNonQuery(dbCommand);
		} 

		/// <summary>
		/// Loads the fields from the current row of the reader.
		/// </summary>
		/// <param name="dr">The SafeDataReader to use.</param>
		private void PopulateProperties(SafeDataReader dr)
		{
			_SystemRoleID = dr.GetInt32("SystemRoleID");
			_Name = dr.GetString("Name");
			_Status = dr.GetInt16("Status");
			_LdapDescription = dr.GetString("LdapDescription");
			_LdapPath = dr.GetString("LdapPath");
			_Active = dr.GetBoolean("Active");
			// Unlike SystemLogControl, loading a role does not call MarkAsChild here.
			_RowVersion = (byte[])dr.GetValue("RowVersion");
			// A row read from the database is an existing, unchanged object.
			MarkOld();
		}
		#endregion

		#endregion

		#region Csla/DataPortal

		/// <summary>
		/// Inserts the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		internal void Insert(SystemRoles parent)
		{
			// A clean new role is not inserted.
			if (!IsDirty)
				return;
			DataPortal_Insert();
			MarkOld();
		}

		/// <summary>
		/// Updates the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		internal void Update(SystemRoles parent)
		{
			DataPortal_Update();
			MarkOld();
		}

		/// <summary>
		/// Deletes the self.
		/// </summary>
		internal void DeleteSelf()
		{
			// Leaves early when the role is not dirty, so a deleted role is only removed from the
			// database while dirty and already stored.
			if (!IsDirty)
				return;
			// if we're not dirty then don't update the database
			if (IsNew)
				return;

			// tell the business object to update itself
			DataPortal_Delete(new Criteria(_SystemRoleID));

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
			private int _SystemRoleID;
			public int SystemRoleID
			{
				get
				{
					return _SystemRoleID;
				}
			}
		/// <summary>
		/// Initializes a new instance of the <see cref="Criteria"/> class.
		/// </summary>
		/// <param name="systemRoleID">The system role ID.</param>
			public Criteria(int systemRoleID)
				
			{	   
				_SystemRoleID = systemRoleID;
			}
		}
		#endregion
	}
}
