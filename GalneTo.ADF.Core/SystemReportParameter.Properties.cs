using Csla;
using Csla.Data;
using System.Security;

using Microsoft.Practices.EnterpriseLibrary.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GalneTo.ADF.Core
{
	public partial class SystemReportParameter
	{
		#region Properties and Methods

		#region Properties

        /// <summary>
        /// Tracks the system report parameter ID.
        /// </summary>
        private int _SystemReportParameterID;

        /// <summary>
        /// Tracks the system report ID.
        /// </summary>
        private int _SystemReportID;

        /// <summary>
        /// Tracks the name of the parameter.
        /// </summary>
        private string _ParameterName = string.Empty;

        /// <summary>
        /// Tracks the visible.
        /// </summary>
        private bool _Visible;

        /// <summary>
        /// Tracks the display name.
        /// </summary>
        private string _DisplayName = string.Empty;

        /// <summary>
        /// Tracks the type of the system report parameter.
        /// </summary>
        private string _SystemReportParameterType = string.Empty;

        /// <summary>
        /// Tracks the name of the data source class.
        /// </summary>
        private string _DataSourceClassName = string.Empty;

        /// <summary>
        /// Tracks the system user setting type ID.
        /// </summary>
        private int _SystemUserSettingTypeID;

        /// <summary>
        /// Tracks the default value.
        /// </summary>
        private string _DefaultValue = string.Empty;

        /// <summary>
        /// Tracks the row version.
        /// </summary>
		private byte[] _RowVersion;
		
        #endregion
        #endregion
	}
}
