using System;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace GalneTo.ADF.Core
{
  /* 
   * This is an editable root object.  It has a simple list of 
   * properties.
   */
  [Serializable()] 
  public class SystemEventLog : BusinessBase<SystemEventLog>
  {
    #region Member Variables

    /// <summary>
    /// Hold Event's Id.
    /// </summary>
    private long _EventID;

    /// <summary>
    /// Hold Event's Created Date.
    /// </summary>
    private string _Date = string.Empty;

    /// <summary>
    /// Hold Event's Created Time.
    /// </summary>
    private string _Time = string.Empty;

    /// <summary>
    /// Hold Event's Source.
    /// </summary>
    private string _Source = string.Empty;

    /// <summary>
    /// Hold Event's Message.
    /// </summary>
    private string _Message = string.Empty;

    #endregion // Member Variables

    #region Constructors

    /// <summary>
    /// Not to be used by other client programs.
    /// </summary>
    private SystemEventLog()
    {
      // Require use of factory methods.
    }

    /// <summary>
    /// Used internally.
    /// </summary>
    internal SystemEventLog(EventLogEntry eventLogEntry)
    {
      // Builds the object straight from an event log entry, without going through the data portal.
      PopulateProperties(eventLogEntry);
    }

    #endregion // Constructors  

    #region Object Properties

    /// <summary>
    /// The identifier in the EventLog.
    /// </summary>
    public long EventID
    {
      // NoInlining keeps each accessor as its own stack frame.
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _EventID;
      }
    }

    /// <summary>
    /// The Created Date of the Event.
    /// </summary>
    public string Date
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Date;
      }
    }

    /// <summary>
    /// The Created Time of the Event.
    /// </summary>
    public string Time
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Time;
      }
    }

    /// <summary>
    /// The source of the Event.
    /// </summary>
    public string Source
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Source;
      }
    }

    /// <summary>
    /// The Message string of the Event.
    /// </summary>
    public string Message
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Message;
      }
    }
    
    /// <summary>
    /// Used by the system when an object needs to be identified.
    /// </summary>
    public override object GetIdValue()
    {
      return _EventID;
    }

    /// <summary>
    /// Support override of string representation.
    /// </summary>
    public override string ToString()
    {
      return _Message;
    }

    #endregion // Object Properties

    #region Validation rules

    /// <summary>
    /// Used to setup the business rules for the business object.
    /// </summary>
    protected override void AddBusinessRules()
    {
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
      // Always false, so NewObject always throws and a new object can never be saved.
      return false;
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
    public static SystemEventLog NewObject()
    {
      if (!CanAddObject()) 
        throw new System.Security.SecurityException("User not authorized to add a SystemEventLog");
      
      return DataPortal.Create<SystemEventLog>();
    }

    /// <summary>
    /// Factory method. Loads a SystemEventLog object, based on given criteria.
    /// </summary>
    /// <param name="eventID">The Event Id criteria.</param>
    public static SystemEventLog GetObject(long eventID)
    {
      if (!CanGetObject()) 
        throw new System.Security.SecurityException("User not authorized to view a SystemEventLog");
      
      // This criteria carries only the event id; its Source stays null.
      return DataPortal.Fetch<SystemEventLog>(new Criteria(eventID));
    }

    /// <summary>
    /// Factory method. Deletes the event log belonging to the given source.
    /// </summary>
    /// <param name="source">The Event source criteria.</param>
    public static void DeleteObject(string source)
    {
      if (!CanDeleteObject()) 
        throw new System.Security.SecurityException("User not authorized to remove a SystemEventLog");
      
      // Deletes a whole event log, not one entry. Which log is deleted depends on which configured
      // source the given source matches.
      DataPortal.Delete(new Criteria(source));
    }

    /// <summary>
    /// Factory method. Saves the object to the database.
    /// </summary>
    public override SystemEventLog Save()
    {
      // The edit check runs on every save, including deletes and inserts.
      if (IsDeleted && !CanDeleteObject()) 
        throw new System.Security.SecurityException("User not authorized to remove a SystemEventLog");
      
      if (IsNew && !CanAddObject()) 
        throw new System.Security.SecurityException("User not authorized to add a SystemEventLog");
      
      if (!CanEditObject()) 
        throw new System.Security.SecurityException("User not authorized to update a SystemEventLog");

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
      /// <summary>
      /// Each constructor sets only one of these fields; the other keeps its default of null or
      /// zero.
      /// </summary>
      private string _Source;
      private long _EventID;

      /// <summary>
      /// Expose the Source property.
      /// </summary>
      public string Source
      {
        get
        {
          return _Source;
        }
      }

      /// <summary>
      /// Expose the EventID property.
      /// </summary>
      public long EventID
      {
        get
        {
          return _EventID;
        }
      }

      /// <summary>
      /// Default constructor.
      /// </summary>
      /// <param name="eventID">The event ID to load the log for.</param>
      public Criteria(long eventID)
      {
        _EventID = eventID;
      }

      /// <summary>
      /// Default constructor.
      /// </summary>
      /// <param name="source">The application component to load the log for.</param>
      public Criteria(string source)
      {
        _Source = source;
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
    /// Loads an existing SystemEventLog from the event logs, based on given criteria.
    /// </summary>
    private void DataPortal_Fetch(Criteria criteria)
    {
      // Set before searching, so when no entry matches, the object keeps the requested id and
      // empty strings.
      _EventID = criteria.EventID;

      string serverName1 = string.Empty;
      string logName1 = string.Empty;
      string source1 = string.Empty;
      EventLog oeventLog1 = new System.Diagnostics.EventLog();
      string serverName2 = string.Empty;
      string logName2 = string.Empty;
      string source2 = string.Empty;
      System.Diagnostics.EventLog oeventLog2 = new System.Diagnostics.EventLog();

      // The batch and website settings each come from three separate parameter reads.
      serverName1 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFBatchServer);
      logName1 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFBatchEventLogName);
      source1 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFBatchEventSource);

      serverName2 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFWebsiteServer);
      logName2 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFWebsiteEventLogName);
      source2 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFWebsiteEventSource);
      
      // Retrieve the event from a SERVER and an EVENT LOG and an EVENT LOG ENTRY SOURCE STRING NAME
      if (EventLog.Exists(logName1, serverName1))
      {
        oeventLog1.Log = logName1;
        oeventLog1.MachineName = serverName1;
        // Every entry is scanned and each match overwrites the properties, so the last match wins.
        // The website log is searched after the batch log, so a match there replaces a batch
        // match.
        foreach (EventLogEntry eventLogEntry in oeventLog1.Entries)
        {
          // Only entries from the configured source count. An entry with the same id from another
          // source is ignored.
          if ((eventLogEntry.Source == source1) && (eventLogEntry.InstanceId == _EventID))
          { 
            PopulateProperties(eventLogEntry);
          }
        }
      }

      // Retrieve the event from a SERVER and an EVENT LOG and an EVENT LOG ENTRY SOURCE STRING NAME
      if (EventLog.Exists(logName2, serverName2))
      {
        oeventLog2.Log = logName2;
        oeventLog2.MachineName = serverName2;
        foreach (EventLogEntry eventLogEntry in oeventLog2.Entries)
        {
          if ((eventLogEntry.Source == source2) && (eventLogEntry.InstanceId == _EventID))
          { 
            PopulateProperties(eventLogEntry);
          }
        }
      }
    }

    /// <summary>
    /// Insert a SystemEventLog in the database.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Insert()
    {
      // Insert and update always throw, so a fetched entry can only be read or deleted.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Update the SystemEventLog in the database.
    /// </summary>
    protected override void DataPortal_Update()
    {
      throw new NotSupportedException("");
    }
    
    /// <summary>
    /// Self delete the SystemEventLog from the database.
    /// </summary>
    protected override void DataPortal_DeleteSelf()
    {
      // Uses the source of the loaded entry, so the log removed is the one that source belongs to.
      DataPortal_Delete(new Criteria(_Source));
    }

    /// <summary>
    /// Delete the SystemEventLog from the server.
    /// </summary>
    /// <param name="criteria">The SystemEventLog's source criteria.</param>
    private void DataPortal_Delete(Criteria criteria)
    {
      string serverName1 = string.Empty;
      string logName1 = string.Empty;
      string source1 = string.Empty;
      string serverName2 = string.Empty;
      string logName2 = string.Empty;
      string source2 = string.Empty;

      serverName1 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFBatchServer);
      logName1 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFBatchEventLogName);
      source1 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFBatchEventSource);

      serverName2 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFWebsiteServer);
      logName2 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFWebsiteEventLogName);
      source2 = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.ADFWebsiteEventSource);
      
      // Both logs must exist before either is deleted; if one is missing, nothing is deleted and
      // the call throws.
      if (!EventLog.Exists(logName1, serverName1))
        throw new Exception("The batch event log does not exist.");

      if (!EventLog.Exists(logName2, serverName2)) 
        throw new Exception("The web event log does not exist.");

      // Exact, case-sensitive match. A source matching neither setting deletes nothing, and one
      // matching both settings deletes both logs.
      if (criteria.Source == source1)
        EventLog.Delete(logName1, serverName1);

      if (criteria.Source == source2)
        EventLog.Delete(logName2, serverName2);
    }
    #endregion // Data Access Portal

    #region UpdateChild
    
    /// <summary>
    /// Updates in the database all changes made to the info.
    /// </summary>
    internal void Insert(SystemEventLogs parent)
    {
      // A clean object is skipped. Otherwise DataPortal_Insert throws, so MarkOld is not reached.
      if (!IsDirty) return;

      DataPortal_Insert();

      // mark the whole object structure as old.
      MarkOld();
    }

    /// <summary>
    /// Updates in the database all changes made to the info.
    /// </summary>
    internal void Update(SystemEventLogs parent)
    {
      // DataPortal_Update always throws, so MarkOld is not reached.
      DataPortal_Update();

      // mark the whole object structure as old.
      MarkOld();
    }

    /// <summary>
    /// Called to trigger the deletion of the object and its children from the database.
    /// </summary>
    internal void DeleteSelf()
    {
      // Clean or new objects are left untouched. Otherwise the log for this entry's source is
      // deleted and the object is marked new.
      if (!IsDirty) return;

      // don't do anything if the object is new.
      if (IsNew) return;

      // Get the info we need for deletion and delete the info.
      DataPortal_Delete(new Criteria(_Source));
      
      // mark the object as new
      MarkNew();
    }
    
    #endregion // UpdateChild
    
    #region Private helper methods

    /// <summary>
    /// Populate the supplied SystemEventLog with the given data.
    /// </summary>
    private void PopulateProperties(System.Diagnostics.EventLogEntry eventLogEntry)
    {
      _EventID = eventLogEntry.InstanceId;
      // Day, abbreviated month name and four-digit year. The month name follows the current
      // culture.
      _Date = eventLogEntry.TimeWritten.ToString("dd-MMM-yyyy");
      // 24-hour clock, e.g. "14:07:09".
      _Time = eventLogEntry.TimeWritten.ToString("HH:mm:ss");
      _Source = eventLogEntry.Source;
      _Message = eventLogEntry.Message;
    }
      
    #endregion // Private helper methods ////////////////////////////////////////////////////
  }
}
