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
  public class SystemUserReadOnly : ReadOnlyBase<SystemUserReadOnly>
  {
    #region Member Variables

    /// <summary>
    /// Hold the Global Staff ID.
    /// </summary>
    private int _GlobalStaffID;
    
    /// <summary>
    /// Hold the UserID.
    /// </summary>
    private string _UserID = string.Empty;

    /// <summary>
    /// Hold the user email address.
    /// </summary>
    private string _Email = string.Empty;

    /// <summary>
    /// Hold the first name of the user.
    /// </summary>
    private string _FirstName = string.Empty;
    
    /// <summary>
    /// Hold the last name of the user.
    /// </summary>
    private string _LastName = string.Empty;
    
    /// <summary>
    /// Hold the employee type of the user.
    /// </summary>
    private string _EmployeeType = string.Empty;
    
    /// <summary>
    /// Hold the division of the user.
    /// </summary>
    private string _Division = string.Empty;
    
    /// <summary>
    /// Hold the cost centre of the user.
    /// </summary>
    private string _CostCentre = string.Empty;
    
    /// <summary>
    /// Hold the region of the user.
    /// </summary>
    private string _Region = string.Empty;
    
    /// <summary>
    /// Hold the country of the user.
    /// </summary>
    private string _Country = string.Empty;
    
    /// <summary>
    /// Hold the department of the user.
    /// </summary>
    private string _Department = string.Empty;
    
    /// <summary>
    /// Hold the unit of the user.
    /// </summary>
    private string _Unit = string.Empty;

    /// <summary>
    /// Hold the job role of the user.
    /// </summary>
    private string _JobRole = string.Empty;

    /// <summary>
    /// Hold the full name of the user.
    /// </summary>
    private string _FullName = string.Empty;
    
    /// <summary>
    /// Filled from the GCIS2ID column.
    /// </summary>
    private int _GCIS2ID;

    /// <summary>
    /// Read-only copy of the row version; this class never writes it back.
    /// </summary>
    private byte[] _RowVersion;

    /// <summary>
    /// Null until SystemRoles is first read, then loaded once for this user.
    /// </summary>
    private SystemRoles _SystemRoles;

    /// <summary>
    /// Filled from the NumberOfRecords column, which every row must carry.
    /// </summary>
    private int _TotalNumberOfRecords;

    #endregion // Member Variables
    
    #region Constructors

    /// <summary>
    /// Not to be used by other client programs.
    /// </summary>
    private SystemUserReadOnly()
    {
      // Require use of factory methods.
    }

    /// <summary>
    /// Used internally.
    /// </summary>
    internal SystemUserReadOnly(SafeDataReader dr)
    {
      // Builds from the current row of a reader the caller has already positioned; that row must
      // hold every column read in PopulateProperties.
      PopulateProperties(dr);
    }
    
    #endregion
    
    #region Object Properties

    /// <summary>
    /// The identifier in the User table.
    /// </summary>
    public int GlobalStaffID
    {
      get
      {
        return _GlobalStaffID;
      }
    }
    
    /// <summary>
    /// Gets the UserID for the current login.
    /// </summary>
    public string UserID
    {
      get
      {
        return _UserID;
      }
    }
    
    /// <summary>
    /// Gets the users email address for the current login.
    /// </summary>
    public string Email
    {
      get
      {
        return _Email;
      }
    }
    
    /// <summary>
    /// Gets the first name of the user for the current login.
    /// </summary>
    public string FirstName
    {
      get
      {
        return _FirstName;
      }
    }
    
    /// <summary>
    /// Gets the last name of the user for the current login.
    /// </summary>
    public string LastName
    {
      get
      {
        return _LastName;
      }
    }
    
    /// <summary>
    /// Gets the employee type of the user for the current login.
    /// </summary>
    public string EmployeeType
    {
      get
      {
        return _EmployeeType;
      }
    }
    
    /// <summary>
    /// Gets the division of the user for the current login.
    /// </summary>
    public string Division
    {
      get
      {
        return _Division;
      }
    }
    
    /// <summary>
    /// Gets the cost centre of the user for the current login.
    /// </summary>
    public string CostCentre
    {
      get
      {
        return _CostCentre;
      }
    }
    
    /// <summary>
    /// Gets the region of the user for the current login.
    /// </summary>
    public string Region
    {
      get
      {
        return _Region;
      }
    }
    
    /// <summary>
    /// Gets the country of the user for the current login.
    /// </summary>
    public string Country
    {
      get
      {
        return _Country;
      }
    }
    
    /// <summary>
    /// Gets the department of the user for the current login.
    /// </summary>
    public string Department
    {
      get
      {
        return _Department;
      }
    }
    
    /// <summary>
    /// Gets the unit of the user for the current login.
    /// </summary>
    public string Unit
    {
      get
      {
        return _Unit;
      }
    }

    /// <summary>
    /// Gets the job role of the user for the current login.
    /// </summary>
    public string JobRole
    {
      get
      {
        return _JobRole;
      }
    }

    /// <summary>
    /// Gets the full name of the user for the current login.
    /// </summary>
    public string FullName
    {
      get
      {
        return _FullName;
      }
    }

    /// <summary>
    /// Gets the GCIS2 ID of the user for the current login.
    /// </summary>
    public int GCIS2ID
    {
      get
      {
        return _GCIS2ID;
      }
    }

    /// <summary>
    /// Hidden from designers and property grids.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public byte[] RowVersion
    {
      get
      {
        return _RowVersion;
      }
    }

    /// <summary>
    /// Internal only; taken from the NumberOfRecords column rather than counted here.
    /// </summary>
    internal int TotalNumberOfRecords
    {
      get
      {
        return _TotalNumberOfRecords;
      }
    }

    /// <summary>
    /// Hidden from designers and property grids. Reading it can trigger a database load.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public SystemRoles SystemRoles
    {
      get
      {
        // The role list is loaded on first read and kept, so role changes made later are not seen
        // by this instance.
        if (_SystemRoles == null)
        {
          // Keyed on GlobalStaffID, which is zero until the object is populated.
          _SystemRoles = SystemRoles.GetList(_GlobalStaffID);
        }

        return _SystemRoles;
      }
    }
    
    /// <summary>
    /// Used by the system when an object needs to be identified.
    /// </summary>
    public override object GetIdValue()
    {
      // The global staff id is the identity of the object.
      return _GlobalStaffID;
    }

    /// <summary>
    /// Support override of string representation.
    /// </summary>
    public override string ToString()
    {
      // Shows the UserID rather than the full name.
      return _UserID;
    }
    
    #endregion // Object Properties
    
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
    /// Factory method. Returns a SystemUserReadOnly object.
    /// </summary>
    /// <param name="globalStaffID">The staff ID of the correct user to return.</param>
    public static SystemUserReadOnly GetObject(int globalStaffID)
    {
      // CanGetObject always returns true, so this never throws.
      if (!CanGetObject()) 
        throw new System.Security.SecurityException("User not authorized to view a SystemUser");

      return DataPortal.Fetch<SystemUserReadOnly>(new Criteria(globalStaffID));
    }

    #endregion // Factory Methods 

    #region Data Access Portal

    /// <summary>
    /// Holds the retrieval criteria.
    /// </summary>
    [Serializable()]
    private class Criteria
    {
      private int _GlobalStaffID;

      /// <summary>
      /// Expose the GlobalStaffID property for this user.
      /// </summary>
      public int GlobalStaffID
      {
        get
        {
          return _GlobalStaffID;
        }
      }
        
      /// <summary>
      /// Default constructor.
      /// </summary>
      /// <param name="globalStaffID">The User global staff ID.</param>
      public Criteria(int globalStaffID)
      {
        _GlobalStaffID = globalStaffID;        
      }
    }


    /// <summary>
    /// Loads an existing SystemUser from the database, based on given criteria.
    /// </summary>
    private void DataPortal_Fetch(Criteria criteria)
    {
      // Throws ConfigurationErrorsException when the config has no SystemDatabase connection.
      Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);

      // get the stored procedure
      DbCommand commandToExecute = database.GetStoredProcCommand("pSystemUserRead");

      // provide parameters
      database.AddInParameter(commandToExecute, "@GlobalStaffID", DbType.Int32, criteria.GlobalStaffID);
      // The caller's identity name goes to the procedure with every read.
      database.AddInParameter(commandToExecute, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
      
      using (SafeDataReader dr = new SafeDataReader(database.ExecuteReader(commandToExecute)))
      {
        // Only the first row returned is used.
        dr.Read();        
        PopulateProperties(dr);
      }
    }
    #endregion // Data Access Portal
    
    #region Private helper methods

    /// <summary>
    /// Populate the supplied SystemUser with the given data.
    /// </summary>
    private void PopulateProperties(SafeDataReader dr)
    {      
      // Every column named here, including NumberOfRecords, must be in the result set.
      // SafeDataReader turns nulls into empty strings or zero.
      _GlobalStaffID = dr.GetInt32("GlobalStaffID");
      _UserID = dr.GetString("UserID");
      _Email = dr.GetString("Email");
      _FirstName = dr.GetString("FirstName");
      _LastName = dr.GetString("LastName");
      _EmployeeType = dr.GetString("EmployeeType");
      _Division = dr.GetString("Division");
      _CostCentre = dr.GetString("CostCentre");
      _Region = dr.GetString("Region");
      _Country = dr.GetString("Country");
      _Department = dr.GetString("Department");
      _Unit = dr.GetString("Unit");
      _JobRole = dr.GetString("JobRole");
      _FullName = dr.GetString("FullName");
      _GCIS2ID = dr.GetInt32("GCIS2ID");
      // The RowVersion column must hold binary data for this cast.
      _RowVersion = (byte[])dr.GetValue("RowVersion");
      // The column is named NumberOfRecords, unlike the property it feeds.
      _TotalNumberOfRecords = dr.GetInt32("NumberOfRecords");
    }

    #endregion // Private helper methods
  }
}
