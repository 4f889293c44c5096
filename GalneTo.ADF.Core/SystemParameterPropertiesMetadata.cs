/*
 * Maps names the pages use onto the integer IDs of SystemParameterEnum members. Because they are
 * const, these values are copied into callers at compile time, so any assembly that uses them must
 * be rebuilt when the enum's values change.
 */
namespace GalneTo.ADF.Core
{
    /// <summary>
    /// Names for the system parameters that the pages and log viewers read, by the
    /// SystemParameterID that SystemParameterEnum gives each.
    /// </summary>
    public static class SystemParameterPropertiesMetadata
    {
        /// <summary>
        /// The values are int rather than the enum, so they can be passed where a SystemParameterID
        /// is expected without a cast.
        /// </summary>
        public static class ParameterName
        {
            public const int AppSiteHomePageURL = (int)SystemParameterEnum.WebsiteHomePage;
            /// <summary>
            /// The batch log root comes from BatchExecuteLogUNC, and the web log root below comes
            /// from ApplicationLogUNC.
            /// </summary>
            public const int LogRootDirectory = (int)SystemParameterEnum.BatchExecuteLogUNC;
            public const int WebLogRootDirectory = (int)SystemParameterEnum.ApplicationLogUNC;
            /// <summary>
            /// The batch group and the website group each take a computer, a log name and a source
            /// from their own enum members.
            /// </summary>
            public const int ADFBatchServer = (int)SystemParameterEnum.BatchEventLogComputerName;
            public const int ADFBatchEventLogName = (int)SystemParameterEnum.BatchEventLogName;
            public const int ADFBatchEventSource = (int)SystemParameterEnum.BatchEventLogSource;
            public const int ADFWebsiteServer = (int)SystemParameterEnum.WebEventLogComputerName;
            public const int ADFWebsiteEventLogName = (int)SystemParameterEnum.WebEventLogName;
            public const int ADFWebsiteEventSource = (int)SystemParameterEnum.WebEventLogSource;
        }
    }
}
