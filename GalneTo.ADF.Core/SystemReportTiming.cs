/*
 * Loads the recorded timing of one report for the current user as a read-only CSLA object.
 * DataPortal_Fetch calls pSystemReportTimingRead with the report name and user name and copies the
 * first row, if any, into the fields. The reader constructor fills an instance the same way from a
 * row the caller is already positioned on. A negative elapsed time in a row is read as a timeout:
 * TimedOut becomes true and the elapsed time is reported as zero.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using System.ComponentModel;

namespace GalneTo.ADF.Core
{
    [Serializable()]
    public class SystemReportTiming : ReadOnlyBase<SystemReportTiming>
    {
        #region Business Methods

        private string _ReportName = string.Empty;
        public string ReportName
        {
            get { return _ReportName; }
        }

        private int _ElapsedTimeInMilliSeconds;
        public int ElapsedTimeInMilliSeconds
        {
            get { return _ElapsedTimeInMilliSeconds; }
        }

        private int _NumberOfCalls;
        public int NumberOfCalls
        {
            get { return _NumberOfCalls; }
        }

        private bool _TimedOut;
        public bool TimedOut
        {
            get { return _TimedOut; }
        }

        private int _TotalNumberOfRecords;
        /// <summary>
        /// Browsable(false) keeps it out of data-bound grids and designers, and being internal,
        /// only this assembly can read it.
        /// </summary>
        [Browsable(false)]
        internal int TotalNumberOfRecords
        {
            get { return _TotalNumberOfRecords; }
        }

        public override object GetIdValue()
        {
            return _ReportName;
        }

        public override string ToString()
        {
            return _ReportName;
        }

        protected override void AddAuthorizationRules()
        {
        }

        #endregion

        #region Factory Methods

        private SystemReportTiming()
        {
            /* Require use of factory methods */
        }

        #endregion

        #region Access Control

        public static bool CanGetObject()
        {
            return true;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Serializable so the data portal can carry it to the server with the fetch request; it
        /// holds only the report name.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            private string _ReportName;
            public string ReportName
            {
                get { return _ReportName; }
            }

            public Criteria(string reportName)
            {
                _ReportName = reportName;
            }
        }

        /// <summary>
        /// Expects the reader to be on a row already; it does not call Read itself.
        /// </summary>
        internal SystemReportTiming(SafeDataReader dr)
        {
            PopulateProperties(dr);
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            Database db = DatabaseFactory.CreateDatabase(GalneTo.ADF.Core.GlobalConfigurationSettings.SystemDatabase);
            DbCommand cmd = db.GetStoredProcCommand("pSystemReportTimingRead");
            db.AddInParameter(cmd, "@ReportName", DbType.AnsiString, criteria.ReportName);
            // The current user's name goes with every read, so the procedure receives who is
            // asking as well as which report.
            db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);

            using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(cmd)))
            {
                // A report with no timing row keeps its empty values.
                if (dr.Read())
                    PopulateProperties(dr);
            }
        }

        #endregion

        #region PopulateProperties

        /// <summary>
        /// All four columns must be present in the row; SafeDataReader returns 0 for a database
        /// null in GetInt32 and an empty string in GetString.
        /// </summary>
        private void PopulateProperties(SafeDataReader dr)
        {
            _ReportName = dr.GetString("ReportName");
            _ElapsedTimeInMilliSeconds = dr.GetInt32("ElapsedTimeInMilliSeconds");
            _NumberOfCalls = dr.GetInt32("NumberOfCalls");
            _TotalNumberOfRecords = dr.GetInt32("NumberOfRecords");
            // Example: a stored elapsed time of -1 gives TimedOut true and
            // ElapsedTimeInMilliSeconds 0; a value of 0 or more is kept and TimedOut stays false.
            if (_ElapsedTimeInMilliSeconds < 0)
            {
                _TimedOut = true;
                _ElapsedTimeInMilliSeconds = 0;
            }
        }

        #endregion
    }
}
