using System;
using Csla;
using Csla.Data;
using Csla.Validation;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.IO;

namespace GalneTo.ADF.Core
{
  /* 
   * This is an editable root object.  It has a simple list of 
   * properties.
   */
  [Serializable()] 
  public class SystemRollingLogFile : BusinessBase<SystemRollingLogFile>
  {
    #region Member Variables

    /// <summary>
    /// Hold Log File's name.
    /// </summary>
    private string _Name = string.Empty;

    /// <summary>
    /// Hold Log File's full name.
    /// </summary>
    private string _FullName = string.Empty;

    /// <summary>
    /// Hold Log File's application component.
    /// </summary>
    private string _ApplicationComponent = string.Empty;

    /// <summary>
    /// Hold Log File's last write time.
    /// </summary>
    private string _LastAccessDateTime = string.Empty;

    /// <summary>
    /// Hold Log File's size.
    /// </summary>
    private string _Size = string.Empty;

    /// <summary>
    /// Hold Log File's contents.
    /// </summary>
    private string _Data = string.Empty;

    #endregion // Member Variables

    #region Constructors

    /// <summary>
    /// Not to be used by other client programs.
    /// </summary>
    private SystemRollingLogFile()
    {
      // Require use of factory methods.
    }

    /// <summary>
    /// Used internally.
    /// </summary>
    internal SystemRollingLogFile(string fileName, string fileFullName, string applicationComponent)
    {
      // Data stays empty here; file contents are read only by GetObject.
      PopulateProperties(fileName, fileFullName, applicationComponent);
    }

    #endregion // Constructors  

    #region Object Properties

    /// <summary>
    /// The name of the log file.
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
    /// The full name of the log file.
    /// </summary>
    public string FullName
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _FullName;
      }
    }

    /// <summary>
    /// The application component the log file belongs to.
    /// </summary>
    public string ApplicationComponent
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _ApplicationComponent;
      }
    }

    /// <summary>
    /// The last write time of the log file.
    /// </summary>
    public string LastAccessDateTime
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _LastAccessDateTime;
      }
    }

    /// <summary>
    /// The size of the log file.
    /// </summary>
    public string Size
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Size;
      }
    }

    /// <summary>
    /// The contents of the log file.
    /// </summary>
    public string Data
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return _Data;
      }
      // NoInlining keeps this setter as its own stack frame for the parameterless
      // PropertyHasChanged call.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Only a real change marks the object dirty, so saving an unchanged file skips nothing but
        // also rewrites nothing new.
        if (value != _Data)
        {
          _Data = value;
          PropertyHasChanged();
        }
      }
    }

    /// <summary>
    /// Used by the system when an object needs to be identified.
    /// </summary>
    public override object GetIdValue()
    {
      // The full path is the identity of the object.
      return _FullName;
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
      // Always false, so NewObject always throws and no new log file can be saved.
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
    public static SystemRollingLogFile NewObject()
    {
      if (!CanAddObject()) 
        throw new System.Security.SecurityException("User not authorized to add a SystemRollingLogFile");
      
      return DataPortal.Create<SystemRollingLogFile>();
    }

    /// <summary>
    /// Factory method. Loads a SystemRollingLogFile object, based on given criteria.
    /// </summary>
    /// <param name="fullName">The Log File file name criteria.</param>
    public static SystemRollingLogFile GetObject(string fullName)
    {
      if (!CanGetObject()) 
        throw new System.Security.SecurityException("User not authorized to view a SystemRollingLogFile");
      
      return DataPortal.Fetch<SystemRollingLogFile>(new Criteria(fullName));
    }

    /// <summary>
    /// Factory method. Deletes a SystemRollingLogFile, based on given criteria.
    /// </summary>
    /// <param name="fullName">The Log File file name criteria.</param>
    public static void DeleteObject(string fullName)
    {
      if (!CanDeleteObject()) 
        throw new System.Security.SecurityException("User not authorized to remove a SystemRollingLogFile");
      
      // Removes the file from disk after the path has passed the log-directory check.
      DataPortal.Delete(new Criteria(fullName));
    }

    /// <summary>
    /// Factory method. Saves the object to the database.
    /// </summary>
    public override SystemRollingLogFile Save()
    {
      if (IsDeleted && !CanDeleteObject()) 
        throw new System.Security.SecurityException("User not authorized to remove a SystemRollingLogFile");
      
      if (IsNew && !CanAddObject()) 
        throw new System.Security.SecurityException("User not authorized to add a SystemRollingLogFile");
      
      if (!CanEditObject()) 
        throw new System.Security.SecurityException("User not authorized to update a SystemRollingLogFile");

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
      private string _FullName;

      /// <summary>
      /// Expose the Full Name property.
      /// </summary>
      public string FullName
      {
        get
        {
          return _FullName;
        }
      }

      /// <summary>
      /// Default constructor.
      /// </summary>
      /// <param name="fullName">The log file full name to load the log for.</param>
      public Criteria(string fullName)
      {
        _FullName = fullName;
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
    /// Loads an existing SystemRollingLogFile from the file system, based on given criteria.
    /// </summary>
    private void DataPortal_Fetch(Criteria criteria)
    {
      // 1. Basic Information.
      CheckLogFilePath(criteria.FullName);
      // CheckLogFilePath runs first, so a path outside both log roots throws ArgumentException
      // before the file is touched.
      FileInfo fileInfo = new FileInfo(criteria.FullName);
      _FullName = criteria.FullName;
      string batchLogRootDirectory = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.LogRootDirectory);
      // A trailing backslash makes the Replace below strip the separator too. For root "C:\Logs"
      // and file "C:\Logs\a.log", the name becomes "a.log".
      if (!batchLogRootDirectory.EndsWith("\\"))
        batchLogRootDirectory += "\\";
      string webLogRootDirectory = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.WebLogRootDirectory);
      if (!webLogRootDirectory.EndsWith("\\"))
        webLogRootDirectory += "\\";
      
      // 2. Is it part of the batch or the web.
      _Name = _FullName.Replace(batchLogRootDirectory, "");
      // Replace is case-sensitive and removes every occurrence of the root text. When the batch
      // root text is not found, the file is classed as Web and the web root is stripped instead.
      if (_Name != _FullName)
      {
        _ApplicationComponent = "Batch";
      }
      else
      {
        _Name = _FullName.Replace(webLogRootDirectory, "");
        _ApplicationComponent = "Web";
      }
      // hh is the 12-hour clock and no AM/PM marker is added, so 14:05:09 shows as 02:05:09.
      _LastAccessDateTime = fileInfo.LastWriteTime.ToString("dd-MMM-yyyy hh:mm:ss");
      // Integer division by 1000 truncates: 1999 bytes shows "1 KB", and anything under 1000 bytes
      // shows "0 KB".
      _Size = (fileInfo.Length / 1000).ToString() + " KB";

      // 4. Retrieve data.
      FileStream fileStream = new FileStream(_FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      StreamReader logReader = new StreamReader(fileStream);
      _Data = logReader.ReadToEnd();
      logReader.Close();
      fileStream.Close();
    }

    /// <summary>
    /// Insert a SystemRollingLogFile in the database.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Insert()
    {
      // Always throws; log files are only read, rewritten or deleted here.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Update the SystemRollingLogFile on the file system.
    /// </summary>
    protected override void DataPortal_Update()
    {
      // The stored path is checked again before anything is written.
      CheckLogFilePath(_FullName);
      string tempLogFile = string.Empty;
      if (_ApplicationComponent == "Batch")
      {
        // The temp file is placed in the root matching the component found at fetch time.
        tempLogFile = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.LogRootDirectory);
      }
      else
      {
        tempLogFile = SystemParameterNameValueList.GetList().Value(SystemParameterPropertiesMetadata.ParameterName.WebLogRootDirectory);
      }

      if (!tempLogFile.EndsWith("\\"))
        tempLogFile += "\\";

      // One fixed temp name per root. An existing temp file is removed before writing.
      tempLogFile += "TempLogFile.log";

      if (File.Exists(tempLogFile))
        File.Delete(tempLogFile);

      StreamWriter writer;
      // CreateText writes UTF-8. The whole Data string replaces the file content, and the temp
      // file remains after the copy.
      writer = System.IO.File.CreateText(tempLogFile);
      writer.Write(_Data); 
      writer.Flush(); 
      writer.Close();
      // overwrite is true, so the target is replaced rather than appended to.
      File.Copy(tempLogFile, _FullName, true);
    }
    
    /// <summary>
    /// Self delete the SystemRollingLogFile from the file system.
    /// </summary>
    protected override void DataPortal_DeleteSelf()
    {
      // Deletes the file at this object's full path.
      DataPortal_Delete(new Criteria(_FullName));
    }

    /// <summary>
    /// Delete the SystemRollingLogFile from the file system.
    /// </summary>
    /// <param name="criteria">The SystemRollingLogFile's log file name criteria.</param>
    private void DataPortal_Delete(Criteria criteria)
    {
      CheckLogFilePath(criteria.FullName);
      // File.Delete does not throw when the file is already gone.
      File.Delete(criteria.FullName);
    }
    #endregion // Data Access Portal

    #region UpdateChild
    
    /// <summary>
    /// Updates in the database all changes made to the info.
    /// </summary>
    internal void Insert(SystemRollingLogFiles parent)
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
    internal void Update(SystemRollingLogFiles parent)
    {
      DataPortal_Update();

      // mark the whole object structure as old.
      MarkOld();
    }

    /// <summary>
    /// Called to trigger the deletion of the object and its children from the database.
    /// </summary>
    internal void DeleteSelf()
    {
      // Clean or new objects return early. Otherwise the file is deleted and the object is marked
      // new.
      if (!IsDirty) return;

      // don't do anything if the object is new.
      if (IsNew) return;

      // Get the info we need for deletion and delete the info.
      DataPortal_Delete(new Criteria(_FullName));
      
      // mark the object as new
      MarkNew();
    }
    
    #endregion // UpdateChild
    
    #region Private helper methods

    /// <summary>
    /// Ensures the given file lies within the batch or web log root directory.
    /// </summary>
    private static void CheckLogFilePath(string fullName)
    {
      // Resolved first, so segments such as ".." are judged by the directory they end up in.
      string path = Path.GetFullPath(fullName);
      SystemParameterNameValueList parameters = SystemParameterNameValueList.GetList();
      string[] roots = new string[] {
        parameters.Value(SystemParameterPropertiesMetadata.ParameterName.LogRootDirectory),
        parameters.Value(SystemParameterPropertiesMetadata.ParameterName.WebLogRootDirectory) };
      foreach (string root in roots)
      {
        string rootPath = root;
        // The trailing separator keeps a sibling like "C:\LogsOld" from matching the root
        // "C:\Logs".
        if (!rootPath.EndsWith("\\"))
          rootPath += "\\";
        rootPath = Path.GetFullPath(rootPath);
        // Case-insensitive prefix match against either root. The first match accepts the path.
        if (path.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
          return;
      }
      throw new ArgumentException("The file is not located in a log directory.", "fullName");
    }

    /// <summary>
    /// Populate the supplied SystemRollingLogFile with the given data.
    /// </summary>
    private void PopulateProperties(string fileName, string fileFullName, string applicationComponent)
    {
      _Name = fileName;
      _FullName = fileFullName;
      _ApplicationComponent = applicationComponent;
      // Uses the same 12-hour format without an AM/PM marker as the fetch.
      _LastAccessDateTime = File.GetLastWriteTime(fileFullName).ToString("dd-MMM-yyyy hh:mm:ss");

      FileInfo fileInfo = new FileInfo(_FullName);
      _Size = (fileInfo.Length / 1000).ToString() + " KB";

      _Data = string.Empty;
    }
      
    #endregion // Private helper methods ////////////////////////////////////////////////////
  }
}
