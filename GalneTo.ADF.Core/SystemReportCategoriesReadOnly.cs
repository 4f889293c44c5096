using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;

namespace GalneTo.ADF.Core
{
    [Serializable()]
    public class SystemReportCategoriesReadOnly : ReadOnlyListBase<SystemReportCategoriesReadOnly, SystemReportCategoryReadOnly>
    {
        private SystemReportCategoriesReadOnly()
        {
            /* Require use of factory methods */
        }

        public static bool CanGetObject()
        {
            return true;
        }

        #region Factory Methods

        public static SystemReportCategoriesReadOnly GetList()
        {
            if (!SystemReportCategoriesReadOnly.CanGetObject())
                throw new System.Security.SecurityException("User not authorized to view SystemReport");

            return DataPortal.Fetch<SystemReportCategoriesReadOnly>();
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Categories are stored as full paths separated by CATEGORY_SEPARATOR; rows from the
        /// procedure only cover categories holding reports, so missing ancestors are synthesised
        /// below.
        /// </summary>
        private void DataPortal_Fetch()
        {
            Database db = DatabaseFactory.CreateDatabase(GalneTo.ADF.Core.GlobalConfigurationSettings.SystemDatabase);
            DbCommand cmd = db.GetStoredProcCommand("pSystemReportReadAllCategory");
            db.AddInParameter(cmd, "@UserName", DbType.String, ApplicationContext.User.Identity.Name);

            RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (SafeDataReader dr = new SafeDataReader(db.ExecuteReader(cmd)))
            {
                while (dr.Read())
                {
                    SystemReportCategoryReadOnly child = new SystemReportCategoryReadOnly(dr);
                    Add(child);
                }
            }

            // Count grows while looping, so added parents are visited too; their own ancestors are
            // already added by then, so they add nothing more.
            for (int i = 0; i < this.Count; ++i)
            {
                string reportName = this[i].Name;
                int pos = reportName.LastIndexOf(SystemReportCategoryReadOnly.CATEGORY_SEPARATOR);

                // A synthesised parent takes the sorting of the first child that caused it to be
                // added.
                int sorting = this[i].Sorting;
                //we need iteratively check the names for the parent categories
                while (pos != -1)
                {
                    //we get the string one level down
                    reportName = reportName.Substring(0, pos);
                    //now we need to check if this name is already in the list
                    //I don't use helper func <Contains> because categories can be removed so order is not followed
                    bool found = false;
                    // A linear search by Name over the whole list, including entries added earlier
                    // in this loop, keeps each parent path to one entry.
                    for (int item_to_check = this.Count - 1; item_to_check >= 0; --item_to_check)
                    {
                        SystemReportCategoryReadOnly cat = this[item_to_check];
                        if (cat.Name == reportName)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        //if not found, we need to add it
                        this.Add(new SystemReportCategoryReadOnly(reportName, sorting));
                    }

                    //we set where the new forbidden character position it which denotes parent
                    pos = reportName.LastIndexOf(SystemReportCategoryReadOnly.CATEGORY_SEPARATOR);
                }
            }
            //now the list is ready to be sorted
            this.Sort();

            // The list is locked again only after all adds and the sort; reordering it once
            // read-only would fail.
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion

        #region Sort

        private void Sort()
        {
            // The sort only happens when the inner store is a List; otherwise the order stays as
            // loaded.
            List<SystemReportCategoryReadOnly> items = this.Items as List<SystemReportCategoryReadOnly>;
            if (items != null)
            {
                items.Sort(Compare);
            }
        }

        /// <summary>
        /// Orders by depth first, so all roots come before any child, then by Sorting within a
        /// level; equal keys keep no guaranteed order.
        /// </summary>
        private static int Compare(SystemReportCategoryReadOnly x, SystemReportCategoryReadOnly y)
        {
            int result;

            //first we compare the level
            result = x.Level.CompareTo(y.Level);
            if (result == 0)
            {
                //now we have to compare sortings
                result = x.Sorting.CompareTo(y.Sorting);
            }

            return result;
        }

        #endregion
    }
}
