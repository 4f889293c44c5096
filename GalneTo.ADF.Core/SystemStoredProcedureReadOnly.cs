using System;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
  /* 
   * This is a read-only root object.  It has a simple list of 
   * properties.
   */
  [Serializable()] 
  public class SystemStoredProcedureReadOnly : ReadOnlyBase<SystemStoredProcedureReadOnly>
  {
    #region Member Variables

    /// <summary>
    /// Hold the ID.
    /// </summary>
    private int _Id;

    /// <summary>
    /// Hold the name of the stored procedure.
    /// </summary>
    private string _Name = string.Empty;

    #endregion // Member Variables

    #region Constructors

    /// <summary>
    /// Not to be used by other client programs.
    /// </summary>
    private SystemStoredProcedureReadOnly()
    {
      // Require use of factory methods.
    }

    /// <summary>
    /// Used internally.
    /// </summary>
    internal SystemStoredProcedureReadOnly(SafeDataReader dr)
    {
      // Builds from the current row of a reader the caller has already positioned.
      PopulateProperties(dr);
    }

    #endregion // Constructors  

    #region Object Properties

    /// <summary>
    /// Expose the name property.
    /// </summary>
    public string Name
    {
      get
      {
        return _Name;
      }
    }

    /// <summary>
    /// Expose the id property.
    /// </summary>
    public int ID
    {
      get
      {
        return _Id;
      }
    }
    
    #endregion // Object Properties

    #region Object Methods

    /// <summary>
    /// Used by the system when an object needs to be identified.
    /// </summary>
    public override object GetIdValue()
    {
      return _Id;
    }

    /// <summary>
    /// Support override of string representation.
    /// </summary>
    public override string ToString()
    {
      return _Name;
    }

    #endregion // Object Methods

    #region Authorization Rules

    /// <summary>
    /// Used to add authorization rules to this class.
    /// </summary>
    protected override void AddAuthorizationRules()
    {
    }

    /// <summary>
    /// Returns true if the current user can retrieve an object of this type.
    /// </summary>
    public static bool CanGetObject()
    {
      // everyone can view at the moment.
      return true;
    }

    #endregion // Authorization Rules
    
    #region Factory Methods

    /// <summary>
    /// Factory method. Returns a SystemStoredProcedure object.
    /// </summary>
    /// <param name="id">The ID value of the stored procedure to retrieve.</param>
    public static SystemStoredProcedureReadOnly GetObject(int id)
    {
      // CanGetObject always returns true, so this never throws.
      if (!CanGetObject()) 
        throw new System.Security.SecurityException("User not authorized to view a SystemUser");

      return DataPortal.Fetch<SystemStoredProcedureReadOnly>(new Criteria(id));
    }

    #endregion // Factory Methods 

    #region Data Access Portal

    /// <summary>
    /// Holds the retrieval criteria.
    /// </summary>
    [Serializable()]
    private class Criteria
    {
      private int _ID;

      /// <summary>
      /// Expose the ID property.
      /// </summary>
      public int ID
      {
        get
        {
          return _ID;
        }
      }
        
      /// <summary>
      /// Default constructor.
      /// </summary>
      /// <param name="id">The stored procedure ID for which the data is to be retrieved.</param>
      public Criteria(int id)
      {
        _ID = id;        
      }
    }


    /// <summary>
    /// Loads an existing SystemStoredProc from the database, based on given criteria.
    /// </summary>
    private void DataPortal_Fetch(Criteria criteria)
    {
      // Throws ConfigurationErrorsException when the config has no SystemDatabase connection.
      Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

      // get the stored procedure
      DbCommand commandToExecute = database.GetStoredProcCommand("pSystemStoredProcedureRead");

      // provide parameters
      database.AddInParameter(commandToExecute, "@ID", DbType.Int32, criteria.ID);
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
    /// Populate the supplied SystemStoredProc with the given data.
    /// </summary>
    private void PopulateProperties(SafeDataReader dr)
    {
      // Column names here are lowercase "name" and "id". SafeDataReader turns a null column into
      // an empty string or zero.
      _Name = dr.GetString("name");
      _Id = dr.GetInt32("id");
    }
    
    #endregion // Data Access Portal

  }
}
