using Csla;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Mail;
using Csla.Data;
using Csla.Core;
using System.Collections.Specialized;

namespace GalneTo.ADF.Core
{
    public class Email
    {
        private static string _SmtpServer;
        private static string _Sender;

        private Email()

        {
        }

        /// <summary>
        /// Resolves the mail server on first use and keeps it in a static field for the life of the
        /// process. A change to the parameter row is not picked up until restart. If the row is
        /// missing, nothing is cached, so every send throws again until the row exists.
        /// </summary>
        private static string SmtpServer()
        {
            // A null field means "not yet loaded". Once a value is read it is never reloaded, even
            // if it is an empty string.
            if (_SmtpServer == null)
            {
                SystemParameterNameValueList systemParameterNameValueList = SystemParameterNameValueList.GetList();
                // This check must run before Value() is called. Without it, a missing row would
                // surface as a lookup failure instead of this configuration error, which points at
                // the load script.
                if (!systemParameterNameValueList.ContainsKey((int)SystemParameterEnum.BatchExecuteSMTPServer))
                {
                    throw new ConfigurationErrorsException("Cannot find a record in the SystemParameter table which defines the SMTPServer. Please consult ADF batch framework documentation and the standard script to load [dbo].[SystemParameter].");
                }
                _SmtpServer = systemParameterNameValueList.Value((int)SystemParameterEnum.BatchExecuteSMTPServer).ToString();
            }
            return _SmtpServer;
        }

        /// <summary>
        /// This is the default From address, used by the Send overloads that take no sender. It is
        /// cached the same way as SmtpServer(): loaded once, and it throws on every call until the
        /// row is present.
        /// </summary>
        private static string Sender
        {
            get
            {
                if (_Sender == null)
                {
                    SystemParameterNameValueList systemParameterNameValueList = SystemParameterNameValueList.GetList();
                    if (!systemParameterNameValueList.ContainsKey((int)SystemParameterEnum.BatchExecuteEMailSender))
                    {
                        throw new ConfigurationErrorsException("Cannot find a record in the SystemParameter table which defines the EMailSender. Please consult ADF batch framework documentation and the standard script to load [dbo].[SystemParameter].");
                    }
                    _Sender = systemParameterNameValueList.Value((int)SystemParameterEnum.BatchExecuteEMailSender).ToString();
                }
                return _Sender;
            }
        }

        /// <summary>
        /// The sender-less overloads all end in StandardSend with the cached Sender. The first call
        /// therefore reads the parameter table, and it throws ConfigurationErrorsException if the
        /// sender row is absent.
        /// </summary>
        public static void Send(string subject, string body, string recipients)
        {
            Send(subject, body, recipients, false);
        }

        public static void Send(string subject, string body, string recipients, bool html)
        {
            Send(subject, body, recipients, html, null);
        }

        public static void Send(string subject, string body, string recipients, bool html, StringCollection sarAttachmentFilenames)
        {
            StandardSend(subject, body, Sender, recipients, html, sarAttachmentFilenames);
        }

        /// <summary>
        /// These overloads let the caller override the From address. The SMTP server still comes
        /// from the parameter table.
        /// </summary>
        public static void Send(string subject, string body, string sender, string recipients)
        {
            Send(subject, body, sender, recipients, false);
        }

        public static void Send(string subject, string body, string sender, string recipients, bool html)
        {
            Send(subject, body, sender, recipients, html, null);
        }
        public static void Send(string subject, string body,
                         string sender, string recipients, bool html, StringCollection sarAttachmentFilenames)
        {
            StandardSend(subject, body, sender, recipients, html, sarAttachmentFilenames);
        }

        static void StandardSend(string subject, string body, string sender, string recipient)
        {
            StandardSend(subject, body, sender, recipient, false);
        }

        static void StandardSend(string subject, string body, string sender, string recipient, bool html)
        {
            StandardSend(subject, body, sender, recipient, html, null);
        }

        /// <summary>
        /// Builds and sends one message synchronously. The message is built before the server is
        /// looked up, so a bad address or a missing attachment file throws before the parameter
        /// table is read for the server.
        /// </summary>
        static void StandardSend(string subject, string body,
                         string sender, string recipient, bool html, StringCollection sarAttachmentFilenames)
        {
            // MailMessage parses both addresses here. A malformed sender or recipient throws
            // FormatException before anything is logged or sent.
            // The attachments' collection is disposed as well, since Mono's MailMessage leaves
            // the attachment files open.
            using (MailMessage mailMessage = new MailMessage(sender, recipient))
            using (mailMessage.Attachments)
            {
                // A null or empty collection means no attachments. It is not an error.
                if ((sarAttachmentFilenames != null) && (sarAttachmentFilenames.Count > 0))
                {
                    foreach (string sAttachmentFilename in sarAttachmentFilenames)
                    {
                        // Only attach attachments which are not null or empty strings
                        if ((sAttachmentFilename != null) && (sAttachmentFilename.Length > 0))
                        {
                            // The Attachment constructor opens the file, so a path that does not exist
                            // throws here and no mail is sent.
                            Attachment attachment = new Attachment(sAttachmentFilename);
                            mailMessage.Attachments.Add(attachment);
                        }
                    }
                }
                DebugMessage.Publish("    Subject:      " + subject);
                DebugMessage.Publish("    Sender:       " + sender);
                DebugMessage.Publish("    Recipeint:    " + recipient);
                // The first call to SmtpServer() may hit the database. Later calls, including the one
                // for the client below, return the cached value.
                DebugMessage.Publish("    EMail Server: " + SmtpServer());
                mailMessage.Subject = subject;
                mailMessage.Body = body;
                mailMessage.IsBodyHtml = html;
                using (SmtpClient client = new SmtpClient(SmtpServer()))
                {
                    // Authenticates to the server as the account the process runs under, not with stored
                    // credentials.
                    client.Credentials = CredentialCache.DefaultNetworkCredentials;
                    client.Send(mailMessage);
                }
            }
            DebugMessage.Publish("EMail sent");
        }

        /// <summary>
        /// The message and link are concatenated as given, without encoding. For example,
        /// ("Report", "x.aspx") gives &lt;A href="x.aspx"&gt;Report&lt;/A&gt;. The result only
        /// renders as a link when the mail is sent with html set to true.
        /// </summary>
        public static string MakeHyperlink(string message, string link)
        {
            return "<A href=\"" + link + "\">" + message + "</A>";
        }
    }
}
namespace GalneTo.ADF.Core
{
    /// <summary>
    /// SystemStoredProcedureReadOnlyCollection (read only list).<br/>
    /// This is a generated <see cref="SystemStoredProcedureReadOnlyCollection"/> business object.<br/>
    /// This class is cloneable.
    /// </summary>
    /// <remarks>
    /// The items of the collection are <see cref="SystemStoredProcedureReadOnly"/> objects.
    /// </remarks>
    [Serializable]
    public class SystemStoredProcedureReadOnlyCollection : Csla.ReadOnlyListBase<SystemStoredProcedureReadOnlyCollection, SystemStoredProcedureReadOnly>
    {

        #region Constructor

        private SystemStoredProcedureReadOnlyCollection()
        { /* require use of factory method */ 
       }
        #endregion
        #region Class Authorisation Functions        
        
        /// <summary>
        /// Determines whether this instance can get object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can get object; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanGetObject()
        {
            return true;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method. Loads a <see cref="SystemStoredProcedureReadOnlyCollection"/> collection.
        /// </summary>
        /// <returns>A reference to the fetched <see cref="SystemStoredProcedureReadOnlyCollection"/> collection.</returns>
        public static SystemStoredProcedureReadOnlyCollection GetList()
        {
            if (!CanGetObject())
                throw new System.Security.SecurityException("User not authorized to view SystemUsers");

            // Refer to DataPortal_Fetch() below - once that returns, the newly created object is returned to the client/user.
            return DataPortal.Fetch<SystemStoredProcedureReadOnlyCollection>(new Criteria());
        }

        #endregion

        /// <summary>
        /// Only NoFilter is supported. Any other criteria value throws NotImplementedException
        /// before the database is touched.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            Microsoft.Practices.EnterpriseLibrary.Data.Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
            System.Data.Common.DbCommand dbCommand = null;
            switch (criteria.FilterType)
            {
                case Criteria.FilterTypes.NoFilter:
                    dbCommand = database.GetStoredProcCommand("pSystemStoredProcedureReadAll");
                    // The user name supplied is used for tracing purposes only.
                    database.AddInParameter(dbCommand, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                break;
                default:
                    throw new NotImplementedException("");
            }
            // The reader is disposed at the end of the using block, which releases the connection
            // that ExecuteReader opened.
            using (SafeDataReader safeDataReader = new SafeDataReader(database.ExecuteReader(dbCommand)))
            {
                // Raise list changed events indicator to false if the UI is updated after each change is made to the underlying
                // list of items, if the list of items is large this could cause performance problems and the UI to be less responsive.
                RaiseListChangedEvents = false;
                // Assign IsReadOnly property to false to allow all the systemStoredProcedure records to be loaded into the collection as
                // SystemStoredProcedureReadOnly was based on ReadOnlyBase, once we have finished populating the collection we set
                // the IsReadOnly back to true so no one can play silly buggers.
                IsReadOnly = false;
                // Each row becomes one read-only item, in the order the procedure returns them.
                while (safeDataReader.Read())
                {
                    SystemStoredProcedureReadOnly systemStoredProcedure = new SystemStoredProcedureReadOnly(safeDataReader);
                    this.Add(systemStoredProcedure);
                }
                // The collection is locked again only after the last row is added. If a row fails
                // to load, the exception leaves this method before this line runs.
                IsReadOnly = true;
                // Being paranoid
                RaiseListChangedEvents = true;
            }
        }

        #region Class Criteria

        /// <summary>
        /// SystemStoredProcedureReadOnlyCollection Criteria
        /// </summary>
        [Serializable()]
        private class Criteria
        {
            #region Private variables
            // serializeable means that object state can be transferred across a network (eg from windows client to middle tier)
            private FilterTypes _FilterType;
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets the type of the filter.
            /// </summary>
            /// <value>The type of the filter.</value>
            public FilterTypes FilterType
            {
                get { return _FilterType; }
            }
            #endregion

            #region Constructors
            /// <summary>
            /// Initializes a new instance of the <see cref="Criteria"/> class.
            /// </summary>
            public Criteria()
            {
                // Set up no filter
                _FilterType = FilterTypes.NoFilter;
            }


            #endregion

            #region FilterType

            /// <summary>
            /// Filter Types enum - Lists all the available filters.
            /// </summary>
            public enum FilterTypes
            {
                /// <summary>
                /// No filter criteria will be used
                /// </summary>
                NoFilter,
                /// <summary>
                /// An example of a filter criteria that could be used
                /// </summary>
                FilterBy_UNKNOWN_
            }

            #endregion
        }
        #endregion

    }
}
namespace GalneTo.ADF.Core
{
    /// <summary>
    /// Holds three logging switches read lazily from the parameter table. A null field means "not
    /// yet read". Each switch is read once per process, and later changes to the table are not
    /// seen.
    /// </summary>
    internal static class Cache
    {
        static bool? _ApplicationLogging = null;
        static bool? _DatabaseLogging = null;
        static bool? _CSLALogging = null;

        internal static bool ApplicationLogging
        {
            get
            {
                // Any value other than "TRUE", compared case-insensitively after trimming, turns
                // logging off. For example, " true " gives true, while "yes" or "1" gives false.
                if (!_ApplicationLogging.HasValue)
                {
                    SystemParameterNameValueList systemParameterNameValueList = SystemParameterNameValueList.GetList();
                    string sValue = systemParameterNameValueList.Value((int)SystemParameterEnum.BatchExecuteApplicationLogging);
                    if (sValue.Trim().ToUpper() == "TRUE") //I am using the value directly as it is being used by DebugMessage.cs
                    {
                        _ApplicationLogging = true;
                        // The console notice is written only when the value is first read from the
                        // table. It is not written when logging is later turned on through
                        // SetApplicationLoggingOn.
                        Console.WriteLine("\nApplication Logging option is true on the SystemParameter table. Application Logging is on.\n");
                    }
                    else
                    {
                        _ApplicationLogging = false;
                    }
                }
                return _ApplicationLogging.Value;
            }
        }

        /// <summary>
        /// This overrides the table value for the rest of the process, and the table is then never
        /// consulted for this switch. Calling it before the first read means the parameter row is
        /// never fetched.
        /// </summary>
        internal static void SetApplicationLoggingOn()
        {
            _ApplicationLogging = true;
        }

        internal static void SetApplicationLoggingOff()
        {
            _ApplicationLogging = false;
        }

        /// <summary>
        /// Uses the same parsing and single-load rule as ApplicationLogging, but has no setter, so
        /// only the table decides.
        /// </summary>
        internal static bool DatabaseLogging
        {
            get
            {
                if (!_DatabaseLogging.HasValue)
                {
                    SystemParameterNameValueList systemParameterNameValueList = SystemParameterNameValueList.GetList();
                    string sValue = systemParameterNameValueList.Value((int)SystemParameterEnum.BatchExecuteDatabaseLogging);
                    if (sValue.Trim().ToUpper() == "TRUE") //I am using the value directly as it is being used by DebugMessage.cs
                    {
                        _DatabaseLogging = true;
                    }
                    else
                    {
                        _DatabaseLogging = false;
                    }
                }
                return _DatabaseLogging.Value;
            }
        }

        /// <summary>
        /// Uses the same parsing and single-load rule as DatabaseLogging.
        /// </summary>
        internal static bool CSLALogging
        {
            get
            {
                if (!_CSLALogging.HasValue)
                {
                    SystemParameterNameValueList systemParameterNameValueList = SystemParameterNameValueList.GetList();
                    string sValue = systemParameterNameValueList.Value((int)SystemParameterEnum.BatchExecuteCSLALogging);
                    if (sValue.Trim().ToUpper() == "TRUE") //I am using the value directly as it is being used by DebugMessage.cs
                    {
                        _CSLALogging = true;
                    }
                    else
                    {
                        _CSLALogging = false;
                    }
                }
                return _CSLALogging.Value;
            }
        }
    }
}
namespace GalneTo.ADF.Core
{
    /// <summary>
    /// SystemRollingLogFiles (editable list).<br/>
    /// This is a generated <see cref="SystemRollingLogFiles"/> business object.<br/>
    /// This class is cloneable.
    /// </summary>
    /// <remarks>
    /// The items of the collection are <see cref="SystemRollingLogFile"/> objects.
    /// </remarks>
    [Serializable]
    public class SystemRollingLogFiles : Csla.BusinessListBase<SystemRollingLogFiles, SystemRollingLogFile>
    {
        #region Constructors

        private SystemRollingLogFiles()
        { /* require use of factory method */ 
       }
        #endregion
        #region Class Authorisation Functions

        /// <summary>
        /// Determines whether this instance can add object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can add object; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanAddObject()
        {
            // New items cannot be added: the entries are files found on disk, not rows.
            return false;
        }

        /// <summary>
        /// Determines whether this instance can get object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can get object; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanGetObject()
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance can delete object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can delete object; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanDeleteObject()
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance can edit object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can edit object; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanEditObject()
        {
            return true;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method. Creates a new <see cref="SystemRollingLogFiles"/> collection.
        /// </summary>
        /// <returns>A reference to the created <see cref="SystemRollingLogFiles"/> collection.</returns>
        public static SystemRollingLogFiles NewCollection()
        {
            return new SystemRollingLogFiles();
        }

        /// <summary>
        /// Factory method. Loads a <see cref="SystemRollingLogFiles"/> collection.
        /// </summary>
        /// <param name="systemRollingLogFileType">The system rolling log file type.</param>
        /// <returns>A reference to the fetched <see cref="SystemRollingLogFiles"/> collection.</returns>
        public static SystemRollingLogFiles GetList(SystemRollingLogFileTypeEnum systemRollingLogFileType)
        {

            if (!CanGetObject())
                throw new System.Security.SecurityException("User not authorized to view SystemRollingLogFiles");

            // Refer to DataPortal_Fetch() below - once that returns, the newly created object is returned to the client/user.
            return DataPortal.Fetch<SystemRollingLogFiles>(new Criteria(systemRollingLogFileType));
        }

        #endregion

        #region Data Access Portal Methods

        /// <summary>
        /// Loads the <see cref="SystemRollingLogFiles"/> collection from the database.
        /// </summary>
        /// <param name="criteria">The fetch criteria.</param>
        private void DataPortal_Fetch(Criteria criteria)
        {
            // The pattern is chosen from the file type before any directory is searched. An
            // unmapped type throws before any file access.
            string sSearchPattern = string.Empty;

            switch (criteria.FilterType)
            {
                case Criteria.FilterTypes.FilterBySystemRollingLogFileType:
                    if (criteria.SystemRollingLogFileType == SystemRollingLogFileTypeEnum.DatabaseRollingLogFile)
                    {
                        sSearchPattern = "Database*.log";
                    }
                    else if (criteria.SystemRollingLogFileType == SystemRollingLogFileTypeEnum.CSLARollingLogFile)
                    {
                        sSearchPattern = "CSLA*.log";
                    }
                    else if (criteria.SystemRollingLogFileType == SystemRollingLogFileTypeEnum.ExceptionRollingLogFile)
                    {
                        sSearchPattern = "ApplicationException*.log";
                    }
                    else
                    {
                        throw new NotImplementedException("");
                    }
                    break;
                default:
                    throw new NotImplementedException("");
            }

            // Batch logs are listed first, tagged "Batch", followed by web logs tagged "Web". Both
            // folders use the same pattern.
            string sRootDirectoryToStartSearch = SystemParameterNameValueList.GetList().Value((int)SystemParameterEnum.BatchExecuteLogUNC);
            // The trailing backslash matters for the Replace below. It makes the stripped key a
            // bare file name. For example, root "\\srv\logs" becomes "\\srv\logs\", so
            // "\\srv\logs\Database1.log" gives the key "Database1.log".
            if (!sRootDirectoryToStartSearch.EndsWith(@"\")) sRootDirectoryToStartSearch += @"\";
            // Only the top folder is searched, without subfolders. A folder that does not exist
            // makes GetFiles throw, and the fetch fails.
            string[] asRollingLogFileKeys = Directory.GetFiles(sRootDirectoryToStartSearch, sSearchPattern);
            // Raise list changed events indicator to false if the UI is updated after each change is made to the underlying
            // list of items, if the list of items is large this could cause performance problems and the UI to be less responsive.
            RaiseListChangedEvents = false;
            foreach (string sRollingLogFileKey in asRollingLogFileKeys)
            {
                // The first argument is the relative file name, the second is the full path, and
                // the third is the source tag.
                SystemRollingLogFile systemRollingLogFile = new SystemRollingLogFile(sRollingLogFileKey.Replace(sRootDirectoryToStartSearch, ""), sRollingLogFileKey, "Batch");
                Add(systemRollingLogFile);
            }
            // Being paranoid
            RaiseListChangedEvents = true;

            string sRootDirectoryToStartSearch2 = SystemParameterNameValueList.GetList().Value((int)SystemParameterEnum.ApplicationLogUNC);
            if (!sRootDirectoryToStartSearch2.EndsWith(@"\")) sRootDirectoryToStartSearch2 += @"\";
            // If this second search throws, the items already added from the batch folder are lost
            // with the failed fetch.
            string[] asRollingLogFileKeys2 = Directory.GetFiles(sRootDirectoryToStartSearch2, sSearchPattern);
            RaiseListChangedEvents = false;
            foreach (string sRollingLogFileKey in asRollingLogFileKeys2)
            {
                SystemRollingLogFile systemRollingLogFile = new SystemRollingLogFile(sRollingLogFileKey.Replace(sRootDirectoryToStartSearch2, ""), sRollingLogFileKey, "Web");
                Add(systemRollingLogFile);
            }
            RaiseListChangedEvents = true;

        }

        

        /// <summary>
        /// Updates all changes made to the <see cref="SystemRollingLogFiles"/> collection.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // Saving is refused because the list mirrors files on disk. The transaction attribute
            // does not change that.
            throw new NotSupportedException();
        }

        #endregion

        #region Class Criteria

        /// <summary>
        /// SystemRollingLogFiles Criteria
        /// </summary>
        [Serializable]
        private class Criteria
        {
            #region Private variables
            // serializeable means that object state can be transferred across a network (eg from windows client to middle tier)
            private FilterTypes _FilterType;
            /// <summary>
            /// Left at its default value when the parameterless constructor is used.
            /// </summary>
            private SystemRollingLogFileTypeEnum _SystemRollingLogFileType;
            #endregion

            #region Public Properties
            /// <summary>
            /// Gets the type of the filter.
            /// </summary>
            /// <value>The type of the filter.</value>
            public FilterTypes FilterType
            {
                get { return _FilterType; }
            }

            /// <summary>
            /// Gets the type of the system rolling log file.
            /// </summary>
            /// <value>The type of the system rolling log file.</value>
            public SystemRollingLogFileTypeEnum SystemRollingLogFileType
            {
                get { return _SystemRollingLogFileType; }
            }

            #endregion

            #region Constructors
            /// <summary>
            /// Initializes a new instance of the <see cref="Criteria"/> class.
            /// </summary>
            public Criteria()
            {
                // This constructor sets the filter but leaves the file type at its default value,
                // which is DatabaseRollingLogFile.
                _FilterType = FilterTypes.FilterBySystemRollingLogFileType;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Criteria"/> class.
            /// </summary>
            /// <param name="systemRollingLogFileType">The system rolling log file type.</param>
            public Criteria(SystemRollingLogFileTypeEnum systemRollingLogFileType)
            {
                _SystemRollingLogFileType = systemRollingLogFileType;
                _FilterType = FilterTypes.FilterBySystemRollingLogFileType;
            }

            #endregion

            #region FilterType

            /// <summary>
            /// Filter Types enum - Lists all the available filters.
            /// </summary>
            public enum FilterTypes
            {
                /// <summary>
                /// Filter by the system rolling log file type
                /// </summary>
                FilterBySystemRollingLogFileType
            }

            #endregion
        }
        #endregion
    }
}
namespace GalneTo.ADF.Core {
	/// <summary>
	/// SystemRoles (editable list).<br/>
	/// This is a generated <see cref="SystemRoles"/> business object.<br/>
	/// This class is cloneable.
	/// </summary>
	/// <remarks>
	/// The items of the collection are <see cref="SystemRole"/> objects.
	/// </remarks>
	[Serializable]
	public class SystemRoles : Csla.BusinessListBase<SystemRoles, SystemRole>
	{
		#region Constructors

		private SystemRoles()
		{ /* require use of factory method */ 
	   }
		#endregion

		#region Class Authorisation Functions

		/// <summary>
		/// Determines whether this instance can add object.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can add object; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanAddObject()
		{
			return true;
		}

		/// <summary>
		/// Determines whether this instance can get object.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can get object; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanGetObject()
		{
			return true;
		}

		/// <summary>
		/// Determines whether this instance can delete object.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can delete object; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanDeleteObject()
		{
			return true;
		}

		/// <summary>
		/// Determines whether this instance can edit object.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can edit object; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanEditObject()
		{
			return true;
		}

		#endregion

		#region Factory Methods

		/// <summary>
		/// Factory method. Creates a new <see cref="SystemRoles"/> collection.
		/// </summary>
		/// <returns>A reference to the created <see cref="SystemRoles"/> collection.</returns>
		public static SystemRoles NewCollection()
		{
			return new SystemRoles();
		}

		/// <summary>
		/// Factory method. Loads a <see cref="SystemRoles"/> collection.
		/// </summary>
		/// <returns>A reference to the fetched <see cref="SystemRoles"/> collection.</returns>
		public static SystemRoles GetList()
		{

			if (!CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view SystemRoles");

			// Refer to DataPortal_Fetch() below - once that returns, the newly created object is returned to the client/user.
			return DataPortal.Fetch<SystemRoles>(new Criteria());
		}

	    /// <summary>
		/// Factory method. Loads a <see cref="SystemRoles"/> collection.
		/// </summary>
	    /// <param name="globalStaffID">The global staff ID.</param>
	    /// <returns>A reference to the fetched <see cref="SystemRoles"/> collection.</returns>
		public static SystemRoles GetList( int globalStaffID)
		{

			if (!CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view SystemRoles");

			// Refer to DataPortal_Fetch() below - once that returns, the newly created object is returned to the client/user.
			return DataPortal.Fetch<SystemRoles>(new Criteria(globalStaffID));
		}
	

		#endregion

		#region Data Access Portal Methods

		/// <summary>
		/// Loads the <see cref="SystemRoles"/> collection from the database.
		/// </summary>
	    /// <param name="criteria">The fetch criteria.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
            // Each filter maps to exactly one stored procedure. Adding a FilterTypes member
            // without a case here makes the fetch throw NotImplementedException.
            Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
            System.Data.Common.DbCommand dbCommand = null;
            switch (criteria.FilterType)
            {
                case Criteria.FilterTypes.NoFilter:
                    dbCommand = database.GetStoredProcCommand("pSystemRoleReadAll");
                    // The user name supplied is used for tracing purposes only.
                    database.AddInParameter(dbCommand, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                    break;
                case Criteria.FilterTypes.FilterByGlobalStaffID:
                    dbCommand = database.GetStoredProcCommand("pSystemRoleReadByGlobalStaffID");
                    // The staff ID is passed as given. An ID with no roles yields an empty list,
                    // not an error.
                    database.AddInParameter(dbCommand, "@GlobalStaffID", DbType.Int32, criteria.GlobalStaffID);
                    // The user name supplied is used for tracing purposes only.
                    database.AddInParameter(dbCommand, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                    break;
                default:
                    throw new NotImplementedException("");
            }
            using (SafeDataReader safeDataReader = new SafeDataReader(database.ExecuteReader(dbCommand)))
            {
                RaiseListChangedEvents = false;
                while (safeDataReader.Read())
                {
                    SystemRole systemRole = new SystemRole(safeDataReader);
                    this.Add(systemRole);
                }
                RaiseListChangedEvents = true;
            }
		}
	

		/// <summary>
		/// Updates all changes made to the <see cref="SystemRoles"/> collection.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// The whole save runs in one TransactionScope. A failure in any delete, insert or
			// update rolls back every change made in this call.
			RaiseListChangedEvents = false;
			// Deletes run before inserts and updates.
			foreach (SystemRole systemRole in DeletedList)
			{
				systemRole.DeleteSelf();
			}
			// Now finished deleting items from the DeletedList therefore we can empty the list.
			DeletedList.Clear();
			// Items that are new are inserted and all others are updated. The collection is passed
			// as the parent of each item.
			foreach (SystemRole systemRole in this)
			{
				if (systemRole.IsNew)
				{
					systemRole.Insert(this);
				}
				else
				{
					systemRole.Update(this);
				}
			}
			//Being Paranoid
			RaiseListChangedEvents = true;
		}
		#endregion

		#region Class Criteria

		/// <summary>
		/// SystemRoles Criteria
		/// </summary>
		[Serializable]
		private class Criteria
		{
			#region Private variables
			// serializeable means that object state can be transferred across a network (eg from windows client to middle tier)
			private FilterTypes _FilterType;
			private int _GlobalStaffID;
			#endregion

			#region Public Properties
			/// <summary>
			/// Gets the type of the filter.
			/// </summary>
			/// <value>The type of the filter.</value>
			public FilterTypes FilterType
			{
				get { return _FilterType; }
			}

		    /// <summary>
            /// Gets the current global staff id.
		    /// </summary>
		    /// <value>The current global staff id.</value>
			public int GlobalStaffID
			{
				get { return _GlobalStaffID; }
			}

			#endregion

			#region Constructors
			/// <summary>
			/// Initializes a new instance of the <see cref="Criteria"/> class.
			/// </summary>
			public Criteria()
			{
				// Set up no filter
				_FilterType = FilterTypes.NoFilter;
			}

            /// <summary>
            /// Initializes a new instance of the <see cref="Criteria"/> class.
            /// </summary>
            public Criteria(int globalStaffID)
			{
				// A staff ID of zero is still sent as a filter value. It is not treated as "no
				// filter".
				_GlobalStaffID = globalStaffID;
                _FilterType = FilterTypes.FilterByGlobalStaffID;
			}

			#endregion

			#region FilterType

			/// <summary>
			/// Filter Types enum - Lists all the available filters.
			/// </summary>
			public enum FilterTypes
			{
				/// <summary>
				/// No filter criteria will be used
				/// </summary>
				NoFilter,
				/// <summary>
				/// Filter by global staff ID
				/// </summary>
                FilterByGlobalStaffID,
                /// <summary>
				/// An example of a filter criteria that could be used
				/// </summary>
				FilterBy_UNKNOWN_
			}

			#endregion
		}
		#endregion
	}
}
namespace GalneTo.ADF.Core {
	/// <summary>
	/// SystemApplications (editable list).<br/>
	/// This is a generated <see cref="SystemApplications"/> business object.<br/>
	/// This class is cloneable.
	/// </summary>
	/// <remarks>
	/// The items of the collection are <see cref="SystemApplication"/> objects.
	/// </remarks>
	[Serializable]
	public class SystemApplications : Csla.BusinessListBase<SystemApplications, SystemApplication>
	{
		#region Constructors

		private SystemApplications()
		{ /* require use of factory method */ 
	   }
		#endregion

		#region Class Authorisation Functions

		/// <summary>
		/// Determines whether this instance can add object.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can add object; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanAddObject()
		{
			return true;
		}

		/// <summary>
		/// Determines whether this instance can get object.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can get object; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanGetObject()
		{
			return true;
		}

		/// <summary>
		/// Determines whether this instance can delete object.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can delete object; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanDeleteObject()
		{
			return true;
		}

		/// <summary>
		/// Determines whether this instance can edit object.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can edit object; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanEditObject()
		{
			return true;
		}

		#endregion

		#region Factory Methods

		/// <summary>
		/// Factory method. Creates a new <see cref="SystemApplications"/> collection.
		/// </summary>
		/// <returns>A reference to the created <see cref="SystemApplications"/> collection.</returns>
		public static SystemApplications NewCollection()
		{
			return new SystemApplications();
		}

		/// <summary>
		/// Factory method. Loads a <see cref="SystemApplications"/> collection.
		/// </summary>
		/// <returns>A reference to the fetched <see cref="SystemApplications"/> collection.</returns>
		public static SystemApplications GetList()
		{

			if (!CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view SystemApplications");

			// Refer to DataPortal_Fetch() below - once that returns, the newly created object is returned to the client/user.
			return DataPortal.Fetch<SystemApplications>(new Criteria());
		}

		/// <summary>
		/// Factory method. Loads a <see cref="SystemApplications"/> collection.
		/// </summary>
		/// <param name="systemApplicationID">The system application ID.</param>
		/// <returns>A reference to the fetched <see cref="SystemApplications"/> collection.</returns>
		public static SystemApplications GetList(int systemApplicationID)
		{

			if (!CanGetObject())
				throw new System.Security.SecurityException("User not authorized to view SystemApplications");

			// Refer to DataPortal_Fetch() below - once that returns, the newly created object is returned to the client/user.
			return DataPortal.Fetch<SystemApplications>(new Criteria(systemApplicationID));
		}

		#endregion

		#region Data Access Portal Methods

		/// <summary>
		/// Loads the <see cref="SystemApplications"/> collection from the database.
		/// </summary>
		/// <param name="criteria">The fetch criteria.</param>
		private void DataPortal_Fetch(Criteria criteria)
		{
            // Maps each filter to one procedure, in the same way as SystemRoles.
            Database database = DatabaseFactory.CreateDatabase(GlobalConfigurationSettings.SystemDatabase);
            System.Data.Common.DbCommand dbCommand = null;
            switch (criteria.FilterType)
            {
                case Criteria.FilterTypes.NoFilter:
                    dbCommand = database.GetStoredProcCommand("pSystemApplicationReadAll");
                    // The user name supplied is used for tracing purposes only.
                    database.AddInParameter(dbCommand, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                    break;
                case Criteria.FilterTypes.FilterBySystemApplicationID:
                    dbCommand = database.GetStoredProcCommand("pSystemApplicationRead");
                    // The single-ID procedure is still loaded into a list. An unknown ID gives an
                    // empty collection.
                    database.AddInParameter(dbCommand, "@SystemApplicationID", DbType.Int32, criteria.SystemApplicationID);
                    // The user name supplied is used for tracing purposes only.
                    database.AddInParameter(dbCommand, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);
                    break;
                default:
                    throw new NotImplementedException("");
            }
            using (SafeDataReader safeDataReader = new SafeDataReader(database.ExecuteReader(dbCommand)))
            {
                RaiseListChangedEvents = false;
                while (safeDataReader.Read())
                {
                    SystemApplication systemApplication = new SystemApplication(safeDataReader);
                    this.Add(systemApplication);
                }
                RaiseListChangedEvents = true;
            }
		}

		/// <summary>
		/// Updates all changes made to the <see cref="SystemApplications"/> collection.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// Follows the same order and transaction rules as SystemRoles: deletes first, then
			// inserts or updates, all within one scope.
			RaiseListChangedEvents = false;
			foreach (SystemApplication systemApplication in DeletedList)
			{
				systemApplication.DeleteSelf();
			}
			// Now finished deleting items from the DeletedList therefore we can empty the list.
			DeletedList.Clear();
			foreach (SystemApplication systemApplication in this)
			{
				if (systemApplication.IsNew)
				{
					systemApplication.Insert(this);
				}
				else
				{
					systemApplication.Update(this);
				}
			}
			//Being Paranoid
			RaiseListChangedEvents = true;
		}
		#endregion

		#region Class Criteria

		/// <summary>
		/// SystemApplications Criteria
		/// </summary>
		[Serializable]
		private class Criteria
		{
			#region Private variables
			// serializeable means that object state can be transferred across a network (eg from windows client to middle tier)
			private FilterTypes _FilterType;
			private int _SystemApplicationID;
			#endregion

			#region Public Properties
			/// <summary>
			/// Gets the type of the filter.
			/// </summary>
			/// <value>The type of the filter.</value>
			public FilterTypes FilterType
			{
				get { return _FilterType; }
			}

			/// <summary>
			/// Gets the system application ID.
			/// </summary>
			/// <value>The system application ID.</value>
			public int SystemApplicationID
			{
				get { return _SystemApplicationID; }
			}

			#endregion

			#region Constructors
			/// <summary>
			/// Initializes a new instance of the <see cref="Criteria"/> class.
			/// </summary>
			public Criteria()
			{
				// Set up no filter
				_FilterType = FilterTypes.NoFilter;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Criteria"/> class.
			/// </summary>
			public Criteria(int systemApplicationID)
			{
				// A zero ID is sent as an actual filter value, not as "read all".
				_SystemApplicationID = systemApplicationID;
				_FilterType = FilterTypes.FilterBySystemApplicationID;
			}

			#endregion

			#region FilterType

			/// <summary>
			/// Filter Types enum - Lists all the available filters.
			/// </summary>
			public enum FilterTypes
			{
				/// <summary>
				/// No filter criteria will be used
				/// </summary>
				NoFilter,
				/// <summary>
				/// Filter by system application ID
				/// </summary>
                FilterBySystemApplicationID,
				/// <summary>
				/// An example of a filter criteria that could be used
				/// </summary>
				FilterBy_UNKNOWN_
			}

			#endregion
		}
		#endregion
	}
}
namespace GalneTo.ADF.Core
{
    /// <summary>
    /// The types of rolling log file that can be listed.
    /// </summary>
    public enum SystemRollingLogFileTypeEnum
    {
        /// <summary>
        /// The database rolling log file
        /// </summary>
        DatabaseRollingLogFile = 0,
        /// <summary>
        /// The csla rolling log file
        /// </summary>
        CSLARollingLogFile = 1,
        /// <summary>
        /// The exception rolling log file
        /// </summary>
        ExceptionRollingLogFile = 2
    }
}
namespace GalneTo.ADF.Core
{
    /// <summary>
    /// Cache item priorities.
    /// </summary>
    public enum CacheItemPriorityEnum
    {
        /// <summary>
        /// Cache item which we do not wish to remove
        /// </summary>
        None = 0,
        /// <summary>
        /// Low QoD
        /// </summary>
        Low = 1,
        /// <summary>
        /// Normally QoD
        /// </summary>
        Normal = 2,
        /// <summary>
        /// High QoD
        /// </summary>
        High = 3,
        /// <summary>
        /// Do not remove
        /// </summary>
        NotRemovable = 4
    }
    /// <summary>
    /// Reasons for a cache item being removed.
    /// </summary>
    public enum CacheItemRemovedReasonEnum
    {
        /// <summary>
        /// Cache item has expired
        /// </summary>
        Expired = 0,
        /// <summary>
        /// Cache item has been removed
        /// </summary>
        Removed = 1,
        /// <summary>
        /// Cache item has been scavenged
        /// </summary>
        Scavenged = 2,
        /// <summary>
        /// An unknown cache item has been removed.
        /// </summary>
        Unknown = 9999
    }

#region SystemParameterEnum
    /// <summary>
    /// Instances of this enum map to [dbo].[SystemParameter].[SystemParameterID] column.
    /// </summary>
    enum SystemParameterEnum
    {
        /// <summary>
        /// Each value must equal the SystemParameterID of its row in [dbo].[SystemParameter].
        /// Lookups go by these numbers, so renumbering an entry silently points it at a different
        /// row.
        /// </summary>
        LDAPDirectory = 100,
        LDAPUserID = 110,
        LDAPUserPassword = 120,
        CacheEnabled = 500,
        CacheLastClearDate = 501,
        WebsiteHomePage = 510,
        ApplicationLogUNC = 600,
        WebEventLogComputerName = 610,
        WebEventLogName = 620,
        WebEventLogSource = 630,
        StoredProcedureTimeWarningThreshold = 700,
        ReportTimeWarningThreshold = 701,
        BatchExecuteApplicationLogging = 1010,
        BatchExecuteDatabaseLogging = 1011,
        BatchExecuteCSLALogging = 1012,
        BatchExecuteSMTPServer = 1020,
        BatchExecuteEMailSender = 1030,
        BatchExecuteLogUNC = 1050,
        BatchEventLogComputerName = 1060,
        BatchEventLogName = 1070,
        BatchEventLogSource = 1080
    }
#endregion
}
