/*
 * Represents one link between a system role and a staff member as an editable CSLA object stored
 * in the system database with a row version. Used on its own, it goes through the static
 * factories, Save and DeleteObject, which reach the DataPortal_ methods. Inside a SystemRoleUsers
 * list, the parent calls Insert, Update and DeleteSelf directly during its own save. Insert and
 * update keep the row version the procedure returns, update and delete send it back, and every
 * call passes the current user name.
 */
using System;
using Csla.Data;
using System.Security;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using Csla;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GalneTo.ADF.Core
{
    [Serializable()]
    public class SystemRoleUser : BusinessBase<SystemRoleUser>
    {
        #region Business Methods

        private int _SystemRoleID;
        private int _GlobalStaffID;
        /// <summary>
        /// Null on an object made by the public constructor until it is inserted; filled on fetch,
        /// insert and update.
        /// </summary>
        private byte[] _RowVersion;

        public int SystemRoleID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _SystemRoleID; }
        }

        public int GlobalStaffID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _GlobalStaffID; }
        }

        [Browsable(false)]
        public byte[] RowVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _RowVersion; }
        }

        /// <summary>
        /// Identity is the role and the staff member together.
        /// </summary>
        public override object GetIdValue()
        {
            // Example: role 3 with staff member 42 gives the id "3:42".
            return string.Format("{0}:{1}", _SystemRoleID, _GlobalStaffID);
        }

        public override string ToString()
        {
            return string.Format("Role: {0} - User: {1}", _SystemRoleID, _GlobalStaffID);
        }

        protected override void AddBusinessRules()
        {
        }

        protected override void AddAuthorizationRules()
        {
        }

        #endregion

        #region Factory Methods

        private SystemRoleUser()
        {
            //Require use of factory methods
        }

        #endregion

        #region Access Control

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
        /// DataPortal_Create is RunLocal and reads nothing, so the object comes back new with both
        /// ids at 0; the ids have no setters, so a link with real ids comes from the two-int
        /// constructor.
        /// </summary>
        public static SystemRoleUser NewObject()
        {
            if (!SystemRoleUser.CanAddObject())
                throw new SecurityException("User not authorized to add a SystemRoleUser");

            return DataPortal.Create<SystemRoleUser>();
        }

        public static SystemRoleUser GetObject(int systemRoleID, int globalStaffID)
        {
            if (!SystemRoleUser.CanGetObject())
                throw new SecurityException("User not authorized to view a SystemRoleUser");

            // DataPortal_Fetch loads the matching row and marks the result old, so it is not new
            // or dirty until changed.
            return DataPortal.Fetch<SystemRoleUser>(new Criteria(systemRoleID, globalStaffID));

        }

        /// <summary>
        /// Called after value is populated into this object.
        /// This method is needed as factory method is not used in this situation.
        /// </summary>
        internal SystemRoleUser(SafeDataReader dr)
        {
            PopulateProperties(dr);
        }

        /// <summary>
        /// Under CSLA defaults this starts as a new, dirty object, so a save or the parent list
        /// inserts it.
        /// </summary>
        public SystemRoleUser(int roleID, int globalStaffID)
        {
            _SystemRoleID = roleID;
            _GlobalStaffID = globalStaffID;
        }

        /// <summary>
        /// Every save, including adds and deletes, must also pass CanEditObject, because the
        /// else-if chain reaches that check whenever the earlier checks pass.
        /// </summary>
        public override SystemRoleUser Save()
        {
            if (IsDeleted && !SystemRoleUser.CanDeleteObject())
                throw new SecurityException("User not authorized to remove a SystemRoleUser");
            else if (IsNew && !SystemRoleUser.CanAddObject())
                throw new SecurityException("User not authorized to add a SystemRoleUser");
            else if (!SystemRoleUser.CanEditObject())
                throw new SecurityException("User not authorized to update a SystemRoleUser");

            return base.Save();
        }

        public static void DeleteObject(int systemRoleID, int globalStaffID)
        {
            if (!SystemRoleUser.CanDeleteObject())
                throw new SecurityException("User not authorized to remove a SystemRoleUser");

            // The portal runs DataPortal_Delete on a fresh instance, which first reads the row to
            // get its row version.
            DataPortal.Delete(new Criteria(systemRoleID, globalStaffID));
        }

        /// <summary>
        /// Called when a new object is created in memory.
        /// </summary>
        [RunLocal()]
        protected override void DataPortal_Create()
        {
            // Nothing is read from the database; with no business rules added, CheckRules leaves
            // the object valid.
            ValidationRules.CheckRules();
        }

        /// <summary>
        /// Serializable so the data portal can carry it to the server; the two ids together are the
        /// object's key.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            private int _SystemRoleID;
            private int _GlobalStaffID;

            public int SystemRoleID
            {
                get { return _SystemRoleID; }
            }

            public int GlobalStaffID
            {
                get { return _GlobalStaffID; }
            }


            public Criteria(int systemRoleID, int globalStaffID)
            {
                _SystemRoleID = systemRoleID;
                _GlobalStaffID = globalStaffID;
            }
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            Database db = DatabaseFactory.CreateDatabase(GalneTo.ADF.Core.GlobalConfigurationSettings.SystemDatabase);
            DbCommand cmd = db.GetStoredProcCommand("pSystemRoleUserRead");
            db.AddInParameter(cmd, "@SystemRoleID", DbType.Int32, criteria.SystemRoleID);
            db.AddInParameter(cmd, "@GlobalStaffID", DbType.Int32, criteria.GlobalStaffID);
            db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);

            using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(cmd)))
            {
                // Expects a matching row to exist; only the first row is loaded.
                dr.Read();
                PopulateProperties(dr);
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            Database db = DatabaseFactory.CreateDatabase(GalneTo.ADF.Core.GlobalConfigurationSettings.SystemDatabase);
            DbCommand cmd = db.GetStoredProcCommand("pSystemRoleUserInsert");
            db.AddInParameter(cmd, "@SystemRoleID", DbType.Int32, _SystemRoleID);
            db.AddInParameter(cmd, "@GlobalStaffID", DbType.Int32, _GlobalStaffID);
            db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
            // The procedure hands back the new row version, which later updates and deletes send
            // with their calls.
            db.AddOutParameter(cmd, "@RowVersion", DbType.Binary, 8);
            db.ExecuteNonQuery(cmd);
            _RowVersion = (byte[])db.GetParameterValue(cmd, "@RowVersion");
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // A clean object makes no database call, so its row version stays as it was.
            if (this.IsDirty)
            {
                Database db = DatabaseFactory.CreateDatabase(GalneTo.ADF.Core.GlobalConfigurationSettings.SystemDatabase);
                DbCommand cmd = db.GetStoredProcCommand("pSystemRoleUserUpdate");
                db.AddInParameter(cmd, "@SystemRoleID", DbType.Int32, _SystemRoleID);
                db.AddInParameter(cmd, "@GlobalStaffID", DbType.Int32, _GlobalStaffID);
                db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
                // The current row version goes in and the procedure's new value comes back through
                // the same parameter, then replaces the stored one.
                db.AddParameter(cmd, "@RowVersion", DbType.Binary, 8, ParameterDirection.InputOutput, false, 0, 0, String.Empty, DataRowVersion.Default, _RowVersion);
                db.ExecuteNonQuery(cmd);
                _RowVersion = (byte[])db.GetParameterValue(cmd, "@RowVersion");
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_DeleteSelf()
        {
            // The criteria carry this object's own ids, so the role ids match and
            // DataPortal_Delete skips its read.
            DataPortal_Delete(new Criteria(_SystemRoleID, _GlobalStaffID));
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(Criteria criteria)
        {
            // On a fresh instance the role id is 0, so criteria with another role id load the row
            // first, giving the ids and row version the delete needs. Criteria whose role id
            // matches, including 0, skip the read and use the current fields.
            if (criteria.SystemRoleID != _SystemRoleID)
                DataPortal_Fetch(criteria);


            Database db = DatabaseFactory.CreateDatabase(GalneTo.ADF.Core.GlobalConfigurationSettings.SystemDatabase);
            DbCommand cmd = db.GetStoredProcCommand("pSystemRoleUserDelete");
            db.AddInParameter(cmd, "@SystemRoleID", DbType.Int32, _SystemRoleID);
            db.AddInParameter(cmd, "@GlobalStaffID", DbType.Int32, _GlobalStaffID);
            db.AddInParameter(cmd, "@UserName", DbType.String, Csla.ApplicationContext.User.Identity.Name);
            db.AddInParameter(cmd, "@RowVersion", DbType.Binary, _RowVersion);
            db.ExecuteNonQuery(cmd);
        }

        #endregion

        #region Child Insert, Update, Delete

        /// <summary>
        /// Called by SystemRoleUsers during its save; an item that is no longer dirty is skipped.
        /// MarkOld afterwards makes a later save of the list treat it as an update.
        /// </summary>
        internal void Insert(SystemRoleUsers parent)
        {
            if (!this.IsDirty) return;

            DataPortal_Insert();
            MarkOld();
        }

        /// <summary>
        /// DataPortal_Update makes no call for a clean object, so this only marks it old and clean
        /// in that case.
        /// </summary>
        internal void Update(SystemRoleUsers parent)
        {
            DataPortal_Update();
            MarkOld();
        }

        /// <summary>
        /// A removed item has been marked deleted, which in CSLA also makes it dirty, so saved
        /// items pass the first check. Never-saved items are skipped. MarkNew afterwards lets the
        /// object be inserted again if it is added back.
        /// </summary>
        internal void DeleteSelf()
        {
            if (!this.IsDirty) return;
            if (this.IsNew) return;

            DataPortal_Delete(new Criteria(_SystemRoleID, _GlobalStaffID));
            this.MarkNew();
        }

        #endregion

        #region PopulateProperties

        private void PopulateProperties(SafeDataReader dr)
        {
            // Column names must match what the read procedures return, since both the single fetch
            // and the list fetch fill objects here.
            _SystemRoleID = dr.GetInt32("SystemRoleID");
            _GlobalStaffID = dr.GetInt32("GlobalStaffID");
            _RowVersion = (byte[])dr.GetValue("RowVersion");
            // A row read from the database is an existing, unchanged object.
            MarkOld();
        }

        #endregion
    }
}
