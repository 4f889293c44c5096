using System;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
  /* 
   * This is an editable root object.  It has a simple list of 
   * properties.
   */
  [Serializable()]
  public class SystemParameter : BusinessBase<SystemParameter>
  {
    #region Member Variables

    /// <summary>
    /// The name of the stored procedure used on updating this object.
    /// </summary>
    private const string UpdateStoredProcedureName = "pSystemParameterUpdate";
    
    /// <summary>
    /// Key passed to the read and update procedures.
    /// </summary>
    private int _SystemParameterID;
    
    /// <summary>
    /// Concurrency token sent with every update and replaced with the value the update returns.
    /// </summary>
    private byte[] _RowVersion;
    
    private string _Component = string.Empty;
    
    private string _Name = string.Empty;
    
    private string _Value = string.Empty;
    
    private string _DataType = string.Empty;
    
    private string _Description = string.Empty;

    #endregion // Member Variables
    
    #region Constructors

    /// <summary>
    /// Not to be used by other client programs.
    /// </summary>
    private SystemParameter()
    {
      // Require use of factory methods.
    }

    /// <summary>
    /// Used internally.
    /// </summary>
    internal SystemParameter(SafeDataReader dr)
    {
      // Builds from the current row of a reader the caller has already positioned. The object
      // comes out marked old.
      PopulateProperties(dr);
    }
    
    #endregion
        
    #region Object Properties

    /// <summary>
    /// The identifier in the SystemParameter table.
    /// </summary>
    public int SystemParameterID
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _SystemParameterID;
      }
    }
    
    /// <summary>
    /// The application component the parameter belongs to.
    /// </summary>
    public string Component
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Component;
      }
    }
    
    /// <summary>
    /// The name of the system parameter.
    /// </summary>
    public string Name
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Name;
      }
    }
    
    /// <summary>
    /// The value of the system parameter.
    /// </summary>
    public string Value
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Value;
      }
      // NoInlining keeps this setter as its own stack frame; the parameterless PropertyHasChanged
      // call relies on that frame to identify the property.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Only a real change marks the object dirty and re-runs the Value rules.
        if (value != _Value)
        {
          _Value = value;
          PropertyHasChanged();
        }
      }
    }
    
    /// <summary>
    /// The data type of the system parameter.
    /// </summary>
    public string DataType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _DataType;
      }
    }
    
    /// <summary>
    /// The description of the system parameter.
    /// </summary>
    public string Description
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Description;
      }
    }
    
    /// <summary>
    /// Timestamp used to detect concurrency conflicts.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public byte[] RowVersion
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _RowVersion;
      }
    }
    
    /// <summary>
    /// Used by the system when an object needs to be identified.
    /// </summary>
    public override object GetIdValue()
    {
      return _SystemParameterID;
    }

    /// <summary>
    /// Support override of string representation.
    /// </summary>
    public override string ToString()
    {
      return _Name;
    }
    
    #endregion // Object Properties
    
    #region Validation rules

    /// <summary>
    /// Used to setup the business rules for the business object.
    /// </summary>
    protected override void AddBusinessRules()
    {
      // Value is required and at most 250 characters. Boolean parameters get an extra per-instance
      // rule in PopulateProperties.
      ValidationRules.AddRule(CommonRules.StringRequired, "Value");
      ValidationRules.AddRule(CommonRules.StringMaxLength, new CommonRules.MaxLengthRuleArgs("Value", 250));
    }
    
    #endregion
    
    #region Authorization Rules
    
    /// <summary>
    /// Used to add authorization rules to this class.
    /// </summary>
    protected override void AddAuthorizationRules()
    {
    }

    /// <summary>
    /// Returns true if the current user can add an object of this type.
    /// </summary>
    public static bool CanAddObject()
    {
      // everyone can add at the moment.
      return true; 
    }
    
    /// <summary>
    /// Returns true if the current user can retrieve an object of this type.
    /// </summary>
    public static bool CanGetObject()
    {
      // everyone can view at the moment.
      return true;
    }
        
    /// <summary>
    /// Returns true if the current user can remove an object of this type.
    /// </summary>
    public static bool CanDeleteObject()
    {
      // everyone can delete at the moment.
      return true;
    }
    
    /// <summary>
    /// Returns true if the current user can update an object of this type.
    /// </summary>
    public static bool CanEditObject()
    {
      // everyone can edit at the moment.
      return true;
    }

    #endregion // Authorization Rules
    
    #region Factory Methods
    

    /// <summary>
    /// Factory method. Creates a new object.
    /// </summary>
    public static SystemParameter NewObject()
    {
      // Always throws; parameters exist only as rows already in the table.
      throw new NotSupportedException("Cannot create new system parameters.");
    }
    
    /// <summary>
    /// Factory method. Loads a SystemParameter object, based on given criteria.
    /// </summary>
    /// <param name="systemParameterID">The Config Info Id criteria.</param>
    public static SystemParameter GetObject(int systemParameterID)
    {
      if (!CanGetObject()) 
        throw new System.Security.SecurityException("User not authorized to view a SystemParameter");
      
      return DataPortal.Fetch<SystemParameter>(new Criteria(systemParameterID));
    }
    
    /// <summary>
    /// Factory method. Deletion of system parameters is not supported.
    /// </summary>
    /// <param name="systemParameterID">The Config Info Id criteria.</param>
    public static void DeleteObject(int systemParameterID)
    {
      // Always throws; parameters cannot be removed through this class.
      throw new NotSupportedException("Cannot delete system parameters.");
    }

    /// <summary>
    /// Factory method. Saves the object to the database.
    /// </summary>
    public override SystemParameter Save()
    {
      if (IsDeleted && !CanDeleteObject()) 
        throw new System.Security.SecurityException("User not authorized to remove a SystemParameter");
      
      if (IsNew && !CanAddObject()) 
        throw new System.Security.SecurityException("User not authorized to add a SystemParameter");
      
      // Every Can* check returns true, so none of these throws. A loaded object is old, so
      // base.Save goes to DataPortal_Update.
      if (!CanEditObject()) 
        throw new System.Security.SecurityException("User not authorized to update a SystemParameter");

      return base.Save();
    }

    #endregion // Factory Methods 

    #region Data Access Portal

    /// <summary>
    /// Holds the retrieval criteria.
    /// </summary>
    [Serializable()]
    private class Criteria
    {
      private int _SystemParameterID;

      /// <summary>
      /// Expose the SystemParameterID property.
      /// </summary>
      public int SystemParameterID
      {
        get
        {
          return _SystemParameterID;
        }
      }
      
      /// <summary>
      /// Default constructor.
      /// </summary>
      /// <param name="systemParameterID">The SystemParameterID to load the parameter for.</param>
      public Criteria(int systemParameterID)
      {
        _SystemParameterID = systemParameterID;
      }
    }
    
    /// <summary>
    /// Called on adding this object via the static Create() method.
    /// </summary>
    [RunLocal]
    protected override void DataPortal_Create()
    {
      ValidationRules.CheckRules();
    }
    
    /// <summary>
    /// Loads an existing SystemParameter from the database, based on given criteria.
    /// </summary>
    private void DataPortal_Fetch(Criteria criteria)
    {
      // Throws ConfigurationErrorsException when the config has no SystemDatabase connection.
      Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
      
      // get the stored procedure
      DbCommand commandToExecute = database.GetStoredProcCommand("pSystemParameterRead");

      // provide parameters
      database.AddInParameter(commandToExecute, "@SystemParameterID", DbType.Int32, criteria.SystemParameterID);
      // The caller's identity name goes to the procedure with every read.
      database.AddInParameter(commandToExecute, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
        
      using (SafeDataReader dr = new SafeDataReader(database.ExecuteReader(commandToExecute)))
      {
        // Only the first row returned is used.
        dr.Read();
        PopulateProperties(dr);
      }
    }
    
    /// <summary>
    /// Insert a SystemParameter in the database.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Insert()
    {
      throw new NotImplementedException("This functionality is not implemented since we will not allow creation of System Parameters.");
    }
    
    /// <summary>
    /// Update the SystemParameter in the database.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Update()
    {
      // An unchanged object sends nothing to the database and keeps its RowVersion.
      if(IsDirty)
      {
        Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
        
        // Get the Stored Procedure
        DbCommand commandToExecute = database.GetStoredProcCommand(UpdateStoredProcedureName);

        database.AddInParameter(commandToExecute, "@SystemParameterID", DbType.Int32, _SystemParameterID);
        database.AddInParameter(commandToExecute, "@Value", DbType.String, _Value);
        database.AddInParameter(commandToExecute, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
        // Input-output, 8 bytes. The version read at load time goes in, and the procedure returns
        // the new version.
        database.AddParameter(commandToExecute, "@RowVersion", DbType.Binary, 8, ParameterDirection.InputOutput, false, 0, 0, "", DataRowVersion.Default, _RowVersion);

        database.ExecuteNonQuery(commandToExecute);
          
        // Kept so the next save from this object sends the version just written rather than the
        // one first read.
        _RowVersion = (byte[])database.GetParameterValue(commandToExecute, "@RowVersion");
      }
    }
    
    /// <summary>
    /// Self delete the SystemParameter from the database.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_DeleteSelf()
    {
      throw new NotImplementedException("This functionality is not implemented since we will not allow deletion of System Parameters.");
    }
    
    /// <summary>
    /// Delete the SystemParameter from database.
    /// </summary>
    /// <param name="criteria">The SystemParameter's criteria.</param>
    [Transactional(TransactionalTypes.TransactionScope)]
    private void DataPortal_Delete(Criteria criteria)
    {
      throw new NotImplementedException("This functionality is not implemented since we will not allow deletion of System Parameters.");
    }
    #endregion // Data Access Portal

    #region UpdateChild

    /// <summary>
    /// Updates in the database all changes made to the info.
    /// </summary>
    internal void Insert(SystemParameters parent)
    {
      // A dirty object reaches DataPortal_Insert, which always throws.
      if (!IsDirty) return;

      DataPortal_Insert();
      
      // mark the whole object structure as old.
      MarkOld();
    }

    /// <summary>
    /// Updates in the database all changes made to the info.
    /// </summary>
    internal void Update(SystemParameters parent)
    {
      // MarkOld runs only if the update returns without throwing.
      DataPortal_Update();
      
      // mark the whole object structure as old.
      MarkOld();
    }

    /// <summary>
    /// Called to trigger the deletion of the object and its children from the database.
    /// </summary>
    internal void DeleteSelf()
    {
      // Clean or new objects return early. Any other object reaches DataPortal_Delete, which
      // always throws.
      if (!IsDirty) return;

      // don't do anything if the object is new.
      if (IsNew) return;

      // Get the info we need for deletion and delete the info.
      DataPortal_Delete(new Criteria(_SystemParameterID));
      
      // mark the object as new
      MarkNew();
    }

    #endregion // UpdateChild
    
    #region Private helper methods
    
    /// <summary>
    /// Populate the supplied SystemParameter with the given data.
    /// </summary>
    private void PopulateProperties(SafeDataReader dr)
    {
      // Every column read here must be present in the result set.
      _SystemParameterID = dr.GetInt32("SystemParameterID");
      _Component = dr.GetString("Component");
      _Name = dr.GetString("Name");
      _Value = dr.GetString("Value");
      _DataType = dr.GetString("DataType");

      // Boolean values must MATCH the regular expression for legal values; the data type is only
      // known once the row is read, so the rule is added here rather than in AddBusinessRules.
      if (_DataType == "Boolean")
      {
        // Added per instance because the data type is known only after the row is read. Only
        // parameters with DataType "Boolean" get it.
        ValidationRules.AddInstanceRule(CommonRules.RegExMatch, new CommonRules.RegExRuleArgs("Value", CommonRules.RegExPatterns.Boolean));
      }
      _Description = dr.GetString("Description");
      // The RowVersion column must hold binary data for this cast.
      _RowVersion = (byte[])dr.GetValue("RowVersion");

      // Marked old and clean, so the first save goes to update rather than insert.
      MarkOld();
    }
    
    #endregion // Private helper methods
  }
}
