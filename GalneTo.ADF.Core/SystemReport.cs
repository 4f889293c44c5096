/*
 * Holds one report definition keyed by an integer ID: category, name, report server address and
 * path, description, image and target addresses, four further report ID fields, a toolbar flag, an
 * active flag and a sort order. Objects are created by the DataPortal factories, or by the reader
 * constructor with the internal Insert, Update and DeleteSelf that a SystemReports parent calls
 * directly. Every stored procedure call carries the current user's name. The database assigns the
 * ID on insert and returns an 8-byte row version after each insert and update; later updates and
 * deletes send that version back. The report's parameters are a separate list loaded on first
 * access and then cached.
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
	public class SystemReport : BusinessBase<SystemReport>
	{
        #region Attributes

		/// <summary>
		/// Zero on a new object until Insert reads the ID from the procedure's output, or
		/// PopulateProperties reads it from a row.
		/// </summary>
		private int _SystemReportID = 0;
		private string _ReportCategory = String.Empty;
		private string _ReportName = String.Empty;
		private string _ReportServerURL = String.Empty;
		private string _ReportPath = String.Empty;
		private string _ReportDescription = String.Empty;
		private string _ReportImageURL = String.Empty;
		private string _TargetURL = String.Empty;
		/// <summary>
		/// These four IDs are written and read as Int32 columns and default to 0 on a new object.
		/// </summary>
		private int _SystemReportIDforCounterpartySearch = 0;
		private int _SystemReportIDforCounterpartyGroupSearch = 0;
		private int _SystemReportIDforFacilitySearch = 0;
		private int _SystemReportIDforCollateralSearch = 0;
		private bool _ShowCustomParameterPromptToolBar = false;
		private bool _Active = false;
		private int _SortOrder = 0;
		/// <summary>
		/// Set only by data access: from a row, or from the output after insert and update; null on
		/// an object from NewObject until it is inserted.
		/// </summary>
		private byte[] _RowVersion;
		/// <summary>
		/// Filled only by PopulateProperties from the NumberOfRecords column; neither insert nor
		/// update sets it, so objects from NewObject keep 0.
		/// </summary>
		private int _TotalNumberOfRecords;
		/// <summary>
		/// Null until the SystemReportParameters getter first loads it.
		/// </summary>
		private SystemReportParameters _SystemReportParameters = null;

        #endregion

        #region Properties

		/// <summary>
		/// No setter, because the database assigns the ID on insert.
		/// </summary>
		public int SystemReportID
		{
			get { return _SystemReportID; }
		}
		
		public string ReportCategory
		{
			get { return _ReportCategory; }
			// Assigning the current value returns without calling PropertyHasChanged, so only a
			// real change marks the object dirty; every setter in this class follows this pattern.
			set
			{
				if (value != _ReportCategory)
				{
					_ReportCategory = value;
					PropertyHasChanged();
				}
			}
		}
		
		public string ReportName
		{
			get { return _ReportName; }
			set
			{
				if (value != _ReportName)
				{
					_ReportName = value;
					PropertyHasChanged();
				}
			}
		}
		
		public string ReportServerURL
		{
			get { return _ReportServerURL; }
			set
			{
				if (value != _ReportServerURL)
				{
					_ReportServerURL = value;
					PropertyHasChanged();
				}
			}
		}
		
		public string ReportPath
		{
			get { return _ReportPath; }
			set
			{
				if (value != _ReportPath)
				{
					_ReportPath = value;
					PropertyHasChanged();
				}
			}
		}
		
		public string ReportDescription
		{
			get { return _ReportDescription; }
			set
			{
				if (value != _ReportDescription)
				{
					_ReportDescription = value;
					PropertyHasChanged();
				}
			}
		}
		
		public string ReportImageURL
		{
			get { return _ReportImageURL; }
			set
			{
				if (value != _ReportImageURL)
				{
					_ReportImageURL = value;
					PropertyHasChanged();
				}
			}
		}
		
		public string TargetURL
		{
			get { return _TargetURL; }
			set
			{
				if (value != _TargetURL)
				{
					_TargetURL = value;
					PropertyHasChanged();
				}
			}
		}
		
		public int SystemReportIDforCounterpartySearch
		{
			get { return _SystemReportIDforCounterpartySearch; }
			set
			{
				if (value != _SystemReportIDforCounterpartySearch)
				{
					_SystemReportIDforCounterpartySearch = value;
					PropertyHasChanged();
				}
			}
		}
		
		public int SystemReportIDforCounterpartyGroupSearch
		{
			get { return _SystemReportIDforCounterpartyGroupSearch; }
			set
			{
				if (value != _SystemReportIDforCounterpartyGroupSearch)
				{
					_SystemReportIDforCounterpartyGroupSearch = value;
					PropertyHasChanged();
				}
			}
		}
		
		public int SystemReportIDforFacilitySearch
		{
			get { return _SystemReportIDforFacilitySearch; }
			set
			{
				if (value != _SystemReportIDforFacilitySearch)
				{
					_SystemReportIDforFacilitySearch = value;
					PropertyHasChanged();
				}
			}
		}
		
		public int SystemReportIDforCollateralSearch
		{
			get { return _SystemReportIDforCollateralSearch; }
			set
			{
				if (value != _SystemReportIDforCollateralSearch)
				{
					_SystemReportIDforCollateralSearch = value;
					PropertyHasChanged();
				}
			}
		}
		
		public bool ShowCustomParameterPromptToolBar
		{
			get { return _ShowCustomParameterPromptToolBar; }
			set
			{
				if (value != _ShowCustomParameterPromptToolBar)
				{
					_ShowCustomParameterPromptToolBar = value;
					PropertyHasChanged();
				}
			}
		}
		
		public bool Active
		{
			get { return _Active; }
			set
			{
				if (value != _Active)
				{
					_Active = value;
					PropertyHasChanged();
				}
			}
		}
		
		public int SortOrder
		{
			get { return _SortOrder; }
			set
			{
				if (value != _SortOrder)
				{
					_SortOrder = value;
					PropertyHasChanged();
				}
			}
		}
		
		/// <summary>
		/// Browsable(false) hides it from designers and grids; only data access assigns it.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public byte[] RowVersion
		{
			get { return _RowVersion; }
		}
		
		/// <summary>
		/// Internal and hidden from designers; it exposes the count read with the row.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		internal int TotalNumberOfRecords
		{
			get { return _TotalNumberOfRecords; }
		}

		public SystemReportParameters SystemReportParameters
		{
			get 
			{ 
				// Loaded once with the ID held at first access, then returned from the field on
				// every later read without reloading, even if the ID changes afterwards.
				if (_SystemReportParameters == null)
					_SystemReportParameters = GalneTo.ADF.Core.SystemReportParameters.GetList(_SystemReportID);
					
				return _SystemReportParameters;
			}
		}


        #endregion

        #region Methods

		/// <summary>
		/// The report ID is the identity CSLA uses for this object.
		/// </summary>
		public override Object GetIdValue()
		{
			return _SystemReportID;
		}

		public override string ToString()
		{
			// Shows the report name rather than the key.
			return _ReportName;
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

		public static SystemReport NewObject()
		{
			if (!SystemReport.CanAddObject())
				throw new System.Security.SecurityException("User not authorized to add a SystemReport");
				
			// DataPortal_Create is marked RunLocal, so the new object is built in the calling
			// process with default field values and ID 0.
			return DataPortal.Create<SystemReport>();
		}
		
		public static SystemReport GetObject(int systemReportID)
		{
			if (!SystemReport.CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view a SystemReport");
				
			// The ID travels to DataPortal_Fetch inside a Criteria object.
			return DataPortal.Fetch<SystemReport>(new Criteria(systemReportID));
		}

		public static void DeleteObject(int systemReportID)
		{
			if (!SystemReport.CanDeleteObject())
				throw new System.Security.SecurityException("User not authorized to remove a SystemReport");
				
			// No object is loaded here; DataPortal_Delete fetches the row first when the fresh
			// instance's ID differs from systemReportID.
			DataPortal.Delete(new Criteria(systemReportID));
		}

		/// <summary>
		/// The checks run in the order delete, add, then edit, and the edit check applies to every
		/// save, inserts and deletes included, before base.Save chooses insert, update or delete.
		/// </summary>
		public override SystemReport Save()
		{
			if (this.IsDeleted && !SystemReport.CanDeleteObject())
				throw new System.Security.SecurityException("User not authorized to remove a SystemReport");
			if (this.IsNew && !SystemReport.CanAddObject())
				throw new System.Security.SecurityException("User not authorized to add a SystemReport");

			if (!SystemReport.CanEditObject())
				throw new System.Security.SecurityException("User not authorized to update a SystemReport");

			return base.Save();
		}

        #endregion

        #region Constructors

		private SystemReport() 
		{ 
			/* require use of factory methods */ 
		}

		/// <summary>
		/// Builds an object from the row a reader is already positioned on; PopulateProperties
		/// marks it old, so a later save updates rather than inserts.
		/// </summary>
		internal SystemReport(SafeDataReader dr)
		{
			PopulateProperties(dr);
		}
        #endregion

        #region Criteria

		/// <summary>
		/// Carries only the ID through the DataPortal; Serializable lets it cross to a remote data
		/// portal.
		/// </summary>
		[Serializable()]
		private class Criteria
		{
			private int _SystemReportID;
			
			public int SystemReportID
			{
				get { return _SystemReportID; }
			}
			
			public Criteria(int systemReportID)
			{
				_SystemReportID = systemReportID;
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
			
			using (DbCommand cm = db.GetStoredProcCommand("pSystemReportRead"))
			{
				db.AddInParameter(cm, "@SystemReportID", DbType.Int32, criteria.SystemReportID);
				// Every procedure in this class gets @UserName from the CSLA application context's
				// current user.
				db.AddInParameter(cm, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);

				using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(cm)))
				{
					// Advances to the first row the procedure returns and maps it into the fields,
					// including the row version and record count.
					dr.Read();
					PopulateProperties(dr);
				}
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			Database db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
			
			using (DbCommand cm = db.GetStoredProcCommand("pSystemReportInsert"))
			{
				// The ID is an output here, not an input: the procedure supplies it, and the
				// 4-byte Int32 result is read after the call.
				db.AddOutParameter(cm, "@SystemReportID", DbType.Int32, 4);
				db.AddInParameter(cm, "@ReportCategory", DbType.AnsiString, _ReportCategory);
				db.AddInParameter(cm, "@ReportName", DbType.AnsiString, _ReportName);
				db.AddInParameter(cm, "@ReportServerURL", DbType.AnsiString, _ReportServerURL);
				db.AddInParameter(cm, "@ReportPath", DbType.AnsiString, _ReportPath);
				db.AddInParameter(cm, "@ReportDescription", DbType.AnsiString, _ReportDescription);
				db.AddInParameter(cm, "@ReportImageURL", DbType.AnsiString, _ReportImageURL);
				db.AddInParameter(cm, "@TargetURL", DbType.AnsiString, _TargetURL);
				db.AddInParameter(cm, "@SystemReportIDforCounterpartySearch", DbType.Int32, _SystemReportIDforCounterpartySearch);
				db.AddInParameter(cm, "@SystemReportIDforCounterpartyGroupSearch", DbType.Int32, _SystemReportIDforCounterpartyGroupSearch);
				db.AddInParameter(cm, "@SystemReportIDforFacilitySearch", DbType.Int32, _SystemReportIDforFacilitySearch);
				db.AddInParameter(cm, "@SystemReportIDforCollateralSearch", DbType.Int32, _SystemReportIDforCollateralSearch);
				db.AddInParameter(cm, "@ShowCustomParameterPromptToolBar", DbType.Boolean, _ShowCustomParameterPromptToolBar);
				db.AddInParameter(cm, "@Active", DbType.Boolean, _Active);
				db.AddInParameter(cm, "@SortOrder", DbType.Int32, _SortOrder);
				db.AddInParameter(cm, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
				db.AddOutParameter(cm, "@RowVersion", DbType.Binary, 8);
				db.ExecuteNonQuery(cm);
				// Both outputs are read only after ExecuteNonQuery has run; from here on the
				// object carries its database ID and current row version.
				_SystemReportID = (int)db.GetParameterValue(cm, "@SystemReportID");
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
				
				using (DbCommand cm = db.GetStoredProcCommand("pSystemReportUpdate"))
				{
					// Unlike insert, the ID is an input here and selects the row to change.
					db.AddInParameter(cm, "@SystemReportID", DbType.Int32, _SystemReportID);
					db.AddInParameter(cm, "@ReportCategory", DbType.AnsiString, _ReportCategory);
					db.AddInParameter(cm, "@ReportName", DbType.AnsiString, _ReportName);
					db.AddInParameter(cm, "@ReportServerURL", DbType.AnsiString, _ReportServerURL);
					db.AddInParameter(cm, "@ReportPath", DbType.AnsiString, _ReportPath);
					db.AddInParameter(cm, "@ReportDescription", DbType.AnsiString, _ReportDescription);
					db.AddInParameter(cm, "@ReportImageURL", DbType.AnsiString, _ReportImageURL);
					db.AddInParameter(cm, "@TargetURL", DbType.AnsiString, _TargetURL);
					db.AddInParameter(cm, "@SystemReportIDforCounterpartySearch", DbType.Int32, _SystemReportIDforCounterpartySearch);
					db.AddInParameter(cm, "@SystemReportIDforCounterpartyGroupSearch", DbType.Int32, _SystemReportIDforCounterpartyGroupSearch);
					db.AddInParameter(cm, "@SystemReportIDforFacilitySearch", DbType.Int32, _SystemReportIDforFacilitySearch);
					db.AddInParameter(cm, "@SystemReportIDforCollateralSearch", DbType.Int32, _SystemReportIDforCollateralSearch);
					db.AddInParameter(cm, "@ShowCustomParameterPromptToolBar", DbType.Boolean, _ShowCustomParameterPromptToolBar);
					db.AddInParameter(cm, "@Active", DbType.Boolean, _Active);
					db.AddInParameter(cm, "@SortOrder", DbType.Int32, _SortOrder);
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
			// Passing its own ID makes the IDs match, so DataPortal_Delete skips the fetch and
			// uses the loaded row version.
			DataPortal_Delete(new Criteria(_SystemReportID));
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		private void DataPortal_Delete(Criteria criteria)
		{
			// IDs differ for a fresh instance created by DeleteObject, whose _SystemReportID is
			// still 0. Example: DeleteObject(42) compares 42 with 0, fetches row 42, then deletes
			// with its ID and row version. DeleteObject(0) matches the default and skips the
			// fetch, so _RowVersion stays null.
			if (criteria.SystemReportID != _SystemReportID)
				DataPortal_Fetch(criteria);

			Database db = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
			
			using (DbCommand cm = db.GetStoredProcCommand("pSystemReportDelete"))
			{
				db.AddInParameter(cm, "@SystemReportID", DbType.Int32, _SystemReportID);
				db.AddInParameter(cm, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
				db.AddInParameter(cm, "@RowVersion", DbType.Binary, _RowVersion);
				db.ExecuteNonQuery(cm);
			}
		}

		/// <summary>
		/// Child path used by the parent collection: the data-access method runs directly in the
		/// current process rather than through the DataPortal, and MarkOld afterwards sends later
		/// saves down the update path.
		/// </summary>
		internal void Insert(SystemReports parent)
		{
			// if we're not dirty then don't update the database
			if (!this.IsDirty) return;

			DataPortal_Insert();
			// flushes all record of change
			MarkOld();
		}

		internal void Update(SystemReports parent)
		{
			// There is no dirty check here because DataPortal_Update makes it; MarkOld runs either
			// way.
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

			// Its own ID is passed, so no fetch happens before the delete.
			DataPortal_Delete(new Criteria(_SystemReportID));
			// flushes all record of change
			MarkNew();
		}
        #endregion

        #region Populate Properties

		/// <summary>
		/// Reads every column by name, so the read procedure's result must contain all of them,
		/// NumberOfRecords included.
		/// </summary>
		private void PopulateProperties(SafeDataReader dr)
		{
			_SystemReportID = dr.GetInt32("SystemReportID");
			_ReportCategory = dr.GetString("ReportCategory");
			_ReportName = dr.GetString("ReportName");
			_ReportServerURL = dr.GetString("ReportServerURL");
			_ReportPath = dr.GetString("ReportPath");
			_ReportDescription = dr.GetString("ReportDescription");
			_ReportImageURL = dr.GetString("ReportImageURL");
			_TargetURL = dr.GetString("TargetURL");
			_SystemReportIDforCounterpartySearch = dr.GetInt32("SystemReportIDforCounterpartySearch");
			_SystemReportIDforCounterpartyGroupSearch = dr.GetInt32("SystemReportIDforCounterpartyGroupSearch");
			_SystemReportIDforFacilitySearch = dr.GetInt32("SystemReportIDforFacilitySearch");
			_SystemReportIDforCollateralSearch = dr.GetInt32("SystemReportIDforCollateralSearch");
			_ShowCustomParameterPromptToolBar = dr.GetBoolean("ShowCustomParameterPromptToolBar");
			_Active = dr.GetBoolean("Active");
			_SortOrder = dr.GetInt32("SortOrder");
			_RowVersion = (byte[])dr.GetValue("RowVersion");
			_TotalNumberOfRecords = dr.GetInt32("NumberOfRecords");
			// A row read from the database is an existing, unchanged object.
			MarkOld();
		}
		
        #endregion
	}
}
