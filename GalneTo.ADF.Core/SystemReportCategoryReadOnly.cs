/*
 * Holds one report category as a read-only CSLA object whose full name is a path of levels joined
 * by CATEGORY_SEPARATOR. The reader constructor builds it from a ReportCategory and Sorting row
 * and marks it as holding reports. The name constructor builds a category with no row behind it
 * and marks it as holding none. Both take the display name from the last level and the level from
 * the count of non-empty parts.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;

namespace GalneTo.ADF.Core
{
    [Serializable()]
    public class SystemReportCategoryReadOnly : ReadOnlyBase<SystemReportCategoryReadOnly>
    {
        //The character that splits different level of hierarachies
        public static readonly string CATEGORY_SEPARATOR = ";";

        //The full name
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
        }

        //The number of levels counting from the root <rootNode> ie.
        //<rootNode>
        //<rootNode>;<childNode>
        //<rootNode>;<childNode>;<grandChildNode>
        private int _level;
        public int Level
        {
            get { return _level; }
        }

        //The displayed name
        private string _displayName = string.Empty;
        public string DisplayName
        {
            get { return _displayName; }
        }

        private bool _hasReports;
        public bool HasReports
        {
            get { return _hasReports; }
        }

        private int _sorting;
        public int Sorting
        {
            get { return _sorting; }
        }

        //Constructor
        private SystemReportCategoryReadOnly()
        {
            /* Require use of factory methods */
        }

        internal SystemReportCategoryReadOnly(SafeDataReader dr)
        {
            PopulateProperties(dr);
        }

        internal SystemReportCategoryReadOnly(string name, int sorting)
        {
            // Example: "Sales;;Monthly" splits to Sales and Monthly because empty entries are
            // dropped, giving display name Monthly and level 2. A name with no non-empty part
            // gives an empty array, and indexing its last element then throws.
            string[] arrayReportCategoryLevel = name.Split(CATEGORY_SEPARATOR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            _name = name;
            _displayName = arrayReportCategoryLevel[arrayReportCategoryLevel.Length - 1];
            _level = arrayReportCategoryLevel.Length;
            // Made from a name alone with no database row, so it is marked as holding no reports
            // of its own.
            _hasReports = false;
            _sorting = sorting;
        }

        public override object GetIdValue()
        {
            // The full path, not the display name, is the id, so categories sharing a last level
            // under different parents stay distinct.
            return _name;
        }

        public override string ToString()
        {
            return _displayName;
        }

        protected override void AddAuthorizationRules()
        {
        }

        public static bool CanGetObject()
        {
            return true;
        }

        private void PopulateProperties(SafeDataReader dr)
        {
            // The same splitting as the name constructor: "A;B;C" gives display name C and level
            // 3.
            string[] arrayReportCategoryLevel = dr.GetString("ReportCategory").Split(CATEGORY_SEPARATOR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            _name = dr.GetString("ReportCategory");
            _displayName = arrayReportCategoryLevel[arrayReportCategoryLevel.Length - 1];
            _level = arrayReportCategoryLevel.Length;
            // Every category read from a row is marked as holding reports, unlike those built from
            // a name alone.
            _hasReports = true;
            _sorting = dr.GetInt32("Sorting");
        }
    }
}
