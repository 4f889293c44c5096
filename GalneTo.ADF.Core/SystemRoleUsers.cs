/*
 * Holds an editable list of role-user links read by one of three stored procedures: all links,
 * links for one role, or links for one staff member, each also given the current user name. Each
 * GetList overload builds a different Criteria, and DataPortal_Fetch switches on its filter type.
 * Saving the list runs in one transaction scope: removed items are deleted first, then each
 * remaining item is inserted or updated through the child methods on SystemRoleUser.
 */
using System;
using Csla;
using System.Security;
using Csla.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;

namespace GalneTo.ADF.Core
{
    [Serializable()]
    public class SystemRoleUsers : BusinessListBase<SystemRoleUsers, SystemRoleUser>
    {
        #region Access Control

        private SystemRoleUsers()
        {
            /* Require use of factory methods */
        }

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

        /// <summary>
        /// Made directly, not through the data portal, so it starts empty and nothing is read.
        /// </summary>
        public static SystemRoleUsers NewCollection()
        {
            return new SystemRoleUsers();
        }

        public static SystemRoleUsers GetList()
        {
            if (!SystemRoleUsers.CanGetObject())
                throw new SecurityException("User not authorized to view SystemRoleUsers");

            return DataPortal.Fetch<SystemRoleUsers>(new Criteria());
        }

        public static SystemRoleUsers GetList(int systemRoleID)
        {
            if (!SystemRoleUsers.CanGetObject())
                throw new SecurityException("User not authorized to view SystemRoleUsers");

            return DataPortal.Fetch<SystemRoleUsers>(new Criteria(systemRoleID));
        }

        /// <summary>
        /// The bool only selects this overload over the role-id one; its value is never read, so
        /// true and false both filter by staff id.
        /// </summary>
        public static SystemRoleUsers GetList(int globalStaffID, bool dummy)
        {
            if (!SystemRoleUsers.CanGetObject())
                throw new SecurityException("User not authorized to view SystemRoleUsers");

            return DataPortal.Fetch<SystemRoleUsers>(new Criteria(globalStaffID, dummy));
        }

        #endregion

        #region Data Access

        [Serializable]
        private class Criteria
        {
            public enum FilterTypes
            {
                NoFilter,
                FilterBySystemRoleID,
                FilterByGlobalStaffID,
                FilterBy_UNKNOWN_
            }

            private FilterTypes _FilterType;
            public FilterTypes FilterType
            {
                get { return _FilterType; }
            }

            private int _SystemRoleID;
            private int _GlobalStaffID;

            public int GlobalStaffID
            {
                get { return _GlobalStaffID; }
            }

            public int SystemRoleID
            {
                get { return _SystemRoleID; }
            }

            public Criteria()
            {
                _FilterType = FilterTypes.NoFilter;
            }

            public Criteria(int systemRoleID)
            {
                _SystemRoleID = systemRoleID;
                _FilterType = FilterTypes.FilterBySystemRoleID;
            }

            public Criteria(int globalStaffID, bool dummy)
            {
                _GlobalStaffID = globalStaffID;
                _FilterType = FilterTypes.FilterByGlobalStaffID;
            }
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            Database db = DatabaseFactory.CreateDatabase(GalneTo.ADF.Core.GlobalConfigurationSettings.SystemDatabase);
            DbCommand cmd = null;

            switch (criteria.FilterType)
            {
                case Criteria.FilterTypes.NoFilter:
                    cmd = db.GetStoredProcCommand("pSystemRoleUserReadAll");
                    db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
                    break;
                case Criteria.FilterTypes.FilterBySystemRoleID:
                    cmd = db.GetStoredProcCommand("pSystemRoleUserReadBySystemRoleID");
                    db.AddInParameter(cmd, "@SystemRoleID", DbType.Int32, criteria.SystemRoleID);
                    db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
                    break;
                case Criteria.FilterTypes.FilterByGlobalStaffID:
                    cmd = db.GetStoredProcCommand("pSystemRoleUserReadByGlobalStaffID");
                    db.AddInParameter(cmd, "@GlobalStaffID", DbType.Int32, criteria.GlobalStaffID);
                    db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
                    break;
                // Any filter type without a case here throws NotImplementedException before a
                // database call is made.
                default:
                    throw new NotImplementedException("");
            }

            using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(cmd)))
            {
                // List-changed events are off while rows are added, so bound controls are not
                // notified once per row.
                RaiseListChangedEvents = false;
                while (dr.Read())
                {
                    // The reader constructor marks each child old, so a freshly fetched list has
                    // nothing to save until items change.
                    SystemRoleUser child = new SystemRoleUser(dr);
                    Add(child);
                }
                RaiseListChangedEvents = true;
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// The transaction scope wraps the deletes and all inserts and updates, so an exception
        /// during the save rolls back the changes already made.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;

            //As per documentation, deleting is executed before inserting
            foreach (SystemRoleUser item in DeletedList)
            {
                item.DeleteSelf();
            }
            // Cleared after the deletes so a later save does not try to delete the same rows
            // again.
            DeletedList.Clear();

            foreach (SystemRoleUser item in this)
            {
                // Every remaining item is visited; Insert skips items that are no longer dirty,
                // and Update makes no database call for clean items.
                if (item.IsNew)
                {
                    item.Insert(this);
                }
                else
                {
                    item.Update(this);
                }
            }

            RaiseListChangedEvents = true;
        }

        #endregion
    }
}
